/*
 * Runs a hireable guard that, at night, chases Hantu-tagged objects, hits them and walks back to a
 * post chosen by time of day and hire status. It uses the EmakState values. Start subscribes
 * DayStarts and NightStarts to the day-night manager and calls the one matching the current time,
 * and both send the guard into WalkBack. WalkBack ends in Idle when the guard is hired and in
 * Sleeping when it is not, and Update does nothing while Sleeping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class ShamanScript : MonoBehaviour
{
    private EmakState _state;
    public EmakState State { get => _state; set => ChangeState(value); }

    private NavMeshAgent nmAgent;
    private Animator anim;
    private AudioSource sfx;
    public Transform idlePos;
    public float tweenToIdlePosDur;

    public float targetMinDist;
    public Transform nightIdlePos;
    public Transform notHiredPos;
    public float walkSpeed;
    public float runSpeed;

    private List<Transform> targetObject = new List<Transform>();

    [Header("Effect")]
    public GameObject hitEffect;
    public Transform hitEffectSpawnPoint;
    public AudioClip[] hitAudios;

    [Header("Quest")]
    public GameObject sendalModel;

    /// <summary>
    /// Set by SetHiredAtStart; an unhired guard walks back even with targets listed and ends up
    /// Sleeping.
    /// </summary>
    public bool isHired = false;

    private void Awake()
    {
        nmAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        sfx = GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    private void Start()
    {
        SceneInstance<GameManager>.Instance.dayNightManager.OnDayStartEvent.AddListener(DayStarts);
        SceneInstance<GameManager>.Instance.dayNightManager.OnNightStartEvent.AddListener(NightStarts);

        // Calling the handler for the current phase puts the guard into WalkBack at Start, so it
        // heads for the post of that phase.
        if (SceneInstance<GameManager>.Instance.dayNightManager.IsNight)
        {
            NightStarts();
        }
        else
        {
            DayStarts();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Sleeping halts all movement until DayStarts or NightStarts sets WalkBack again.
        if (State == EmakState.Sleeping)
            return;
        switch (State)
        {
            case EmakState.Idle:
                if(targetObject.Count > 0)
                {
                    State = EmakState.RunToBocah;
                }
                break;
            case EmakState.RunToBocah:
                if(targetObject.Count > 0)
                {
                    nmAgent.SetDestination(targetObject[0].position);
                    nmAgent.speed = runSpeed;
                    if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(targetObject[0].position.x, 0, targetObject[0].position.z)) < targetMinDist)
                    {
                        State = EmakState.HitBocah;
                    }
                }
                else
                {
                    State = EmakState.WalkBack;
                }
                break;
            case EmakState.HitBocah:
                if (targetObject.Count > 0)
                {
                    transform.LookAt(new Vector3(targetObject[0].position.x, transform.position.y, targetObject[0].position.z));
                }
                else
                {
                    State = EmakState.WalkBack;
                }
                break;
            case EmakState.WalkBack:
                // An unhired guard takes this branch even with targets, so it never chases; a
                // hired one only returns when the list is empty.
                if (targetObject.Count <= 0 || !isHired)
                {
                    Transform nextPos;
                    // By day the hired post is idlePos, otherwise notHiredPos; at night
                    // nightIdlePos is used.
                    if(!SceneInstance<GameManager>.Instance.dayNightManager.IsNight)
                    {
                        nextPos = isHired ? idlePos : notHiredPos;
                    }
                    else
                    {
                        nextPos = nightIdlePos;
                    }
                    nmAgent.SetDestination(nextPos.position);
                    nmAgent.speed = walkSpeed;
                    if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(nextPos.position.x, 0, nextPos.position.z)) < 0.25f)
                    {
                        // On arrival a hired guard goes Idle and an unhired one goes Sleeping; the
                        // tweens close the gap of under 0.25 units and match the post's rotation.
                        State = isHired ? EmakState.Idle : EmakState.Sleeping;
                        LeanTween.move(this.gameObject, nextPos.position, tweenToIdlePosDur).setEaseInOutSine();
                        LeanTween.rotate(this.gameObject, nextPos.rotation.eulerAngles, tweenToIdlePosDur).setEaseInOutSine();
                    }
                }
                else if(targetObject.Count > 0)
                {
                    State = EmakState.RunToBocah;
                }
                break;
        }
    }

    /// <summary>
    /// Every handled state clears ngobrol; Idle and Sleeping both stop the agent with speed 0, and
    /// HitBocah stops it and fires hit.
    /// </summary>
    void ChangeState(EmakState state)
    {
        _state = state;
        switch (state)
        {
            case EmakState.Idle:
                nmAgent.enabled = false;
                anim.SetFloat("speed", 0);
                anim.SetBool("ngobrol", false);
                break;
            case EmakState.RunToBocah:
                nmAgent.enabled = true;
                anim.SetFloat("speed", 1);
                anim.SetBool("ngobrol", false);
                break;
            case EmakState.WalkBack:
                nmAgent.enabled = true;
                anim.SetFloat("speed", 0.5f);
                anim.SetBool("ngobrol", false);
                break;
            case EmakState.HitBocah:
                nmAgent.enabled = false;
                anim.SetTrigger("hit");
                anim.SetBool("ngobrol", false);
                break;
            case EmakState.Sleeping:
                nmAgent.enabled = false;
                anim.SetFloat("speed", 0);
                anim.SetBool("ngobrol", false);
                break;
        }
    }

    /// <summary>
    /// Deals 2 damage through the first target's HantuNPCScript and plays a random clip from
    /// hitAudios; the effect and sound play even without a target.
    /// </summary>
    public void HitBocah()
    {
        Instantiate(hitEffect, hitEffectSpawnPoint.position, hitEffect.transform.rotation);
        if (targetObject.Count > 0)
        {
            targetObject[0].GetComponent<HantuNPCScript>().HealthController.ReduceHealth(2);
        }
        sfx.clip = hitAudios[Random.Range(0, hitAudios.Length)];
        sfx.Play();
    }

    public void FinishHit()
    {
        if (targetObject.Count == 0)
            State = EmakState.WalkBack;
        else
            State = EmakState.RunToBocah;
    }

    /// <summary>
    /// Only Hantu-tagged colliders are taken, only at night and each only once; by day nothing is
    /// added.
    /// </summary>
    public void AddTarget(Collider other)
    {
        if(other.gameObject.CompareTag("Hantu") && SceneInstance<GameManager>.Instance.dayNightManager.IsNight)
        {
            if(!targetObject.Contains(other.transform))
                targetObject.Add(other.transform);
        }
    }

    public void RemoveTarget(Transform target)
    {
        targetObject.Remove(target);

        // A sleeping guard stays asleep when its last target is removed.
        if (targetObject.Count == 0 && State != EmakState.Sleeping)
        {
            State = EmakState.WalkBack;
        }
    }

    public void SetHiredAtStart()
    {
        // Places by day at idlePos and at night at nightIdlePos, as WalkBack does.
        if(SceneInstance<GameManager>.Instance.dayNightManager.IsNight == false)
        {
            transform.position = idlePos.position;
            transform.rotation = idlePos.rotation;
        }
        else
        {
            transform.position = nightIdlePos.position;
            transform.rotation = nightIdlePos.rotation;
        }
        State = EmakState.Idle;
        // isHired is set after Idle is entered, and the next WalkBack then picks the hired posts.
        isHired = true;
    }

    public void DayStarts()
    {
        // Daybreak drops all targets, matching AddTarget, which only takes them at night.
        targetObject.Clear();
        State = EmakState.WalkBack;
    }

    public void NightStarts()
    {
        // Night keeps the list; a hired guard with targets goes from WalkBack straight to chasing,
        // and any other guard heads for nightIdlePos.
        State = EmakState.WalkBack;
    }

    public void SetObjectInHand(bool isActive)
    {
        // Shows or hides sendalModel, which NPCQuestScript drives from quest state.
        sendalModel.SetActive(isActive);
    }
}
