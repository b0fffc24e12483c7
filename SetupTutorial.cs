/*
 * Turns the back, next and optional skip buttons of a tutorial panel into events. Each click
 * collapses the panel through its animated toggle and then raises onBack, onNext or onSkip. The
 * listeners are cached in Awake and attached only while the component is enabled.
 */
using UnityEngine;

public class SetupTutorial : MonoBehaviour
{
    public event Utils.VoidDelegate onBack;
    public event Utils.VoidDelegate onNext;
    public event Utils.VoidDelegate onSkip;


    public UIButtonDisabler backButton;
    public UIButtonDisabler nextButton;
    public UIButtonDisabler skipButton;

    UIEventListener backButtonListener;
    UIEventListener nextButtonListener;
    UIEventListener skipButtonListener;
    UIAnimatedToogle toogle;


    void Awake()
    {
        backButtonListener = backButton.GetComponent<UIEventListener>();
        nextButtonListener = nextButton.GetComponent<UIEventListener>();
        // The skip button may be left unassigned; its listener then stays null, and every later
        // use of it is guarded.
        if(skipButton != null)
        {
            skipButtonListener = skipButton.GetComponent<UIEventListener>();
        }
        toogle = this.GetComponent<UIAnimatedToogle>();
	}

    public void Reset()
    {
    }

    void Hide() { toogle.colapse(false); }

    void OnEnable()
    {
        backButtonListener.onClick += OnBack;
        nextButtonListener.onClick += OnNext;
        if (skipButtonListener != null)
        {
            skipButtonListener.onClick += OnSkip;
        }
    }

    void OnDisable()
    {
        backButtonListener.onClick -= OnBack;
        nextButtonListener.onClick -= OnNext;
        if (skipButtonListener != null)
        {
            skipButtonListener.onClick -= OnSkip;
        }
    }

    void OnBack(GameObject go)
    {
        OnBack();
    }
    /// <summary>
    /// Hides before raising the event, so a handler that opens another panel runs after this
    /// panel's collapse has been requested.
    /// </summary>
    void OnBack()
    {
        Hide();
        
        if (onBack != null)
        {
            onBack();
        }
    }

    void OnNext(GameObject go)
    {
        OnNext();
    }
    void OnNext()
    {
        Hide();

        if (onNext != null)
        {
            onNext();
        }
    }

    void OnSkip(GameObject go)
    {
        OnSkip();
    }
    void OnSkip()
    {
        Hide();

        if (onSkip != null)
        {
            onSkip();
        }
    }
}
