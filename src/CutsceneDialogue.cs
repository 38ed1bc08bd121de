/*
 * Serializable data for one dialogue entry: two strings and a float duration.
 */
using UnityEngine;

[System.Serializable]
public class CutsceneDialogue
{
	public string en;
	public string id;

	public float duration;
}
