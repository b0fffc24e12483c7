// Stand-in for NGUI's widgets and panels (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIRoot, UIAnchor, UIAtlas, UIFont, UITextList) and the add-ons built on them.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Imitates NGUI's widgets and panels without drawing anything. Size, colour and depth are plain
/// values, and alpha multiplies up the parent chain. Panels keep a clip rectangle and move a target
/// back inside it, either at once or through SpringPosition.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
    public virtual float alpha { get; set; } = 1;
    public Transform cachedTransform => transform;
    // Nothing is drawn, so there is no geometry to rebuild.
    public virtual void Invalidate(bool includeChildren) { }

    // The alpha the widget shows with: its own times the nearest parent rect's; a disabled panel shows nothing.
    internal float finalAlpha
    {
        get
        {
            if (this is UIPanel && !enabled) return 0;
            for (var t = transform.parent; t != null; t = t.parent)
                if (t.GetComponent<UIRect>() is UIRect r) return alpha * r.finalAlpha;
            return alpha;
        }
    }
}

public class UIWidget : UIRect
{
    public Color color { get; set; } = Color.white;
    public override float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
    public int width { get; set; } = 100;
    public int height { get; set; } = 100;
    public int depth { get; set; }
    public void SetDimensions(int w, int h) { width = w; height = h; }
    /// <summary>
    /// Does nothing in this stub, unlike NGUI, where a widget snaps its position and size to whole
    /// pixels.
    /// </summary>
    public virtual void MakePixelPerfect() { }
    internal bool visible => enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f;
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    string mText = "";
    public string text { get => mText; set => mText = value ?? ""; }
    public int maxLineCount { get; set; }
    public Overflow overflowMethod { get; set; }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName { get; set; }
    float mFill = 1;
    public float fillAmount { get => mFill; set => mFill = Mathf.Clamp01(value); }
}

public class UITexture : UIWidget
{
    public Texture mainTexture { get; set; }
    public override void MakePixelPerfect()
    {
        if (mainTexture != null) SetDimensions(mainTexture.width, mainTexture.height);
    }
}

public class UIDrawCall
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}

public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);
    public OnClippingMoved onClipMove;
    public UIDrawCall.Clipping clipping;
    public int depth { get; set; }
    public override float alpha { get => base.alpha; set => base.alpha = Mathf.Clamp01(value); }
    // Clip rectangle in the panel's space: centre x, y and size z, w.
    public Vector4 baseClipRegion { get; set; }
    Vector2 mOffset;
    public Vector2 clipOffset
    {
        get => mOffset;
        set { if (mOffset == value) return; mOffset = value; onClipMove?.Invoke(this); }
    }
    public Vector4 finalClipRegion
    {
        get
        {
            if (clipping == UIDrawCall.Clipping.None) { var s = NGUITools.screenSize; return new Vector4(0, 0, s.x, s.y); }
            var b = baseClipRegion;
            return new Vector4(b.x + mOffset.x, b.y + mOffset.y, b.z, b.w);
        }
    }
    public void SetRect(float x, float y, float width, float height) => baseClipRegion = new Vector4(x, y, width, height);

    public static UIPanel Find(Transform t)
    {
        for (; t != null; t = t.parent) if (t.GetComponent<UIPanel>() is UIPanel p) return p;
        return null;
    }

    // How far content spanning min..max (panel space) must move to sit within the clip, or to cover it when larger.
    internal Vector3 ConstrainOffset(Vector3 min, Vector3 max)
    {
        var c = finalClipRegion;
        return new Vector3(Fit(min.x, max.x, c.x - c.z / 2, c.x + c.z / 2), Fit(min.y, max.y, c.y - c.w / 2, c.y + c.w / 2), 0);
    }

    static float Fit(float lo, float hi, float alo, float ahi)
    {
        bool fits = hi - lo <= ahi - alo;
        if (fits ? lo < alo : lo > alo) return alo - lo;
        if (fits ? hi > ahi : hi < ahi) return ahi - hi;
        return 0;
    }

    public bool ConstrainTargetToBounds(Transform target, ref Bounds targetBounds, bool immediate)
    {
        var off = ConstrainOffset(targetBounds.min, targetBounds.max);
        if (off.sqrMagnitude < 1e-6f) return false;
        if (immediate)
        {
            target.localPosition += off;
            targetBounds.center += off;
            if (target.GetComponent<SpringPosition>() is SpringPosition sp) sp.enabled = false;
        }
        else SpringPosition.Begin(target.gameObject, target.localPosition + off, 13f);
        return true;
    }
}

public class UIRoot : MonoBehaviour
{
    static readonly List<UIRoot> list = new List<UIRoot>();
    void OnEnable() => list.Add(this);
    void OnDisable() => list.Remove(this);
    public static void Broadcast(string funcName, object param)
    {
        foreach (var r in list.ToArray()) if (r) r.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
    }
}

// Keeps this object on its container's centre.
public class UIAnchor : MonoBehaviour
{
    public GameObject container;
    void Update()
    {
        if (container != null) transform.position = container.transform.position;
    }
}

public class UIAtlas : MonoBehaviour
{
    public UIAtlas replacement;
}

public class UIFont : MonoBehaviour
{
    public UIFont replacement;
}

public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public int paragraphHistory = 100;
    readonly List<string> mParagraphs = new List<string>();
    public void Add(string text)
    {
        mParagraphs.Add(text);
        while (mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
        if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs);
    }
    public void Clear()
    {
        mParagraphs.Clear();
        if (textLabel != null) textLabel.text = "";
    }
}

// HUDText add-on: keeps this object over its target.
public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public void SetTarget(Transform t) => target = t;
    void LateUpdate()
    {
        // Copies the target's world position directly. HUDText's own class instead maps the target
        // through the game camera's viewport into the UI camera's space, and hides the object when
        // the target is off screen.
        if (target != null) transform.position = target.position;
    }
}

// Add-on that set the draw order of effects around a widget; nothing is drawn here.
public class RenderQueueModifier : MonoBehaviour
{
    public UIWidget m_target;
}
