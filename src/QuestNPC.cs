/*
 * Static settings of one quest, looked up by QuestID; NextQuestID links quests into chains.
 */
using UnityEngine;

[System.Serializable]
public class QuestNPC
{
    public string QuestID;
    public int MaxProgress;
    public Sprite IconQuest;
    public string[] QuestPopUpText;
    public string[] QuestDescriptions;
    public bool hideProgress;

    public string NextQuestID;
}
