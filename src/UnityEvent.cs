/*
 * Concrete, serializable UnityEvent subclasses for common single-argument types, so such events
 * can be shown and saved in the Inspector. UnityEventFloat, for instance, carries SceneChanger's
 * load progress. The empty constructors add nothing beyond the base class.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventBool : UnityEvent<bool>
{
    public UnityEventBool()
    {
    }
}

[System.Serializable]
public class UnityEventFloat : UnityEvent<float>
{
    public UnityEventFloat()
    {
    }
}

[System.Serializable]
public class UnityEventInt : UnityEvent<int>
{
    public UnityEventInt()
    {
    }
}

[System.Serializable]
public class UnityEventObject : UnityEvent<object>
{
    public UnityEventObject()
    {
    }
}

[System.Serializable]
public class UnityEventString : UnityEvent<string>
{
    public UnityEventString()
    {
    }
}

[System.Serializable]
public class UnityEventTransform : UnityEvent<Transform>
{
    public UnityEventTransform()
    {
    }
}

[System.Serializable]
public class UnityEventVector3 : UnityEvent<Vector3>
{
    public UnityEventVector3()
    {
    }
}
