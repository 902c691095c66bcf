// Replacement for the GoKit tween library: the members this game calls, written from its callers.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only the eases this game uses are here; GoKit's own enum also has sine, cubic, elastic and other
/// curves and their in-out forms.
/// </summary>
public enum GoEaseType
{
    Linear,
    QuadIn,
    QuadOut,
    BackIn,
    BackOut,
    BounceOut
}

/// <summary>
/// GoKit also offers LateUpdate and FixedUpdate timing, which this enum leaves out.
/// </summary>
public enum GoUpdateType
{
    Update,
    TimeScaleIndependentUpdate
}

/// <summary>
/// What a tween animates and how: the chained calls each add a property or set an option.
/// </summary>
public class GoTweenConfig
{
    internal enum Property
    {
        AnchoredPosition,
        Scale,
        Alpha
    }

    internal readonly List<Property> properties = new List<Property>();
    internal readonly List<Vector3> endValues = new List<Vector3>();
    internal readonly List<bool> relative = new List<bool>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal GoUpdateType updateType = GoUpdateType.Update;
    internal float delay;
    internal Action<AbstractGoTween> onCompleteHandler;

    public GoTweenConfig anchoredPosition(Vector2 endValue, bool isRelative = false)
    {
        return Add(Property.AnchoredPosition, new Vector3(endValue.x, endValue.y, 0f), isRelative);
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        return Add(Property.Scale, endValue, isRelative);
    }

    internal GoTweenConfig alpha(float endValue)
    {
        return Add(Property.Alpha, new Vector3(endValue, 0f, 0f), false);
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }

    GoTweenConfig Add(Property property, Vector3 endValue, bool isRelative)
    {
        properties.Add(property);
        endValues.Add(endValue);
        relative.Add(isRelative);
        return this;
    }
}

/// <summary>
/// GoKit's tweens can also be paused, resumed, rewound and destroyed from this base class; here the
/// only member is Step, so a started tween runs until it completes or its target is gone.
/// </summary>
public abstract class AbstractGoTween
{
    /// <summary>
    /// Advances one frame; true once the tween is finished or its target is gone.
    /// </summary>
    internal abstract bool Step();
}

/// <summary>
/// Waits out the delay, then takes the target's current values and eases them to the end values
/// over the duration; onComplete runs once at the end.
/// </summary>
public class GoTween : AbstractGoTween
{
    readonly object target;
    readonly float duration;
    readonly GoTweenConfig config;
    readonly Vector3[] startValues;
    float delayLeft;
    float elapsed;
    bool started;
    bool finished;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        delayLeft = config.delay;
        startValues = new Vector3[config.properties.Count];
    }

    internal override bool Step()
    {
        UnityEngine.Object unityTarget = target as UnityEngine.Object;
        if (finished || target == null || (unityTarget is object && unityTarget == null))
        {
            return true;
        }
        float dt = config.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delayLeft > 0f)
        {
            delayLeft -= dt;
            if (delayLeft > 0f)
            {
                return false;
            }
            dt = -delayLeft;
        }
        if (!started)
        {
            started = true;
            for (int i = 0; i < startValues.Length; i++)
            {
                startValues[i] = Read(config.properties[i]);
            }
        }
        elapsed += dt;
        float t = duration > 0f ? Math.Min(elapsed / duration, 1f) : 1f;
        float eased = Ease(config.easeType, t);
        for (int i = 0; i < startValues.Length; i++)
        {
            Vector3 a = startValues[i];
            Vector3 b = config.endValues[i];
            if (config.relative[i])
            {
                b = new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
            }
            Write(config.properties[i], new Vector3(a.x + (b.x - a.x) * eased, a.y + (b.y - a.y) * eased, a.z + (b.z - a.z) * eased));
        }
        if (t < 1f)
        {
            return false;
        }
        finished = true;
        if (config.onCompleteHandler != null)
        {
            config.onCompleteHandler(this);
        }
        return true;
    }

    Vector3 Read(GoTweenConfig.Property property)
    {
        switch (property)
        {
            case GoTweenConfig.Property.AnchoredPosition:
                Vector2 position = ((RectTransform)target).anchoredPosition;
                return new Vector3(position.x, position.y, 0f);
            case GoTweenConfig.Property.Scale:
                return ((Transform)target).localScale;
            default:
                return new Vector3(((CanvasGroup)target).alpha, 0f, 0f);
        }
    }

    void Write(GoTweenConfig.Property property, Vector3 value)
    {
        switch (property)
        {
            case GoTweenConfig.Property.AnchoredPosition:
                ((RectTransform)target).anchoredPosition = new Vector2(value.x, value.y);
                break;
            case GoTweenConfig.Property.Scale:
                ((Transform)target).localScale = value;
                break;
            default:
                ((CanvasGroup)target).alpha = value.x;
                break;
        }
    }

    /// <summary>
    /// Robert Penner's easing equations on normalised time: 0 gives 0 and 1 gives 1.
    /// </summary>
    static float Ease(GoEaseType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case GoEaseType.QuadIn:
                return t * t;
            case GoEaseType.QuadOut:
                return -t * (t - 2f);
            case GoEaseType.BackIn:
                return t * t * ((s + 1f) * t - s);
            case GoEaseType.BackOut:
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
            case GoEaseType.BounceOut:
                if (t < 1f / 2.75f)
                {
                    return 7.5625f * t * t;
                }
                if (t < 2f / 2.75f)
                {
                    t -= 1.5f / 2.75f;
                    return 7.5625f * t * t + 0.75f;
                }
                if (t < 2.5f / 2.75f)
                {
                    t -= 2.25f / 2.75f;
                    return 7.5625f * t * t + 0.9375f;
                }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            default:
                return t;
        }
    }
}

/// <summary>
/// Starts tweens; each live one is run once a frame by the stand-ins' hidden driver.
/// </summary>
public static class Go
{
    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        StandInFrames.EveryFrame(tween.Step);
        return tween;
    }
}

public static class GoKitTweenExtensions
{
    public static GoTween alphaTo(this CanvasGroup self, float duration, float endValue, GoUpdateType updateType)
    {
        GoTweenConfig config = new GoTweenConfig().alpha(endValue);
        config.updateType = updateType;
        return Go.to(self, duration, config);
    }
}
