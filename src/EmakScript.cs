/*
 * Runs a hireable NPC as a state machine whose State setter toggles the NavMeshAgent, the animator
 * parameters and the cycle timer. During the day a hired Emak rests at idlePos, then visits each
 * ngobrolPos in turn on a timer and walks back. Whenever a queued Bocah target exists she runs to
 * the first one, hits it, and resumes where the cycle left off. Targets arrive through AddTarget
 * and leave through RemoveTarget. The day and night events reset the cycle, and night sends her to
 * nightIdlePos.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public enum EmakState
{
    NotHired,
    Idle,
    RunToBocah,
    HitBocah,
    WalkBack,
    WalkToNgobrol,
    Ngobrol,
    Sleeping
}
public class EmakScript : MonoBehaviour
{
    /// <summary>
    /// Queue of children to chase. Only index 0 is pursued, and AddTarget keeps entries unique.
    /// </summary>
    List<Transform> targetBocah = new List<Transform>();
    EmakState _state;
    public EmakState State
    {
        get => _state;
        set
        {
            _state = value;

            // Entering Idle, NotHired or Ngobrol restarts the cycle timer. The walking states
            // leave it as Update last set it, which is off after each cycle step.
            if(_state == EmakState.Idle || _state == EmakState.NotHired)
            {
                nmAgent.enabled = false;
                anim.SetFloat("speed", 0);
                anim.SetBool("ngobrol", false);
                isTimerOn = true;
            }
            else if(_state == EmakState.RunToBocah)
            {
                nmAgent.enabled = true;
                anim.SetFloat("speed", 1);
                anim.SetBool("ngobrol", false);
            }
            else if(_state == EmakState.WalkBack || _state == EmakState.WalkToNgobrol)
            {
                nmAgent.enabled = true;
                anim.SetFloat("speed", 0.5f);
                anim.SetBool("ngobrol", false);
            }
            else if(_state == EmakState.HitBocah)
            {
                nmAgent.enabled = false;
                anim.SetTrigger("hit");
                anim.SetBool("ngobrol", false);
            }
            else if (_state == EmakState.Ngobrol)
            {
                nmAgent.enabled = false;
                anim.SetBool("ngobrol", true);
                isTimerOn = true;
            }
        }
    }

    private NavMeshAgent nmAgent;
    private Animator anim;
    private AudioSource sfx;

    /// <summary>
    /// Position in the chat cycle: -1 means the idle spot, and 0 to ngobrolPos.Length - 1 the
    /// current chat spot.
    /// </summary>
    int currNgobrolIdx = -1;
    /// <summary>
    /// Cleared by Update at each cycle step so the timer waits while she walks. The State setter
    /// sets it again on arrival in Idle, NotHired or Ngobrol.
    /// </summary>
    bool isTimerOn = true;


    #region Nangkep bocah
    [Header("Base")]
    public Transform idlePos;
    public float tweenToIdlePosDur;
    public float targetMinDist;


    public Transform nightIdlePos;

    public Transform notHiredPos;
    public float walkSpeed, runSpeed;
    [Header("Effect")]
    public GameObject hitEffect;
    public Transform hitEffectSpawnPoint;
    public AudioClip[] hitAudios;
    #endregion

    #region Ngobrol
    [Header("Ngobrol")]
    public Transform[] ngobrolPos;
    public float diemDiIdleDur;
    public float ngobrolDur;

    private float timer;
    #endregion

    #region Quest
    [Header("Quest")]
    public GameObject sendalModel;

    public bool isHired = false;
    #endregion

    private void Awake()
    {
        nmAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        sfx = GetComponent<AudioSource>();
    }

    private void Start()
    {
        SceneInstance<GameManager>.Instance.dayNightManager.OnDayStartEvent.AddListener(DayStarts);
        SceneInstance<GameManager>.Instance.dayNightManager.OnNightStartEvent.AddListener(NightStarts);

        if (SceneInstance<GameManager>.Instance.dayNightManager.IsNight)
            NightStarts();
        else
            DayStarts();
    }

    private void Update()
    {
        // In NotHired nothing runs here: no timer, no chase, no movement. This lasts until
        // SetHiredAtStart or a day or night handler sets another state.
        if (State != EmakState.NotHired)
        {
            // The timer only advances in daytime, so at night the cycle is frozen.
            if (isTimerOn && !SceneInstance<GameManager>.Instance.dayNightManager.IsNight)
            {
                timer += Time.deltaTime;

                // Example with three ngobrolPos: after diemDiIdleDur at the idle spot the index
                // becomes 0. Each ngobrolDur then moves it to 1, then 2, and finally wraps it to
                // -1, which sends her back to idlePos.
                if(currNgobrolIdx == -1)
                {
                    if(timer >= diemDiIdleDur)
                    {
                        currNgobrolIdx = 0;
                        timer = 0;
                        isTimerOn = false;

                        // If she is chasing when a step fires, only the index changes; after the
                        // chase she heads for the new spot through WalkToNgobrol.
                        if (State == EmakState.Idle)
                        {
                            State = EmakState.WalkToNgobrol;
                        }
                    }
                }
                else if (timer >= ngobrolDur)
                {
                    currNgobrolIdx++;

                    if (currNgobrolIdx == ngobrolPos.Length)
                    {
                        currNgobrolIdx = -1;
                    }

                    timer = 0;
                    isTimerOn = false;

                    if (State == EmakState.Ngobrol)
                    {
                        State = currNgobrolIdx == -1 ? EmakState.WalkBack : EmakState.WalkToNgobrol;
                    }
                }
            }

            if (State == EmakState.Idle || State == EmakState.Ngobrol)
            {
                if (targetBocah.Count > 0)
                {
                    State = EmakState.RunToBocah;
                    return;
                }
            }
            else if (State == EmakState.RunToBocah)
            {
                if(targetBocah.Count > 0)
                {
                    nmAgent.SetDestination(targetBocah[0].position);
                    nmAgent.speed = runSpeed;

                    // Coming within targetMinDist of the first target on the ground plane switches
                    // to HitBocah, which stops the agent and fires the hit trigger.
                    if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(targetBocah[0].position.x, 0, targetBocah[0].position.z)) < targetMinDist)
                    {
                        State = EmakState.HitBocah;
                        return;
                    }
                } else
                {
                    // An emptied queue sends her wherever the cycle index points: the idle spot
                    // for -1, otherwise the current chat spot.
                    State = currNgobrolIdx == -1 ? EmakState.WalkBack : EmakState.WalkToNgobrol;
                    return;
                }
                
            }
            else if (State == EmakState.HitBocah)
            {
                if(targetBocah.Count > 0)
                {
                    // While hitting she only turns toward the target, keeping her own height so
                    // she stays upright.
                    transform.LookAt(new Vector3(targetBocah[0].position.x, transform.position.y, targetBocah[0].position.z));
                } else
                {
                    State = currNgobrolIdx == -1 ? EmakState.WalkBack : EmakState.WalkToNgobrol;
                    return;
                }
            }
            else if (State == EmakState.WalkBack || State == EmakState.WalkToNgobrol)
            {
                // An unhired Emak ignores queued targets and keeps walking to notHiredPos.
                if(targetBocah.Count <= 0 || !isHired)
                {
                    Transform currTarget;

                    if (!SceneInstance<GameManager>.Instance.dayNightManager.IsNight)
                        currTarget = currNgobrolIdx == -1 ? (isHired ? idlePos : notHiredPos) : ngobrolPos[currNgobrolIdx];
                    else
                        currTarget = nightIdlePos;

                    nmAgent.SetDestination(currTarget.position);
                    nmAgent.speed = walkSpeed;

                    // The 0.25 arrival radius is separate from targetMinDist. The new State
                    // disables the agent first, and the tweens then close the remaining gap to the
                    // exact pose over tweenToIdlePosDur.
                    if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(currTarget.position.x, 0, currTarget.position.z)) < 0.25f)
                    {
                        State = currNgobrolIdx == -1 ? (isHired ? EmakState.Idle : EmakState.NotHired) : EmakState.Ngobrol;

                        LeanTween.move(gameObject, currTarget.position, tweenToIdlePosDur).setEaseInOutSine();
                        LeanTween.rotate(gameObject, currTarget.rotation.eulerAngles, tweenToIdlePosDur).setEaseInOutSine();
                        return;
                    }
                } else if(targetBocah.Count > 0)
                {
                    State = EmakState.RunToBocah;
                }
            }
        }
    }

    #region Nangkep bocah
    /// <summary>
    /// Spawns the hit effect, makes the first queued child flee through BocahDipukulKabur and plays
    /// a random clip from hitAudios.
    /// </summary>
    public void HitBocah()
    {
        Instantiate(hitEffect, hitEffectSpawnPoint.position, hitEffect.transform.rotation);
        if(targetBocah.Count > 0)
        {
            targetBocah[0].GetComponent<BocahNPCScript>().BocahDipukulKabur();
        }

        sfx.clip = hitAudios[Random.Range(0, hitAudios.Length)];
        sfx.Play();
    }

    /// <summary>
    /// Ends a hit: with no targets left she walks back, otherwise she runs to the next one.
    /// </summary>
    public void FinishHit()
    {
        if(targetBocah.Count == 0)
        {
            State = EmakState.WalkBack;
        } else
        {
            State = EmakState.RunToBocah;
        }
    }

    public void AddTarget(Transform target)
    {
        if (!targetBocah.Contains(target))
        {
            targetBocah.Add(target);
        }
    }

    /// <summary>
    /// When the last target is removed, a hired Emak heads back; NotHired is left untouched.
    /// </summary>
    public void RemoveTarget(Transform target)
    {
        targetBocah.Remove(target);

        if(targetBocah.Count == 0)
        {
            if (State != EmakState.NotHired)
                State = EmakState.WalkBack;
        }
    }
    #endregion


    /// <summary>
    /// Places her directly at the day or night idle pose and starts her in Idle, so the cycle timer
    /// begins counting at once.
    /// </summary>
    public void SetHiredAtStart()
    {
        if(!SceneInstance<GameManager>.Instance.dayNightManager.IsNight)
        {
            transform.position = idlePos.position;
            transform.rotation = idlePos.rotation;
        } else
        {
            transform.position = nightIdlePos.position;
            transform.rotation = nightIdlePos.rotation;
        }

        State = EmakState.Idle;
        isHired = true;
    }

    /// <summary>
    /// Resets the chat cycle and walks her back to idlePos, or to notHiredPos when unhired. The
    /// timer restarts on arrival through the State setter.
    /// </summary>
    public void DayStarts()
    {
        currNgobrolIdx = -1;
        isTimerOn = false;
        timer = 0;
        State = EmakState.WalkBack;
    }

    public void NightStarts()
    {
        // Clearing the queue at night stops chases that were already under way; the chat cycle
        // ends too, so she rests at her night spot.
        currNgobrolIdx = -1;
        targetBocah.Clear();
        State = EmakState.WalkBack;
    }

    public void SetSendal(bool isActive)
    {
        sendalModel.SetActive(isActive);
    }
}
