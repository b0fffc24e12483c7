/*
 * Show fills in the title (localized) and the info text (as given), points the follower at the
 * target and activates the pop-up.
 */
using System;
using UnityEngine;

// Confirm/cancel pop-up that follows a map waypoint; Hide removes it.
public class UIMapSelectionInfo : MonoBehaviour
{
    public UIFollowTarget followTarget;
    public UILabel infoTitle;
    public UILabel infoLabel;
    public UIEventListener confirm;
    public UIEventListener cancel;

    public Action onConfirm;
    public Action onCancel;

    public void Show(Transform target, string titleKey, string info)
    {
        infoTitle.text = DynamicLocalization.instance.Get(titleKey);
        infoLabel.text = info;
        followTarget.target = target;
        NGUITools.SetActive(gameObject, true);
        // The handlers read the callbacks at click time, so callbacks set after Show still run,
        // and a null callback means the click does nothing.
        confirm.onClick = delegate
        {
            if (onConfirm != null)
            {
                onConfirm();
            }
        };
        cancel.onClick = delegate
        {
            if (onCancel != null)
            {
                onCancel();
            }
        };
    }

    public void Hide()
    {
        // Destroy only takes effect at frame end, so clearing the callbacks first makes any click
        // before then do nothing.
        onConfirm = onCancel = null;
        Destroy(gameObject);
    }
}
