/*
 * Three components that pass Unity's 3D trigger enter, exit and stay callbacks on to UnityEvents
 * set in the Inspector, each carrying the other Collider. The callbacks are protected virtual, so
 * a subclass override that skips base stops the forwarding.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class OnTriggerEnterEvent : MonoBehaviour
{
    public UnityEventCollider onTriggerEnter = new UnityEventCollider();

    protected virtual void OnTriggerEnter(Collider other)
    {
        onTriggerEnter?.Invoke(other);
    }
}

[System.Serializable]
public class OnTriggerExitEvent : MonoBehaviour
{
    public UnityEventCollider onTriggerExit = new UnityEventCollider();

    protected virtual void OnTriggerExit(Collider other)
    {
        onTriggerExit?.Invoke(other);
    }
}

[System.Serializable]
public class OnTriggerStayEvent : MonoBehaviour
{
    public UnityEventCollider onTriggerStay = new UnityEventCollider();

    protected virtual void OnTriggerStay(Collider other)
    {
        onTriggerStay?.Invoke(other);
    }
}

/// <summary>
/// A concrete, non-generic subclass lets the Inspector show and save this event.
/// </summary>
[System.Serializable]
public class UnityEventCollider : UnityEvent<Collider>
{

}
