using UnityEngine;

/// <summary>
/// One live instance of T: the first one awake, else one found in the scene, else a new object.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so a new one is found or made.
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    GameObject singleton = new GameObject(typeof(T).Name + " (Singleton)");
                    _instance = singleton.AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    /// <summary> Registers the first instance; a later duplicate destroys its own object. </summary>
    protected virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }
}
