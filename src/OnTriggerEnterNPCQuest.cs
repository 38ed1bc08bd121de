/*
 * Trigger event that forwards interaction to an assigned NPC quest script and, when disabled,
 * clears the player's current trigger event.
 */
using UnityEngine;

public class OnTriggerEnterNPCQuest : MonoBehaviour, ITriggerEvent
{
    public NPCQuestScript questScript;

    public void Execute()
    {
        // Skips silently when no quest script is assigned.
        if (questScript != null)
        {
            questScript.InteractQuestNPC();
        }
    }

    public void Disable()
    {
        SceneInstance<GameManager>.Instance.PlayerScript.PlayerInteractScript.ClearTriggerEvent();
    }
}
