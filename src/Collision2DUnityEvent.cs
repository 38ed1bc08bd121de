/*
 * Three components that pass Unity's 2D collision enter, exit and stay callbacks on to UnityEvents
 * set in the Inspector, each carrying the Collision2D. The file also holds the serializable event
 * type they share. The callbacks are protected virtual, so a subclass override that skips base
 * stops the forwarding.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnCollisionEnter2DEvent : MonoBehaviour
{
    public UnityEventCollision2D onCollisionEnter2D = new UnityEventCollision2D();

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        onCollisionEnter2D?.Invoke(collision);
    }
}

public class OnCollisionExit2DEvent : MonoBehaviour
{
    public UnityEventCollision2D onCollisionExit2D = new UnityEventCollision2D();

    protected virtual void OnCollisionExit2D(Collision2D collision)
    {
        onCollisionExit2D?.Invoke(collision);
    }
}

public class OnCollisionStay2DEvent : MonoBehaviour
{
    public UnityEventCollision2D onCollisionStay2D = new UnityEventCollision2D();

    protected virtual void OnCollisionStay2D(Collision2D collision)
    {
        onCollisionStay2D?.Invoke(collision);
    }
}

/// <summary>
/// A concrete, non-generic subclass lets the Inspector show and save this event.
/// </summary>
[System.Serializable]
public class UnityEventCollision2D : UnityEvent<Collision2D>
{

}
