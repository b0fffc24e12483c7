// Stand-in for the iTween extension-method pair: a top-level EaseType and GameObject.MoveTo(position, time, delay, ease).
using UnityEngine;

public enum EaseType
{
    easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
    easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
    easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
    easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
}

public static class iTweenExtensions
{
    public static void MoveTo(this GameObject go, Vector3 position, float time, float delay, EaseType ease)
    {
        iTween.MoveTo(go, iTween.Hash("position", position, "time", time, "delay", delay, "easeType", ease));
    }
}
