// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenColor, TweenScale) and the AnimationOrTween directions, run over the simulated clock.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }
    public static UITweener current;
    public Method method;
    public Style style;
    public float delay;
    public float duration = 1;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float mFactor, mStartAt;
    int mDir = 1;
    bool mStarted;

    public AnimationOrTween.Direction direction => mDir < 0 ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward;
    public float tweenFactor => mFactor;

    void OnDisable() => mStarted = false;

    void Update()
    {
        float now = ignoreTimeScale ? RealTime.time : Time.time;
        if (!mStarted) { mStarted = true; mStartAt = now + delay; }
        if (now < mStartAt) return;
        float dt = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        mFactor += duration > 0 ? mDir * dt / duration : mDir;
        if (style == Style.Loop) { if (mFactor > 1 || mFactor < 0) mFactor -= Mathf.Floor(mFactor); }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1) { mFactor = 2 - mFactor; mDir = -1; }
            else if (mFactor < 0) { mFactor = -mFactor; mDir = 1; }
        }
        if (style == Style.Once && (mDir > 0 ? mFactor >= 1 : mFactor <= 0))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            var prev = current;
            current = this;
            try { EventDelegate.Execute(onFinished); } finally { current = prev; }
        }
        else Sample(mFactor, false);
    }

    public void Play(bool forward)
    {
        mDir = forward ? 1 : -1;
        // NGUI also runs Update once right here, so the first step is sampled at once; this stub
        // waits for the next frame.
        enabled = true;
    }
    public void PlayForward() => Play(true);
    public void PlayReverse() => Play(false);

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDir < 0 ? 1 : 0;
        Sample(mFactor, false);
    }

    public void SetOnFinished(EventDelegate.Callback del) => EventDelegate.Set(onFinished, del);

    public void Sample(float factor, bool isFinished)
    {
        float f = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn: f = 1 - Mathf.Cos(f * Mathf.PI / 2); break;
            case Method.EaseOut: f = Mathf.Sin(f * Mathf.PI / 2); break;
            // This stub uses a half-cosine curve; NGUI eases in and out with f − sin(2πf)/2π, so
            // at f = 0.25 it gives about 0.091 where this gives about 0.146. NGUI also applies an
            // animation curve, which this stub does not have.
            case Method.EaseInOut: f = (1 - Mathf.Cos(f * Mathf.PI)) / 2; break;
        }
        OnUpdate(f, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // Gets (or adds) the tween on go and starts it forward from the beginning.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        var t = go.GetComponent<T>() ?? go.AddComponent<T>();
        t.mStarted = false;
        t.mFactor = 0;
        t.mDir = 1;
        t.duration = duration;
        t.style = Style.Once;
        t.enabled = true;
        return t;
    }

    protected static T Finish<T>(T t, float duration) where T : UITweener
    {
        if (duration <= 0) { t.Sample(1, true); t.enabled = false; }
        return t;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1, to = 1;
    UIRect mRect;
    UIRect rect => mRect ? mRect : (mRect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>());
    public float value { get => rect != null ? rect.alpha : 1; set { if (rect != null) rect.alpha = value; } }
    protected override void OnUpdate(float f, bool done) => value = Mathf.Lerp(from, to, f);
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        var t = Begin<TweenAlpha>(go, duration);
        t.from = t.value;
        t.to = alpha;
        return Finish(t, duration);
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;
    UIWidget mWidget;
    UIWidget widget => mWidget ? mWidget : (mWidget = GetComponent<UIWidget>());
    public Color value { get => widget != null ? widget.color : Color.white; set { if (widget != null) widget.color = value; } }
    protected override void OnUpdate(float f, bool done) => value = Color.Lerp(from, to, f);
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        var t = Begin<TweenColor>(go, duration);
        t.from = t.value;
        t.to = color;
        return Finish(t, duration);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    public Vector3 value { get => transform.localScale; set => transform.localScale = value; }
    protected override void OnUpdate(float f, bool done) => value = Vector3.Lerp(from, to, f);
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        var t = Begin<TweenScale>(go, duration);
        t.from = t.value;
        t.to = scale;
        return Finish(t, duration);
    }
}
