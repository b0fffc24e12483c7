// Stand-in for NGUI's controls and events (EventDelegate, UIEventListener, UIButtonColor, UIButton, UIToggle, UIProgressBar, UISlider, UIScrollBar, UIPopupList, UIInput).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();
    public MonoBehaviour target;
    public string methodName;
    Callback mCallback;

    public EventDelegate(Callback call) => mCallback = call;
    // A method named on a component, as the inspector wires events.
    public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

    public void Execute()
    {
        if (mCallback != null) mCallback();
        else if (target) Engine.Message(target, methodName, null);
    }

    // Runs each entry once; entries may add or remove entries while it runs.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            var d = list[i];
            // NGUI also removes entries marked oneShot after they run and skips null entries; this
            // stub has no oneShot flag, so every entry stays in the list.
            d.Execute();
            if (i < list.Count && list[i] == d) i++;
        }
    }

    public static void Set(List<EventDelegate> list, Callback call) { list.Clear(); list.Add(new EventDelegate(call)); }
    public static void Add(List<EventDelegate> list, Callback call)
    {
        if (!list.Exists(d => d.mCallback == call)) list.Add(new EventDelegate(call));
    }
    public static bool Remove(List<EventDelegate> list, Callback call) => list.RemoveAll(d => d.mCallback == call) > 0;
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public object parameter;
    public VoidDelegate onClick;
    void OnClick() => onClick?.Invoke(gameObject);
    public static UIEventListener Get(GameObject go) => go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
}

public class UIButtonColor : MonoBehaviour
{
    GameObject mTarget;
    bool mInit;
    Color mDefault;
    public Color disabledColor = Color.grey;
    public GameObject tweenTarget { get => mTarget ? mTarget : gameObject; set => mTarget = value; }
    public Color defaultColor
    {
        get { Init(); return mDefault; }
        set { Init(); mDefault = value; Refresh(); }
    }
    void Init()
    {
        if (mInit) return;
        mInit = true;
        mDefault = tweenTarget.GetComponent<UIWidget>() is UIWidget w ? w.color : Color.white;
    }
    protected virtual bool shown => true;
    // Shows the normal or the disabled colour on the target widget.
    protected void Refresh()
    {
        if (tweenTarget.GetComponent<UIWidget>() is UIWidget w) w.color = shown ? defaultColor : disabledColor;
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled
    {
        get => enabled && (collider == null || collider.enabled);
        set
        {
            if (isEnabled == value) return;
            if (collider != null) collider.enabled = value; else enabled = value;
            Refresh();
        }
    }
    protected override bool shown => isEnabled;

    public string normalSprite
    {
        set { if (tweenTarget.GetComponent<UISprite>() is UISprite s) s.spriteName = value; }
    }

    void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); } finally { current = null; }
    }
}

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;
    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public UIWidget activeSprite;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mActive, mStarted;

    public bool value
    {
        get => mStarted ? mActive : startsActive;
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone) Set(value);
        }
    }

    void OnEnable() => list.Add(this);
    void OnDisable() => list.Remove(this);

    void Start()
    {
        mStarted = true;
        mActive = !startsActive;
        Set(startsActive);
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }

    void Set(bool state)
    {
        if (!mStarted) { startsActive = state; return; }
        if (mActive == state) return;
        if (state && group != 0)
            foreach (var t in list.ToArray()) if (t != this && t.group == group) t.Set(false);
        mActive = state;
        // The sprite switches at once here; NGUI fades it with a short alpha tween unless instant
        // tweening is set or the toggle is inactive.
        if (activeSprite != null) activeSprite.alpha = state ? 1 : 0;
        var prev = current;
        current = this;
        try { EventDelegate.Execute(onChange); } finally { current = prev; }
    }
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float mValue = 1;
    public float value
    {
        get => mValue;
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            // Only the number changes here; NGUI also redraws the bar's foreground and thumb to
            // match the new value.
            mValue = v;
            var prev = current;
            current = this;
            try { EventDelegate.Execute(onChange); } finally { current = prev; }
        }
    }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;
    public List<string> items = new List<string>();
    public List<object> itemData = new List<object>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public UILabel textLabel;
    string mSelected;

    public string value
    {
        get => mSelected;
        set
        {
            mSelected = value;
            if (value == null) return;
            if (textLabel != null) textLabel.text = value;
            var prev = current;
            current = this;
            try { EventDelegate.Execute(onChange); } finally { current = prev; }
        }
    }
    public object data { get { int i = items.IndexOf(mSelected); return i >= 0 && i < itemData.Count ? itemData[i] : null; } }
    public void Clear() { items.Clear(); itemData.Clear(); }
    public void AddItem(string text) => AddItem(text, null);
    public void AddItem(string text, object data) { items.Add(text); itemData.Add(data); }
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;
    public UILabel label;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string mValue = "", mDefault = "";
    bool mInit;

    public string defaultText { get { Init(); return mDefault; } set { Init(); mDefault = value ?? ""; Show(); } }
    public string value
    {
        get => mValue;
        set
        {
            value ??= "";
            if (mValue == value) return;
            mValue = value;
            Show();
            Raise(onChange);
        }
    }
    // The label shows the typed text, or the default text when nothing is typed.
    void Show()
    {
        Init();
        if (label != null) label.text = mValue.Length > 0 ? mValue : mDefault;
    }

    // The label's first text is the default text, as laid out.
    void Init()
    {
        if (mInit || label == null) return;
        mInit = true;
        if (mDefault.Length == 0 && mValue.Length == 0) mDefault = label.text;
    }

    public void Submit()
    {
        if (onSubmit.Count > 0) Raise(onSubmit);
        else SendMessageUpwards("OnSubmit", null, SendMessageOptions.DontRequireReceiver);
    }

    void Raise(List<EventDelegate> l)
    {
        var prev = current;
        current = this;
        try { EventDelegate.Execute(l); } finally { current = prev; }
    }
}
