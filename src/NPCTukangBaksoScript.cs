/*
 * Moves an NPC between quest-specific day and night positions by hooking
 * NPCMayorScript.MoveToTarget calls to the day/night manager's start events. Quest9 adds the quest
 * 9 pair, and Quest10 swaps it for the quest 10 pair. OnDisable removes all four, so no listener
 * outlives the component.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class NPCTukangBaksoScript : MonoBehaviour
{
    NPCMayorScript npcScript;
    void Awake()
    {
        npcScript = GetComponent<NPCMayorScript>();
    }
    private void OnDisable()
    {
        SceneInstance<GameManager>.Instance.dayNightManager.OnDayStartEvent.RemoveListener(Q9MoveToDay);
        SceneInstance<GameManager>.Instance.dayNightManager.OnNightStartEvent.RemoveListener(Q9MoveToNight);
        SceneInstance<GameManager>.Instance.dayNightManager.OnDayStartEvent.RemoveListener(Q10MoveToDay);
        SceneInstance<GameManager>.Instance.dayNightManager.OnNightStartEvent.RemoveListener(Q10MoveToNight);
    }
    public void Quest9()
    {
        SceneInstance<GameManager>.Instance.dayNightManager.OnDayStartEvent.AddListener(Q9MoveToDay);
        SceneInstance<GameManager>.Instance.dayNightManager.OnNightStartEvent.AddListener(Q9MoveToNight);
    }
    public void Quest10()
    {
        // Removes the quest 9 listeners first, so both pairs never respond to the same event.
        SceneInstance<GameManager>.Instance.dayNightManager.OnDayStartEvent.RemoveListener(Q9MoveToDay);
        SceneInstance<GameManager>.Instance.dayNightManager.OnNightStartEvent.RemoveListener(Q9MoveToNight);
        SceneInstance<GameManager>.Instance.dayNightManager.OnDayStartEvent.AddListener(Q10MoveToDay);
        SceneInstance<GameManager>.Instance.dayNightManager.OnNightStartEvent.AddListener(Q10MoveToNight);
    }
    /// <summary>
    /// In quest 9, arriving at the day spot restores the interaction trigger (the default true),
    /// while at night it stays hidden; quest 10 reverses this.
    /// </summary>
    public void Q9MoveToDay()
    {
        npcScript.MoveToTarget(SceneInstance<StoryManager>.Instance.tukangBaksoSiangPosQuest9);
    }
    public void Q9MoveToNight()
    {
        npcScript.MoveToTarget(SceneInstance<StoryManager>.Instance.tukangBaksoMalemPosQuest9, null, 3,false);
    }
    public void Q10MoveToDay()
    {
        npcScript.MoveToTarget(SceneInstance<StoryManager>.Instance.tukangBaksoSiangPosQuest10, null, 3, false);
    }
    public void Q10MoveToNight()
    {
        npcScript.MoveToTarget(SceneInstance<StoryManager>.Instance.tukangBaksoMalemPosQuest10);
    }
}
