// Stand-in for LeanTween (tweening package): not the package; runs the tweens src/ starts on the engine stand-in's simulated time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    notUsed, linear,
    easeInQuad, easeOutQuad, easeInOutQuad,
    easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuint,
    easeInSine, easeOutSine, easeInOutSine,
    easeOutExpo, easeInOutExpo,
    easeOutCirc,
    easeInBack, easeOutBack,
    punch, animationCurve,
    once, clamp, pingPong
}

// One running tween. Values are carried as Vector4 (x..w); single-axis tweens use x only.
public class LTDescr
{
    public Action onComplete;

    internal GameObject target;     // null only for delayedCall
    internal bool hasTarget;
    internal float time;
    internal double passed;
    internal LeanTweenType ease = LeanTweenType.linear, loopType = LeanTweenType.once;
    internal int loopCount, loopsDone;
    internal bool started, dead, backwards;
    internal Vector4 from, to;
    internal Func<Vector4> read;    // reads the start value when the tween begins; null: from is given
    internal Action<Vector4> write;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
    public LTDescr setLoopType(LeanTweenType type) { loopType = type; return this; }
    public LTDescr setLoopCount(int count) { loopCount = count; return this; }

    // Advances by dt; returns true when the tween has ended (the caller then runs onComplete).
    internal bool Advance(float dt)
    {
        if (!started) { started = true; if (read != null) from = read(); }
        passed += dt;
        bool legDone = passed + 1e-5 >= time;
        float ratio = legDone || time <= 0f ? 1f : (float)(passed / time);
        float e = LeanTween.Ease(ease, backwards ? 1f - ratio : ratio);
        write?.Invoke(from + (to - from) * e);
        if (!legDone) return false;
        LeanTweenType loop = loopType == LeanTweenType.once && loopCount > 1 ? LeanTweenType.clamp : loopType;
        if (loop != LeanTweenType.clamp && loop != LeanTweenType.pingPong) return true;
        loopsDone++;
        if (loopCount > 0 && loopsDone >= loopCount) return true;
        passed = time > 0f ? Math.Max(0.0, passed - time) : 0.0;
        if (loop == LeanTweenType.pingPong) backwards = !backwards;
        return false;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenRunner runner;

    // Hidden DontDestroyOnLoad object whose Update drives every tween. If it is gone (EngineLoop.Reset
    // destroys every object), the tweens it drove go with it and a new one is made on the next use.
    static void EnsureRunner()
    {
        if (runner != null) return;
        tweens.Clear();
        var go = new GameObject("~LeanTweenRunner");
        UnityEngine.Object.DontDestroyOnLoad(go);
        runner = go.AddComponent<LeanTweenRunner>();
    }

    internal static void RunnerDestroyed(LeanTweenRunner r)
    {
        if (ReferenceEquals(r, runner)) { runner = null; tweens.Clear(); }
    }

    internal static void Step(float dt)
    {
        tweens.RemoveAll(t => t.dead);
        foreach (var t in tweens.ToArray())
        {
            if (t.dead) continue;
            // A tween whose GameObject was destroyed is dropped without completing, as LeanTween does.
            if (t.hasTarget && t.target == null) { t.dead = true; continue; }
            if (!t.Advance(dt)) continue;
            t.dead = true;
            t.onComplete?.Invoke();
        }
    }

    static LTDescr Add(GameObject target, float time, Vector4 to, Func<Vector4> read, Action<Vector4> write)
    {
        EnsureRunner();
        var d = new LTDescr { target = target, hasTarget = !ReferenceEquals(target, null), time = time, to = to, read = read, write = write };
        tweens.Add(d);
        return d;
    }

    static LTDescr Add(GameObject target, float time, Vector4 from, Vector4 to, Action<Vector4> write)
    {
        var d = Add(target, time, to, null, write);
        d.from = from;
        return d;
    }

    static Vector4 V(Vector3 v) => new Vector4(v.x, v.y, v.z, 0f);
    static Vector3 V3(Vector4 v) => new Vector3(v.x, v.y, v.z);
    static Vector4 V(Color c) => new Vector4(c.r, c.g, c.b, c.a);
    static Vector4 V(float f) => new Vector4(f, 0f, 0f, 0f);

    // World / local position, whole vector or one axis (the other axes are read each step so
    // tweens on different axes of one object run side by side).
    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Add(go, time, V(to), () => V(t.position), v => t.position = V3(v));
    }

    // UI move: a RectTransform moves by its anchoredPosition3D.
    public static LTDescr move(RectTransform rt, Vector3 to, float time)
    {
        return Add(rt.gameObject, time, V(to), () => V(rt.anchoredPosition3D), v => rt.anchoredPosition3D = V3(v));
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Add(go, time, V(to), () => V(t.localPosition), v => t.localPosition = V3(v));
    }

    static LTDescr Axis(GameObject go, float to, float time, int axis, bool local)
    {
        Transform t = go.transform;
        return Add(go, time, V(to), () => V((local ? t.localPosition : t.position)[axis]), v =>
        {
            Vector3 p = local ? t.localPosition : t.position;
            p[axis] = v.x;
            if (local) t.localPosition = p; else t.position = p;
        });
    }

    public static LTDescr moveX(GameObject go, float to, float time) => Axis(go, to, time, 0, false);
    public static LTDescr moveY(GameObject go, float to, float time) => Axis(go, to, time, 1, false);
    public static LTDescr moveZ(GameObject go, float to, float time) => Axis(go, to, time, 2, false);
    public static LTDescr moveLocalX(GameObject go, float to, float time) => Axis(go, to, time, 0, true);
    public static LTDescr moveLocalY(GameObject go, float to, float time) => Axis(go, to, time, 1, true);
    public static LTDescr moveLocalZ(GameObject go, float to, float time) => Axis(go, to, time, 2, true);

    // Rotations interpolate the Euler angles from the ones read at the start to the given ones,
    // so -360 on one axis makes a full turn.
    public static LTDescr rotate(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Add(go, time, V(to), () => V(t.eulerAngles), v => t.eulerAngles = V3(v));
    }

    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Add(go, time, V(to), () => V(t.localEulerAngles), v => t.localEulerAngles = V3(v));
    }

    static LTDescr RotateAxis(GameObject go, float to, float time, int axis)
    {
        Transform t = go.transform;
        return Add(go, time, V(to), () => V(t.localEulerAngles[axis]), v =>
        {
            Vector3 e = t.localEulerAngles;
            e[axis] = v.x;
            t.localEulerAngles = e;
        });
    }

    public static LTDescr rotateX(GameObject go, float to, float time) => RotateAxis(go, to, time, 0);
    public static LTDescr rotateY(GameObject go, float to, float time) => RotateAxis(go, to, time, 1);
    public static LTDescr rotateZ(GameObject go, float to, float time) => RotateAxis(go, to, time, 2);

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Add(go, time, V(to), () => V(t.localScale), v => t.localScale = V3(v));
    }

    // UI fades: alpha changes the alpha of the Graphic (Image...) on the RectTransform's object,
    // textAlpha that of its Text. An object without one still runs and completes.
    public static LTDescr alpha(RectTransform rt, float to, float time) => Fade(rt, rt.GetComponent<Graphic>(), to, time);
    public static LTDescr textAlpha(RectTransform rt, float to, float time) => Fade(rt, rt.GetComponent<Text>(), to, time);

    static LTDescr Fade(RectTransform rt, Graphic g, float to, float time)
    {
        return Add(rt.gameObject, time, V(to), () => V(g != null ? g.color.a : 0f), v =>
        {
            if (g == null) return;
            Color c = g.color;
            c.a = v.x;
            g.color = c;
        });
    }

    // Value tweens hand the eased value to the callback each step; they belong to the given object
    // (cancel(go) stops them, and they are dropped if it is destroyed).
    public static LTDescr value(GameObject go, Action<float> callback, float from, float to, float time)
    {
        return Add(go, time, V(from), V(to), v => callback(v.x));
    }

    public static LTDescr value(GameObject go, Action<Color> callback, Color from, Color to, float time)
    {
        return Add(go, time, V(from), V(to), v => callback(new Color(v.x, v.y, v.z, v.w)));
    }

    // Not tied to any object: always completes after the delay.
    public static LTDescr delayedCall(float delay, Action callback)
    {
        return Add(null, delay, Vector4.zero, null, null).setOnComplete(callback);
    }

    // Stops every tween on the object without calling onComplete.
    public static void cancel(GameObject go)
    {
        foreach (var t in tweens)
            if (t.hasTarget && ReferenceEquals(t.target, go)) t.dead = true;
    }

    // Eases t in [0,1] with the standard formulas. punch goes out to the target and back, ending at
    // the start. animationCurve without a curve (src/ never passes one) is linear.
    internal static float Ease(LeanTweenType type, float t)
    {
        if (type == LeanTweenType.punch)
            return t <= 0f || t >= 1f ? 0f : (float)(Math.Sin(4 * Math.PI * t) * Math.Pow(1 - t, 3) / 0.67);
        if (t <= 0f) return 0f;
        if (t >= 1f) return 1f;
        double x = t;
        const double c1 = 1.70158, c3 = c1 + 1;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return (float)(x * x);
            case LeanTweenType.easeOutQuad: return (float)(1 - (1 - x) * (1 - x));
            case LeanTweenType.easeInOutQuad: return (float)InOut(x, 2);
            case LeanTweenType.easeInCubic: return (float)Math.Pow(x, 3);
            case LeanTweenType.easeOutCubic: return (float)(1 - Math.Pow(1 - x, 3));
            case LeanTweenType.easeInOutCubic: return (float)InOut(x, 3);
            case LeanTweenType.easeInQuint: return (float)Math.Pow(x, 5);
            case LeanTweenType.easeInSine: return (float)(1 - Math.Cos(x * Math.PI / 2));
            case LeanTweenType.easeOutSine: return (float)Math.Sin(x * Math.PI / 2);
            case LeanTweenType.easeInOutSine: return (float)(-(Math.Cos(Math.PI * x) - 1) / 2);
            case LeanTweenType.easeOutExpo: return (float)(1 - Math.Pow(2, -10 * x));
            case LeanTweenType.easeInOutExpo: return (float)(x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2);
            case LeanTweenType.easeOutCirc: return (float)Math.Sqrt(1 - (x - 1) * (x - 1));
            case LeanTweenType.easeInBack: return (float)(c3 * x * x * x - c1 * x * x);
            case LeanTweenType.easeOutBack: return (float)(1 + c3 * Math.Pow(x - 1, 3) + c1 * Math.Pow(x - 1, 2));
            default: return t;
        }
    }

    static double InOut(double x, int p) => x < 0.5 ? Math.Pow(2, p - 1) * Math.Pow(x, p) : 1 - Math.Pow(-2 * x + 2, p) / 2;
}

// The hidden runner: advances all tweens by the scaled frame time.
internal class LeanTweenRunner : MonoBehaviour
{
    void Update() => LeanTween.Step(Time.deltaTime);
    void OnDestroy() => LeanTween.RunnerDestroyed(this);
}
