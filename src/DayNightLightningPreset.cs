/*
 * Asset of three gradients, sampled by time of day, for the ambient sky, ambient equator and sun
 * light colours.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "Day Night Lightning Preset", menuName = "Day Night Cycle/Day Night Lightning Preset", order = 1)]

public class DayNightLightningPreset : ScriptableObject
{
    public Gradient ambientSkyColor;
    public Gradient ambientEquatorColor;
    public Gradient directionalLightColor;
}
