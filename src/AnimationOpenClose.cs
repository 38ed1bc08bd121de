using System;
using UnityEngine;

/// <summary>
/// Opens and closes a menu panel with its two animations.
/// </summary>
public class AnimationOpenClose : MonoBehaviour
{
    [SerializeField] LTAnimationData _openAnimation = new LTAnimationData();
    [SerializeField] LTAnimationData _closeAnimation = new LTAnimationData
    {
        From = 1f,
        To = 0f,
        Easing = LeanTweenType.easeInSine
    };

    /// <summary> Activates the object and plays the open animation, cutting off a running close. </summary>
    public void AnimationOpen()
    {
        gameObject.SetActive(true);
        LeanTween.cancel(gameObject);
        LTAnimationController.AnimateWithEvents(gameObject, _openAnimation);
    }

    /// <summary> The object stays active; callers deactivate it in onComplete. </summary>
    public void AnimationClose(Action onStart = null, Action<float> onUpdate = null, Action onComplete = null)
    {
        LeanTween.cancel(gameObject);
        LTAnimationController.AnimateWithEvents(gameObject, _closeAnimation, onStart, onUpdate, onComplete);
    }
}
