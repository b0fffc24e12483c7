using UnityEngine;

// Panel that drops down with its tween when enabled and rolls up with it played back, then hides;
// onFinished reports each finished move (true = open).
public class UIDropDownPanel : MonoBehaviour
{
    public UITweener tween;
    public System.Action<bool> onFinished;

    public void expand()
    {
        NGUITools.SetActive(gameObject, true);
    }

    public void colapse()
    {
        if (gameObject.activeSelf)
        {
            animateDestroy();
        }
    }

    protected void Start()
    {
        if (tween)
        {
            EventDelegate.Set(tween.onFinished, OnFinishedTween);
        }
    }

    protected void OnDestroy()
    {
        onFinished = null;
    }

    protected void OnEnable()
    {
        play(true);
    }

    protected virtual void animateDestroy()
    {
        play(false);
    }

    protected void OnFinishedTween()
    {
        bool isOpen = tween.direction == AnimationOrTween.Direction.Forward;
        if (!isOpen)
        {
            NGUITools.SetActive(gameObject, false);
        }
        if (onFinished != null)
        {
            onFinished(isOpen);
        }
    }

    private void play(bool forward)
    {
        if (tween)
        {
            tween.Play(forward);
        }
    }
}
