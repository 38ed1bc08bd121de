/*
 * Empty PropertyAttribute that only marks a field so that a custom property drawer can target it.
 */
using UnityEngine;

public class AudioDataSelectorAttribute : PropertyAttribute { }
