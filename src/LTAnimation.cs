using System;
using UnityEngine;

/// <summary>
/// One UI animation: the property it tweens, its start and end value, duration and easing.
/// </summary>
[Serializable]
public class LTAnimationData
{
    public enum AnimatedProperty { Scale, Alpha }

    /// <summary> Scale sets a uniform localScale; Alpha needs a CanvasGroup on the object. </summary>
    public AnimatedProperty Property = AnimatedProperty.Scale;
    public float From = 0f;
    public float To = 1f;
    public float Duration = 0.25f;
    public LeanTweenType Easing = LeanTweenType.easeOutSine;

    public LTAnimationData()
    {
    }

    public LTAnimationData(LTAnimationData other)
    {
        Property = other.Property;
        From = other.From;
        To = other.To;
        Duration = other.Duration;
        Easing = other.Easing;
    }
}

public static class LTAnimationController
{
    /// <summary>
    /// Sets the start value, then tweens to the end value. onStart runs at once, onUpdate each
    /// frame with the tweened value, onComplete after the end value is set.
    /// </summary>
    public static void AnimateWithEvents(GameObject target, LTAnimationData data, Action onStart = null,
        Action<float> onUpdate = null, Action onComplete = null)
    {
        onStart?.Invoke();

        LTDescr tween;
        if (data.Property == LTAnimationData.AnimatedProperty.Alpha)
        {
            CanvasGroup canvasGroup = target.GetComponent<CanvasGroup>();
            canvasGroup.alpha = data.From;
            tween = LeanTween.alphaCanvas(canvasGroup, data.To, data.Duration);
        }
        else
        {
            target.transform.localScale = Vector3.one * data.From;
            tween = target.LeanScale(Vector3.one * data.To, data.Duration);
        }

        tween.setEase(data.Easing).setIgnoreTimeScale(true).setOnComplete(() => onComplete?.Invoke());
        if (onUpdate != null)
            tween.setOnUpdate(onUpdate);
    }
}
