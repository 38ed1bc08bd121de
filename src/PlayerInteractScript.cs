/*
 * Tracks the single interactable trigger the player stands in and toggles interaction with it on
 * the interact key. Each Interact flips HasEntered and calls Execute, so the same Execute both
 * opens and closes. ExitInteract calls Execute once more only when an interaction is open. This
 * happens when the player leaves the trigger or enters another one.
 */
using UnityEngine;

public class PlayerInteractScript : MonoBehaviour
{
    public KeyCode interactKey;

    [SerializeField]
    private ITriggerEvent _currentTriggerEvent;

    private bool _isInteracting;
    /// <summary>
    /// True while an interaction is open; it tells the next Execute call to close it.
    /// </summary>
    private bool _hasEntered;

    public ITriggerEvent CurrentTriggerEvent { get { return _currentTriggerEvent; } }
    public bool IsInteracting { get { return _isInteracting; } set { _isInteracting = value; } }
    public bool HasEntered { get { return _hasEntered; } set { _hasEntered = value; } }

    private void OnTriggerEnter(Collider other)
    {
        ITriggerEvent triggerEvent = other.GetComponent<ITriggerEvent>();

        if (triggerEvent != null)
        {
            // The latest trigger entered replaces the previous one, whose open interaction is
            // closed first; overlapping triggers are not stacked.
            if (triggerEvent != _currentTriggerEvent)
                ExitInteract();
            _currentTriggerEvent = triggerEvent;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        ITriggerEvent triggerEvent = other.GetComponent<ITriggerEvent>();

        // Only leaving the current trigger clears it.
        if (triggerEvent != null && triggerEvent == _currentTriggerEvent)
        {
            if (HasEntered)
            {
                ExitInteract();
            }

            _currentTriggerEvent = null;
        }
    }

    public void ClearTriggerEvent()
    {
        if (_currentTriggerEvent != null)
        {
            HasEntered = false;
            _currentTriggerEvent = null;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(interactKey))
        {
            Interact();
        }
    }

    public void Interact()
    {
        if (_currentTriggerEvent != null)
        {
            // Example: the first press sets HasEntered to true and opens, the second sets it to
            // false and closes; both presses call Execute.
            HasEntered = !HasEntered;
            _currentTriggerEvent.Execute();
        }
    }

    /// <summary>
    /// Closes only an open interaction, using the same Execute call that opened it.
    /// </summary>
    public void ExitInteract()
    {
        if (HasEntered)
        {
            // Relies on _currentTriggerEvent still being set while HasEntered is true, so callers
            // clear the trigger only after this.
            _currentTriggerEvent.Execute();
            HasEntered = false;
        }
    }
}
