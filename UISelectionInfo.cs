/*
 * A confirm/cancel prompt that follows a target transform. When Show is called while the object is
 * inactive, it stores the target and title and activates the object, and OnEnable then calls Show
 * again to run the visible path. That path sets the localized title and follow target, plays
 * "Open", then runs onShow and arms one-shot confirm and cancel handlers. Hide plays "Close",
 * after which onClose clears the follow target, runs onHide and deactivates the object.
 */
using UnityEngine;

public class UISelectionInfo : MonoBehaviour
{
    public UIFollowTarget followTarger;
    public UIEventListener confirm;
    public UIEventListener cancel;

    public UILabel infoTitle;
    public System.Action onShow;
    public System.Action onHide;
    public System.Action onConfirm;
    public System.Action onCancel;

    /// <summary>
    /// True while a Show is waiting for OnEnable because the object was inactive.
    /// </summary>
    private bool showOnStart = false;
    private Transform target;
    private string title;

    private void OnEnable()
    {
        if (showOnStart)
        {
            Show(target, title);
        }
    }

    /// <summary>
    /// Shows the selection info.
    /// </summary>
    public void Show(Transform target, string title)
    {
        if (target == null)
        {
            Debug.LogWarning("UISelectionInfo::Show failed - Traget can not be null !!!");
            return;
        }

        // Stops a half-played Open or Close animation so its callback cannot run after this call.
        StopAllCoroutines();

        showOnStart = !gameObject.activeSelf;

        if (showOnStart)
        {
            this.target = target;
            this.title = title;
            NGUITools.SetActive(gameObject, true);
        }
        else
        {
            infoTitle.text = DynamicLocalization.instance.Get(title);
            followTarger.SetTarget(target);

            StartCoroutine(animation.PlayWithOptions("Open", delegate
            {
                if (onShow != null)
                {
                    onShow();
                }

                // Handlers are attached only after the open animation, so clicks during opening do
                // nothing. Each clears itself on its first click, so at most one confirm fires per
                // Show.
                confirm.onClick = delegate(GameObject go)
                {
                    confirm.onClick = null;
                    if(onConfirm != null)
                    {
                        onConfirm();
                    }
                };
                
                cancel.onClick = delegate(GameObject go)
                {
                    cancel.onClick = null;
                    if (onCancel != null)
                    {
                        onCancel();
                    }

                };
            }));
        }
    }

    private void onClose()
    {
        followTarger.target = null;

        if (onHide != null)
        {
            onHide();
        }

        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Hides the selection info.
    /// </summary>
    public void Hide()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        // activeSelf can be true while a parent is inactive. Then no coroutine can run, so the
        // prompt closes at once without the animation.
        if (NGUITools.GetActive(gameObject))
        {
            StopAllCoroutines();

            StartCoroutine(animation.PlayWithOptions("Close", onClose));
        }
        else
        {
            onClose();
        }
    }
}
