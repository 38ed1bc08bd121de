/*
 * Runs a paid guard that chases objects registered as targets, hits them and walks back to its
 * post. While timerPay is positive, Update drives a state machine and counts the timer down. Once
 * it reaches zero the guard returns to idlePos, turns Unpaid and shows canvasReaction until
 * PaySatpam adds time. Assigning State goes through ChangeState, which switches the NavMeshAgent
 * and sets animator values. HitBomber and FinishHit end a hit, and SetTarget and RemoveTarget
 * maintain the target list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class SatpamScript : MonoBehaviour
{
    private SatpamState _state;
    /// <summary>
    /// Every assignment, including one to the current state, reruns ChangeState, so setting
    /// HitBomber again fires the hit trigger again.
    /// </summary>
    public SatpamState State { get => _state; set => ChangeState(value); }

    private NavMeshAgent nmAgent;
    private Animator anim;
    private AudioSource sfx;
    public Transform idlePos;
    public float tweenToIdlePosDur;

    public float targetMinDist;
    public float walkSpeed;
    public float runSpeed;

    /// <summary>
    /// Targets are kept in arrival order; only the first is chased and hit, and SetTarget ignores
    /// duplicates.
    /// </summary>
    private List<Transform> targetBomber = new List<Transform>();

    [Header("Effect")]
    public GameObject hitEffect;
    public Transform hitEffectSpawnPoint;

    [Header("Gaji")]
    public float timerPay;

    public GameObject canvasReaction;

    public bool isMainMenu;

    [Header("Quest")]
    public GameObject pentunganModel;

    private void Awake()
    {
        nmAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        sfx = GetComponent<AudioSource>();
        // In the main menu the guard starts Idle, and since timerPay is never decreased there, it
        // stays in the paid branch whenever timerPay starts positive.
        if (isMainMenu)
            State = SatpamState.Idle;
        canvasReaction.SetActive(false);
    }

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Sleeping or not hired halts everything, including the pay timer.
        if (State == SatpamState.Sleeping || State == SatpamState.NotHired)
            return;

        if(timerPay > 0)
        {
            if(!isMainMenu && State != SatpamState.Sleeping)
                timerPay -= Time.deltaTime;

            switch (State)
            {
                case SatpamState.Idle:
                    if (targetBomber.Count > 0)
                    {
                        State = SatpamState.RunToBomber;
                    }
                    break;
                case SatpamState.RunToBomber:
                    if (targetBomber.Count > 0)
                    {
                        nmAgent.SetDestination(targetBomber[0].position);
                        nmAgent.speed = runSpeed;
                        // Distance is measured on the ground plane with heights dropped: a guard
                        // at (0, 5, 0) and a target at (3, 0, 4) are 5 apart, and that is compared
                        // with targetMinDist.
                        if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(targetBomber[0].position.x, 0, targetBomber[0].position.z)) < targetMinDist)
                        {
                            State = SatpamState.HitBomber;
                        }
                    }
                    else
                    {
                        State = SatpamState.WalkBack;
                    }
                    break;
                // While hitting, the agent is off and the guard only turns toward the target; it
                // leaves this state through FinishHit or when the list empties.
                case SatpamState.HitBomber:
                    if (targetBomber.Count > 0)
                    {
                        transform.LookAt(new Vector3(targetBomber[0].position.x, transform.position.y, targetBomber[0].position.z));
                    }
                    else
                    {
                        State = SatpamState.WalkBack;
                    }
                    break;
                case SatpamState.WalkBack:
                    if (targetBomber.Count <= 0)
                    {
                        nmAgent.SetDestination(idlePos.position);
                        nmAgent.speed = walkSpeed;
                        // The agent only gets within 0.25 units; on arrival Idle switches the
                        // agent off, and the tweens close the remaining gap and match idlePos's
                        // rotation.
                        if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(idlePos.position.x, 0, idlePos.position.z)) < 0.25f)
                        {
                            State = SatpamState.Idle;
                            LeanTween.move(this.gameObject, idlePos.position, tweenToIdlePosDur).setEaseInOutSine();
                            LeanTween.rotate(this.gameObject, idlePos.rotation.eulerAngles, tweenToIdlePosDur).setEaseInOutSine();
                        }
                    }
                    else if (targetBomber.Count > 0)
                    {
                        State = SatpamState.RunToBomber;
                    }
                    break;
            }
        }else if(timerPay <= 0)
        {
            // An active guard walks back and becomes Unpaid on reaching idlePos, and an Idle guard
            // becomes Unpaid at once. Targets are not chased here; they stay listed until the
            // guard is paid or they are removed.
            if(State == SatpamState.RunToBomber || State == SatpamState.HitBomber || State == SatpamState.WalkBack)
            {
                nmAgent.SetDestination(idlePos.position);
                nmAgent.speed = walkSpeed;
                if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(idlePos.position.x, 0, idlePos.position.z)) < 0.25f)
                {
                    State = SatpamState.Unpaid;
                    LeanTween.move(this.gameObject, idlePos.position, tweenToIdlePosDur).setEaseInOutSine();
                    LeanTween.rotate(this.gameObject, idlePos.rotation.eulerAngles, tweenToIdlePosDur).setEaseInOutSine();
                }
            }else if(State == SatpamState.Idle)
            {
                State = SatpamState.Unpaid;
            }
            canvasReaction.SetActive(true);
        }
    }

    /// <summary>
    /// Idle, Unpaid and Sleeping all stop the agent and set speed to 0; NotHired has no case, so
    /// only _state changes and the agent and animator keep their settings.
    /// </summary>
    void ChangeState(SatpamState state)
    {
        _state = state;
        switch (state)
        {
            case SatpamState.Idle:
                nmAgent.enabled = false;
                anim.SetFloat("speed", 0);
                break;
            case SatpamState.RunToBomber:
                nmAgent.enabled = true;
                anim.SetFloat("speed", 1);
                break;
            case SatpamState.WalkBack:
                nmAgent.enabled = true;
                anim.SetFloat("speed", 0.5f);
                break;
            case SatpamState.HitBomber:
                nmAgent.enabled = false;
                anim.SetTrigger("hit");
                break;
            case SatpamState.Unpaid:
                nmAgent.enabled = false;
                anim.SetFloat("speed", 0);
                break;
            case SatpamState.Sleeping:
                nmAgent.enabled = false;
                anim.SetFloat("speed", 0);
                break;
        }
    }

    /// <summary>
    /// Deals 100 damage to the first target's HealthController, which that target must carry; the
    /// effect and sound play even with no target.
    /// </summary>
    public void HitBomber()
    {
        Instantiate(hitEffect, hitEffectSpawnPoint.position, hitEffect.transform.rotation);
        if(targetBomber.Count > 0)
        {
            targetBomber[0].GetComponent<HealthController>().ReduceHealth(100);
        }
        sfx.Play();
    }

    /// <summary>
    /// Ends a hit: the guard walks back when no target remains and otherwise runs to the next one.
    /// </summary>
    public void FinishHit()
    {
        if (targetBomber.Count == 0)
            State = SatpamState.WalkBack;
        else
            State = SatpamState.RunToBomber;
    }

    public void SetTarget(Transform target)
    {
        if(!targetBomber.Contains(target))
            targetBomber.Add(target);
    }

    public void RemoveTarget(Transform target)
    {
        targetBomber.Remove(target);

        // Unpaid, Sleeping and NotHired keep their state so removing a target does not wake the guard.
        if(targetBomber.Count == 0 && State != SatpamState.Unpaid && State != SatpamState.Sleeping && State != SatpamState.NotHired)
        {
            State = SatpamState.WalkBack;
        }
    }

    public void PaySatpam(float addDurSec)
    {
        // The timer is extended rather than reset, so a value already below zero is made up first:
        // -0.5 plus 30 leaves 29.5 seconds.
        timerPay += addDurSec;
        // Only Unpaid returns to Idle; a guard in mid-chase keeps its state.
        if (State == SatpamState.Unpaid)
            State = SatpamState.Idle;

        canvasReaction.SetActive(false);
    }

    public void SetHiredAtStart()
    {
        // Snaps to the post and leaves NotHired by entering Idle.
        transform.position = idlePos.position;
        transform.rotation = idlePos.rotation;
        State = SatpamState.Idle;
    }

    public void SetPentungan(bool isActive)
    {
        pentunganModel.SetActive(isActive);
    }
}
