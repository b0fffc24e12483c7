/*
 * One on-screen message panel with headline, title and description labels, whose texts are
 * localization keys, plus a spinner. SetMessage fills the labels from a Body and records a hash of
 * it, so that the owning controller can skip showing the same content twice. Show plays the "Open"
 * animation and Hide plays "Close" and then destroys the object. Each runs its callback when the
 * animation ends, or at once when the object is inactive.
 */
using System;
using UnityEngine;

public class SetupMessage : MonoBehaviour
{
    public UILabel labelHeadline;
    public UILabel labelTitle;
    public UILabel labelDescription;
    public Color colorTitleNormal = Color.white;
    public Color colorTitleImportant = Color.red;
    public Color colorDescriptionDefault = Color.white;
    public Color colorHeadlineDefault = Color.white;

    public UITweener tweenSpinner;
    public UITweener tweenSpinnerAndroid;

    public Action onShow;

    public Action onHide;


    public class Body
    {

        public string msgHeadline;
        public string msgTitle;
        public string msgDescription;
        public bool isImportant = false;
        /// <summary>
        /// Body.Reset does not clear isSpinner, and GetHash does not include it.
        /// </summary>
        public bool isSpinner = false;

        public Body()
        {

        } 
        public void Reset()
        {
            msgHeadline = null;
            msgTitle = null;
            msgDescription = null;
            isImportant = false;
        }
        /// <summary>
        /// Combines only the title, description and importance; headline and spinner are ignored.
        /// With a null title and description and isImportant true: (0*17)^0 = 0, then (0*17)^1 = 1.
        /// </summary>
        public int GetHash()
        {
            {
                int hash = msgTitle == null ? 0 : msgTitle.GetHashCode();
                hash = (hash * 17) ^ (msgDescription == null ? 0 : msgDescription.GetHashCode());
                hash = (hash * 17) ^ (isImportant ? 1 : 0);
                return hash;
            }
        }
    }

    /// <summary>
    /// Hash of the last body passed to SetMessage, and 0 before any.
    /// </summary>
    private int mHash = 0;

    /// <summary>
    /// Null or empty text hides the label and blanks it; any other text is a key looked up through
    /// DynamicLocalization.
    /// </summary>
    void SetLabel(UILabel label, string text, Color color)
    {
        bool isVisible = !String.IsNullOrEmpty(text);
        NGUITools.SetActive(label.gameObject, isVisible);
        label.text = !isVisible ? String.Empty :  DynamicLocalization.instance.Get(text);
        label.color = color;
    }

    /// <summary>
    /// Compares only the stored hash with the body's current hash, so different content with an
    /// equal hash also counts as equal.
    /// </summary>
    public bool Equals(Body body)
    {
        return mHash == body.GetHash();
    }

    public void SetMessage(Body body)
    {
        if (body == null)
        {
            Debug.LogWarning("SetMessage: body is null. It should never happen!");
            return;
        }
        mHash = body.GetHash();
        SetMessage(body.msgTitle, body.msgDescription, body.msgHeadline, body.isSpinner, body.isImportant);
    }

    private void SetMessage(string msgTitle, string msgDescription = null, string msgHeadline = null, bool isSpinner = false, bool isImportant = false)
    {
        SetLabel(labelTitle, msgTitle, !isImportant ? colorTitleNormal : colorTitleImportant);
        SetLabel(labelDescription, msgDescription, colorDescriptionDefault);
        SetLabel(labelHeadline, msgHeadline, colorHeadlineDefault);

        NGUITools.SetActive(tweenSpinner.gameObject, isSpinner);
    }

    public void Show()
    {
        if (NGUITools.GetActive(this))
        {
            StartCoroutine(animation.PlayWithOptions("Open", () =>
            {
                if (onShow != null)
                {
                    onShow();
                }
            }));
        }
        else if (onShow != null)
        {
            onShow();
        }
    }

	/// <summary>
	/// When force is set or the object is inactive, the Close animation is skipped: onHide runs and
	/// the object is destroyed at once.
	/// </summary>
	public void Hide(bool force = false)
	{ 
	    if (force || !NGUITools.GetActive(this))
	    {
	        if (onHide != null)
	        {
	            onHide();
	        }
	        GameObject.Destroy(gameObject);
	        return;
	    }

	    StartCoroutine(animation.PlayWithOptions("Close", () =>
	    {
	        if (onHide != null)
	        {
	            onHide();
	        }

	        GameObject.Destroy(gameObject);
	    }));
	}

}
