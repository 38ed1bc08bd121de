/*
 * Tracks a hit-point value for a game object and reacts when damage lands. ReduceHealth subtracts
 * the damage, chooses between raising OnHit or OnDead, and then has PlaySound play a random damage
 * or death clip through the object's AudioSource. For objects flagged isNPC, Start gathers the
 * colliders and rigidbodies under mesh and turns the ragdoll off. On death, SetRagdoll(true) gives
 * those bodies physics again and pushes the body away from the player, and DestroyDelay uses
 * LeanTween to spawn a disappear effect and then destroy the object. OnDestroy cancels the
 * LeanTween calls bound to this object.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class HealthController : MonoBehaviour
{
    public bool isDead;
    /// <summary>
    /// maxHealth is only the ceiling applied in IncreaseHealth; the Health setter stores any value,
    /// negatives included.
    /// </summary>
    public float maxHealth = 100;
    [SerializeField]
    private float _health = 100;

    public float Health
    {
        get => _health;
        set => _health = value;
    }

    public bool canTakeDmg = true;
    public AudioSource audio;
    public AudioClip[] takeDamageAudio;
    public AudioClip[] deadAudio;

    [Space]
    public bool isNPC;
    public Transform mesh;
    public Collider[] colliders;
    public Rigidbody[] rigidbody;
    public GameObject ragdollDisappearEffect;
    [HideInInspector] public float deadRagdollForce;

    [Header("Death & Ragdoll")]
    public UnityEvent OnDead = new UnityEvent();
    public UnityEvent OnHit = new UnityEvent();
    public float DeathDelay = 4f;
    /// <summary>
    /// These seconds are taken off the death delay so the disappear effect spawns just before
    /// destruction: with DeathDelay 4 the effect appears at 3.9 s and Destroy runs at 4.0 s.
    /// </summary>
    float delayParticleTweak = .1f;


    void Start()
    {
        audio = GetComponent<AudioSource>();

        // ragdoll
        if (isNPC)
        {
            // SetRagdoll loops over these arrays, so Start must run before a death; for non-NPC
            // objects the arrays keep their Inspector values.
            colliders = mesh.GetComponentsInChildren<Collider>();
            rigidbody = mesh.GetComponentsInChildren<Rigidbody>();
            SetRagdoll(false);
        }
    }

    private void SetRagdoll(bool state)
    {
        foreach (var item in colliders)
        {
            item.enabled = state;
        }
        foreach (var item in rigidbody)
        {
            // While the NPC is alive, kinematic bodies with collisions off leave the animated mesh
            // free of physics; clearing velocities drops leftover motion on each toggle.
            item.isKinematic = !state;
            item.velocity = Vector3.zero;
            item.angularVelocity = Vector3.zero;
            item.detectCollisions = state;
        }
        if (state)
        {
            // The push is flattened to the XZ plane so it is horizontal: a body at (3,1,4) and a
            // player at (0,5,0) give the direction (0.6,0,0.8). Only the first rigidbody found
            // among the children receives the impulse, scaled by deadRagdollForce.
            if (SceneInstance<GameManager>.Instance != null)
            {
                Rigidbody rigidbodyy = GetComponentInChildren<Rigidbody>();
                Vector3 myPos = new Vector3(transform.position.x, 0, transform.position.z);
                Vector3 playerPos = new Vector3(SceneInstance<GameManager>.Instance.PlayerScript.transform.position.x, 0, SceneInstance<GameManager>.Instance.PlayerScript.transform.position.z);
                rigidbodyy.AddForce((myPos - playerPos).normalized * deadRagdollForce, ForceMode.Impulse);
            }
            else
            {
                // When no GameManager instance exists, the main camera's position gives the push
                // direction.
                Transform playerPos = Camera.main.transform;
                Rigidbody rigidbodyy = GetComponentInChildren<Rigidbody>();
                Vector3 myPos = new Vector3(transform.position.x, 0, transform.position.z);
                Vector3 pp = new Vector3(playerPos.position.x, 0, playerPos.position.z);
                rigidbodyy.AddForce((myPos - pp).normalized * deadRagdollForce, ForceMode.Impulse);
            }
        }
    }

    public void ReduceHealth(float reduce)
    {
        if (canTakeDmg)
        {
            Health -= reduce;
            // The isDead check fires OnDead and the ragdoll once, even if damage keeps arriving
            // below zero; hits on the dead fire no OnHit.
            if (Health <= 0 && !isDead)
            {
                isDead = true;
                OnDead?.Invoke();
                if (isNPC)
                {
                    SetRagdoll(true);
                    // DestroyDelay reads colliders[0], and it is reached only on this NPC path,
                    // where Start filled the array.
                    DestroyDelay(DeathDelay);
                }
            }
            else if (!isDead)
            {
                OnHit?.Invoke();
            }
            // Passing !isDead picks the damage clips while alive and the death clips once dead,
            // including for hits that land after death.
            PlaySound(!isDead);
        }
    }

    public void IncreaseHealth(float increase)
    {
        // Health is capped only at the top, so healing from a negative value can leave it at or
        // below zero; isDead is not cleared here.
        Health += increase;
        if (Health > maxHealth)
            Health = maxHealth;
    }

    void PlaySound(bool takeDamage = true)
    {
        if (takeDamage)
        {
            if (takeDamageAudio.Length > 0)
            {
                // Random.Range with int bounds excludes the upper bound, so any index of the array
                // can be picked.
                audio.clip = takeDamageAudio[UnityEngine.Random.Range(0, takeDamageAudio.Length)];
                audio.Play();
            }
        }
        else
        {
            if (deadAudio.Length > 0)
            {
                audio.clip = deadAudio[UnityEngine.Random.Range(0, deadAudio.Length)];
                audio.Play();
            }
        }
    }

    void DestroyDelay(float delay = 5)
    {
        // Binding the delayed calls to gameObject lets the cancel in OnDestroy drop them if the
        // object is destroyed first.
        LeanTween.delayedCall(gameObject, (delay - delayParticleTweak), () =>
        {
            if (ragdollDisappearEffect != null)
            {
                Instantiate(ragdollDisappearEffect, colliders[0].transform.position,
                    ragdollDisappearEffect.transform.rotation);
            }

            // The nested call waits the remaining delayParticleTweak, so the total wait before
            // Destroy equals delay.
            LeanTween.delayedCall(gameObject, (delayParticleTweak), () =>
            {
                Destroy(gameObject);
            });
        });
    }

    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
