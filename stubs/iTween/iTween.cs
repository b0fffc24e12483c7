// Stand-in for iTween: MoveTo along a path or to a position, eased, over simulated time, then the "oncomplete" message.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
        easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    Vector3[] points;
    float[] lengths;
    float duration, delay, elapsed;
    string ease, oncomplete;
    GameObject oncompletetarget;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    // Keys: "path" (Vector3[]) or "position", "speed" or "time" (default 1 s), "delay", "easeType", "oncomplete", "oncompletetarget".
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tw = target.GetComponent<iTween>();
        if (tw == null) tw = target.AddComponent<iTween>();
        // Real iTween follows a path as a curve through its points and by default starts from the
        // object's current position. This stub moves in straight segments and jumps to path[0]
        // first.
        tw.points = args["path"] is Vector3[] path ? path : new[] { target.transform.position, (Vector3)args["position"] };
        tw.lengths = new float[tw.points.Length];
        for (int i = 1; i < tw.points.Length; i++) tw.lengths[i] = tw.lengths[i - 1] + Vector3.Distance(tw.points[i - 1], tw.points[i]);
        float total = tw.lengths[tw.lengths.Length - 1];
        // Only float values are read here. Real iTween converts int and double arguments to float,
        // but in this stub an int "time" of 2 is ignored and the 1 s default is used.
        tw.duration = args["speed"] is float speed && speed > 0 ? total / speed : args["time"] is float time ? time : 1f;
        tw.delay = args["delay"] is float d ? d : 0;
        tw.ease = args["easeType"]?.ToString() ?? "easeOutExpo";
        tw.oncomplete = args["oncomplete"] as string;
        tw.oncompletetarget = args["oncompletetarget"] as GameObject ?? target;
        tw.elapsed = 0;
        tw.enabled = true;
    }

    void Update()
    {
        if (points == null) return;
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        float t = duration > 0 ? Mathf.Clamp01((elapsed - delay) / duration) : 1;
        transform.position = PointAt(Ease(ease, t) * lengths[lengths.Length - 1]);
        if (t < 1) return;
        points = null;
        if (!string.IsNullOrEmpty(oncomplete) && oncompletetarget != null)
            oncompletetarget.SendMessage(oncomplete, SendMessageOptions.DontRequireReceiver);
    }

    Vector3 PointAt(float distance)
    {
        int i = 1;
        while (i < points.Length - 1 && lengths[i] < distance) i++;
        if (points.Length == 1) return points[0];
        float seg = lengths[i] - lengths[i - 1];
        return points[i - 1] + (points[i] - points[i - 1]) * (seg > 0 ? (distance - lengths[i - 1]) / seg : 1);
    }

    // Easing by name: easeIn/easeOut/easeInOut + Quad, Cubic, Quart, Quint, Sine, Expo, Circ, Back, Bounce, Elastic.
    internal static float Ease(string name, float t)
    {
        // Names without the "ease" prefix run linear here, so spring and punch give plain t,
        // unlike their own curves in real iTween.
        if (!name.StartsWith("ease")) return t;
        bool inOut = name.StartsWith("easeInOut"), isIn = !inOut && name.StartsWith("easeIn");
        string family = name.Substring(inOut ? 9 : isIn ? 6 : 7);
        Func<float, float> f = x => In(family, x);
        if (isIn) return f(t);
        if (!inOut) return 1 - f(1 - t);
        return t < 0.5f ? f(2 * t) / 2 : 1 - f(2 - 2 * t) / 2;
    }

    static float In(string family, float x)
    {
        switch (family)
        {
            case "Quad": return x * x;
            case "Cubic": return x * x * x;
            case "Quart": return x * x * x * x;
            case "Quint": return x * x * x * x * x;
            case "Sine": return 1 - Mathf.Cos(x * Mathf.PI / 2);
            case "Expo": return x <= 0 ? 0 : Mathf.Pow(2, 10 * (x - 1));
            case "Circ": return 1 - Mathf.Sqrt(1 - x * x);
            case "Back": return x * x * (2.70158f * x - 1.70158f);
            case "Bounce": return 1 - OutBounce(1 - x);
            case "Elastic": return x <= 0 || x >= 1 ? x : -Mathf.Pow(2, 10 * (x - 1)) * Mathf.Sin((x - 1.075f) * 2 * Mathf.PI / 0.3f);
            default: return x;
        }
    }

    static float OutBounce(float x)
    {
        if (x < 1 / 2.75f) return 7.5625f * x * x;
        if (x < 2 / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
        if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
        x -= 2.625f / 2.75f; return 7.5625f * x * x + 0.984375f;
    }
}
