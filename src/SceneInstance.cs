using UnityEngine;

/// <summary>
/// Creates a normal C# singleton pattern. <br />
/// </summary>
public class SceneInstance<T> : MonoBehaviour where T : MonoBehaviour {
    private static T _instance;
    public static T Instance => _instance;

    /// <summary> Checks whether the singleton instance is initialized or not. </summary>
    public static bool HasInstance => _instance != null;

    /// <summary> Useful if the Awake method is/will be needed in the child class. </summary>
    protected virtual void Awake() => _instance = this as T;

    /// <summary> Clears the singleton instance once destroyed. </summary>
    protected virtual void OnDestroy() => _instance = default(T);
}
