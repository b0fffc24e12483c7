// Stand-in for NGUI's UICamera: the input device, driven by console lines (click, key, type, set, drag, hover, wait, look).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Unlike NGUI's UICamera, which raycasts from its cameras each frame to find what lies under the
/// mouse or a touch, this stub reads no device input and reaches objects only by matching their
/// hierarchy path.
/// </summary>
public class UICamera : MonoBehaviour
{
    public enum ControlScheme { Mouse, Touch, Controller }
    public class MouseOrTouch
    {
        public Vector2 pos, delta;
        public GameObject current, pressed, dragged;
    }
    public delegate void BoolDelegate(GameObject go, bool state);

    public static BoolDelegate onPress;
    public static ControlScheme currentScheme;
    public static MouseOrTouch currentTouch;
    public static Vector2 lastTouchPosition;
    public static GameObject hoveredObject;
    static GameObject mSelected;
    static readonly List<UICamera> list = new List<UICamera>();

    public static Camera mainCamera => list.Count > 0 && list[0].camera != null ? list[0].camera : Camera.main;

    public static GameObject selectedObject
    {
        get => mSelected;
        set
        {
            if (mSelected == value) return;
            var old = mSelected;
            mSelected = value;
            Notify(old, "OnSelect", false);
            Notify(value, "OnSelect", true);
        }
    }

    // Sends a message to an active object only, as NGUI's events reach live objects only.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    void OnEnable() => list.Add(this);
    void OnDisable() => list.Remove(this);
    void Awake() => StartReader();

    // ---- console ----
    static BlockingCollection<string> lines;
    static IEnumerator<bool> job;
    static int lastFrame = -1;

    static void StartReader()
    {
        if (lines != null) return;
        lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string l;
            while ((l = Console.In.ReadLine()) != null) lines.Add(l);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
    }

    // Unpaced, the loop waits for the next line; paced, a frame without a line just goes on.
    static string NextLine()
    {
        if (lines.IsCompleted) return null;
        if (Engine.Paced) return lines.TryTake(out var l) ? l : null;
        try { return lines.Take(); } catch (InvalidOperationException) { return null; }
    }

    // One command starts a frame at most; a command that takes time runs on over the frames that follow.
    void Update()
    {
        if (Engine.Frame == lastFrame) return;
        lastFrame = Engine.Frame;
        if (job != null)
        {
            if (!job.MoveNext()) job = null;
            return;
        }
        var line = NextLine()?.Trim();
        if (string.IsNullOrEmpty(line) || line.StartsWith("#")) return;
        job = Run(line);
        if (!job.MoveNext()) job = null;
    }

    static string Word(ref string rest)
    {
        rest = rest.TrimStart();
        string w;
        if (rest.StartsWith("\""))
        {
            int e = rest.IndexOf('"', 1);
            if (e < 0) e = rest.Length;
            w = rest.Substring(1, e - 1);
            rest = e < rest.Length ? rest.Substring(e + 1) : "";
        }
        else
        {
            int e = rest.IndexOf(' ');
            if (e < 0) e = rest.Length;
            w = rest.Substring(0, e);
            rest = rest.Substring(e);
        }
        rest = rest.Trim();
        return w;
    }

    static string Unquote(string s) => s.Length > 1 && s[0] == '"' && s[^1] == '"' ? s.Substring(1, s.Length - 2) : s;

    static IEnumerator<bool> Run(string line)
    {
        string rest = line, cmd = Word(ref rest).ToLowerInvariant();
        switch (cmd)
        {
            case "click": return Click(Unquote(rest));
            case "hover": return Hover(Unquote(rest));
            case "key": return Key(Unquote(rest));
            case "wait": return Wait(rest);
            case "look": Look(); return Empty();
            case "type": { var n = Word(ref rest); return Type(n, Unquote(rest)); }
            case "set": { var n = Word(ref rest); return Set(n, Unquote(rest)); }
            case "drag": { var n = Word(ref rest); return Drag(n, Unquote(rest)); }
        }
        Console.WriteLine("unknown command: " + line);
        return Empty();
    }

    static IEnumerator<bool> Empty() { yield break; }

    // ---- finding objects ----
    internal static string Path(GameObject go)
    {
        var sb = new StringBuilder(go.name);
        for (var t = go.transform.parent; t != null; t = t.parent) sb.Insert(0, t.name + "/");
        return sb.ToString();
    }

    static GameObject Find(string name, Func<GameObject, bool> ok)
    {
        var last = name.Substring(name.LastIndexOf('/') + 1);
        foreach (var go in Engine.All())
        {
            if (go.name != last || !go.activeInHierarchy) continue;
            var p = Path(go);
            if ((p == name || p.EndsWith("/" + name)) && ok(go)) return go;
        }
        return null;
    }

    // Waits up to 30 simulated seconds for a live object that fits; found[0] gets it (or stays null).
    static IEnumerator<bool> Await(string name, Func<GameObject, bool> ok, GameObject[] found)
    {
        float until = Time.realtimeSinceStartup + 30;
        while ((found[0] = Find(name, ok)) == null && Time.realtimeSinceStartup < until) yield return true;
    }

    // A click on a label or sprite lands on the control that holds it, as the pointer hits that control's collider.
    static GameObject Receiver(GameObject go)
    {
        for (var t = go.transform; t != null; t = t.parent)
            if (t.GetComponent<Collider>() || t.GetComponent<UIButton>() || t.GetComponent<UIEventListener>() || t.GetComponent<UIToggle>()) return t.gameObject;
        return go;
    }

    static bool Clickable(GameObject go)
    {
        go = Receiver(go);
        var c = go.GetComponent<Collider>();
        var b = go.GetComponent<UIButton>();
        return (c == null || c.enabled) && (b == null || b.isEnabled);
    }

    // ---- pointer ----
    // The pointer's position is in screen pixels from the bottom-left corner, with the world's origin at the screen's middle.
    static void PointAt(GameObject go)
    {
        lastTouchPosition = (Vector2)go.transform.position + new Vector2(Screen.width, Screen.height) / 2;
        currentTouch = new MouseOrTouch { pos = lastTouchPosition, current = go };
        if (hoveredObject == go) return;
        if (hoveredObject)
        {
            Notify(hoveredObject, "OnTooltip", false);
            Notify(hoveredObject, "OnHover", false);
        }
        hoveredObject = go;
        Notify(go, "OnHover", true);
    }

    static void Press(GameObject go, bool pressed)
    {
        currentTouch.pressed = pressed ? go : null;
        if (pressed) Notify(go, "OnTooltip", false);
        Notify(go, "OnPress", pressed);
        onPress?.Invoke(go, pressed);
        if (pressed) selectedObject = go;
    }

    static GameObject lastClicked;
    static float lastClickTime = -1;

    static IEnumerator<bool> Click(string name)
    {
        var f = new GameObject[1];
        var w = Await(name, Clickable, f);
        while (w.MoveNext()) yield return true;
        var go = f[0];
        if (go == null) { Console.WriteLine("nothing to click: " + name); yield break; }
        go = Receiver(go);
        Console.WriteLine("clicked " + Path(go));
        PointAt(go);
        Press(go, true);
        Press(go, false);
        Notify(go, "OnClick", null);
        if (lastClicked == go && Time.realtimeSinceStartup - lastClickTime < 0.25f) Notify(go, "OnDoubleClick", null);
        lastClicked = go;
        lastClickTime = Time.realtimeSinceStartup;
        currentTouch = null;
    }

    static IEnumerator<bool> Hover(string name)
    {
        var f = new GameObject[1];
        var w = Await(name, g => true, f);
        while (w.MoveNext()) yield return true;
        var go = f[0];
        if (go == null) { Console.WriteLine("nothing to hover: " + name); yield break; }
        Console.WriteLine("hovered " + Path(go));
        PointAt(go);
        currentTouch = null;
        // The tooltip is sent at once here, whereas NGUI sends OnTooltip(true) only after the
        // pointer has rested on an object for its tooltip delay.
        Notify(go, "OnTooltip", true);
    }

    static IEnumerator<bool> Key(string name)
    {
        if (Enum.TryParse(name, true, out KeyCode k) && !int.TryParse(name, out _)) Input.PressKey(k);
        else Console.WriteLine("unknown key: " + name);
        yield break;
    }

    static IEnumerator<bool> Wait(string s)
    {
        if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float sec)) { Console.WriteLine("wait needs seconds: " + s); yield break; }
        float until = Time.realtimeSinceStartup + sec;
        while (Time.realtimeSinceStartup < until - 1e-4f) yield return true;
    }

    static IEnumerator<bool> Type(string name, string text)
    {
        var f = new GameObject[1];
        var w = Await(name, g => g.GetComponent<UIInput>() != null, f);
        while (w.MoveNext()) yield return true;
        var go = f[0];
        if (go == null) { Console.WriteLine("nothing to type into: " + name); yield break; }
        var input = go.GetComponent<UIInput>();
        Console.WriteLine("typed " + Path(go));
        PointAt(go);
        selectedObject = go;
        // The whole text is written and submitted in one step, unlike NGUI, where a selected
        // UIInput takes characters from the keyboard one at a time and submits on Enter.
        input.value = text;
        input.Submit();
        currentTouch = null;
    }

    static IEnumerator<bool> Set(string name, string value)
    {
        var f = new GameObject[1];
        var w = Await(name, g => g.GetComponent<UIProgressBar>() != null || g.GetComponent<UIPopupList>() != null || g.GetComponent<UIToggle>() != null || g.GetComponent<UIInput>() != null, f);
        while (w.MoveNext()) yield return true;
        var go = f[0];
        if (go == null) { Console.WriteLine("nothing to set: " + name); yield break; }
        Action act = null;
        if (go.GetComponent<UIProgressBar>() is UIProgressBar bar)
        {
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) act = () => bar.value = v;
        }
        else if (go.GetComponent<UIPopupList>() is UIPopupList pop)
        {
            var item = pop.items.FirstOrDefault(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase));
            for (int i = 0; item == null && i < pop.items.Count; i++)
                if (string.Equals(pop.itemData.ElementAtOrDefault(i)?.ToString(), value, StringComparison.OrdinalIgnoreCase)) item = pop.items[i];
            if (item != null) act = () => pop.value = item;
        }
        else if (go.GetComponent<UIToggle>() is UIToggle tog)
        {
            if (bool.TryParse(value, out bool v)) act = () => tog.value = v;
        }
        else act = () => go.GetComponent<UIInput>().value = value;
        Console.WriteLine((act != null ? "set " : "cannot set ") + Path(go) + " to " + value);
        if (act == null) yield break;
        PointAt(go);
        act();
        currentTouch = null;
    }

    // Press on the item, drag it over the target, release there: OnDragStart, OnDrag, OnDragEnd, OnDrop as NGUI orders them.
    static IEnumerator<bool> Drag(string name, string target)
    {
        var f = new GameObject[1];
        var w = Await(name, Clickable, f);
        while (w.MoveNext()) yield return true;
        var go = f[0];
        if (go == null) { Console.WriteLine("nothing to drag: " + name); yield break; }
        w = Await(target, g => g != go, f);
        while (w.MoveNext()) yield return true;
        var to = f[0];
        if (to == null) { Console.WriteLine("nothing to drop on: " + target); yield break; }
        Console.WriteLine("dragged " + Path(go) + " to " + Path(to));
        PointAt(go);
        Press(go, true);
        currentTouch.dragged = go;
        // OnDragStart follows the press at once and a single OnDrag carries the whole offset,
        // whereas NGUI waits for the pointer to pass a drag threshold and sends OnDrag each frame
        // with that frame's movement.
        Notify(go, "OnDragStart", null);
        yield return true;
        Vector2 delta = to.transform.position - go.transform.position;
        currentTouch.delta = delta;
        Notify(go, "OnDrag", delta);
        PointAt(to);
        currentTouch.pressed = currentTouch.dragged = go;
        Notify(to, "OnDragOver", go);
        yield return true;
        Notify(go, "OnDragEnd", null);
        Notify(go, "OnPress", false);
        onPress?.Invoke(go, false);
        Notify(to, "OnDrop", go);
        currentTouch = null;
    }

    // Every visible label's text, sprite's name (and fill, when partly filled) and named texture, in hierarchy order,
    // save that a parent's children come left to right where their x positions differ, as on the screen.
    static void Look()
    {
        var sb = new StringBuilder("--- look ---\n");
        foreach (var go in Engine.roots.ToArray().SelectMany(r => LeftToRight(r.transform)))
        {
            if (!go.activeInHierarchy) continue;
            foreach (var wd in go.GetComponents<UIWidget>())
            {
                if (!wd || !wd.visible) continue;
                if (wd is UILabel l && l.text.Length > 0) sb.Append(Path(go)).Append(": ").Append(NGUIText.StripSymbols(l.text).Replace("\r", "").Replace("\n", "\\n")).Append('\n');
                else if (wd is UISprite s && !string.IsNullOrEmpty(s.spriteName)) sb.Append(Path(go)).Append(" [sprite ").Append(s.spriteName).Append(s.fillAmount < 1 ? $" {Mathf.RoundToInt(s.fillAmount * 100)}%]\n" : "]\n");
                else if (wd is UITexture t && t.mainTexture != null && !string.IsNullOrEmpty(t.mainTexture.name)) sb.Append(Path(go)).Append(" [texture ").Append(t.mainTexture.name).Append("]\n");
            }
        }
        Console.Write(sb.Append("--- end ---\n").ToString());
    }

    static IEnumerable<GameObject> LeftToRight(Transform t)
    {
        if (t.dead) yield break;
        yield return t.gameObject;
        foreach (var k in t.kids.OrderBy(k => k.localPosition.x).ToArray())
            foreach (var go in LeftToRight(k)) yield return go;
    }
}
