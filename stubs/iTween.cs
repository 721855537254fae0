// Stand-in for the iTween animation plug-in, written from this project's callers (MoveSample,
// RotateSample): MoveBy and RotateBy move a GameObject over time, eased, back and forth (loopType pingPong).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    bool rotate;
    Vector3 amount;
    float time, delay;
    string easeType;
    float runningTime;
    bool reverse;
    // The share of amount already applied, so each frame moves by the difference.
    Vector3 applied;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, false);
    }

    // Amounts are fractions of a full turn.
    public static void RotateBy(GameObject target, Hashtable args)
    {
        Launch(target, args, true);
    }

    static void Launch(GameObject target, Hashtable args, bool rotate)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.rotate = rotate;
        tween.amount = new Vector3(Get(args, "x", 0), Get(args, "y", 0), Get(args, "z", 0)) * (rotate ? 360f : 1f);
        tween.time = Get(args, "time", 1);
        tween.delay = Get(args, "delay", 0);
        tween.easeType = args["easeType"].ToString();
    }

    static float Get(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
    }

    void Update()
    {
        if (delay > 0)
        {
            delay -= Time.deltaTime;
            return;
        }
        runningTime += Time.deltaTime;
        float percentage = runningTime >= time ? 1f : runningTime / time;
        Apply(Ease(reverse ? 1f - percentage : percentage));
        if (percentage < 1f)
            return;
        // An end reached: pingPong turns back.
        runningTime = 0;
        reverse = !reverse;
    }

    // Moves or turns in the object's own space to the eased share of amount.
    void Apply(float share)
    {
        Vector3 step = amount * share - applied;
        applied = amount * share;
        if (rotate)
            transform.Rotate(step);
        else
            transform.position += transform.rotation * step;
    }

    // Penner's easing equations over t in [0, 1].
    float Ease(float t)
    {
        switch (easeType)
        {
            case "easeInOutBack":
                const float s = 1.70158f * 1.525f;
                return t < 0.5f
                    ? (2 * t) * (2 * t) * ((s + 1) * 2 * t - s) / 2
                    : ((2 * t - 2) * (2 * t - 2) * ((s + 1) * (2 * t - 2) + s) + 2) / 2;
            default: // easeInOutExpo
                if (t == 0 || t == 1)
                    return t;
                return t < 0.5f ? MathF.Pow(2, 20 * t - 10) / 2 : (2 - MathF.Pow(2, -20 * t + 10)) / 2;
        }
    }
}
