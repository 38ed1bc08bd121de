/*
 * Runs the police officer NPC that walks the player off after an arrest.
 * PoliceSystemManager.Ketangkep places it at policeStartPos and calls SetTarget. The State setter
 * keeps the NavMeshAgent and the animator's speed in step. Update walks it to the target, takes
 * the fine, marks the player as jailed in the save data and, after popUpDur seconds, calls
 * MasukPenjara.
 */
using UnityEngine;
using UnityEngine.AI;

public class PoliceNPCScript : MonoBehaviour
{
    //FSM
    private SatpamState _state;
    public SatpamState State
    {
        get => _state;
        set
        {
            _state = value;

            // Idle turns the agent off, so the LeanTween moves that follow set the pose on their
            // own. Any other state leaves agent and animator as they were.
            if (_state == SatpamState.Idle)
            {
                nmAgent.enabled = false;
                anim.SetFloat("speed", 0);
            }
            else if (_state == SatpamState.WalkBack)
            {
                nmAgent.enabled = true;
                anim.SetFloat("speed", 1);
            }
        }
    }

    NavMeshAgent nmAgent;
    Animator anim;
    AudioSource sfx;

    Transform idlePos;
    public float tweenToIdlePosDur;

    public float targetMinDist;

    public GameObject dialogueCanvas;
    public TextMeshProUGUILanguage dialogueText;
    public float popUpDur = 5f;

    private void Awake()
    {
        nmAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        sfx = GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        switch (State)
        {
            case SatpamState.WalkBack:
                nmAgent.SetDestination(idlePos.position);
                // Distance is measured on the XZ plane, so a height difference to the target
                // doesn't stop arrival; 0.25 units counts as arrived.
                if (Vector3.Distance(new Vector3(transform.position.x, 0f, transform.position.z),
                    new Vector3(idlePos.position.x, 0f, idlePos.position.z)) <
                    0.25f)
                {
                    // Switching to Idle stops this case from running again, so the fine and the
                    // delayed jail happen once per SetTarget.
                    State = SatpamState.Idle;
                    LeanTween.move(gameObject, idlePos.position, tweenToIdlePosDur).setEaseInOutSine();
                    LeanTween.rotate(gameObject, idlePos.rotation.eulerAngles, tweenToIdlePosDur).setEaseInOutSine();

                    float money = 0;

                    // Example: Money 200,000,000 in category 1 with payPolicePercentCat1 at 5
                    // gives 10,000,000. In category 0 money stays 0 and nothing is taken.
                    if (SceneInstance<GameManager>.Instance.policeManager.CheckCategory() == 1)
                    {
                        money = SceneInstance<GameManager>.Instance.Money *
                            SceneInstance<GameManager>.Instance.policeManager.payPolicePercentCat1 / 100;
                    }
                    else if (SceneInstance<GameManager>.Instance.policeManager.CheckCategory() == 2)
                    {
                        money = SceneInstance<GameManager>.Instance.Money *
                            SceneInstance<GameManager>.Instance.policeManager.payPolicePercentCat2 / 100;
                    }

                    string moneyString = TextFormat.CurrencyDigit(money);

                    dialogueText.stringText = new string[] { "I'll take Lp" + moneyString + " off your money", "Duit lu gw ambil Lp" + moneyString };
                    dialogueCanvas.SetActive(true);
                    SceneInstance<GameManager>.Instance.Money -= money;

                    // Both flags are written before the delayed MasukPenjara, so a reload in
                    // between sends the player straight to jail through PoliceSystemManager.Start.
                    SaveLoadDataManager.Instance.PlayerSaveData.IsPoliceCaught = false;
                    SaveLoadDataManager.Instance.PlayerSaveData.IsInJail = true;

                    LeanTween.delayedCall(popUpDur, () =>
                    {
                        SceneInstance<GameManager>.Instance.policeManager.MasukPenjara();
                    });
                }
                break;
        }
    }

    public void SetTarget(Transform target)
    {
        // idlePos is set before the state, so the first WalkBack Update already has a destination.
        idlePos = target;
        State = SatpamState.WalkBack;
        dialogueCanvas.SetActive(false);
    }
}
