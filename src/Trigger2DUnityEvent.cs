/*
 * Three components that pass Unity's 2D trigger enter, exit and stay callbacks on to UnityEvents
 * set in the Inspector, each carrying the other Collider2D. The callbacks are protected virtual,
 * so a subclass override that skips base stops the forwarding.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnTriggerEnter2DEvent : MonoBehaviour
{
    public UnityEventCollider2D onTriggerEnter2D = new UnityEventCollider2D();

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        onTriggerEnter2D?.Invoke(other);
    }
}

public class OnTriggerExit2DEvent : MonoBehaviour
{
    public UnityEventCollider2D onTriggerExit2D = new UnityEventCollider2D();

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        onTriggerExit2D?.Invoke(other);
    }
}

public class OnTriggerStay2DEvent : MonoBehaviour
{
    public UnityEventCollider2D onTriggerStay2D = new UnityEventCollider2D();

    protected virtual void OnTriggerStay2D(Collider2D other)
    {
        onTriggerStay2D?.Invoke(other);
    }
}



/// <summary>
/// A concrete, non-generic subclass lets the Inspector show and save this event.
/// </summary>
[System.Serializable]
public class UnityEventCollider2D : UnityEvent<Collider2D>
{

}
