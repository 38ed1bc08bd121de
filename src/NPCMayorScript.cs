/*
 * Moves an NPC to a given transform on the NavMesh and parks it there, with an optional timed
 * speech bubble. MoveToTarget stores the destination, hides the quest interaction and switches to
 * WalkBack. Update then steers the NPC each frame until it is within 0.25 units horizontally,
 * switches to Idle, tweens the last stretch and, if asked, restores the interaction. The State
 * setter switches the NavMeshAgent and the walk animation, so state changes must go through it.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class NPCMayorScript : MonoBehaviour
{

    SatpamState _state;
    /// <summary>
    /// Only Idle and WalkBack change the agent and the animation; assigning any other value just
    /// stores it.
    /// </summary>
    public SatpamState State
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            if (_state == SatpamState.Idle)
            {
                nmAgent.enabled = false;
                anim.SetFloat("speed", 0);
            }
            else if (_state == SatpamState.WalkBack)
            {
                nmAgent.enabled = true;
                anim.SetFloat("speed", 0.5f);
            }
        }
    }

    NavMeshAgent nmAgent;
    Animator anim;
    AudioSource sfx;

    /// <summary>
    /// Destination set by MoveToTarget and read by Update while walking, so it must be assigned
    /// before State becomes WalkBack.
    /// </summary>
    Transform idlePos;
    public float tweenToIdlePosDur;
    public float targetMinDist;

    public NPCQuestScript questScript;

    public GameObject dialogueCanvas;
    public TextMeshProUGUILanguage dialogueText;
    bool reactivateInteractionTrigger;

    void Awake()
    {
        nmAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        sfx = GetComponent<AudioSource>();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (State == SatpamState.WalkBack)
        {
            nmAgent.SetDestination(idlePos.position);
            // Heights are zeroed so only the XZ gap counts. The Idle setter disables the agent
            // before the tweens start, so the agent and the tweens don't both move the transform.
            if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(idlePos.position.x, 0, idlePos.position.z)) < 0.25f)
            {
                State = SatpamState.Idle;
                LeanTween.move(gameObject, idlePos.position, tweenToIdlePosDur).setEaseInOutSine();
                LeanTween.rotate(gameObject, idlePos.rotation.eulerAngles, tweenToIdlePosDur).setEaseInOutSine();
                if (reactivateInteractionTrigger) {
                    questScript.interactionTrigger.SetActive(true);
                    questScript.SetQuestCanvas(true);
                }
            }
        }
    }

    public void MoveToTarget(Transform target, string[] text = null, float textDur = 3, bool reactivateInteractionTrigger = true)
    {
        idlePos = target;
        State = SatpamState.WalkBack;
        questScript.interactionTrigger.SetActive(false);
        questScript.SetQuestCanvas(false);
        // If the player is currently pointed at this NPC's trigger, that reference is cleared,
        // since the trigger has just been hidden.
        if (questScript.interactionTrigger.GetComponent<ITriggerEvent>() == SceneInstance<GameManager>.Instance.playerInteractScript.CurrentTriggerEvent)
        {
            SceneInstance<GameManager>.Instance.playerInteractScript.ClearTriggerEvent();
        }
        this.reactivateInteractionTrigger = reactivateInteractionTrigger;
        if (text != null) {
            dialogueCanvas.SetActive(true);
            SetDialogueText(text);
            // The delayed call is keyed to the canvas object and hides the bubble after textDur
            // seconds, 3 by default.
            LeanTween.delayedCall(dialogueCanvas, textDur, () =>
            {
                dialogueCanvas.SetActive(false);
            });
        }
        
    }

    public void SetDialogueText(string[] dialogues)
    {
        dialogueText.stringText = dialogues;
        dialogueText.UpdateCurrentLanguage();
    }
}
