/*
 * A Button that plays the AudioName sound on left clicks while interactable, before the usual
 * click handling runs. It also ties the enabled state of an optional AnimationClickDownAndUp to
 * interactability.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class ButtonWithSound : Button, ICustomEditor
{
    public bool IsInteractableAndAnimated
    {
        get => interactable;
        set
        {
            interactable = value;
            AnimationClickDownAndUp anim = GetComponent<AnimationClickDownAndUp>();
            if (anim != null)
            {
                anim.enabled = value;
            }
        }
    }

    public string AudioName = "";

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(AudioName) && interactable)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                AudioManager.Instance.PlayAudio(AudioName);
            }
        }

        // The base call runs whether or not a sound played, so onClick handling is unchanged.
        base.OnPointerClick(eventData);
    }
}
