/*
 * Walks an NPC toward bomberTarget with a NavMeshAgent and, once it is within distToExplode on the
 * horizontal plane, stops it, plays its AudioSource and starts a fuse timer. When the timer
 * reaches timeToExplode it fires OnExplode, pushes every Rigidbody found within explosionRadius,
 * spawns explosionEffect and deals 100 damage to its own HealthController. The HealthController's
 * OnDead event routes to Dead, which disables navigation and animation, stops the fire particles
 * and removes the NPC from whichever scene manager exists. diedOfExploding tells self-inflicted
 * death apart from other deaths for quest counting.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class BomberNPCScript : MonoBehaviour
{
    CustomerState state;

    NavMeshAgent nmAgent;

    Animator anim;

    HealthController hc;

    AudioSource audio;

    public Transform bomberTarget;

    public float timeToExplode;
    public float distToExplode;
    public float explosionRadius;
    public float explosionForce;
    public float explosionUpwardsForce;
    bool isExploding;

    public GameObject fireEffect, explosionEffect;

    bool diedOfExploding;

    public float deadRagdollForce;

    public UnityEvent OnExplode = new UnityEvent();

    /// <summary>
    /// Seconds since the fuse started; it grows only while isExploding is true.
    /// </summary>
    float timer;

    void Start()
    {
        state = CustomerState.WalkToPC;

        nmAgent = GetComponent<NavMeshAgent>();
        nmAgent.avoidancePriority = Random.Range(0, 100);
        
        anim = GetComponent<Animator>();

        hc = GetComponent<HealthController>();
        // Any death HealthController reports, not only the explosion, runs Dead.
        hc.OnDead.AddListener(delegate ()
        {
            Dead();
        });
        hc.deadRagdollForce = deadRagdollForce;

        audio = GetComponent<AudioSource>();

        isExploding = false;
    }

    void Update()
    {
        // Once hc.isDead is set, no steering or fuse logic runs.
        if(!hc.isDead)
        {
            if (state == CustomerState.WalkToPC)
            {
                if (nmAgent.isOnNavMesh)
                {
                    if (nmAgent.destination != null)
                        nmAgent.SetDestination(bomberTarget.position);
                }

                if(!isExploding)
                {
                    // Both points get y = 1, so only horizontal distance counts: an NPC at (0,0,0)
                    // and a target at (3,5,4) are 5 apart.
                    if (Vector3.Distance(new Vector3(transform.position.x, 1f, transform.position.z), new Vector3(bomberTarget.position.x, 1f, bomberTarget.position.z)) <= distToExplode)
                    {
                        // Disabling the agent stops the NPC where it stands for the length of the
                        // fuse.
                        nmAgent.enabled = false;
                        isExploding = true;

                        audio.Play();
                    }
                }
                else if(isExploding)
                {
                    // With timeToExplode 2, the blast happens about two seconds after the NPC
                    // stops, whatever the frame rate.
                    timer += Time.deltaTime;
                    if (timer >= timeToExplode)
                    {
                        OnExplode?.Invoke();
                        Collider[] cols = Physics.OverlapSphere(transform.position, explosionRadius);
                        foreach (Collider col in cols)
                        {
                            Rigidbody rb = col.GetComponent<Rigidbody>();
                            if (rb != null)
                            {
                                // Impulse mode applies the push at once, and AddExplosionForce
                                // weakens it with distance from the centre out to explosionRadius.
                                rb.AddExplosionForce(explosionForce, transform.position, explosionRadius, explosionUpwardsForce, ForceMode.Impulse);
                            }
                        }

                        Instantiate(explosionEffect, transform.position, explosionEffect.transform.rotation);

                        // Set before ReduceHealth, so it is already true if that damage leads to
                        // Dead.
                        diedOfExploding = true;

                        hc.ReduceHealth(100);
                    }
                }

            }
        }
    }

    public void SetTarget(Transform target)
    {
        bomberTarget = target;
    }

    private void Dead()
    {
        nmAgent.enabled = false;
        anim.enabled = false;

        ParticleSystem[] parts = fireEffect.GetComponentsInChildren<ParticleSystem>();
        foreach(ParticleSystem p in parts)
        {
            p.Stop();
        }

        // Each manager is checked for null, so Dead works in a scene with GameManager, with
        // MainMenuBomberSpawner, or with both.
        if(SceneInstance<GameManager>.Instance != null)
        {
            SceneInstance<GameManager>.Instance.SatpamScript.RemoveTarget(transform);

            //biar gak nyantol sama quest yg lagi kejadian pas part yg ke 4 kejadian
            if(!diedOfExploding)
                Singleton<QuestManager>.Instance.AddQuestProgress("Satpam1", 1);
        }

        if(SceneInstance<MainMenuBomberSpawner>.Instance != null)
        {
            SceneInstance<MainMenuBomberSpawner>.Instance.satpam.RemoveTarget(transform);
        }
    }
}
