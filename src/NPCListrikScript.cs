/*
 * Runs an NPC through the SatpamState values NotHired, Idle, Unpaid and WalkBack, together with a
 * pay timer. The State setter switches the NavMeshAgent and the animator parameters, and entering
 * Idle sets GameManager's IsMatiLampu to false. While hired, Update walks a WalkBack NPC to
 * idlePos and counts timerPay down. When the timer runs out during Idle, the state becomes Unpaid
 * and the reaction canvas appears. PayListrik adds time and returns Unpaid to Idle, and
 * SetHiredAtStart places the NPC at idlePos in Idle.
 */
using UnityEngine;
using UnityEngine.AI;

public class NPCListrikScript : MonoBehaviour
{
    SatpamState _state;
    public SatpamState State
    {
        get => _state;
        set
        {
            _state = value;
            if (_state == SatpamState.Idle)
            {
                nmAgent.enabled = false;

                anim.SetFloat("speed", 0);
                anim.SetBool("fixing", true);

                // Every entry to Idle clears IsMatiLampu, including the re-entry from Unpaid after
                // PayListrik.
                if (SceneInstance<GameManager>.Instance.IsMatiLampu)
                    SceneInstance<GameManager>.Instance.IsMatiLampu = false;
            }
            else if (_state == SatpamState.NotHired || _state == SatpamState.Unpaid)
            {
                nmAgent.enabled = false;

                anim.SetFloat("speed", 0);
                anim.SetBool("fixing", false);
            }
            else if (_state == SatpamState.WalkBack)
            {
                nmAgent.enabled = true;

                anim.SetFloat("speed", .5f);
                anim.SetBool("fixing", false);
            }
        }


    }
    NavMeshAgent nmAgent;
    Animator anim;
    public Transform idlePos;
    public float tweenToIdlePosDur;
    public float targetMinDist;
    public float timerPay;
    public GameObject canvasReactionGaji;

    [Header("Quest")]
    public GameObject toolboxModel;

    private void Awake()
    {
        // The components are fetched in Awake before State is set, because the setter uses nmAgent
        // and anim.
        nmAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();

        State = SatpamState.NotHired;

        canvasReactionGaji.SetActive(false);

    }
    void Start()
    {

    }

    void Update()
    {
        if (State != SatpamState.NotHired)
        {
            if (State == SatpamState.WalkBack)
            {
                nmAgent.SetDestination(idlePos.position);

                // Arrival uses a fixed 0.25 distance on the XZ plane, then tweens the position and
                // rotation onto idlePos.
                if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(idlePos.position.x, 0, idlePos.position.z)) < 0.25f)
                {
                    State = SatpamState.Idle;

                    LeanTween.move(gameObject, idlePos.position, tweenToIdlePosDur).setEaseInOutSine();
                    LeanTween.rotate(gameObject, idlePos.rotation.eulerAngles, tweenToIdlePosDur).setEaseInOutSine();
                }
            }

            // The timer runs down in every hired state, but only Idle turns into Unpaid: a
            // timerPay of 10 gives about 10 s before the canvas appears.
            if (timerPay > 0)
            {
                timerPay -= Time.deltaTime;
            }
            else if (timerPay <= 0 && State == SatpamState.Idle)
            {
                State = SatpamState.Unpaid;
                canvasReactionGaji.SetActive(true);
            }
        }
    }

    public void SetHiredAtStart()
    {
        transform.position = idlePos.position;
        transform.rotation = idlePos.rotation;
        State = SatpamState.Idle;
    }

    public void PayListrik(float addDurSec)
    {
        // A payment adds to whatever is left, which can already be slightly negative: paying 30 at
        // −0.02 leaves 29.98.
        timerPay += addDurSec;

        if (State == SatpamState.Unpaid)
            State = SatpamState.Idle;

        canvasReactionGaji.SetActive(false);
    }

    public void SetToolbox(bool isActive)
    {
        toolboxModel.SetActive(isActive);
    }

}
