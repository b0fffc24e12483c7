/*
 * Coroutine helpers for a legacy Animation component. Each starts a clip, optionally after a
 * delay, calls an optional start callback and per-frame callback, and runs a completion callback
 * once the component stops playing. They take effect only when run with StartCoroutine. isPlaying
 * is true while any clip on the component plays, so completion waits for all of them. Reset poses
 * the object at a clip's first or last frame and leaves it stopped.
 */
using System.Collections;
using UnityEngine;

public static class AnimationExtensions
{
    public static IEnumerator PlayWithOptions(this Animation animation, string animName, System.Action onComplete)
    {
        animation.Play(animName);
        // Checked once per frame. Callbacks are called without a null check, so each one passed
        // must be supplied.
        while (animation.isPlaying)
        {
            yield return null;
        }
        onComplete();
    }

    public static IEnumerator BlendWithOptions(this Animation animation, string animName, System.Action onComplete)
    {
        // Blend mixes this clip in rather than stopping the other clips the way Play does.
        animation.Blend(animName);
        while (animation.isPlaying)
        {
            yield return null;
        }
        onComplete();
    }

    public static IEnumerator PlayWithOptions(this Animation animation, string animName, float delay, System.Action onComplete)
    {
        // WaitForSeconds counts scaled game time before the clip starts.
        yield return new WaitForSeconds(delay);
        animation.Play(animName);
        while (animation.isPlaying)
        {
            yield return null;
        }
        onComplete();
    }

    public static IEnumerator PlayWithOptions(this Animation animation, string animName, System.Action onStart, System.Action onComplete)
    {

        animation.Play(animName);
        // onStart runs in the same frame as Play, after the clip has begun.
        onStart();
        while (animation.isPlaying)
        {
            yield return null;
        }
        onComplete();
    }

    public static IEnumerator PlayWithOptions(this Animation animation, string animName, float delay, System.Action onStart, System.Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        animation.Play(animName);
        onStart();
        while (animation.isPlaying)
        {
            yield return null;
        }
        onComplete();
    }

    public static IEnumerator PlayWithOptions(this Animation animation, string animName, System.Action onStart, System.Action onUpdate, System.Action onComplete)
    {
        animation.Play(animName);
        onStart();
        while (animation.isPlaying)
        {
            // onUpdate also runs on the first frame, before the first yield.
            onUpdate();
            yield return null;
        }
        onComplete();
    }

    public static IEnumerator PlayWithOptions(this Animation animation, string animName, float delay, System.Action onStart, System.Action onUpdate, System.Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        animation.Play(animName);
        onStart();
        while (animation.isPlaying)
        {
            onUpdate();
            yield return null;
        }
        onComplete();
    }

    public static void Reset(this Animation animation, string animName, bool reverse)
    {
        // Rewind and Play make the clip state active. normalizedTime 1 jumps to its end when
        // reverse is set, Sample applies that pose, and Stop leaves the object frozen there.
        animation.Rewind(animName);
        animation.Play(animName);
        if (reverse)
        {
            animation[animName].normalizedTime = 1;
        }
        animation.Sample();
        animation.Stop();
    }
}
