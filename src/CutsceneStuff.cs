/*
 * Groups one cutscene's settings under a quest string: dialogue entries, an NPC object, start and
 * end transforms for player and NPC, and fade durations.
 */
using UnityEngine;

[System.Serializable]
public class CutsceneStuff
{
	public string questID;

	[Space]
	public CutsceneDialogue[] dialogues;

	[Space]
	public GameObject npcToMove;

	[Space]
	public Transform playerCutscenePos;
	public Transform npcCutscenePos;

	[Space]
	public Transform playerDonePos;
	public Transform npcDonePos;

	[Space]
	public float beginCutsceneFadeToBlackDur = .5f;
	public float beginCutsceneFadeInDur = 1;

	[Space]
	public float endCutsceneFadeToBlackDur = .5f;
	public float endCutsceneFadeInDur = 1;
}
