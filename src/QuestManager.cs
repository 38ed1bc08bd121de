/*
 * Tracks quests in two parts. QuestData holds the runtime state of each quest (progress and
 * claimed flag) and is supplied through LoadQuestData, while QuestNPC entries in _questNPCs hold
 * the static settings matched by QuestID: target progress, texts, icon and the follow-up quest. A
 * quest goes from -1 (not started) to 0 on StartQuest, rises through AddQuestProgress until it
 * reaches MaxProgress, and is then marked claimed. Start, progress and finish raise UnityEvents
 * carrying the quest ID, alongside audio and pop-up text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class QuestData
{
    public string QuestID;
    /// <summary>
    /// -1 marks a quest as not started; the single AddProgress in StartQuest moves it to 0.
    /// </summary>
    public int CurrentProgress = -1;
    public bool isClaimed;

    public void AddProgress(int val = 1) => CurrentProgress += val;
    public bool IsCompletedQuestClaimed() => isClaimed;
    public bool IsQuestStarted() => CurrentProgress >= 0;
}

public class QuestManager : Singleton<QuestManager>
{
    /// <summary>
    /// LoadQuestData stores the caller's list itself, so changes made here also appear in that
    /// list.
    /// </summary>
    public List<QuestData> QuestDatas = new List<QuestData>();
    
    public const string QUEST_SATPAM_1_ID = "Satpam1";
    public const string QUEST_SATPAM_2_ID = "Satpam2";
    public const string QUEST_LISTRIK_1_ID = "Listrik1";
    public const string QUEST_LISTRIK_2_ID = "Listrik2";
    public const string QUEST_EMAK_1_ID = "Emak1";
    public const string QUEST_EMAK_2_ID = "Emak2";
    public const string QUEST_STORY_1_ID = "Chapter1-1";
    public const string QUEST_STORY_2_ID = "Chapter1-2";
    public const string QUEST_STORY_3_ID = "Chapter1-3";
    public const string QUEST_STORY_4_ID = "Chapter1-4";
    public const string QUEST_STORY_5_ID = "Chapter1-5";
    public const string QUEST_STORY_6_ID = "Chapter1-6";
    public const string QUEST_STORY_7_ID = "Chapter1-7";
    public const string QUEST_STORY_8_ID = "Chapter1-8";
    public const string QUEST_STORY_9_ID = "Chapter1-9";
    public const string QUEST_STORY_10_ID = "Chapter1-10";
    public const string QUEST_SHAMAN_1_ID = "Shaman1";
    public const string QUEST_SHAMAN_2_ID = "Shaman2";
    public const string QUEST_SHAMAN_3_ID = "Shaman3";

    [Header("Events")] 
    public UnityEvent<string> OnQuestStart;
    public UnityEvent<string> OnAddProgress;
    public UnityEvent<string> OnQuestFinish;
    [Header("Quest 2.0")] [SerializeField] private QuestNPC[] _questNPCs;

    public void LoadQuestData(List<QuestData> questDatas) => QuestDatas = questDatas;

    public void StartQuest(string id)
    {
        // Repeated calls are ignored, so a started quest's progress is not bumped again.
        if (IsQuestStarted(id)) return;

        GetQuestData(id).AddProgress();
        
        OnQuestStart?.Invoke(id);
        
        Singleton<AudioManager>.Instance.PlayAudio("questInteract");
    }
    
    public void AddQuestProgress(string id, int val = 1)
    {
        // Progress counts only after the start and before completion or claim; a single large val
        // can still overshoot MaxProgress.
        if (!IsQuestStarted(id) || IsQuestComplete(id) || IsCompletedQuestClaimed(id)) return;
        
        var data = GetQuestData(id);
        data.AddProgress(val);

        // With MaxProgress 3, progress at 2 plus 1 reaches 3, so OnQuestFinish fires here, before
        // OnAddProgress and the pop-up for the same step.
        if(IsQuestComplete(data)) OnQuestFinish?.Invoke(id);
        
        OnAddProgress?.Invoke(id);
        
        Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(GetQuestPopUpText(data));
    }
    
    public bool IsQuestComplete(string id) => IsQuestComplete(GetQuestData(id));
    public bool IsQuestStarted(string id) => GetQuestData(id).IsQuestStarted();
    public void ClaimCompletedQuest(string id)
    {
        GetQuestData(id).isClaimed = true;
        
        Singleton<AudioManager>.Instance.PlayAudio("questFinish");
    }
    public bool IsCompletedQuestClaimed(string id) => GetQuestData(id).IsCompletedQuestClaimed();
    /// <summary>
    /// Returns null for an ID missing from QuestDatas; the methods above use the result directly,
    /// so the IDs passed to them must be present.
    /// </summary>
    public QuestData GetQuestData(string id) => QuestDatas.Find(x => id == x.QuestID);
    public QuestData GetQuestDataOngoingProgress(string id)
    {
        QuestData ongoingData = null;

        var nextID = GetQuestNext(id);

        // Walks the NextQuestID chain past claimed quests. If Satpam1 is claimed and its next
        // quest, Satpam2, is not, this returns Satpam2's data; a claimed quest with no next ID
        // gives null.
        if (!IsCompletedQuestClaimed(id))
        {
            ongoingData = GetQuestData(id);
        }
        else if (!string.IsNullOrEmpty(nextID))
        {
            ongoingData = GetQuestDataOngoingProgress(GetQuestNext(id));
        }
        
        return ongoingData;
    }

    public bool IsQuestComplete(QuestData data)
    {
        // Unlike the getters below, this uses the Find result directly, so a QuestNPC with the
        // same ID must exist.
        var max = System.Array.Find(_questNPCs, x => data.QuestID == x.QuestID).MaxProgress;
        return data.CurrentProgress >= max;
    }
    public float GetMaxProgress(QuestData data)
    {
        // -1 means no matching QuestNPC; the other getters fall back to null, "" or false in the
        // same way.
        var max = -1f;
        var questNPC = System.Array.Find(_questNPCs, x => data.QuestID == x.QuestID);
        if (questNPC != null) max = questNPC.MaxProgress;
        return max;
    }
    public Sprite GetQuestIcon(string id)
    {
        Sprite icon = null;
        var questNPC = System.Array.Find(_questNPCs, x => id == x.QuestID);
        if (questNPC != null) icon = questNPC.IconQuest;
        return icon;
    }
    public string[] GetQuestPopUpText(QuestData data)
    {
        string[] popUpText = null;
        var questNPC = System.Array.Find(_questNPCs, x => data.QuestID == x.QuestID);
        if (questNPC != null) popUpText = questNPC.QuestPopUpText;
        return popUpText;
    }
    public string[] GetQuestDescriptions(string id)
    {
        string[] descriptions = null;
        var questNPC = System.Array.Find(_questNPCs, x => id == x.QuestID);
        if (questNPC != null) descriptions = questNPC.QuestDescriptions;
        return descriptions;
    }
    public string GetQuestNext(string id)
    {
        var questNext = "";
        var questNPC = System.Array.Find(_questNPCs, x => id == x.QuestID);
        if (questNPC != null) questNext = questNPC.NextQuestID;
        return questNext;
    }
    public QuestNPC GetQuestNPC(string id) =>  System.Array.Find(_questNPCs, x => id == x.QuestID);
    public bool IsHideQuestProgress(string id)
    {
        var status = false;
        var questNPC = System.Array.Find(_questNPCs, x => id == x.QuestID);
        if (questNPC != null) status = questNPC.hideProgress;
        return status;
    }
}
