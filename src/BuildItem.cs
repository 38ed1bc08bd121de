using UnityEngine;

namespace BuildSystem
{
    /// <summary>
    /// A placeable item. Saves and DataManager find it by its asset name.
    /// </summary>
    [CreateAssetMenu(fileName = "Build Item", menuName = "WarnetKW/Build Item")]
    public class BuildItem : ScriptableObject
    {
        public GameObject Prefab;
        /// <summary> Points the wishing well gives for this item. </summary>
        public int wishingWellPoint;
        /// <summary> Wall items stay kinematic once placed instead of falling. </summary>
        public bool isWallObject;
    }
}
