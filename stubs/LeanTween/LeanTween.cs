// Stand-in for the LeanTween tweening plug-in: real tweens of position, scale and values, advanced by the
// engine stand-in's frame loop (after coroutines, before LateUpdate), with delays, easing, repeats,
// ping-pong, completion callbacks and unscaled ("estimated") time.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear, easeOutQuad, easeInCubic, easeOutCubic, easeInQuart, easeOutQuart,
    easeInExpo, easeOutExpo, easeInOutExpo, easeInBack, easeOutBounce, easeOutElastic
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return Add(new LTDescr(gameObject, LTDescr.Kind.Move, to, time)); }
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { return Add(new LTDescr(gameObject, LTDescr.Kind.MoveLocal, to, time)); }
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return Add(new LTDescr(gameObject, LTDescr.Kind.Scale, to, time)); }
    public static LTDescr scaleX(GameObject gameObject, float to, float time) { return Add(new LTDescr(gameObject, LTDescr.Kind.ScaleX, new Vector3(to, 0, 0), time)); }
    public static LTDescr scaleY(GameObject gameObject, float to, float time) { return Add(new LTDescr(gameObject, LTDescr.Kind.ScaleY, new Vector3(0, to, 0), time)); }

    /// <summary>Tweens a number from one value to another, handing each step to the callback.</summary>
    public static LTDescr value(GameObject gameObject, Action<float> callback, float from, float to, float time)
    {
        return Add(new LTDescr(gameObject, LTDescr.Kind.Value, new Vector3(to, 0, 0), time) { onValue = v => callback(v.x) }.setFrom(new Vector3(from, 0, 0)));
    }
    public static LTDescr value(GameObject gameObject, Action<Vector3> callback, Vector3 from, Vector3 to, float time)
    {
        return Add(new LTDescr(gameObject, LTDescr.Kind.Value, to, time) { onValue = callback }.setFrom(from));
    }
    /// <summary>Tweens a number, sending each step to the object's method of that name.</summary>
    public static LTDescr value(GameObject gameObject, string callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, v => gameObject.SendMessage(callOnUpdate, v, SendMessageOptions.DontRequireReceiver), from, to, time);
    }

    /// <summary>Drops every tween.</summary>
    public static void reset() { tweens.Clear(); }

    static LTDescr Add(LTDescr d) { tweens.Add(d); return d; }
    internal static void Remove(LTDescr d) { tweens.Remove(d); }

    /// <summary>One frame of every tween; the frame loop calls it.</summary>
    internal static void Step()
    {
        foreach (LTDescr d in tweens.ToArray())
            if (tweens.Contains(d) && d.Advance(d.useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime)) tweens.Remove(d);
    }

    internal static float Ease(LeanTweenType ease, float t)
    {
        const float back = 1.70158f;
        switch (ease)
        {
            case LeanTweenType.easeOutQuad: return 1 - (1 - t) * (1 - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1 - Mathf.Pow(1 - t, 3);
            case LeanTweenType.easeInQuart: return t * t * t * t;
            case LeanTweenType.easeOutQuart: return 1 - Mathf.Pow(1 - t, 4);
            case LeanTweenType.easeInExpo: return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
            case LeanTweenType.easeOutExpo: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                return t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, 10 - 20 * t)) / 2;
            case LeanTweenType.easeInBack: return t * t * ((back + 1) * t - back);
            case LeanTweenType.easeOutElastic:
                if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                return Mathf.Pow(2, -10 * t) * Mathf.Sin((10 * t - 0.75f) * 2 * Mathf.PI / 3) + 1;
            case LeanTweenType.easeOutBounce:
                // Four falling arcs, each lower than the last, landing on 1.
                const float n = 7.5625f, d = 2.75f;
                if (t < 1 / d) return n * t * t;
                if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                t -= 2.625f / d; return n * t * t + 0.984375f;
            default: return t;
        }
    }
}

/// <summary>One tween, set up by chained calls.</summary>
public class LTDescr
{
    internal enum Kind { Move, MoveLocal, Scale, ScaleX, ScaleY, Value }

    readonly GameObject target;
    readonly Kind kind;
    readonly float time;
    Vector3 from, to;
    bool fromSet, started;
    float passed, delay;
    int legsLeft = 1;
    bool pingPong;
    LeanTweenType ease = LeanTweenType.linear;
    Action onComplete;
    Action<object> onCompleteWithParam;
    object onCompleteParam;
    internal bool useEstimatedTime;
    bool destroyOnComplete;
    internal Action<Vector3> onValue;

    internal LTDescr(GameObject target, Kind kind, Vector3 to, float time)
    {
        this.target = target; this.kind = kind; this.to = to; this.time = time;
    }

    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setUseEstimatedTime(bool useEstimatedTime) { this.useEstimatedTime = useEstimatedTime; return this; }
    public LTDescr setFrom(Vector3 from) { this.from = from; fromSet = true; return this; }
    /// <summary>Runs that many legs in all (with ping-pong each leg turns back).</summary>
    public LTDescr setRepeat(int repeat) { legsLeft = repeat; return this; }
    /// <summary>Goes there and back; with no repeat set it never ends.</summary>
    public LTDescr setLoopPingPong() { pingPong = true; if (legsLeft <= 1) legsLeft = -1; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    internal LTDescr SetOnCompleteWithParam(Action<object> onComplete) { onCompleteWithParam = onComplete; return this; }
    public LTDescr setOnCompleteParam(object param) { onCompleteParam = param; return this; }
    /// <summary>With true, the tweened object is destroyed when the tween ends.</summary>
    public LTDescr setDestroyOnComplete(bool doesDestroy) { destroyOnComplete = doesDestroy; return this; }
    /// <summary>Stops the tween where it is, without its completion.</summary>
    public void cancel() { LeanTween.Remove(this); }

    Vector3 Current
    {
        get
        {
            Transform t = target.transform;
            switch (kind)
            {
                case Kind.Move: return t.position;
                case Kind.MoveLocal: return t.localPosition;
                case Kind.Value: return from;
                default: return t.localScale;
            }
        }
    }

    void Apply(Vector3 v)
    {
        Transform t = target.transform;
        switch (kind)
        {
            case Kind.Move: t.position = v; break;
            case Kind.MoveLocal: t.localPosition = v; break;
            case Kind.Scale: t.localScale = v; break;
            case Kind.ScaleX: t.localScale = new Vector3(v.x, t.localScale.y, t.localScale.z); break;
            case Kind.ScaleY: t.localScale = new Vector3(t.localScale.x, v.y, t.localScale.z); break;
            case Kind.Value: onValue(v); break;
        }
    }

    /// <summary>Moves the tween on by dt; true when it has ended.</summary>
    internal bool Advance(float dt)
    {
        if (target == null) return true;
        if (delay > 0) { delay -= dt; if (delay > 0) return false; dt = -delay; }
        if (!started) { started = true; if (!fromSet) from = Current; }
        passed += dt;
        float ratio = time > 0 ? Mathf.Min(passed / time, 1f) : 1f;
        try { Apply(Vector3.LerpUnclamped(from, to, LeanTween.Ease(ease, ratio))); }
        catch (Exception e) { Debug.LogException(e); }
        if (ratio < 1f) return false;
        if (legsLeft < 0 || --legsLeft > 0)
        {
            passed = 0;
            if (pingPong) { Vector3 f = from; from = to; to = f; }
            return false;
        }
        try
        {
            if (onCompleteWithParam != null) onCompleteWithParam(onCompleteParam);
            else onComplete?.Invoke();
        }
        catch (Exception e) { Debug.LogException(e); }
        if (destroyOnComplete) UnityEngine.Object.Destroy(target);
        return true;
    }
}

/// <summary>The on-complete taking the param. An extension, so that a parameterless anonymous method binds
/// to setOnComplete(Action), as it does in the game's calls.</summary>
public static class LTDescrOnCompleteWithParam
{
    public static LTDescr setOnComplete(this LTDescr descr, Action<object> onComplete) { return descr.SetOnCompleteWithParam(onComplete); }
}
