// Stand-in for the GoKit tween library, written from this project's callers: Go.to eases Transform
// rotation/position/localPosition and named float/Vector3 members of any object over time.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType
{
    Linear,
    BackIn,
    BackOut,
    ElasticOut,
    BounceOut
}

public static class Go
{
    static GoRunner runner;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("GoKit");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<GoRunner>();
        }
        GoTween tween = new GoTween(target, duration, config);
        runner.tweens.Add(tween);
        return tween;
    }

    public static void killAllTweensWithTarget(object target)
    {
        if (runner == null)
            return;
        foreach (GoTween tween in runner.tweens)
            if (tween.target == target)
                tween.dead = true;
    }

    // Steps every tween once a frame; a tween added during a frame is first stepped by the next Update.
    class GoRunner : MonoBehaviour
    {
        public List<GoTween> tweens = new List<GoTween>();

        void Update()
        {
            foreach (GoTween tween in tweens.ToArray())
            {
                if (tween.dead)
                    continue;
                UnityEngine.Object unityTarget = tween.target as UnityEngine.Object;
                if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
                    tween.dead = true;
                else if (tween.Step(Time.deltaTime))
                {
                    tween.dead = true;
                    tween.Complete();
                }
            }
            tweens.RemoveAll(t => t.dead);
        }
    }
}

public class GoTweenConfig
{
    internal List<GoTweenProperty> properties = new List<GoTweenProperty>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal Action<AbstractGoTween> onCompleteHandler;

    /// <summary>
    /// isRelative is ignored here and in position and localPosition, so the end value is always
    /// absolute; in GoKit a true isRelative adds the end value to the start value.
    /// </summary>
    public GoTweenConfig rotation(Vector3 endValue, bool isRelative = false)
    {
        return add(o => ((Transform)o).eulerAngles, (o, v) => ((Transform)o).eulerAngles = v, endValue, true);
    }

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        return add(o => ((Transform)o).position, (o, v) => ((Transform)o).position = v, endValue, false);
    }

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        return add(o => ((Transform)o).localPosition, (o, v) => ((Transform)o).localPosition = v, endValue, false);
    }

    // A float is carried in the x of a Vector3.
    public GoTweenConfig floatProp(string propertyName, float endValue)
    {
        return add(o => new Vector3((float)GetMember(o, propertyName), 0, 0), (o, v) => SetMember(o, propertyName, v.x),
            new Vector3(endValue, 0, 0), false);
    }

    public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue)
    {
        return add(o => (Vector3)GetMember(o, propertyName), (o, v) => SetMember(o, propertyName, v), endValue, false);
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }

    GoTweenConfig add(Func<object, Vector3> get, Action<object, Vector3> set, Vector3 end, bool angles)
    {
        properties.Add(new GoTweenProperty { get = get, set = set, end = end, angles = angles });
        return this;
    }

    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static object GetMember(object o, string name)
    {
        PropertyInfo p = o.GetType().GetProperty(name, Flags);
        return p != null ? p.GetValue(o) : o.GetType().GetField(name, Flags).GetValue(o);
    }

    static void SetMember(object o, string name, object value)
    {
        PropertyInfo p = o.GetType().GetProperty(name, Flags);
        if (p != null)
            p.SetValue(o, value);
        else
            o.GetType().GetField(name, Flags).SetValue(o, value);
    }
}

// One tweened value: read when the tween starts, then eased from there to the end value.
class GoTweenProperty
{
    public Func<object, Vector3> get;
    public Action<object, Vector3> set;
    public Vector3 end;
    public bool angles;
    Vector3 start, diff;

    public void Start(object target)
    {
        start = get(target);
        diff = end - start;
        // Euler angles turn the short way round.
        if (angles)
            diff = new Vector3(ShortAngle(diff.x), ShortAngle(diff.y), ShortAngle(diff.z));
    }

    public void Apply(object target, float t)
    {
        set(target, start + diff * t);
    }

    static float ShortAngle(float a)
    {
        a %= 360f;
        return a > 180f ? a - 360f : (a < -180f ? a + 360f : a);
    }
}

public abstract class AbstractGoTween
{
    internal Action<AbstractGoTween> onCompleteHandler;

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
    }
}

public class GoTween : AbstractGoTween
{
    internal readonly object target;
    internal bool dead;
    readonly float duration;
    readonly GoTweenConfig config;
    bool started;
    float elapsed;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
    }

    // Advances the tween by dt; true once it has reached its end.
    internal bool Step(float dt)
    {
        if (!started)
        {
            started = true;
            foreach (GoTweenProperty p in config.properties)
                p.Start(target);
        }
        elapsed += dt;
        float t = elapsed >= duration ? 1f : elapsed / duration;
        float eased = Ease(config.easeType, t);
        foreach (GoTweenProperty p in config.properties)
            p.Apply(target, eased);
        return t >= 1f;
    }

    internal void Complete()
    {
        if (config.onCompleteHandler != null)
            config.onCompleteHandler(this);
        if (onCompleteHandler != null)
            onCompleteHandler(this);
    }

    // Penner's easing equations over t in [0, 1].
    static float Ease(GoEaseType type, float t)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case GoEaseType.BackIn:
                return t * t * ((s + 1) * t - s);
            case GoEaseType.BackOut:
                t -= 1;
                return t * t * ((s + 1) * t + s) + 1;
            case GoEaseType.ElasticOut:
                if (t == 0 || t == 1)
                    return t;
                return MathF.Pow(2, -10 * t) * MathF.Sin((t - 0.075f) * (2 * MathF.PI) / 0.3f) + 1;
            case GoEaseType.BounceOut:
                if (t < 1 / 2.75f)
                    return 7.5625f * t * t;
                if (t < 2 / 2.75f)
                    return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                if (t < 2.5f / 2.75f)
                    return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
            default:
                return t;
        }
    }
}
