/*
 * Shows at most one current HUD message, instantiated from hudMessagePrefab under this transform.
 * Public Show* methods fill one shared Body through the create* helpers and pass it to Show, or to
 * ShowOrUpdate for selectors. Show either refreshes the current message when its content hash
 * matches or hides it and spawns a new one. All spawned messages are tracked in messages until
 * their onHide fires, so Reset can destroy any still animating out. Selector messages also drive
 * the confirm button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InfoPanelController : MonoBehaviour
{
    public UIBasicButton confirmButto;

    public GameObject hudMessagePrefab;

    public Vector3 msgSpownOffset;

    private HudMessage currentInfo;

    private Transform mTrans;

    /// <summary>
    /// While true, Show neither replaces nor refreshes the current message.
    /// </summary>
    public bool lockForChange;

    /// <summary>
    /// Shared by every create* helper; each call resets and overwrites it, so a returned body must
    /// be used before the next call.
    /// </summary>
    private HudMessage.Body tmpMessageBody = new HudMessage.Body();

    private List<HudMessage> messages = new List<HudMessage>();

    private void Awake()
    {
        mTrans = transform;
    }

    private void Show(HudMessage.Body msg)
    {
        // Runs first, even if the call then changes nothing.
        HUDController.Get.cancelDefaultDelayed();
        if (hudMessagePrefab == null)
        {
            Debug.LogError("InfoPanelController::Show failed - hudMessagePrefab can not be null !!!");
            return;
        }
        // With the same hash, the existing widget is refreshed instead of re-spawned, which picks
        // up a new onClick since the hash ignores it.
        if ((currentInfo != null && currentInfo.Equals(msg)) || lockForChange)
        {
            if (!lockForChange)
            {
                currentInfo.SetMessage(msg);
            }
            return;
        }
        RemoveCurrentInfo();
        // An empty text only removes the current message, so it clears the panel.
        if (!string.IsNullOrEmpty(msg.msgText))
        {
            Transform transform = (UnityEngine.Object.Instantiate(hudMessagePrefab) as GameObject).transform;
            transform.parent = mTrans;
            transform.localScale = Vector3.one;
            // The new message copies this panel's layer and sits at msgSpownOffset under it.
            transform.gameObject.layer = base.gameObject.layer;
            transform.localPosition = msgSpownOffset;
            currentInfo = transform.GetComponent<HudMessage>();
            // The hide callback removes the instance from messages whenever it is finally
            // destroyed, animated or forced.
            currentInfo.onHide = OnMsgHide;
            messages.Add(currentInfo);
            confirmButto.Init();
            SetConfirmButton(msg.isSelector, msg.onClick);
            currentInfo.SetMessage(msg);
            currentInfo.Show();
        }
    }

    private void OnMsgHide(HudMessage msg)
    {
        messages.Remove(msg);
    }

    private void ShowOrUpdate(HudMessage.Body msg)
    {
        // A current message counts as a selector only while labelSelector holds text; that case is
        // updated in place with no new instance, no animation and no lockForChange check.
        if (currentInfo == null || string.IsNullOrEmpty(currentInfo.labelSelector.text))
        {
            Show(msg);
            return;
        }
        SetConfirmButton(msg.isSelector, msg.onClick);
        currentInfo.SetMessage(msg);
    }

    private void RemoveCurrentInfo(bool force = false)
    {
        if (currentInfo != null)
        {
            currentInfo.Hide(force);
        }
        // Cleared right away, so a new message can spawn while the old one is still animating out;
        // the old one stays in messages until its onHide.
        currentInfo = null;
    }

    private void SetConfirmButton(bool isActive, System.Action onClick)
    {
        if (isActive)
        {
            // A selector with a callback gets an enabled button that fires once; without one, the
            // button is shown disabled. Non-selectors collapse it.
            if (onClick != null)
            {
                confirmButto.onClick = delegate
                {
                    confirmButto.DispatchUsed();
                    confirmButto.onClick = null;
                    onClick();
                };
                confirmButto.DispatchEnabled();
            }
            else
            {
                confirmButto.DispatchDisabled();
                confirmButto.onClick = null;
            }
            confirmButto.GetComponent<UITweenable>().expand(false);
            return;
        }
        confirmButto.onClick = null;
        confirmButto.GetComponent<UITweenable>().colapse();
    }

    private HudMessage.Body createMessage(string msgText, params object[] msgArgs)
    {
        tmpMessageBody.Reset();
        tmpMessageBody.msgText = msgText;
        tmpMessageBody.msgArgs = msgArgs;
        return tmpMessageBody;
    }

    private HudMessage.Body createButtonMessage(string msgText, string buttonLabel, System.Action onClick, params object[] msgArgs)
    {
        createMessage(msgText, msgArgs);
        tmpMessageBody.buttonLabel = buttonLabel;
        tmpMessageBody.onClick = onClick;
        return tmpMessageBody;
    }

    private HudMessage.Body createSelectorMessage(string msgText, System.Action onClick, params object[] msgArgs)
    {
        createMessage(msgText, msgArgs);
        tmpMessageBody.onClick = onClick;
        tmpMessageBody.isSelector = true;
        return tmpMessageBody;
    }

    private HudMessage.Body createActionMessage(string msgText, params object[] msgArgs)
    {
        createMessage(msgText, msgArgs);
        tmpMessageBody.isAction = true;
        return tmpMessageBody;
    }

    private HudMessage.Body createImportantMessage(string msgText, params object[] msgArgs)
    {
        createMessage(msgText, msgArgs);
        tmpMessageBody.isImportant = true;
        return tmpMessageBody;
    }

    private HudMessage.Body createActionButtonMessage(string msgText, string buttonLabel, System.Action onClick, params object[] msgArgs)
    {
        createButtonMessage(msgText, buttonLabel, onClick, msgArgs);
        tmpMessageBody.isAction = true;
        return tmpMessageBody;
    }

    public void ShowMessage(string msgText, params object[] msgArgs)
    {
        Show(createMessage(msgText, msgArgs));
    }

    public void ShowImportantMessage(string msgText, params object[] msgArgs)
    {
        Show(createImportantMessage(msgText, msgArgs));
    }

    public void ShowButtonMessage(string msgText, string buttonLabel, System.Action onClick, params object[] msgArgs)
    {
        Show(createButtonMessage(msgText, buttonLabel, onClick, msgArgs));
    }

    public void ShowSelectorMessage(string msgText, System.Action onClick, params object[] msgArgs)
    {
        ShowOrUpdate(createSelectorMessage(msgText, onClick, msgArgs));
    }

    public void ShowActionMessage(string msgText, params object[] msgArgs)
    {
        Show(createActionMessage(msgText, msgArgs));
    }

    public void ShowActionButtonMessage(string msgText, string buttonLabel, System.Action onClick, params object[] msgArgs)
    {
        Show(createActionButtonMessage(msgText, buttonLabel, onClick, msgArgs));
    }

    public void Reset()
    {
        // Forced removal runs before the loop because its onHide callback removes from messages,
        // which must not change during the foreach; the null check skips instances already
        // destroyed.
        RemoveCurrentInfo(true);
        lockForChange = false;
        foreach (HudMessage message in messages)
        {
            if (message != null)
            {
                UnityEngine.Object.Destroy(message.gameObject);
            }
        }
        messages.Clear();
    }
}
