/*
 * Three components that pass Unity's 3D collision enter, exit and stay callbacks on to UnityEvents
 * set in the Inspector, each carrying the Collision. The callbacks are protected virtual, so a
 * subclass override that skips base stops the forwarding.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnCollisionEnterEvent : MonoBehaviour
{
    public UnityEventCollision onCollisionEnter = new UnityEventCollision();

    protected virtual void OnCollisionEnter(Collision collision)
    {
        onCollisionEnter?.Invoke(collision);
    }
}

public class OnCollisionExitEvent : MonoBehaviour
{
    public UnityEventCollision onCollisionExit = new UnityEventCollision();

    protected virtual void OnCollisionExit(Collision collision)
    {
        onCollisionExit?.Invoke(collision);
    }
}

public class OnCollisionStayEvent : MonoBehaviour
{
    public UnityEventCollision onCollisionStay = new UnityEventCollision();

    protected virtual void OnCollisionStay(Collision collision)
    {
        onCollisionStay?.Invoke(collision);
    }
}

/// <summary>
/// A concrete, non-generic subclass lets the Inspector show and save this event.
/// </summary>
[System.Serializable]
public class UnityEventCollision : UnityEvent<Collision>
{

}
