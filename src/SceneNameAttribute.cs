/*
 * Marker attributes for Inspector fields; they carry no data of their own.
 */
using UnityEngine;

public class SceneSelectorAttribute : PropertyAttribute
{
    public SceneSelectorAttribute()
    {
    }
}

public class TagSelectorAttribute : PropertyAttribute
{
    public TagSelectorAttribute()
    {
    }
}
