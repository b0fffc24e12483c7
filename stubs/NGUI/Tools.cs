// Stand-in for NGUI's helpers (NGUITools, NGUIText, NGUIMath, RealTime, ByteReader).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUITools
{
    public static Vector2 screenSize => new Vector2(Screen.width, Screen.height);

    public static bool GetActive(GameObject go) => go && go.activeInHierarchy;
    public static bool GetActive(Behaviour mb) => mb && mb.enabled && mb.gameObject.activeInHierarchy;
    public static void SetActiveSelf(GameObject go, bool state) => go.SetActive(state);

    // Turning on an object whose children are all off turns the whole tree on (the older nested scheme).
    public static void SetActive(GameObject go, bool state)
    {
        if (!go) return;
        if (state) Activate(go.transform); else go.SetActive(false);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).gameObject.activeSelf) return;
        for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
    }

    // A live copy of prefab under parent, with the parent's layer and a reset local transform.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        if (parent != null)
        {
            var t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        go.SetActive(true);
        return go;
    }

    // Detached at once, so layouts no longer count it, and destroyed at the end of the frame.
    public static void Destroy(UnityEngine.Object obj)
    {
        if (!obj) return;
        if (obj is GameObject go) go.transform.parent = null;
        UnityEngine.Object.Destroy(obj);
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (var t = go ? go.transform : null; t != null; t = t.parent)
            if (t.GetComponent<T>() is T c && c) return c;
        return null;
    }
}

public static class NGUIText
{
    public static string EncodeColor(Color c)
    {
        int B(float v) => Mathf.Clamp((int)Math.Round(v * 255), 0, 255);
        return B(c.r).ToString("X2") + B(c.g).ToString("X2") + B(c.b).ToString("X2");
    }

    public static Color ParseColor(string text) => ParseColor(text, 0);
    public static Color ParseColor(string text, int offset)
    {
        float H(int i) => int.Parse(text.Substring(offset + i, 2), NumberStyles.HexNumber) / 255f;
        return new Color(H(0), H(2), H(4), 1);
    }

    // The markup codes: colours [rrggbb], [rrggbbaa], alpha [aa], [-], styles [b] [i] [u] [s] [c] [sub] [sup] and links.
    static readonly Regex codes = new Regex(@"\[(-|[0-9a-fA-F]{2}|[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|/?[biusc]|/?su[bp]|url=[^\]]*|/url)\]");
    public static string StripSymbols(string text) => text == null ? null : codes.Replace(text, "");
}

public static class NGUIMath
{
    // Eases from toward to, closing the gap at a rate set by strength.
    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
        => Vector3.Lerp(from, to, 1 - Mathf.Exp(-strength * Mathf.Min(deltaTime, 1)));

    // Decays velocity (units per 1/60 s) exponentially and returns the distance travelled meanwhile.
    public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
    {
        float k = Mathf.Exp(-strength * Mathf.Min(deltaTime, 1));
        var moved = velocity * ((1 - k) * 60f / strength);
        velocity *= k;
        return moved;
    }

    // Bounds of the active widgets under root, in root's space.
    internal static Bounds RelativeBounds(Transform root)
    {
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (var w in root.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            for (int i = 0; i < 4; i++)
            {
                var p = root.InverseTransformPoint(w.transform.TransformPoint(new Vector3((i & 1) == 0 ? -w.width / 2f : w.width / 2f, i < 2 ? -w.height / 2f : w.height / 2f, 0)));
                min = any ? Vector3.Min(min, p) : p;
                max = any ? Vector3.Max(max, p) : p;
                any = true;
            }
        }
        var b = new Bounds(min, Vector3.zero);
        b.Encapsulate(max);
        return b;
    }
}

public static class RealTime
{
    public static float time => Time.realtimeSinceStartup;
    public static float deltaTime => Time.unscaledDeltaTime;
}

// Reads "key = value" lines; blank lines and // comments are skipped, \n in a value is a line break.
public class ByteReader
{
    readonly string mText;
    public ByteReader(TextAsset asset) => mText = asset.text.TrimStart((char)0xFEFF);
    public Dictionary<string, string> ReadDictionary()
    {
        var d = new Dictionary<string, string>();
        foreach (var raw in mText.Split('\n'))
        {
            var line = raw.Trim();
            int eq = line.IndexOf('=');
            if (line.Length == 0 || line.StartsWith("//") || eq < 0) continue;
            d[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
        }
        return d;
    }
}
