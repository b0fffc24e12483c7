// Stand-in for NGUI's layout and movement (UIGrid, UIScrollView, UIDragScrollView, UIDragDropItem, UIDragDropContainer, SpringPosition).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Custom }
    public Arrangement arrangement;
    public Sorting sorting;
    public int maxPerLine;
    public float cellWidth = 200, cellHeight = 200;
    public bool hideInactive = true;
    public bool animateSmoothly;
    public Comparison<Transform> onCustomSort;
    bool mReposition;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    void Start()
    {
        bool smooth = animateSmoothly;
        animateSmoothly = false;
        Reposition();
        animateSmoothly = smooth;
        enabled = false;
    }

    void Update()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    // Lays the children out in cells, row by row (or column by column), from the grid's origin down and right.
    public void Reposition()
    {
        mReposition = false;
        var kids = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) kids.Add(t);
        }
        if (sorting == Sorting.Alphabetic) kids.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (onCustomSort != null) kids.Sort(onCustomSort);
        for (int i = 0; i < kids.Count; i++)
        {
            int a = maxPerLine > 0 ? i % maxPerLine : i, b = maxPerLine > 0 ? i / maxPerLine : 0;
            if (arrangement == Arrangement.Vertical) (a, b) = (b, a);
            var t = kids[i];
            var pos = new Vector3(a * cellWidth, -b * cellHeight, t.localPosition.z);
            if (animateSmoothly) SpringPosition.Begin(t.gameObject, pos, 15f);
            else t.localPosition = pos;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }
    public delegate void OnDragNotification();
    public Movement movement;
    public bool restrictWithinPanel = true;
    public OnDragNotification onDragStarted, onDragFinished;
    UIPanel mPanel;
    bool mPressed, mDragging;

    public UIPanel panel => mPanel ? mPanel : (mPanel = GetComponent<UIPanel>());
    public bool isDragging => mPressed && mDragging;
    public Bounds bounds => NGUIMath.RelativeBounds(transform);

    // Moves the content while the clip stays where it is on screen.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        var o = panel.clipOffset;
        panel.clipOffset = new Vector2(o.x - relative.x, o.y - relative.y);
    }

    Vector3 Along(Vector3 v)
    {
        if (movement == Movement.Horizontal) v.y = 0;
        else if (movement == Movement.Vertical) v.x = 0;
        v.z = 0;
        return v;
    }

    // Puts the content's top-left corner at the clip's top-left corner.
    public void ResetPosition()
    {
        var b = bounds;
        var c = panel.finalClipRegion;
        MoveRelative(Along(new Vector3(c.x - c.z / 2 - b.min.x, c.y + c.w / 2 - b.max.y, 0)));
    }

    public void RestrictWithinBounds()
    {
        var b = bounds;
        var off = Along(panel.ConstrainOffset(b.min, b.max));
        // The content jumps straight into place; NGUI's RestrictWithinBounds takes an instant flag
        // and otherwise springs the content there.
        if (off.sqrMagnitude > 1e-6f) MoveRelative(off);
    }

    public void Press(bool pressed)
    {
        if (pressed) { mPressed = true; mDragging = false; return; }
        bool was = mDragging;
        mPressed = mDragging = false;
        if (was) onDragFinished?.Invoke();
        if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds();
    }

    public void Drag(Vector2 delta)
    {
        if (!mPressed) return;
        if (!mDragging) { mDragging = true; onDragStarted?.Invoke(); }
        // The content follows the given delta one for one, with no momentum; NGUI's Drag takes no
        // argument, reads the current touch and keeps the content gliding after release.
        MoveRelative(Along(delta));
    }

    // Nothing springs the content here: moves are immediate.
    public void DisableSpring() { }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
    void Start() { if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject); }
    void OnPress(bool pressed) { if (enabled && scrollView != null) scrollView.Press(pressed); }
    void OnDrag(Vector2 delta) { if (enabled && scrollView != null) scrollView.Drag(delta); }
}

public class UIDragDropContainer : MonoBehaviour
{
    public Transform reparentTarget;
}

public class UIDragDropItem : MonoBehaviour
{
    Transform mParent;
    bool mDragging;

    void OnDragStart()
    {
        if (!enabled || mDragging) return;
        mDragging = true;
        OnDragDropStart();
    }
    void OnDrag(Vector2 delta) { if (mDragging) OnDragDropMove(delta); }
    void OnDragEnd()
    {
        if (!mDragging) return;
        mDragging = false;
        OnDragDropRelease(UICamera.hoveredObject);
    }

    // While dragged the item lets the pointer through to what lies under it.
    protected virtual void OnDragDropStart()
    {
        mParent = transform.parent;
        if (collider != null) collider.enabled = false;
    }

    protected virtual void OnDragDropMove(Vector2 delta) => transform.localPosition += (Vector3)delta;

    // Dropped on a container the item moves into it; otherwise it goes back where it came from.
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (collider != null) collider.enabled = true;
        var box = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
        if (box != null)
        {
            transform.parent = box.reparentTarget != null ? box.reparentTarget : box.transform;
            var p = transform.localPosition;
            transform.localPosition = new Vector3(p.x, p.y, 0);
        }
        else if (mParent != null) transform.parent = mParent;
        if (mParent != null && mParent.GetComponent<UIGrid>() is UIGrid g) g.repositionNow = true;
        if (transform.parent != null && transform.parent != mParent && transform.parent.GetComponent<UIGrid>() is UIGrid g2) g2.repositionNow = true;
    }
}

public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished();
    public Vector3 target;
    public float strength = 10;
    public bool worldSpace;
    public OnFinished onFinished;

    void Update()
    {
        var cur = worldSpace ? transform.position : transform.localPosition;
        cur = NGUIMath.SpringLerp(cur, target, strength, RealTime.deltaTime);
        bool done = (cur - target).sqrMagnitude < 0.01f;
        if (done) cur = target;
        if (worldSpace) transform.position = cur; else transform.localPosition = cur;
        if (!done) return;
        enabled = false;
        onFinished?.Invoke();
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        var sp = go.GetComponent<SpringPosition>() ?? go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
