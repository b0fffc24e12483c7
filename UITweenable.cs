/*
 * Shows and hides its object by playing one UITweener forward to expand and in reverse to
 * collapse. expand activates the object, and OnEnable then starts the forward tween. colapse
 * starts the reverse tween, and OnFinishedTween deactivates the object once a reverse play ends.
 * onStart reports when either direction begins and onFinished when it ends.
 */
using UnityEngine;

/// <summary>
/// Expands and collapses the object by playing its tween forward or in reverse.
/// </summary>

[AddComponentMenu("NGUI/Ex/UI/Tweenable")]
public class UITweenable : MonoBehaviour
{
	public UITweener tween;

    public delegate void OnFinished(bool isExpand);
    public delegate void OnStart(bool isExpand);
    public bool resetOnPlay = true;

    public OnFinished onFinished;
    public OnStart onStart;
    
    /// <summary>
    /// True from the start of a reverse tween until it finishes. It lets expand interrupt a
    /// collapse by replaying forward instead of reactivating.
    /// </summary>
    private bool destroing = false;
	
    public void toogle()
    {
        if (gameObject.activeSelf)
            colapse();
        else
            expand();
    }

    public void colapse()
    {
        // Collapsing an object that is already inactive reports it as finished at once.
        if (!gameObject.activeSelf)
        {
            if (onFinished != null)
                onFinished(false);

            return;
        }

        animateDestroy();
    }

    public void expand(bool force = false)
    {
        enabled = true;
        // Returns early when the object is already open and not collapsing, unless forced.
        if (gameObject.activeSelf && !destroing && !force)
            return;

        // During a collapse, or when forced, the object is still active and OnEnable will not
        // fire, so the forward tween is started here. Otherwise activation triggers OnEnable,
        // which starts it.
        if (destroing || force)
        {
            destroing = false;
            animateShow();
        }
        else
        {
            NGUITools.SetActive(gameObject, true);
        }

        if (onStart != null)
            onStart(true);
    }
    
    protected void Awake() 
    {
        if (tween == null)
            tween = GetComponent<UITweener>();

        // Set replaces any delegates already on the tween's finish list.
        if (tween)
            EventDelegate.Set(tween.onFinished, OnFinishedTween);

        destroing = false;
    }

    /// <summary>
    /// Optionally plays the tween in the given direction, then disables it and rewinds it so it
    /// rests at its starting pose.
    /// </summary>
    public void Reset(bool resetDirection = false, bool forwardDirection = false)
    {
        if (tween == null)
            return;
        if (resetDirection)
        {
            tween.Play( forwardDirection);
        }
        tween.enabled = false;
        tween.ResetToBeginning();
    }

    protected void OnFinishedTween()
    {
        // UITweener.current is the tweener whose finish is being reported, so its direction tells
        // expand from collapse.
        bool isExpand = UITweener.current.direction == AnimationOrTween.Direction.Forward;
        if (!isExpand)
        {
            NGUITools.SetActive(gameObject, false);
        }
        destroing = false;

        if (onFinished != null)
            onFinished(isExpand);
    }

	protected virtual void animateShow()
	{
        setupTween(tween, true);
	}

	protected virtual void animateDestroy() 
	{
        destroing = true;

        setupTween(tween, false);
        if (onStart != null)
            onStart(false);
	}

    protected void OnEnable()
    {
        animateShow();
    }

    protected void setupTween(UITweener tweener, bool forward)
    {
        if (tweener)
        {
            // Rewinding first makes each play start from its beginning. Forward plays use EaseIn
            // and reverse plays use EaseOut.
            if (resetOnPlay)
            {
                tweener.ResetToBeginning();
            }
            tweener.enabled = false;
            tweener.method = forward ? UITweener.Method.EaseIn : UITweener.Method.EaseOut;
            tweener.Play(forward);
        }
    }
}
