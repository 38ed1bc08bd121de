// Stand-in for the LeanTween tweening library: tweens advanced by the engine's frame loop.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds only part of the library's ease types. The library also has cubic-out, quart, quint, expo,
/// circ, bounce, back, elastic and other values, which cannot be chosen here.
/// </summary>
public enum LeanTweenType
{
    notUsed,
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeInCubic,
    easeInSine,
    easeOutSine,
    easeInOutSine
}

/// <summary>
/// One tween: from the value at its start to the target over <see cref="time"/> seconds, then onComplete once.
/// </summary>
public class LTDescr
{
    private static int _nextId;

    internal readonly GameObject target;
    internal readonly float time;
    internal float elapsed;
    internal float delay;
    internal bool started;
    internal bool cancelled;
    internal System.Action begin;
    internal System.Func<float, float> apply;
    internal System.Action<float> onUpdate;
    internal System.Action onComplete;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal AnimationCurve curve;
    internal bool ignoreTimeScale;

    public int uniqueId { get; } = ++_nextId;
    public int id => uniqueId;

    internal LTDescr(GameObject target, float time)
    {
        this.target = target;
        this.time = time;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        curve = null;
        return this;
    }

    public LTDescr setEase(AnimationCurve easeCurve)
    {
        curve = easeCurve;
        return this;
    }

    public LTDescr setEaseInOutQuad() => setEase(LeanTweenType.easeInOutQuad);
    public LTDescr setEaseInOutSine() => setEase(LeanTweenType.easeInOutSine);

    /// <summary>Runs on real time, so it still plays while Time.timeScale is 0.</summary>
    public LTDescr setIgnoreTimeScale(bool ignore)
    {
        ignoreTimeScale = ignore;
        return this;
    }

    public LTDescr setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    public LTDescr setOnComplete(System.Action action)
    {
        onComplete = action;
        return this;
    }

    /// <summary>Each frame: the tweened value of a float tween (alpha, y), else the eased ratio.</summary>
    public LTDescr setOnUpdate(System.Action<float> action)
    {
        onUpdate = action;
        return this;
    }

    internal float Ease(float t)
    {
        if (curve != null)
        {
            return curve.Evaluate(t);
        }

        switch (ease)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
            default: return t;
        }
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();

    /// <summary>Called by the engine once a frame with the scaled and the real delta time.</summary>
    internal static void EngineTick(float deltaTime, float unscaledDeltaTime)
    {
        foreach (LTDescr d in _tweens.ToArray())
        {
            if (d.cancelled)
            {
                continue;
            }

            if (d.target is object && d.target == null)
            {
                _tweens.Remove(d);
                continue;
            }

            d.elapsed += d.ignoreTimeScale ? unscaledDeltaTime : deltaTime;
            if (d.elapsed < d.delay)
            {
                continue;
            }

            if (!d.started)
            {
                d.started = true;
                d.begin?.Invoke();
            }

            float t = d.time <= 0f ? 1f : Mathf.Clamp01((d.elapsed - d.delay) / d.time);
            float e = t >= 1f ? 1f : d.Ease(t);
            float value = d.apply != null ? d.apply(e) : e;
            d.onUpdate?.Invoke(value);
            if (t >= 1f)
            {
                _tweens.Remove(d);
                d.onComplete?.Invoke();
            }
        }
    }

    /// <summary>Drops every tween (engine reset).</summary>
    internal static void EngineReset()
    {
        _tweens.Clear();
    }

    private static LTDescr Add(GameObject target, float time)
    {
        var d = new LTDescr(target, time);
        _tweens.Add(d);
        return d;
    }

    private static LTDescr Tween(GameObject target, float time, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 to)
    {
        LTDescr d = Add(target, time);
        Vector3 from = default;
        d.begin = () => from = get();
        d.apply = e =>
        {
            set(from + (to - from) * e);
            return e;
        };
        return d;
    }

    public static LTDescr delayedCall(float delayTime, System.Action callback)
    {
        return Add(null, delayTime).setOnComplete(callback);
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, System.Action callback)
    {
        return Add(gameObject, delayTime).setOnComplete(callback);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Tween(gameObject, time, () => tr.position, v => tr.position = v, to);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Tween(gameObject, time, () => tr.localPosition, v => tr.localPosition = v, to);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        LTDescr d = Add(gameObject, time);
        float from = 0f;
        d.begin = () => from = tr.localPosition.y;
        d.apply = e =>
        {
            Vector3 p = tr.localPosition;
            p.y = from + (to - from) * e;
            tr.localPosition = p;
            return p.y;
        };
        return d;
    }

    /// <summary>Turns each Euler axis the short way round to the target angles.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Rotate(gameObject, time, () => tr.rotation.eulerAngles, v => tr.rotation = Quaternion.Euler(v), to);
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Rotate(gameObject, time, () => tr.localRotation.eulerAngles, v => tr.localRotation = Quaternion.Euler(v), to);
    }

    private static LTDescr Rotate(GameObject target, float time, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 to)
    {
        LTDescr d = Add(target, time);
        Vector3 from = default;
        Vector3 delta = default;
        d.begin = () =>
        {
            from = get();
            delta = new Vector3(Wrap(to.x - from.x), Wrap(to.y - from.y), Wrap(to.z - from.z));
        };
        d.apply = e =>
        {
            set(from + delta * e);
            return e;
        };
        return d;
    }

    private static float Wrap(float degrees)
    {
        degrees %= 360f;
        return degrees > 180f ? degrees - 360f : degrees < -180f ? degrees + 360f : degrees;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Tween(gameObject, time, () => tr.localScale, v => tr.localScale = v, to);
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        LTDescr d = Add(canvasGroup.gameObject, time);
        float from = 0f;
        d.begin = () => from = canvasGroup.alpha;
        d.apply = e => canvasGroup.alpha = from + (to - from) * e;
        return d;
    }

    /// <summary>Cancels the tweens on the object; they never complete.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr d in _tweens)
        {
            if (d.target is object && ReferenceEquals(d.target, gameObject))
            {
                d.cancelled = true;
            }
        }

        _tweens.RemoveAll(d => d.cancelled);
    }

    public static void cancel(RectTransform rectTransform)
    {
        cancel(rectTransform.gameObject);
    }

    public static void cancel(int uniqueId)
    {
        foreach (LTDescr d in _tweens)
        {
            if (d.uniqueId == uniqueId)
            {
                d.cancelled = true;
            }
        }

        _tweens.RemoveAll(d => d.cancelled);
    }
}

public static class LeanTweenExt
{
    public static LTDescr LeanScale(this GameObject gameObject, Vector3 to, float time)
    {
        return LeanTween.scale(gameObject, to, time);
    }

    public static LTDescr LeanMoveLocalY(this GameObject gameObject, float to, float time)
    {
        return LeanTween.moveLocalY(gameObject, to, time);
    }
}
