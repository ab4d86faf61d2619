// Stand-in for the iTween tween library, written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each call adds an iTween component to the target; the frame step drives it. After "delay"
/// it reads its start values, then every frame it moves them toward the end values by
/// Time.deltaTime (real time with "ignoretimescale" or Defaults.useRealTime) over "time"
/// seconds along the ease, sends "onupdate", sets the end values exactly and sends
/// "oncomplete". Keys are read without regard to case. A new tween of the same kind on the
/// same object stops the running one when it starts.
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>
    /// The library's EaseType has many more curves, among them the quad, quart, quint and elastic
    /// ones and the in and in-out forms of bounce and expo. This stub defines only these, so any
    /// other name passed as a string falls back to easeOutExpo in ReadEnum.
    /// </summary>
    public enum EaseType
    {
        linear,
        spring,
        easeInBack,
        easeOutBack,
        easeInOutBack,
        easeInCirc,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeInOutQuad,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeOutBounce,
        easeOutExpo
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    /// <summary>
    /// Only useRealTime is kept here. iTween's Defaults also holds the default time, delay, ease,
    /// loop type and other settings. This stub fixes those in Launch instead: 1 second, no delay,
    /// easeOutExpo and no loop.
    /// </summary>
    public static class Defaults
    {
        /// <summary>Tweens launched while this is true run on real time.</summary>
        public static bool useRealTime;
    }

    private const EaseType DefaultEase = EaseType.easeOutExpo;

    // A value the tween drives: read at start, written every frame.
    private class Channel
    {
        public Func<Vector3> Read;
        public Action<Vector3> Write;
    }

    private string type;
    private string method;
    private Hashtable args;
    private Action<iTween> begin;
    private float time;
    private float delay;
    private float elapsed;
    private bool useRealTime;
    private EaseType ease;
    private bool punch;
    private LoopType loop;
    private bool started;
    private bool finished;
    private bool reverse;
    private float[] from;
    private float[] to;
    private float[] current;
    private Action<float[]> apply;
    private Func<float[], object> updateValue;

    #region Public API

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween.Hash needs pairs of keys and values.");
            return null;
        }
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        VectorTween(target, args, "move", "position", false);
    }

    public static void MoveFrom(GameObject target, Vector3 position, float time)
    {
        MoveFrom(target, Hash("position", position, "time", time));
    }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
        VectorTween(target, args, "move", "position", true);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        VectorTween(target, args, "scale", "scale", false);
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        VectorTween(target, args, "scale", "scale", true);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        VectorTween(target, args, "rotate", "rotation", false);
    }

    /// <summary>Turns the object by "amount" (or "x"/"y"/"z") degrees about its own axes.</summary>
    public static void RotateAdd(GameObject target, Hashtable args)
    {
        Hashtable clean = Clean(args);
        Transform transform = target.transform;
        Channel channel = new Channel();
        channel.Read = () => transform.localEulerAngles;
        channel.Write = value => transform.localEulerAngles = value;
        Vector3 amount = TargetVector(clean, "amount", new Vector3(0f, 0f, 0f));
        Launch(target, clean, "rotate", "add", tween =>
        {
            Vector3 start = channel.Read();
            tween.BeginVector(start, start + amount, channel);
        });
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        PunchScale(target, Hash("amount", amount, "time", time));
    }

    /// <summary>Swings the scale out by "amount" and back, settling on the scale it had.</summary>
    public static void PunchScale(GameObject target, Hashtable args)
    {
        Hashtable clean = Clean(args);
        Channel channel = ChannelFor(target, "scale", clean);
        Vector3 amount = TargetVector(clean, "amount", new Vector3(0f, 0f, 0f));
        Launch(target, clean, "punch", "scale", tween =>
        {
            Vector3 start = channel.Read();
            tween.punch = true;
            tween.loop = LoopType.none;
            tween.BeginVector(start, start + amount, channel);
        });
    }

    public static void ColorTo(GameObject target, Hashtable args)
    {
        ColorTween(target, args, false);
    }

    public static void ColorFrom(GameObject target, Hashtable args)
    {
        ColorTween(target, args, true);
    }

    public static void FadeTo(GameObject target, float alpha, float time)
    {
        ColorTween(target, Hash("alpha", alpha, "time", time), false);
    }

    public static void FadeTo(GameObject target, Hashtable args)
    {
        ColorTween(target, args, false);
    }

    public static void FadeFrom(GameObject target, float alpha, float time)
    {
        ColorTween(target, Hash("alpha", alpha, "time", time), true);
    }

    /// <summary>
    /// Runs from "from" to "to" (numbers, Vector2, Vector3 or Color) and sends each value with
    /// "onupdate"; it changes nothing on the object itself.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        // ValueTo checks nothing here. A missing "from" or "to" becomes 0 through
        // Convert.ToSingle, and a missing "onupdate" just sends nothing. iTween instead logs an
        // error and starts no tween when any of the three is absent.
        Hashtable clean = Clean(args);
        object start = clean["from"];
        object end = clean["to"];
        Launch(target, clean, "value", "to", tween =>
        {
            tween.from = ToFloats(start);
            tween.to = ToFloats(end);
            tween.current = (float[])tween.from.Clone();
            tween.apply = values => { };
            tween.updateValue = values => FromFloats(start, values);
        });
    }

    /// <summary>Stops every tween on the object where it is.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Dispose();
        }
    }

    /// <summary>Stops the object's tweens whose kind starts with type (e.g. "scale", "move").</summary>
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            string kind = tween.type + tween.method;
            if (kind.StartsWith(type, StringComparison.OrdinalIgnoreCase))
            {
                tween.Dispose();
            }
        }
    }

    #endregion

    #region Launching

    private static Hashtable Clean(Hashtable args)
    {
        Hashtable clean = new Hashtable();
        if (args != null)
        {
            foreach (DictionaryEntry entry in args)
            {
                clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
            }
        }
        return clean;
    }

    private static void Launch(GameObject target, Hashtable clean, string type, string method, Action<iTween> begin)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.type = type;
        tween.method = method;
        tween.args = clean;
        tween.begin = begin;
        tween.time = Number(clean, "time", 1f);
        tween.delay = Number(clean, "delay", 0f);
        tween.useRealTime = clean["ignoretimescale"] is bool ? (bool)clean["ignoretimescale"] : Defaults.useRealTime;
        tween.ease = ReadEnum(clean["easetype"], DefaultEase);
        tween.loop = ReadEnum(clean["looptype"], LoopType.none);
    }

    private static void VectorTween(GameObject target, Hashtable args, string type, string key, bool swapFrom)
    {
        Hashtable clean = Clean(args);
        Channel channel = ChannelFor(target, type, clean);
        if (swapFrom)
        {
            // "From": jump to the given values now and tween back to where the object was.
            Vector3 original = channel.Read();
            channel.Write(TargetVector(clean, key, original));
            Launch(target, clean, type, "to", tween => tween.BeginVector(channel.Read(), original, channel));
            return;
        }
        Launch(target, clean, type, "to", tween =>
        {
            Vector3 start = channel.Read();
            Vector3 end = TargetVector(clean, key, start);
            if (type == "rotate")
            {
                end = new Vector3(start.x + DeltaAngle(start.x, end.x), start.y + DeltaAngle(start.y, end.y), start.z + DeltaAngle(start.z, end.z));
            }
            tween.BeginVector(start, end, channel);
        });
    }

    private static Channel ChannelFor(GameObject target, string type, Hashtable clean)
    {
        Transform transform = target.transform;
        bool isLocal = clean["islocal"] is bool && (bool)clean["islocal"];
        Channel channel = new Channel();
        if (type == "scale")
        {
            channel.Read = () => transform.localScale;
            channel.Write = value => transform.localScale = value;
        }
        else if (type == "rotate")
        {
            if (isLocal)
            {
                channel.Read = () => transform.localEulerAngles;
                channel.Write = value => transform.localEulerAngles = value;
            }
            else
            {
                channel.Read = () => transform.eulerAngles;
                channel.Write = value => transform.eulerAngles = value;
            }
        }
        else
        {
            RectTransform rect = clean["isrect"] is bool && (bool)clean["isrect"] ? target.GetComponent<RectTransform>() : null;
            if (rect != null)
            {
                // "isrect": the anchored position of a UI element.
                channel.Read = () => new Vector3(rect.anchoredPosition.x, rect.anchoredPosition.y, 0f);
                channel.Write = value => rect.anchoredPosition = new Vector2(value.x, value.y);
            }
            else if (isLocal)
            {
                channel.Read = () => transform.localPosition;
                channel.Write = value => transform.localPosition = value;
            }
            else
            {
                channel.Read = () => transform.position;
                channel.Write = value => transform.position = value;
            }
        }
        return channel;
    }

    /// <summary>The value under key (a Vector3 or Vector2), else current, then "x"/"y"/"z" applied.</summary>
    private static Vector3 TargetVector(Hashtable clean, string key, Vector3 current)
    {
        Vector3 result = current;
        object value = clean[key];
        if (value is Vector3)
        {
            result = (Vector3)value;
        }
        else if (value is Vector2)
        {
            Vector2 flat = (Vector2)value;
            result = new Vector3(flat.x, flat.y, current.z);
        }
        result.x = Number(clean, "x", result.x);
        result.y = Number(clean, "y", result.y);
        result.z = Number(clean, "z", result.z);
        return result;
    }

    private static void ColorTween(GameObject target, Hashtable args, bool swapFrom)
    {
        Hashtable clean = Clean(args);
        bool includeChildren = !(clean["includechildren"] is bool) || (bool)clean["includechildren"];
        List<Func<Color>> getters = new List<Func<Color>>();
        List<Action<Color>> setters = new List<Action<Color>>();
        Graphic[] graphics = includeChildren ? target.GetComponentsInChildren<Graphic>() : target.GetComponents<Graphic>();
        foreach (Graphic graphic in graphics)
        {
            Graphic g = graphic;
            getters.Add(() => g.color);
            setters.Add(value => g.color = value);
        }
        // Only UI Graphic colors and renderer material colors are tweened. iTween's ColorTo also
        // colors Light components, which this stub leaves alone.
        Renderer[] renderers = includeChildren ? target.GetComponentsInChildren<Renderer>() : target.GetComponents<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            Renderer r = renderer;
            if (r.material != null)
            {
                getters.Add(() => r.material.color);
                setters.Add(value => r.material.color = value);
            }
        }

        Color[] originals = new Color[getters.Count];
        if (swapFrom)
        {
            for (int i = 0; i < getters.Count; i++)
            {
                originals[i] = getters[i]();
                setters[i](TargetColor(clean, originals[i]));
            }
        }
        Launch(target, clean, "color", "to", tween =>
        {
            int count = getters.Count;
            tween.from = new float[count * 4];
            tween.to = new float[count * 4];
            for (int i = 0; i < count; i++)
            {
                Color start = getters[i]();
                Color end = swapFrom ? originals[i] : TargetColor(clean, start);
                Store(tween.from, i * 4, start);
                Store(tween.to, i * 4, end);
            }
            tween.current = (float[])tween.from.Clone();
            tween.apply = values =>
            {
                for (int i = 0; i < count; i++)
                {
                    setters[i](new Color(values[i * 4], values[i * 4 + 1], values[i * 4 + 2], values[i * 4 + 3]));
                }
            };
        });
    }

    /// <summary>"color" if given, else current, then "r"/"g"/"b"/"a" and "alpha" applied.</summary>
    private static Color TargetColor(Hashtable clean, Color current)
    {
        Color result = clean["color"] is Color ? (Color)clean["color"] : current;
        result.r = Number(clean, "r", result.r);
        result.g = Number(clean, "g", result.g);
        result.b = Number(clean, "b", result.b);
        result.a = Number(clean, "a", result.a);
        result.a = Number(clean, "alpha", result.a);
        return result;
    }

    #endregion

    #region Running

    private void BeginVector(Vector3 start, Vector3 end, Channel channel)
    {
        from = new float[] { start.x, start.y, start.z };
        to = new float[] { end.x, end.y, end.z };
        current = (float[])from.Clone();
        apply = values => channel.Write(new Vector3(values[0], values[1], values[2]));
    }

    private void Update()
    {
        if (finished)
        {
            return;
        }
        float step = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!started)
        {
            if (delay > 0f)
            {
                delay -= step;
                if (delay > 0f)
                {
                    return;
                }
                step = 0f;
            }
            StopConflictingTweens();
            begin(this);
            started = true;
            Callback("onstart", null, false);
            if (finished)
            {
                return;
            }
        }

        elapsed += step;
        float percentage = time > 0f ? Math.Min(elapsed / time, 1f) : 1f;
        ApplyAt(percentage);
        SendUpdate();
        if (percentage < 1f || finished)
        {
            return;
        }

        if (loop == LoopType.none)
        {
            finished = true;
            Callback("oncomplete", null, false);
            Destroy(this);
            return;
        }
        Callback("oncomplete", null, false);
        elapsed = 0f;
        if (loop == LoopType.pingPong)
        {
            reverse = !reverse;
        }
    }

    private void ApplyAt(float percentage)
    {
        float t = reverse ? 1f - percentage : percentage;
        float eased = punch ? Punch(t) : Ease(ease, t);
        for (int i = 0; i < from.Length; i++)
        {
            current[i] = from[i] + (to[i] - from[i]) * eased;
        }
        apply(current);
    }

    private void SendUpdate()
    {
        if (updateValue != null)
        {
            Callback("onupdate", updateValue(current), true);
        }
        else
        {
            Callback("onupdate", null, false);
        }
    }

    private void StopConflictingTweens()
    {
        foreach (iTween other in GetComponents<iTween>())
        {
            if (other != this && other.started && !other.finished && other.type == type && other.method == method)
            {
                other.Dispose();
            }
        }
    }

    private void Dispose()
    {
        finished = true;
        Destroy(this);
    }

    /// <summary>
    /// Sends the method named under key to key+"target" (default: this object), with value for
    /// "onupdate" of ValueTo, otherwise with key+"params" when given.
    /// </summary>
    private void Callback(string key, object value, bool hasValue)
    {
        string methodName = args[key] as string;
        if (string.IsNullOrEmpty(methodName))
        {
            return;
        }
        GameObject target = args[key + "target"] as GameObject;
        if (target == null)
        {
            target = gameObject;
        }
        if (!hasValue && args.ContainsKey(key + "params"))
        {
            value = args[key + "params"];
            hasValue = true;
        }
        Send(target, methodName, value, hasValue);
    }

    /// <summary>Calls methodName (with no parameter or one) on every script of target, like SendMessage.</summary>
    private static void Send(GameObject target, string methodName, object value, bool hasValue)
    {
        foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
        {
            if (script is iTween)
            {
                continue;
            }
            MethodInfo found = null;
            for (Type t = script.GetType(); t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = candidate.GetParameters().Length;
                    if (candidate.Name == methodName && (count == 0 || count == 1))
                    {
                        if (found == null || (count == 1) == hasValue)
                        {
                            found = candidate;
                        }
                    }
                }
            }
            if (found == null)
            {
                continue;
            }
            try
            {
                found.Invoke(script, found.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    #endregion

    #region Values and curves

    private static float Number(Hashtable clean, string key, float fallback)
    {
        object value = clean[key];
        if (value is IConvertible && !(value is string) && !(value is bool))
        {
            return Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }
        return fallback;
    }

    private static T ReadEnum<T>(object value, T fallback) where T : struct
    {
        if (value is T)
        {
            return (T)value;
        }
        T parsed;
        if (value is string && Enum.TryParse(((string)value).Trim(), true, out parsed))
        {
            return parsed;
        }
        return fallback;
    }

    /// <summary>
    /// There is no Rect case here: a Rect "from" or "to" fails in Convert.ToSingle, because Rect is
    /// not IConvertible. iTween's ValueTo tweens Rect values as well.
    /// </summary>
    private static float[] ToFloats(object value)
    {
        if (value is Vector3)
        {
            Vector3 v = (Vector3)value;
            return new float[] { v.x, v.y, v.z };
        }
        if (value is Vector2)
        {
            Vector2 v = (Vector2)value;
            return new float[] { v.x, v.y };
        }
        if (value is Color)
        {
            float[] values = new float[4];
            Store(values, 0, (Color)value);
            return values;
        }
        return new float[] { Convert.ToSingle(value, CultureInfo.InvariantCulture) };
    }

    private static object FromFloats(object kind, float[] values)
    {
        if (kind is Vector3)
        {
            return new Vector3(values[0], values[1], values[2]);
        }
        if (kind is Vector2)
        {
            return new Vector2(values[0], values[1]);
        }
        if (kind is Color)
        {
            return new Color(values[0], values[1], values[2], values[3]);
        }
        return values[0];
    }

    private static void Store(float[] values, int index, Color color)
    {
        values[index] = color.r;
        values[index + 1] = color.g;
        values[index + 2] = color.b;
        values[index + 3] = color.a;
    }

    private static float DeltaAngle(float from, float to)
    {
        float delta = (to - from) % 360f;
        if (delta > 180f)
        {
            delta -= 360f;
        }
        else if (delta < -180f)
        {
            delta += 360f;
        }
        return delta;
    }

    /// <summary>Out and back: 0 at both ends, swinging with a decaying sine in between.</summary>
    private static float Punch(float t)
    {
        // The swing here is one and a half sine waves shrinking linearly to 0; for example, at t =
        // 1/6 it gives sin(π/2) × 5/6 ≈ 0.83 of the amount. iTween's own punch curve decays by
        // powers of two with a period of 0.3, so it shakes more times and settles sooner.
        if (t <= 0f || t >= 1f)
        {
            return 0f;
        }
        return (float)(Math.Sin(t * Math.PI * 3.0) * (1.0 - t));
    }

    /// <summary>The share of the way from start to end at t (0..1); every curve gives 0 at 0 and 1 at 1.</summary>
    private static float Ease(EaseType type, float t)
    {
        const double back = 1.70158;
        double x = t;
        switch (type)
        {
            // This spring curve is not iTween's. The library adds a sine term that shrinks with (1
            // - t)^2.2 and scales the result by 1 + 1.2(1 - t), so the overshoot here differs in
            // size and timing.
            case EaseType.spring:
                // Overshoots and settles: a decaying cosine around the end value.
                return (float)(1.0 - Math.Cos(x * Math.PI * 2.5) * Math.Exp(-5.0 * x) * (1.0 - x));
            case EaseType.easeInBack:
                return (float)(x * x * ((back + 1.0) * x - back));
            case EaseType.easeOutBack:
                x -= 1.0;
                return (float)(x * x * ((back + 1.0) * x + back) + 1.0);
            case EaseType.easeInOutBack:
            {
                double s = back * 1.525;
                x *= 2.0;
                if (x < 1.0)
                {
                    return (float)(0.5 * (x * x * ((s + 1.0) * x - s)));
                }
                x -= 2.0;
                return (float)(0.5 * (x * x * ((s + 1.0) * x + s) + 2.0));
            }
            case EaseType.easeInCirc:
                return (float)(1.0 - Math.Sqrt(Math.Max(0.0, 1.0 - x * x)));
            case EaseType.easeInCubic:
                return (float)(x * x * x);
            case EaseType.easeOutCubic:
                x -= 1.0;
                return (float)(x * x * x + 1.0);
            case EaseType.easeInOutCubic:
                return (float)(x < 0.5 ? 4.0 * x * x * x : 1.0 - Math.Pow(-2.0 * x + 2.0, 3.0) / 2.0);
            case EaseType.easeInOutQuad:
                return (float)(x < 0.5 ? 2.0 * x * x : 1.0 - Math.Pow(-2.0 * x + 2.0, 2.0) / 2.0);
            case EaseType.easeInSine:
                return (float)(1.0 - Math.Cos(x * Math.PI / 2.0));
            case EaseType.easeOutSine:
                return (float)Math.Sin(x * Math.PI / 2.0);
            case EaseType.easeInOutSine:
                return (float)(-(Math.Cos(Math.PI * x) - 1.0) / 2.0);
            case EaseType.easeOutBounce:
                return (float)Bounce(x);
            case EaseType.easeOutExpo:
                return x >= 1.0 ? 1f : (float)(1.0 - Math.Pow(2.0, -10.0 * x));
            default:
                return t;
        }
    }

    private static double Bounce(double x)
    {
        const double n = 7.5625;
        const double d = 2.75;
        if (x < 1.0 / d)
        {
            return n * x * x;
        }
        if (x < 2.0 / d)
        {
            x -= 1.5 / d;
            return n * x * x + 0.75;
        }
        if (x < 2.5 / d)
        {
            x -= 2.25 / d;
            return n * x * x + 0.9375;
        }
        x -= 2.625 / d;
        return n * x * x + 0.984375;
    }

    #endregion
}
