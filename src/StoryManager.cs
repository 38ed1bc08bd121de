/*
 * Runs the quest story for one scene. It places NPCs, switches interaction triggers, quest
 * canvases and map objects to match quest progress, plays the cutscenes that open and close
 * quests, and drives the boss fight and ending sequence. On load, SetInitialStates is called once
 * with the current quest and its progress flags. After that, QuestManager's OnQuestFinish events
 * reach Check, which claims some quests and starts their finishing cutscene. Each cutscene goes
 * StartCutscene, then a fade, then the SetCutsceneDialogues coroutine, then a second fade that
 * applies SetStateAfterQuestComplete. The boss-fight methods share currentActiveTimeline, which
 * holds the instantiated timeline between its creation and its destruction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoryManager : SceneInstance<StoryManager>
{
    /// <summary>
    /// Cutscenes are looked up by questID through GetCutsceneStuff, and the first match wins.
    /// SetCutsceneDialogues checks which of the two arrays holds a cutscene, so it can tell a
    /// quest's opening cutscene from its closing one when both share the same quest ID.
    /// </summary>
    public CutsceneStuff[] startingQuestCutscenes;
    public CutsceneStuff[] finishQuestCutscenes;

    [Header("Mayor")]
    public NPCMayorScript mayor;
    public OnTriggerEnterNPCQuest mayorQuestInteractionTrigger;
    public OnTriggerPayMoney mayorPayTrigger;
    /// <summary>
    /// Read by quest number: index 0 for Chapter1-1, 1 for Chapter1-2, 2 for Chapter1-3, 4 for
    /// Chapter1-5, 5 for Chapter1-6 and 6 for Chapter1-7. The array therefore needs at least 7
    /// entries, or those branches throw IndexOutOfRangeException.
    /// </summary>
    public Transform[] mayorIdlePos;

    [Header("Polisi")]
    public NPCMayorScript polisi;
    public OnTriggerEnterNPCQuest polisiQuestInteractionTrigger;
    public OnTriggerAddQuestProgress polisiAdvanceQuest7InteractionTrigger;
    /// <summary>
    /// Only index 0 is read, in SetInitialStates, so at least one entry is required.
    /// </summary>
    public Transform[] polisiIdlePos;

    [Header("Map Stuff")]
    public GameObject pintuGedungSebelah;

    [Header("Item Quest 6")]
    public GameObject quest6ItemPrefab;
    /// <summary>
    /// One entry is picked at random per spawn, so the array must not be empty; Random.Range(0, 0)
    /// returns 0 and indexing an empty array throws.
    /// </summary>
    public Transform[] randomSpawnPos;

    /// <summary>
    /// Set by SpawnItemQuest6. Both SetInitialStates and the Chapter1-6 opening cutscene call it,
    /// so this flag caps the scene at one spawned item per StoryManager instance.
    /// </summary>
    private bool hasSpawned;

    [Header("Prison")]
    public Transform playerPrisonPos;
    public NPCMayorScript tukangBaksoPenjara;
    public OnTriggerEnterNPCQuest tukangBaksoPenjaraQuestInteractionTrigger;
    public OnTriggerPayMoney napiPayTrigger;

    [Header("Tukang Bakso")]
    public NPCTukangBaksoScript tukangBaksoDayNight;
    public OnTriggerEnterNPCQuest tukangBaksoDayNightQuestInteractionTrigger;

    /// <summary>
    /// Chapter1-9 gives tukangBaksoDayNight an active quest trigger at the day position, while
    /// Chapter1-10 gives it one at the night position. The other position of each pair is used with
    /// the trigger switched off.
    /// </summary>
    public Transform tukangBaksoSiangPosQuest9;
    public Transform tukangBaksoMalemPosQuest9;
    public Transform tukangBaksoSiangPosQuest10;
    public Transform tukangBaksoMalemPosQuest10;

    [Header("Boss Fight")]
    public Transform playerBossFightPos;
    public GameObject bossFightStuff;
    public GameObject[] objectsToDeactivateDuringBossFight;
    public GameObject trashAreaBossFight;
    public GameObject quest10Warning;

    [Header("Timeline")]
    public GameObject timelineBossFightStarts;
    public GameObject timelineBossFightEnds;
    /// <summary>
    /// Holds the instance created from timelineBossFightStarts or timelineBossFightEnds.
    /// StartBossFightTimelineFinished and FinalTimelineFinished destroy it and reset it to null.
    /// </summary>
    private GameObject currentActiveTimeline;
    public GameObject[] objectsToDeactivateDuringTimeline;
    public GameObject mobileControl;

    [Header("After Final Boss Fight")]
    public Transform playerFinalPos;
    public GameObject[] objectsToActivateAfterFinalQuest;
    public GameObject[] objectsToDeactivateAfterFinalQuest;
    public GameObject warnetCompleteImage;
    /// <summary>
    /// Seconds the complete image stays up before the fade that hides it starts.
    /// </summary>
    public float warnetCompleteDur;
    public GameObject baksoComingSoonImage;
    public float baksoComingSoonDur;

    /// <summary>
    /// Makes SetInitialStates take effect only on its first call; every later call returns at once
    /// without touching scene state.
    /// </summary>
    private bool hasSetInitialState;

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Runs after Awake. It hooks the two pay triggers and the quest-finish event, so
    /// QuestManager.Instance and both pay triggers must already exist at that point.
    /// </summary>
    private void Start()
    {
        // Paying the mayor adds 1 progress to Chapter1-1 and swaps the pay trigger back for the
        // mayor's quest trigger. It then clears the player's pending trigger event, because the
        // trigger the player was standing in has just been deactivated.
        mayorPayTrigger.onPaid.AddListener(() =>
        {
            QuestManager.Instance.AddQuestProgress("Chapter1-1", 1);
            mayorQuestInteractionTrigger.gameObject.SetActive(true);
            mayorPayTrigger.gameObject.SetActive(false);
            GameManager.Instance.playerInteractScript.ClearTriggerEvent();
        });

        // Paying the napi trigger adds 1 progress to Chapter1-8 and hides that trigger. Unlike the
        // mayor's handler, it turns no other trigger back on.
        napiPayTrigger.onPaid.AddListener(() =>
        {
            QuestManager.Instance.AddQuestProgress("Chapter1-8", 1);
            napiPayTrigger.gameObject.SetActive(false);
            GameManager.Instance.playerInteractScript.ClearTriggerEvent();
        });

        QuestManager.Instance.OnQuestFinish.AddListener(Check);
    }

    /// <summary>
    /// Only Chapter1-3, Chapter1-7 and Chapter1-10 are claimed and routed to a finishing cutscene
    /// here; any other finished quest ID is ignored by this handler. If no finishing cutscene
    /// matches, StartEndingCutscene still applies the post-completion state.
    /// </summary>
    private void Check(string id)
    {
        if (id == "Chapter1-3")
        {
            QuestManager.Instance.ClaimCompletedQuest("Chapter1-3");
            StartEndingCutscene("Chapter1-3");
        }
        else if (id == "Chapter1-7")
        {
            QuestManager.Instance.ClaimCompletedQuest("Chapter1-7");
            StartEndingCutscene("Chapter1-7");
        }
        else if (id == "Chapter1-10")
        {
            QuestManager.Instance.ClaimCompletedQuest("Chapter1-10");
            StartEndingCutscene("Chapter1-10");
        }
    }

    /// <summary>
    /// First resets every quest-related object to a common baseline, then applies the state for
    /// questID. An ID that matches no branch gets only the baseline, while null means the story is
    /// finished. For example, ("Chapter1-1", true, false) shows the mayor's pay trigger and hides
    /// the quest trigger, while ("Chapter1-1", false, false) does the reverse.
    /// </summary>
    public void SetInitialStates(string questID, bool isQuestStarted = false, bool isQuestCompleted = false)
    {
        if (hasSetInitialState) return;
        hasSetInitialState = true;

        // Baseline: mayor visible with no dialogue, polisi at its idle spot, every quest trigger
        // and quest canvas off, the door object on, and the boss-fight, warning, ending and image
        // objects off.
        mayor.gameObject.SetActive(true);
        mayor.dialogueCanvas.SetActive(false);
        mayorPayTrigger.gameObject.SetActive(false);
        polisi.transform.position = polisiIdlePos[0].transform.position;
        polisi.transform.rotation = polisiIdlePos[0].transform.rotation;
        polisi.dialogueCanvas.SetActive(false);
        polisiQuestInteractionTrigger.gameObject.SetActive(false);
        polisiQuestInteractionTrigger.questScript.SetQuestCanvas(false);
        polisiAdvanceQuest7InteractionTrigger.gameObject.SetActive(false);
        pintuGedungSebelah.SetActive(true);
        tukangBaksoPenjara.dialogueCanvas.SetActive(false);
        tukangBaksoPenjaraQuestInteractionTrigger.gameObject.SetActive(false);
        tukangBaksoPenjaraQuestInteractionTrigger.questScript.SetQuestCanvas(false);
        napiPayTrigger.gameObject.SetActive(false);
        tukangBaksoDayNight.gameObject.SetActive(false);
        tukangBaksoDayNightQuestInteractionTrigger.gameObject.SetActive(false);
        tukangBaksoDayNightQuestInteractionTrigger.questScript.SetQuestCanvas(false);
        bossFightStuff.SetActive(false);
        trashAreaBossFight.SetActive(false);
        quest10Warning.SetActive(false);
        SetAfterFinalQuestObjects(false);
        warnetCompleteImage.SetActive(false);
        baksoComingSoonImage.SetActive(false);

        if (questID == "Chapter1-1")
        {
            mayor.transform.position = mayorIdlePos[0].transform.position;
            mayor.transform.rotation = mayorIdlePos[0].transform.rotation;
            if (isQuestStarted && !isQuestCompleted)
            {
                mayorQuestInteractionTrigger.gameObject.SetActive(false);
                mayorPayTrigger.gameObject.SetActive(true);
            }
            else
            {
                mayorQuestInteractionTrigger.gameObject.SetActive(true);
                mayorPayTrigger.gameObject.SetActive(false);
            }
        }
        else if (questID == "Chapter1-2")
        {
            mayor.transform.position = mayorIdlePos[1].transform.position;
            mayor.transform.rotation = mayorIdlePos[1].transform.rotation;
        }
        else if (questID == "Chapter1-3")
        {
            mayor.transform.position = mayorIdlePos[2].transform.position;
            mayor.transform.rotation = mayorIdlePos[2].transform.rotation;
            // The door object is hidden only while Chapter1-3 is in progress, matching what
            // StartStartingCutscene does when that quest's cutscene begins.
            if (isQuestStarted && !isQuestCompleted)
            {
                pintuGedungSebelah.SetActive(false);
            }
        }
        else if (questID == "Chapter1-4")
        {
            // During Chapter1-4 the mayor is hidden and polisi's trigger and quest canvas are
            // shown instead.
            mayor.gameObject.SetActive(false);
            mayorQuestInteractionTrigger.gameObject.SetActive(false);
            polisiQuestInteractionTrigger.gameObject.SetActive(true);
            polisiQuestInteractionTrigger.questScript.SetQuestCanvas(true);
        }
        else if (questID == "Chapter1-5")
        {
            mayor.transform.position = mayorIdlePos[4].transform.position;
            mayor.transform.rotation = mayorIdlePos[4].transform.rotation;
        }
        else if (questID == "Chapter1-6")
        {
            mayor.transform.position = mayorIdlePos[5].transform.position;
            mayor.transform.rotation = mayorIdlePos[5].transform.rotation;
            // The item is spawned only while the quest is in progress. hasSpawned still blocks a
            // second spawn if the opening cutscene also runs.
            if (isQuestStarted && !isQuestCompleted)
            {
                SpawnItemQuest6();
            }
        }
        else if (questID == "Chapter1-7")
        {
            mayor.transform.position = mayorIdlePos[6].transform.position;
            mayor.transform.rotation = mayorIdlePos[6].transform.rotation;
            if (isQuestStarted && !isQuestCompleted)
            {
                // The trigger is handed its quest ID here, so interacting with it adds progress to
                // Chapter1-7.
                polisiAdvanceQuest7InteractionTrigger.gameObject.SetActive(true);
                polisiAdvanceQuest7InteractionTrigger.SetQuestID("Chapter1-7");
            }
        }
        else if (questID == "Chapter1-8")
        {
            mayor.gameObject.SetActive(false);
            tukangBaksoPenjaraQuestInteractionTrigger.gameObject.SetActive(true);
            tukangBaksoPenjaraQuestInteractionTrigger.questScript.SetQuestCanvas(true);

            // Loading into Chapter1-8 plays the jail sound at any progress. In the fade callback
            // it puts the player at playerPrisonPos and sets IsWarnetOpen to false. The napi pay
            // trigger is added only while the quest is in progress.
            AudioManager.Instance.PlayAudio("jailed");

            UIUtilityManager.Instance.FadeTransition(() =>
            {
                GameManager.Instance.playerInteractScript.ClearTriggerEvent();
                GameManager.Instance.SetPlayerCanMove(false);
                TeleportPlayer(playerPrisonPos);
                GameManager.Instance.SetPlayerCanMove(true);
                GameManager.Instance.IsWarnetOpen = false;
            }, null, 1.25f, 2f, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);

            if (isQuestStarted && !isQuestCompleted)
            {
                napiPayTrigger.gameObject.SetActive(true);
            }
        }
        else if (questID == "Chapter1-9")
        {
            mayor.gameObject.SetActive(false);
            tukangBaksoPenjara.gameObject.SetActive(false);
            tukangBaksoDayNight.gameObject.SetActive(true);

            // Chapter1-9 trigger rule: by day the NPC waits at the day position with its trigger
            // active; at night it stands at the night position with the trigger off. Quest9() runs
            // in both cases. SetStateAfterQuestComplete repeats this same logic for Chapter1-8, so
            // both places must be changed together.
            if (!GameManager.Instance.dayNightManager.IsNight)
            {
                tukangBaksoDayNightQuestInteractionTrigger.gameObject.SetActive(true);
                tukangBaksoDayNightQuestInteractionTrigger.questScript.SetQuestCanvas(true);

                tukangBaksoDayNight.transform.position = tukangBaksoSiangPosQuest9.position;
                tukangBaksoDayNight.transform.rotation = tukangBaksoSiangPosQuest9.rotation;
            }
            else
            {
                tukangBaksoDayNightQuestInteractionTrigger.gameObject.SetActive(false);
                tukangBaksoDayNightQuestInteractionTrigger.questScript.SetQuestCanvas(false);

                tukangBaksoDayNight.transform.position = tukangBaksoMalemPosQuest9.position;
                tukangBaksoDayNight.transform.rotation = tukangBaksoMalemPosQuest9.rotation;
            }

            tukangBaksoDayNight.Quest9();
            
        }
        else if (questID == "Chapter1-10")
        {
            mayor.gameObject.SetActive(false);
            tukangBaksoPenjara.gameObject.SetActive(false);
            polisi.gameObject.SetActive(false);

            // Not started: the warning shows and the NPC is placed by the opposite rule from
            // Chapter1-9, with its trigger active only at night. Started but unfinished: the code
            // jumps straight to the boss-fight setup and does not replay the start timeline.
            // Started and completed: only the baseline applies.
            if (!isQuestStarted)
            {
                quest10Warning.SetActive(true);
                tukangBaksoDayNight.gameObject.SetActive(true);

                if (GameManager.Instance.dayNightManager.IsNight)
                {
                    tukangBaksoDayNightQuestInteractionTrigger.gameObject.SetActive(true);
                    tukangBaksoDayNightQuestInteractionTrigger.questScript.SetQuestCanvas(true);

                    tukangBaksoDayNight.transform.position = tukangBaksoMalemPosQuest10.position;
                    tukangBaksoDayNight.transform.rotation = tukangBaksoMalemPosQuest10.rotation;
                }
                else
                {
                    tukangBaksoDayNightQuestInteractionTrigger.gameObject.SetActive(false);
                    tukangBaksoDayNightQuestInteractionTrigger.questScript.SetQuestCanvas(false);

                    tukangBaksoDayNight.transform.position = tukangBaksoSiangPosQuest10.position;
                    tukangBaksoDayNight.transform.rotation = tukangBaksoSiangPosQuest10.rotation;
                }

                tukangBaksoDayNight.Quest10();
            }
            else if (isQuestStarted && !isQuestCompleted)
            {
                StartBossFightTimelineFinished();
            }
        }
        else if (questID == null)
        {
            mayor.gameObject.SetActive(false);
            mayorQuestInteractionTrigger.gameObject.SetActive(false);
            mayorPayTrigger.gameObject.SetActive(false);
            polisiQuestInteractionTrigger.gameObject.SetActive(false);
            polisiQuestInteractionTrigger.questScript.SetQuestCanvas(false);
            pintuGedungSebelah.SetActive(true);
            tukangBaksoPenjara.gameObject.SetActive(false);
            tukangBaksoDayNight.gameObject.SetActive(false);
            SetAfterFinalQuestObjects(true);
        }
    }

    /// <summary>
    /// Prepares the world for the quest that follows questID. It is called at the end of
    /// SetCutsceneDialogues, or directly by StartEndingCutscene when no finishing cutscene exists.
    /// An ID that matches no branch does nothing; this includes the default "---" that opening
    /// cutscenes pass.
    /// </summary>
    public void SetStateAfterQuestComplete(string questID)
    {
        if (questID == "Chapter1-1")
        {
            // The two-string array follows the same [en, id] order that SetDialogueText receives
            // in SetCutsceneDialogues.
            mayor.MoveToTarget(mayorIdlePos[1], new string[] { "Thank you", "Terima kasih" });
        }
        else if (questID == "Chapter1-2")
        {
            mayor.MoveToTarget(mayorIdlePos[2], new string[] { "Thank you", "Terima kasih" });
        }
        else if (questID == "Chapter1-3")
        {
            // After Chapter1-3 the mayor leaves, polisi's trigger becomes the next quest point,
            // and the door object that the quest hid is restored.
            mayor.gameObject.SetActive(false);
            polisiQuestInteractionTrigger.gameObject.SetActive(true);
            polisiQuestInteractionTrigger.questScript.SetQuestCanvas(true);
            polisiQuestInteractionTrigger.questScript.RefreshCurrQuest("Chapter1-1");
            pintuGedungSebelah.SetActive(true);
        }
        else if (questID == "Chapter1-4")
        {
            mayor.gameObject.SetActive(true);
            mayor.transform.position = mayorIdlePos[4].transform.position;
            mayor.transform.rotation = mayorIdlePos[4].transform.rotation;
            mayorQuestInteractionTrigger.questScript.RefreshCurrQuest("Chapter1-1");
            polisiQuestInteractionTrigger.gameObject.SetActive(false);
            polisiQuestInteractionTrigger.questScript.SetQuestCanvas(false);
        }
        else if (questID == "Chapter1-5")
        {
            mayor.MoveToTarget(mayorIdlePos[5], new string[] { "Thank you", "Terima kasih" });
        }
        else if (questID == "Chapter1-6")
        {
            mayor.MoveToTarget(mayorIdlePos[6], new string[] { "Thank you", "Terima kasih" });
        }
        else if (questID == "Chapter1-7")
        {
            // After Chapter1-7 the warnet is closed and tukangBaksoPenjara's trigger and canvas
            // are prepared for Chapter1-8.
            mayor.gameObject.SetActive(false);
            polisiQuestInteractionTrigger.gameObject.SetActive(false);
            polisiQuestInteractionTrigger.questScript.SetQuestCanvas(false);
            polisiAdvanceQuest7InteractionTrigger.gameObject.SetActive(false);
            GameManager.Instance.IsWarnetOpen = false;
            tukangBaksoPenjaraQuestInteractionTrigger.gameObject.SetActive(true);
            tukangBaksoPenjaraQuestInteractionTrigger.questScript.RefreshCurrQuest("Chapter1-1");
            tukangBaksoPenjaraQuestInteractionTrigger.questScript.SetQuestCanvas(true);
        }
        else if (questID == "Chapter1-8")
        {
            tukangBaksoPenjara.gameObject.SetActive(false);
            // After Chapter1-8 the warnet reopens and tukangBaksoDayNight is set up with the same
            // day/night trigger rule that SetInitialStates uses for Chapter1-9.
            GameManager.Instance.IsWarnetOpen = true;
            tukangBaksoDayNight.gameObject.SetActive(true);
            tukangBaksoDayNightQuestInteractionTrigger.questScript.RefreshCurrQuest("Chapter1-1");

            if (!GameManager.Instance.dayNightManager.IsNight)
            {
                tukangBaksoDayNightQuestInteractionTrigger.gameObject.SetActive(true);
                tukangBaksoDayNightQuestInteractionTrigger.questScript.SetQuestCanvas(true);

                tukangBaksoDayNight.transform.position = tukangBaksoSiangPosQuest9.position;
                tukangBaksoDayNight.transform.rotation = tukangBaksoSiangPosQuest9.rotation;
            }
            else
            {
                tukangBaksoDayNightQuestInteractionTrigger.gameObject.SetActive(false);
                tukangBaksoDayNightQuestInteractionTrigger.questScript.SetQuestCanvas(false);

                tukangBaksoDayNight.transform.position = tukangBaksoMalemPosQuest9.position;
                tukangBaksoDayNight.transform.rotation = tukangBaksoMalemPosQuest9.rotation;
            }

            tukangBaksoDayNight.Quest9();
        }
        else if (questID == "Chapter1-9")
        {
            // After Chapter1-9 the NPC walks to the quest 10 position that fits the current time
            // of day. The day branch passes 3f and false to MoveToTarget, while the night branch
            // uses that method's defaults.
            if (GameManager.Instance.dayNightManager.IsNight)
            {
                tukangBaksoDayNight.GetComponent<NPCMayorScript>().MoveToTarget(tukangBaksoMalemPosQuest10, new string[] { "Thank you", "Terima kasih" });
            }
            else
            {
                tukangBaksoDayNight.GetComponent<NPCMayorScript>().MoveToTarget(tukangBaksoSiangPosQuest10, new string[] { "Thank you", "Terima kasih" }, 3f, false);
            }

            tukangBaksoDayNight.Quest10();

            polisi.gameObject.SetActive(false);
            quest10Warning.SetActive(true);
        }
        else if (questID == "Chapter1-10")
        {
            tukangBaksoDayNight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// If no opening cutscene matches cutsceneID, nothing happens, including the per-quest setup
    /// below. That setup runs right after StartCutscene returns, while the fade is only starting,
    /// not after the dialogue ends; the Chapter1-1 pay trigger is the one item that waits.
    /// </summary>
    public void StartStartingCutscene(string cutsceneID)
    {
        CutsceneStuff currCutscene = GetCutsceneStuff(startingQuestCutscenes, cutsceneID);
        if (currCutscene != null)
        {
            StartCutscene(currCutscene);

            if (cutsceneID == "Chapter1-1")
            {
                mayorQuestInteractionTrigger.gameObject.SetActive(false);

                // The pay trigger appears after the summed dialogue durations, so durations of 3,
                // 4 and 2.5 give a 9.5 second delay. Fade times are not counted in this total. The
                // delayed call is tied to the pay trigger's GameObject.
                float waitTime = 0f;
                foreach (var cutsceneDialogue in currCutscene.dialogues)
                {
                    waitTime += cutsceneDialogue.duration;
                }

                LeanTween.delayedCall(mayorPayTrigger.gameObject, waitTime, () =>
                {
                    mayorPayTrigger.gameObject.SetActive(true);
                });

                GameManager.Instance.playerInteractScript.ClearTriggerEvent();
            }
            else if (cutsceneID == "Chapter1-3")
            {
                pintuGedungSebelah.SetActive(false);
            }
            else if(cutsceneID == "Chapter1-6")
            {
                SpawnItemQuest6();
            }
            else if(cutsceneID == "Chapter1-7")
            {
                polisiAdvanceQuest7InteractionTrigger.gameObject.SetActive(true);
                polisiAdvanceQuest7InteractionTrigger.SetQuestID("Chapter1-7");
            }
            else if(cutsceneID == "Chapter1-8")
            {
                napiPayTrigger.gameObject.SetActive(true);
            }
            else if(cutsceneID == "Chapter1-10")
            {
                quest10Warning.SetActive(false);
            }
        }
    }

    public void StartEndingCutscene(string cutsceneID)
    {
        CutsceneStuff currCutscene = GetCutsceneStuff(finishQuestCutscenes, cutsceneID);
        if (currCutscene != null)
        {
            StartCutscene(currCutscene, cutsceneID);
        }
        else
        {
            SetStateAfterQuestComplete(cutsceneID);
        }
    }

    /// <summary>
    /// Each of the four known NPCs is matched by reference: its quest canvas is hidden before the
    /// fade, polisi is moved to the Default layer, and tukangBaksoDayNight's script is disabled.
    /// SetCutsceneDialogues undoes all of this at its end. An npcToMove that matches none of them
    /// is still moved and run through the dialogue, but its canvases are not handled.
    /// questIDToComplete defaults to "---", which SetStateAfterQuestComplete ignores.
    /// </summary>
    private void StartCutscene(CutsceneStuff currCutscene, string questIDToComplete = "---")
    {
        if (currCutscene.npcToMove == mayor.gameObject)
        {
            mayorQuestInteractionTrigger.questScript.SetQuestCanvas(false);
        }
        else if (currCutscene.npcToMove == polisi.gameObject)
        {
            polisiQuestInteractionTrigger.questScript.SetQuestCanvas(false);
            polisi.gameObject.layer = LayerMask.NameToLayer("Default");
        }
        else if (currCutscene.npcToMove == tukangBaksoPenjara.gameObject)
        {
            tukangBaksoPenjaraQuestInteractionTrigger.questScript.SetQuestCanvas(false);
        }
        else if (currCutscene.npcToMove == tukangBaksoDayNight.gameObject)
        {
            tukangBaksoDayNightQuestInteractionTrigger.questScript.SetQuestCanvas(false);
            tukangBaksoDayNight.enabled = false;
        }

        // The NPC is activated first because some quest states hide it, such as the mayor during
        // Chapter1-4.
        currCutscene.npcToMove.SetActive(true);

        UIUtilityManager.Instance.FadeTransition(() =>
        {
            GameManager.Instance.playerInteractScript.ClearTriggerEvent();
            GameManager.Instance.SetPlayerCanMove(false);
            TeleportPlayer(currCutscene.playerCutscenePos);
            currCutscene.npcToMove.transform.position = currCutscene.npcCutscenePos.position;
            currCutscene.npcToMove.transform.rotation = currCutscene.npcCutscenePos.rotation;

            if(currCutscene.npcToMove == mayor.gameObject)
            {
                mayor.dialogueCanvas.SetActive(true);
            }
            else if(currCutscene.npcToMove == polisi.gameObject)
            {
                polisi.dialogueCanvas.SetActive(true);
            }
            else if(currCutscene.npcToMove == tukangBaksoPenjara.gameObject)
            {
                tukangBaksoPenjara.dialogueCanvas.SetActive(true);
            }
            else if(currCutscene.npcToMove == tukangBaksoDayNight.gameObject)
            {
                tukangBaksoDayNight.GetComponent<NPCMayorScript>().dialogueCanvas.SetActive(true);
            }

            // The coroutine runs on this component, so disabling or destroying StoryManager stops
            // the dialogue sequence partway through.
            StartCoroutine(SetCutsceneDialogues(currCutscene, questIDToComplete));
        }, null, currCutscene.beginCutsceneFadeToBlackDur, currCutscene.beginCutsceneFadeInDur, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);
    }

    /// <summary>
    /// Shows each dialogue line for its duration. After the last line, a fade places the player and
    /// the NPC at their done positions, restores canvases, layers and scripts, and applies the
    /// completion state. Two special endings follow: the opening cutscene of Chapter1-10 starts the
    /// boss-fight timeline, and its closing cutscene shows the coming-soon image.
    /// </summary>
    private IEnumerator SetCutsceneDialogues(CutsceneStuff currCutscene, string questIDToComplete)
    {
        foreach (var cutsceneDialogue in currCutscene.dialogues)
        {
            if (currCutscene.npcToMove == mayor.gameObject)
            {
                mayor.SetDialogueText(new string[] { cutsceneDialogue.en, cutsceneDialogue.id });
            }
            else if (currCutscene.npcToMove == polisi.gameObject)
            {
                polisi.SetDialogueText(new string[] { cutsceneDialogue.en, cutsceneDialogue.id });
            }
            else if (currCutscene.npcToMove == tukangBaksoPenjara.gameObject)
            {
                tukangBaksoPenjara.SetDialogueText(new string[] { cutsceneDialogue.en, cutsceneDialogue.id });
            }
            else if (currCutscene.npcToMove == tukangBaksoDayNight.gameObject)
            {
                tukangBaksoDayNight.GetComponent<NPCMayorScript>().SetDialogueText(new string[] { cutsceneDialogue.en, cutsceneDialogue.id });
            }

            yield return new WaitForSeconds(cutsceneDialogue.duration);
        }

        // The jail sound plays only after the closing cutscene of Chapter1-7, not its opening one.
        if(currCutscene.questID == "Chapter1-7" && finishQuestCutscenes.Contains(currCutscene))
        {
            AudioManager.Instance.PlayAudio("jailed");
        }
        
        UIUtilityManager.Instance.FadeTransition(() =>
        {
            GameManager.Instance.playerInteractScript.ClearTriggerEvent();
            GameManager.Instance.SetPlayerCanMove(false);
            TeleportPlayer(currCutscene.playerDonePos);
            GameManager.Instance.SetPlayerCanMove(true);
            currCutscene.npcToMove.transform.position = currCutscene.npcDonePos.position;
            currCutscene.npcToMove.transform.rotation = currCutscene.npcDonePos.rotation;

            if(currCutscene.npcToMove == mayor.gameObject)
            {
                mayorQuestInteractionTrigger.questScript.SetQuestCanvas(true);
                mayor.dialogueCanvas.SetActive(false);

            }
            else if(currCutscene.npcToMove == polisi.gameObject)
            {
                polisiQuestInteractionTrigger.questScript.SetQuestCanvas(true);
                polisi.dialogueCanvas.SetActive(false);
                polisi.gameObject.layer = LayerMask.NameToLayer("InteractableNPC");
            }
            else if(currCutscene.npcToMove == tukangBaksoPenjara.gameObject)
            {
                tukangBaksoPenjaraQuestInteractionTrigger.questScript.SetQuestCanvas(true);
                tukangBaksoPenjara.dialogueCanvas.SetActive(false);
            }
            else if(currCutscene.npcToMove == tukangBaksoDayNight.gameObject)
            {
                tukangBaksoDayNightQuestInteractionTrigger.questScript.SetQuestCanvas(true);
                tukangBaksoDayNight.GetComponent<NPCMayorScript>().dialogueCanvas.SetActive(false);
                tukangBaksoDayNight.enabled = true;

                // The opening cutscene of Chapter1-9 applies the same day/night trigger rule as
                // elsewhere, but moves the NPC with Q9MoveToDay and Q9MoveToNight instead of
                // setting its transform directly.
                if(currCutscene.questID == "Chapter1-9" && startingQuestCutscenes.Contains(currCutscene))
                {
                    if (!GameManager.Instance.dayNightManager.IsNight)
                    {
                        tukangBaksoDayNightQuestInteractionTrigger.gameObject.SetActive(true);
                        tukangBaksoDayNightQuestInteractionTrigger.questScript.SetQuestCanvas(true);
                        tukangBaksoDayNight.Q9MoveToDay();
                    }
                    else
                    {
                        tukangBaksoDayNightQuestInteractionTrigger.gameObject.SetActive(false);
                        tukangBaksoDayNightQuestInteractionTrigger.questScript.SetQuestCanvas(false);
                        tukangBaksoDayNight.Q9MoveToNight();
                    }

                    tukangBaksoDayNight.Quest9();
                }
            }

            // For opening cutscenes this receives "---" and changes nothing.
            SetStateAfterQuestComplete(questIDToComplete);

            // The opening cutscene of Chapter1-10 locks movement again, overriding the unlock a
            // few lines above. Movement stays locked until StartBossFightTimelineFinished turns it
            // back on.
            if (currCutscene.questID == "Chapter1-10" && startingQuestCutscenes.Contains(currCutscene))
            {
                SetObjectDuringTimeline(false);
                GameManager.Instance.SetPlayerCanMove(false);
                currentActiveTimeline = Instantiate(timelineBossFightStarts);
                AudioManager.Instance.PlayAudio("bgmfight");
                tukangBaksoDayNight.gameObject.SetActive(false);
                trashAreaBossFight.SetActive(true);
                foreach (var obj in objectsToDeactivateDuringBossFight)
                {
                    obj.SetActive(false);
                }
            }
            else if (currCutscene.questID == "Chapter1-10" && finishQuestCutscenes.Contains(currCutscene))
            {
                ShowBaksoComingSoonImage();
            }
        }, null, currCutscene.endCutsceneFadeToBlackDur, currCutscene.endCutsceneFadeInDur, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);
    }

    /// <summary>
    /// Linear search that returns the first cutscene whose questID equals cutsceneID, or null when
    /// none matches.
    /// </summary>
    private CutsceneStuff GetCutsceneStuff(CutsceneStuff[] cutscenes, string cutsceneID)
    {
        foreach (var cutscene in cutscenes)
        {
            if (cutscene.questID == cutsceneID)
            {
                return cutscene;
            }
        }

        return null;
    }

    /// <summary>
    /// Copies both the position and the rotation of trans onto the player controller.
    /// </summary>
    private void TeleportPlayer(Transform trans)
    {
        GameManager.Instance.playerFirstPersonController.transform.position = trans.position;
        GameManager.Instance.playerFirstPersonController.transform.rotation = trans.rotation;
    }

    private void SpawnItemQuest6()
    {
        if (!hasSpawned)
        {
            hasSpawned = true;

            // The int overload of Random.Range excludes its maximum, so 4 spawn points give an
            // index from 0 to 3. The item keeps the prefab's own rotation.
            Instantiate(quest6ItemPrefab, randomSpawnPos[Random.Range(0, randomSpawnPos.Length)].position, quest6ItemPrefab.transform.rotation);
        }
    }

    /// <summary>
    /// Turns the timeline-hidden objects back on, places the player at playerBossFightPos with
    /// movement unlocked, closes the warnet, shows the boss fight and destroys the start timeline.
    /// When SetInitialStates calls this for an in-progress Chapter1-10, no timeline exists and the
    /// destroy step is skipped.
    /// </summary>
    public void StartBossFightTimelineFinished()
    {
        UIUtilityManager.Instance.FadeTransition(() =>
        {
            AudioManager.Instance.PlayAudio("bgmfight");
            GameManager.Instance.playerInteractScript.ClearTriggerEvent();

            GameManager.Instance.SetPlayerCanMove(false);
            TeleportPlayer(playerBossFightPos);
            GameManager.Instance.SetPlayerCanMove(true);

            GameManager.Instance.IsWarnetOpen = false;

            SetObjectDuringTimeline(true);
            tukangBaksoDayNight.gameObject.SetActive(false);
            bossFightStuff.SetActive(true);
            trashAreaBossFight.SetActive(false);
            foreach (var obj in objectsToDeactivateDuringBossFight)
            {
                obj.SetActive(false);
            }

            if (currentActiveTimeline != null)
            {
                Destroy(currentActiveTimeline);
                currentActiveTimeline = null;
            }
        }, null, 0.5f, 1f, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);
    }

    /// <summary>
    /// Hides the boss fight and the timeline objects, locks movement, and keeps the ending timeline
    /// in currentActiveTimeline so that FinalTimelineFinished can destroy it.
    /// </summary>
    public void BossDies()
    {
        UIUtilityManager.Instance.FadeTransition(() =>
        {
            SetObjectDuringTimeline(false);
            GameManager.Instance.SetPlayerCanMove(false);
            bossFightStuff.SetActive(false);
            currentActiveTimeline = Instantiate(timelineBossFightEnds);

            foreach (var obj in objectsToDeactivateDuringBossFight)
            {
                obj.SetActive(false);
            }
        }, null, 0.5f, 1f, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);
    }

    /// <summary>
    /// Restores everything the boss fight hid, shows the after-final objects, reopens the warnet
    /// and destroys the ending timeline. Movement stays locked here; it is next unlocked by the
    /// final fade of the Chapter1-10 closing cutscene.
    /// </summary>
    public void FinalTimelineFinished()
    {
        UIUtilityManager.Instance.FadeTransition(() =>
        {
            GameManager.Instance.playerInteractScript.ClearTriggerEvent();

            GameManager.Instance.SetPlayerCanMove(false);

            SetObjectDuringTimeline(true);
            foreach (var obj in objectsToDeactivateDuringBossFight)
            {
                obj.SetActive(true);
            }

            SetAfterFinalQuestObjects(true);

            GameManager.Instance.IsWarnetOpen = true;

            if (currentActiveTimeline != null)
            {
                Destroy(currentActiveTimeline);
                currentActiveTimeline = null;
            }

            ShowWarnetCompleteImage();
        }, null, 0.5f, 1f, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);
    }

    private void ShowWarnetCompleteImage()
    {
        warnetCompleteImage.SetActive(true);
        AudioManager.Instance.PlayAudio("basketcheer1");
        AudioManager.Instance.PlayAudio("bgmwin");
        // After warnetCompleteDur seconds the image is hidden and Chapter1-10 gains 1 progress. If
        // that progress finishes the quest, OnQuestFinish reaches Check, which starts its closing
        // cutscene.
        LeanTween.delayedCall(warnetCompleteImage, warnetCompleteDur, () =>
        {
            UIUtilityManager.Instance.FadeInTransition(() =>
            {
                warnetCompleteImage.SetActive(false);
                tukangBaksoDayNight.gameObject.SetActive(true);
                QuestManager.Instance.AddQuestProgress("Chapter1-10", 1);
            }, 1f, LeanTweenType.easeInSine);
        });
    }

    /// <summary>
    /// Keeps the player locked while the image is shown. After baksoComingSoonDur seconds, it
    /// fades, resumes the day or night audio and unlocks movement.
    /// </summary>
    private void ShowBaksoComingSoonImage()
    {
        AudioManager.Instance.PlayAudio("basketcheer2");
        baksoComingSoonImage.SetActive(true);
        GameManager.Instance.SetPlayerCanMove(false);
        LeanTween.delayedCall(baksoComingSoonImage, baksoComingSoonDur, () => 
        {
            UIUtilityManager.Instance.FadeTransition(() => 
            {
                if (!GameManager.Instance.dayNightManager.IsNight)
                {
                    AudioManager.Instance.PlayAudio("bgm");
                }
                else
                {
                    AudioManager.Instance.PlayAudio("nightambience");
                }
                
                baksoComingSoonImage.SetActive(false);
                GameManager.Instance.SetPlayerCanMove(true);
            });
        });
    }

    /// <summary>
    /// Called with false while a timeline plays and with true once the player regains control.
    /// </summary>
    private void SetObjectDuringTimeline(bool isActive)
    {
        foreach (var obj in objectsToDeactivateDuringTimeline)
        {
            obj.SetActive(isActive);
        }
    }

    /// <summary>
    /// Drives the two lists in opposite directions, so when one set is active the other is
    /// inactive.
    /// </summary>
    private void SetAfterFinalQuestObjects(bool haveCompletedFinalQuest)
    {
        foreach (var obj in objectsToActivateAfterFinalQuest)
        {
            obj.SetActive(haveCompletedFinalQuest);
        }

        foreach (var obj in objectsToDeactivateAfterFinalQuest)
        {
            obj.SetActive(!haveCompletedFinalQuest);
        }
    }
}
