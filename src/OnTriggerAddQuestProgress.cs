/*
 * When its trigger executes, adds one unit of progress to the quest whose ID was given through
 * SetQuestID.
 */
using UnityEngine;

public class OnTriggerAddQuestProgress : MonoBehaviour, ITriggerEvent
{
    private string questIDToAddProgress;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Execute()
    {
        Singleton<QuestManager>.Instance.AddQuestProgress(questIDToAddProgress, 1);
    }

    public void SetQuestID(string id) { questIDToAddProgress = id; }
}
