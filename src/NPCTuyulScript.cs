/*
 * Moves an NPC with a NavMeshAgent through a small state machine. SetTarget stores a target and an
 * exit transform and starts the walk. Update walks to the target, tweens into its pose, waits
 * tuyulNyolongAnimDur, removes a percentage of GameManager money, then walks to the exit and
 * destroys the object. Hit returns the taken amount at most once and sends the NPC to the exit.
 * Each State assignment also switches the agent, animator parameters and sound.
 */
using UnityEngine;
using UnityEngine.AI;

public class NPCTuyulScript : MonoBehaviour
{
    private TeknisiInternetState _state;
    public TeknisiInternetState State
    {
        get
        {
            return _state;
        }
        set
        {
            // The side effects below use the components cached in Awake, so State must not be set
            // before Awake runs.
            _state = value;

            if (_state == TeknisiInternetState.Fixing)
            {
                // Resetting here makes the wait in Update start from zero each time Fixing is
                // entered.
                timer = 0;
                // The agent is disabled so it does not override the position and rotation tweens
                // started in Update.
                nmAgent.enabled = false;
                anim.SetBool("nyolong", true);

                sfx.clip = nyolongSound;
                sfx.Play();
            }
            else
            {
                anim.SetBool("nyolong", false);
            }

            if(_state == TeknisiInternetState.Idle)
            {
                nmAgent.enabled = false;
                anim.SetFloat("speed", 0);
            }
            else if(_state == TeknisiInternetState.WalkToRouter)
            {
                nmAgent.enabled = true;
                anim.SetFloat("speed", .5f);
            }
            else if(_state == TeknisiInternetState.Exit)
            {
                nmAgent.enabled = true;
                // Only the exit walk sets a speed. The walk to the target uses whatever speed the
                // agent already has.
                nmAgent.speed = exitSpeed;
                anim.SetFloat("speed", 1);
            }
        }
    }

    NavMeshAgent nmAgent;
    Animator anim;
    AudioSource sfx;

    Transform nyolongPos;

    public float targetMinDist;

    public float tweenToPosDur;
    
    Transform exitPos;
    public float exitSpeed;

    float timer;

    /// <summary>
    /// This stays 0 until the theft completes, so a hit on the way in refunds nothing.
    /// </summary>
    float moneyDicolong;

    bool hasHit;

    public AudioClip nyolongSound;
    public AudioClip dipukulSound;

    private void Awake()
    {
        nmAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        sfx = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if(State == TeknisiInternetState.WalkToRouter)
        {
            nmAgent.SetDestination(nyolongPos.position);
            
            // Positions are compared with y set to 0, so height is ignored: at (0,2,0) against a
            // target at (3,0,4) the distance is 5.
            if(Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(nyolongPos.position.x, 0, nyolongPos.position.z)) < targetMinDist)
            {
                State = TeknisiInternetState.Fixing;
                LeanTween.move(gameObject, nyolongPos.position, tweenToPosDur).setEaseInOutSine();
                LeanTween.rotate(gameObject, nyolongPos.rotation.eulerAngles, tweenToPosDur).setEaseInOutSine();
            }
        }
        else if(State == TeknisiInternetState.Fixing)
        {
            timer += Time.deltaTime;

            if(timer >= SceneInstance<GameManager>.Instance.npcManager.tuyulNyolongAnimDur)
            {
                // This takes a percentage of current money: 1000 at 10 percent gives 100, which is
                // kept for a refund in Hit.
                moneyDicolong = SceneInstance<GameManager>.Instance.Money * SceneInstance<GameManager>.Instance.npcManager.tuyulNyolongAmountPercent / 100f;
                SceneInstance<GameManager>.Instance.Money -= moneyDicolong;

                State = TeknisiInternetState.Exit;
            }
        }
        else if(State == TeknisiInternetState.Exit)
        {
            nmAgent.SetDestination(exitPos.position);
            
            if(Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(exitPos.position.x, 0, exitPos.position.z)) < targetMinDist)
            {
                Destroy(gameObject);
            }
        }
    }
    
    public void SetTarget(Transform target, Transform exitTarget)
    {
        nyolongPos = target;
        exitPos = exitTarget;
        State = TeknisiInternetState.WalkToRouter;
    }
    
    public void Hit()
    {
        // The flag limits the refund and state change to the first hit. Later hits only replay the
        // hit sound.
        if(!hasHit)
        {
            hasHit = true;

            if(moneyDicolong > 0)
            {
                SceneInstance<GameManager>.Instance.Money += moneyDicolong;

                string curr = TextFormat.CurrencyDigit(moneyDicolong);
                string[] moneyBackText = { "You got your money back! Lp" + curr, "Duitmu kembali " + curr };
                Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(moneyBackText);
                Singleton<AudioManager>.Instance.PlayAudio("cash");
            }

            State = TeknisiInternetState.Exit;
        }

        sfx.clip = dipukulSound;
        sfx.Play();
    }
}
