/*
 * Drives one quest-giving NPC through its quest chain using QuestManager. At Start it finds the
 * chain's ongoing quest from the chain's first quest ID and sets up the interaction trigger and
 * canvas. It hands state to StoryManager for the Story type and shows or hides the NPC's held item
 * through GameManager. InteractQuestNPC then starts, claims and advances quests, RefreshCurrQuest
 * re-reads the ongoing quest, and OnTriggerEnter counts delivered items as progress. _currentQuest
 * holds the quest being offered and is shared by all of these.
 */
using UnityEngine;

public class NPCQuestScript : MonoBehaviour
{
    [SerializeField] private bool _isSetUnlockNPC = true;
    [SerializeField] private QuestNPC _currentQuest;
    public QuestNPCType NPC_Type;
    public GameObject interactionTrigger;
    public NPCQuestCanvasScript canvas;

    /// <summary>
    /// First quest ID of this NPC's chain, set by the switch in Start; it stays null for a type
    /// with no case there.
    /// </summary>
    string quest1ID;
    // Start is called before the first frame update
    void Start()
    {
        switch (NPC_Type)
        {
            case QuestNPCType.Satpam:
                quest1ID = "Satpam1";
                break;
            case QuestNPCType.Listrik:
                quest1ID = "Listrik1";
                break;
            case QuestNPCType.Emak:
                quest1ID = "Emak1";
                break;
            case QuestNPCType.Story:
                quest1ID = "Chapter1-1";
                break;
            case QuestNPCType.Shaman:
                quest1ID = "Shaman1";
                break;
        }

        // A null result is handled as the chain having no ongoing quest, and the else branch
        // switches the NPC's quest UI off.
        var currqd = Singleton<QuestManager>.Instance.GetQuestDataOngoingProgress(quest1ID);
        bool isSetNPCToTrue = false;
        if (currqd != null)
        {
            _currentQuest = Singleton<QuestManager>.Instance.GetQuestNPC(currqd.QuestID);
            // A started quest shows progress on the canvas and an unstarted one shows as
            // available; in both cases a non-Story NPC's trigger is enabled, while the Story
            // type's trigger is left as it is.
            if (Singleton<QuestManager>.Instance.IsQuestStarted(currqd.QuestID))
            {
                if (NPC_Type != QuestNPCType.Story)
                    interactionTrigger.SetActive(true);
                canvas.SetQuestOnProgress(currqd.QuestID);
            }
            else
            {
                if (NPC_Type != QuestNPCType.Story)
                    interactionTrigger.SetActive(true);
                canvas.SetQuestAvailable();
            }

            // The item flag is raised only for a complete quest with no next quest ID; a complete
            // quest that has a successor leaves it false.
            if (Singleton<QuestManager>.Instance.IsQuestComplete(currqd.QuestID))
            {
                if(string.IsNullOrEmpty(Singleton<QuestManager>.Instance.GetQuestNext(currqd.QuestID)))
                {
                    isSetNPCToTrue = true;
                }
            }

            if (NPC_Type == QuestNPCType.Story)
            {
                SceneInstance<StoryManager>.Instance.SetInitialStates(currqd.QuestID, Singleton<QuestManager>.Instance.IsQuestStarted(currqd.QuestID), Singleton<QuestManager>.Instance.IsQuestComplete(currqd.QuestID));

            }
        }
        else
        {
            _currentQuest = null;
            interactionTrigger.SetActive(false);
            canvas.gameObject.SetActive(false);
            // Start calls SetNPCUnlock here, whereas finishing the chain in InteractQuestNPC calls
            // UnlockNPC.
            if(_isSetUnlockNPC)
                SceneInstance<GameManager>.Instance.SetNPCUnlock(NPC_Type);
            // With no ongoing quest, the switch below shows the NPC's held item.
            isSetNPCToTrue = true;
            if (NPC_Type == QuestNPCType.Story)
            {
                SceneInstance<StoryManager>.Instance.SetInitialStates(null, false, false);
            }
        }

        // Applies the flag to the matching NPC script's held item; Story has no case, so its flag
        // is unused. For example, a Satpam whose chain has no ongoing quest gets
        // SetPentungan(true), while one on an unfinished quest gets SetPentungan(false).
        switch (NPC_Type)
        {
            case QuestNPCType.Satpam:
                SceneInstance<GameManager>.Instance.SatpamScript.SetPentungan(isSetNPCToTrue);
                break;
            case QuestNPCType.Listrik:
                SceneInstance<GameManager>.Instance.TukangListrikScript.SetToolbox(isSetNPCToTrue);
                break;
            case QuestNPCType.Emak:
                SceneInstance<GameManager>.Instance.emakScript.SetSendal(isSetNPCToTrue);
                break;
            case QuestNPCType.Shaman:
                SceneInstance<GameManager>.Instance.ShamanScript.SetObjectInHand(isSetNPCToTrue);
                break;
        }
    }

    /// <summary>
    /// Unlike Start, the trigger is always enabled, Story type included. A chain with no quest left
    /// has its trigger and canvas switched off, as in Start.
    /// </summary>
    public void RefreshCurrQuest(string questID = "Chapter1-1")
    {
        var currqd = Singleton<QuestManager>.Instance.GetQuestDataOngoingProgress(questID);
        if (currqd == null)
        {
            _currentQuest = null;
            interactionTrigger.SetActive(false);
            canvas.gameObject.SetActive(false);
            return;
        }
        _currentQuest = Singleton<QuestManager>.Instance.GetQuestNPC(currqd.QuestID);
        if (Singleton<QuestManager>.Instance.IsQuestStarted(currqd.QuestID))
        {
            interactionTrigger.SetActive(true);
            canvas.SetQuestOnProgress(currqd.QuestID);
        }
        else
        {
            interactionTrigger.SetActive(true);
            canvas.SetQuestAvailable();
        }
    }

    /// <summary>
    /// Reads _currentQuest.QuestID, so _currentQuest must be set; it is null when Start or
    /// RefreshCurrQuest found no ongoing quest. An unstarted quest is started, a complete one is
    /// claimed, and a started but incomplete one is left alone.
    /// </summary>
    public void InteractQuestNPC()
    {
        if (!Singleton<QuestManager>.Instance.IsQuestStarted(_currentQuest.QuestID))
        {
            Singleton<QuestManager>.Instance.StartQuest(_currentQuest.QuestID);
            canvas.SetQuestOnProgress(_currentQuest.QuestID);
            if (NPC_Type == QuestNPCType.Story)
                SceneInstance<StoryManager>.Instance.StartStartingCutscene(_currentQuest.QuestID);
        }
        else if (Singleton<QuestManager>.Instance.IsQuestComplete(_currentQuest.QuestID))
        {
            // For the Story type, the ending cutscene starts before the quest is claimed.
            if (NPC_Type == QuestNPCType.Story)
                SceneInstance<StoryManager>.Instance.StartEndingCutscene(_currentQuest.QuestID);
            Singleton<QuestManager>.Instance.ClaimCompletedQuest(_currentQuest.QuestID);

            // A successor becomes _currentQuest and is only offered as available; the next
            // interaction starts it.
            if (!string.IsNullOrEmpty(_currentQuest.NextQuestID))
            {
                _currentQuest = Singleton<QuestManager>.Instance.GetQuestNPC(_currentQuest.NextQuestID);
                canvas.SetQuestAvailable();
            }
            else
            {
                // For the last quest of the chain, the canvas and trigger are switched off and the
                // trigger's OnTriggerEnterNPCQuest is disabled.
                canvas.gameObject.SetActive(false);
                interactionTrigger.SetActive(false);
                interactionTrigger.GetComponent<OnTriggerEnterNPCQuest>().Disable();

                if (_isSetUnlockNPC)
                    SceneInstance<GameManager>.Instance.UnlockNPC(NPC_Type);
            }
        }
    }

    /// <summary>
    /// Counts an item brought into this NPC's trigger as delivery progress. Each NPC type accepts
    /// particular EntityEnum values, and only while the matching quest is started and not complete.
    /// An accepted item adds 1 progress and is destroyed, and for non-Story types the NPC's held
    /// item is shown. Anything else is left untouched.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // GetComponentInParent also searches the collider's own object, so a flag on the collider
        // or on any parent counts.
        var entityFlag = other.GetComponentInParent<EntityEnumFlag>();

        if (entityFlag)
        {
            if (NPC_Type == QuestNPCType.Listrik)
            {
                if (entityFlag.EntityEnum == EntityEnum.Toolbox)
                {
                    // For example, a Toolbox entering while Listrik2 is started and incomplete
                    // adds 1 to Listrik2, shows the toolbox and destroys the delivered object;
                    // before Listrik2 starts or after it completes, the toolbox stays. These IDs
                    // are written here apart from the first-quest IDs in Start, so renaming a
                    // chain's quests means updating both places.
                    if (Singleton<QuestManager>.Instance.IsQuestStarted("Listrik2") && !Singleton<QuestManager>.Instance.IsQuestComplete("Listrik2"))
                    {
                        Singleton<QuestManager>.Instance.AddQuestProgress("Listrik2", 1);
                        SceneInstance<GameManager>.Instance.TukangListrikScript.SetToolbox(true);
                        Destroy(entityFlag.gameObject);
                        return;
                    }
                }

            }
            else if (NPC_Type == QuestNPCType.Satpam)
            {
                if (entityFlag.EntityEnum == EntityEnum.Pentungan)
                {
                    if (Singleton<QuestManager>.Instance.IsQuestStarted("Satpam2") && !Singleton<QuestManager>.Instance.IsQuestComplete("Satpam2"))
                    {
                        Singleton<QuestManager>.Instance.AddQuestProgress("Satpam2", 1);
                        SceneInstance<GameManager>.Instance.SatpamScript.SetPentungan(true);
                        Destroy(entityFlag.gameObject);
                        return;
                    }
                }
            }
            else if (NPC_Type == QuestNPCType.Emak)
            {
                if (entityFlag.EntityEnum == EntityEnum.Sendal)
                {
                    if (Singleton<QuestManager>.Instance.IsQuestStarted("Emak2") && !Singleton<QuestManager>.Instance.IsQuestComplete("Emak2"))
                    {
                        Singleton<QuestManager>.Instance.AddQuestProgress("Emak2", 1);
                        SceneInstance<GameManager>.Instance.emakScript.SetSendal(true);
                        Destroy(entityFlag.gameObject);
                        return;
                    }
                }
            }
            else if (NPC_Type == QuestNPCType.Story)
            {
                // Story accepts three items, each tied to its own chapter quest, and shows no held
                // item for them.
                if (entityFlag.EntityEnum == EntityEnum.Mangkok)
                {
                    if (Singleton<QuestManager>.Instance.IsQuestStarted("Chapter1-2") && !Singleton<QuestManager>.Instance.IsQuestComplete("Chapter1-2"))
                    {
                        Singleton<QuestManager>.Instance.AddQuestProgress("Chapter1-2", 1);
                        Destroy(entityFlag.gameObject);
                        return;
                    }
                }else if(entityFlag.EntityEnum == EntityEnum.BlackMarket)
                {
                    if (Singleton<QuestManager>.Instance.IsQuestStarted("Chapter1-5") && !Singleton<QuestManager>.Instance.IsQuestComplete("Chapter1-5"))
                    {
                        Singleton<QuestManager>.Instance.AddQuestProgress("Chapter1-5", 1);
                        Destroy(entityFlag.gameObject);
                        return;
                    }
                }else if(entityFlag.EntityEnum == EntityEnum.Kamera)
                {
                    if (Singleton<QuestManager>.Instance.IsQuestStarted("Chapter1-9") && !Singleton<QuestManager>.Instance.IsQuestComplete("Chapter1-9"))
                    {
                        Singleton<QuestManager>.Instance.AddQuestProgress("Chapter1-9", 1);
                        Destroy(entityFlag.gameObject);
                        return;
                    }
                }
            }
            else if (NPC_Type == QuestNPCType.Shaman)
            {
                if (entityFlag.EntityEnum == EntityEnum.Salt)
                {
                    if (Singleton<QuestManager>.Instance.IsQuestStarted("Shaman2") && !Singleton<QuestManager>.Instance.IsQuestComplete("Shaman2"))
                    {
                        Singleton<QuestManager>.Instance.AddQuestProgress("Shaman2", 1);
                        SceneInstance<GameManager>.Instance.ShamanScript.SetObjectInHand(true);
                        Destroy(entityFlag.gameObject);
                        return;
                    }
                }
            }
        }

    }
    /// <summary>
    /// Shows or hides the quest canvas without touching the trigger or quest state.
    /// </summary>
    public void SetQuestCanvas(bool isActive)
    {
        canvas.gameObject.SetActive(isActive);
    }
}
