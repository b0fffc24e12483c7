/*
 * Drives one on-screen message widget. SetMessage(Body) stores a hash of the body for Equals,
 * localizes and formats the text, and shows it in exactly one of five labels chosen from the
 * action, button and selector flags. It also picks a background and wires an optional button. Show
 * and Hide play open and close animations when the object is active and then raise onShow or
 * onHide; Hide finally destroys the GameObject.
 */
using UnityEngine;

public class HudMessage : MonoBehaviour
{
    public UISprite backgroundNormal;

    public UISprite backgroundImportant;

    public UIEventListener buttonListener;

    public UILabel buttonLabel;

    public UILabel labelAction;

    public UILabel labelActionAndButton;

    public UILabel labelSelector;

    public UILabel labelButton;

    public UILabel labelNormal;

    public System.Action onClick;

    public System.Action<HudMessage> onShow;

    public System.Action<HudMessage> onHide;

    /// <summary>
    /// Hash of the last Body passed to SetMessage; Equals compares against it.
    /// </summary>
    private int mHash;

    private void SetBackground(bool important)
    {
        NGUITools.SetActive(backgroundNormal.gameObject, !important);
        NGUITools.SetActive(backgroundImportant.gameObject, important);
    }

    private void SetLabel(UILabel label, string text, bool isActive)
    {
        NGUITools.SetActive(label.gameObject, isActive);
        // Hidden labels are cleared to empty, which InfoPanelController.ShowOrUpdate relies on to
        // tell whether a selector message is on screen.
        label.text = (!isActive) ? string.Empty : text;
    }

    private void SetButton(string label, bool isActive)
    {
        SetLabel(buttonLabel, label, isActive);
        NGUITools.SetActive(buttonListener.gameObject, isActive);
        buttonListener.GetComponent<UIButtonDisabler>().isEnabled = isActive;
        if (isActive)
        {
            // The handler unhooks itself and disables the button before calling back, so each
            // SetMessage allows one click; it reads the onClick field at click time, so it sees
            // the value assigned after this method returns.
            buttonListener.onClick = delegate
            {
                buttonListener.onClick = null;
                buttonListener.GetComponent<UIButtonDisabler>().isEnabled = false;
                if (onClick != null)
                {
                    onClick();
                }
            };
        }
        else
        {
            buttonListener.onClick = null;
        }
    }

    public bool Equals(Body body)
    {
        // Only the hash is compared, and Body.onClick is not part of it, so bodies that differ
        // only by callback count as equal.
        return mHash == body.GetHash();
    }

    public void SetMessage(Body body)
    {
        mHash = body.GetHash();
        SetMessage(body.msgText, body.buttonLabel, body.isAction, body.isSelector, body.isImportant, body.msgArgs);
        onClick = body.onClick;
    }

    private void SetMessage(string msgText, string buttonLabel = null, bool isAction = false, bool isSelector = false, bool isImportant = false, params object[] args)
    {
        bool hasButton = !string.IsNullOrEmpty(buttonLabel);
        // The text is treated as a localization key, and the result is used as a format string
        // with args filling its {0}, {1}... slots.
        string text = string.Format(DynamicLocalization.instance.Get(msgText), args);
        // The flags select one label. A selector wins over everything; otherwise the action flag
        // and the presence of a button label pick one of four. For example, isAction with button
        // "OK" shows labelActionAndButton.
        SetLabel(labelAction, text, isAction && !hasButton && !isSelector);
        SetLabel(labelActionAndButton, text, isAction && hasButton && !isSelector);
        SetLabel(labelSelector, text, isSelector);
        SetLabel(labelButton, text, !isAction && hasButton && !isSelector);
        SetLabel(labelNormal, text, !isAction && !hasButton && !isSelector);
        // Any message with an action, button or selector uses the important background; a plain
        // message uses it only when isImportant is set.
        SetBackground((isAction || hasButton || isSelector) ? true : isImportant);
        if (hasButton)
        {
            buttonLabel = DynamicLocalization.instance.Get(buttonLabel);
        }
        SetButton(buttonLabel, hasButton);
    }

    public void Show()
    {
        if (NGUITools.GetActive(this))
        {
            // The animation runs only when the object is active, because a coroutine cannot run on
            // an inactive object; otherwise onShow is raised at once.
            StartCoroutine(base.animation.PlayWithOptions("Message-Open", delegate
            {
                if (onShow != null)
                {
                    onShow(this);
                }
            }));
        }
        else if (onShow != null)
        {
            onShow(this);
        }
    }

    public void Hide(bool force = false)
    {
        // A forced or inactive hide skips the close animation and destroys immediately.
        if (force || !NGUITools.GetActive(this))
        {
            if (onHide != null)
            {
                onHide(this);
            }
            Object.Destroy(base.gameObject);
        }
        else
        {
            StartCoroutine(base.animation.PlayWithOptions("Message-Close", delegate
            {
                if (onHide != null)
                {
                    onHide(this);
                }
                Object.Destroy(base.gameObject);
            }));
        }
    }

    public class Body
    {
        public string msgText;

        public string buttonLabel;

        public bool isAction;

        public bool isImportant;

        public bool isSelector;

        public object[] msgArgs;

        public System.Action onClick;

        public void Reset()
        {
            msgText = null;
            buttonLabel = null;
            isAction = false;
            isImportant = false;
            isSelector = false;
            msgArgs = null;
            onClick = null;
        }

        /// <summary>
        /// Combines the fields by multiplying by 17 and XOR-ing in the next value, in a fixed
        /// order, so argument order matters. For example, with only isAction set and no args: 0,
        /// then 0, then 0*17^1 = 1, then 17, then 289. Int overflow wraps in the default unchecked
        /// context.
        /// </summary>
        public int GetHash()
        {
            int hash = (msgText == null) ? 0 : msgText.GetHashCode();
            hash = hash * 17 ^ ((buttonLabel == null) ? 0 : buttonLabel.GetHashCode());
            hash = hash * 17 ^ ((!isAction) ? 0 : 1);
            hash = hash * 17 ^ ((!isImportant) ? 0 : 1);
            hash = hash * 17 ^ ((!isSelector) ? 0 : 1);
            foreach (object arg in msgArgs)
            {
                hash = hash * 17 ^ arg.GetHashCode();
            }
            return hash;
        }
    }
}
