/*
 * Records activity entries (an icon, a label, flags, optional card id and format arguments) and
 * hands them to the activity panel, optionally broadcasting each one through RemoteController
 * first. One instance registered in Awake is reachable through Get; any later copy logs a warning
 * and destroys its own game object. A toggle button opens and closes the panel window, and
 * OnEnable and OnDisable attach and detach its handlers together with the Escape key handler.
 * Reset hides the card viewer, clears the panel unless a load is running, and brings the button
 * and this object's active state in line with the show argument.
 */
using System;
using System.Collections.Generic;
using Analytics;
using UnityEngine;

/// <summary>
/// Plain data record for one activity entry; cardId is not a constructor argument and is set only
/// by the card submission helpers.
/// </summary>
[Serializable]
[SerializeAll]
public class ActivityItem
{
    public ActivityItem()
    {
    }

    /// <summary>
    /// labelArgs keeps the params array exactly as it was passed; cardId stays null.
    /// </summary>
    public ActivityItem(string icon, string label, bool like, bool characterColor, Character.Type characterType, params object[] labelArgs)
    {
        this.icon = icon;
        this.label = label;
        this.like = like;
        this.characterColor = characterColor;
        this.characterType = characterType;
        this.labelArgs = labelArgs;
    }

    public string icon;
    public string label;
    public bool characterColor;
    public Character.Type characterType;
    public bool like;
    public string cardId;
    public object[] labelArgs;
}

public class ActivityController : MonoBehaviour
{
    private static ActivityController instance;

    public static ActivityController Get
    {
        get
        {
            return instance;
        }
    }

    public UIActivityPanel activityPanel;
    public UIToggle activityButton;
    public UITweenable activityAlert;
    public UIActivityCardViewer activityCardViewer;
    
    /// <summary>
    /// Cached from activityPanel in OnEnable. Unity calls Awake before OnEnable, so the Reset call
    /// made from Awake sees this as null; that is why Reset checks it.
    /// </summary>
    private UIAnimatedToogle windowTweener;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            Reset();
        }
        else
        {
            Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));
            Destroy(gameObject);
        }
    }

	void OnEnable ()
	{
        if(windowTweener == null)
        {
            windowTweener = activityPanel.GetComponent<UIAnimatedToogle>();
        }

        // Every subscription made here is removed in OnDisable, so a Reset that deactivates this
        // object also stops toggle and Escape handling.
        EventDelegate.Add(activityButton.onChange, OnActivityToogle);
        KeyNavigationController.OnActivityNavigationEvent += OnNavigationEvent;
    }
 
    void OnDisable()
    {
        EventDelegate.Remove(activityButton.onChange, OnActivityToogle);
        KeyNavigationController.OnActivityNavigationEvent -= OnNavigationEvent;
    }

    /// <summary>
    /// Holds the last toggle state that was handled, so an onChange that repeats the same value is
    /// ignored.
    /// </summary>
    bool lastToogleValue = false;
    void OnActivityToogle()
    {
        if (lastToogleValue == UIToggle.current.value)
        {
            return;
        }
        lastToogleValue = UIToggle.current.value;
        // Over 0.15 seconds the button's tween target shrinks to zero when the panel opens and
        // grows back to full size when it closes.
        TweenScale.Begin(activityButton.GetComponent<UIButton>().tweenTarget, 0.15f, UIToggle.current.value ? Vector3.zero : Vector3.one);
        if (UIToggle.current.value)
        {
            // The panel is initialised before its window is activated and expanded. The alert
            // collapses because the panel is now on screen.
            activityPanel.Init();
            NGUITools.SetActive(windowTweener.gameObject, true);
            windowTweener.expand(true);
            activityAlert.colapse();
        }
        else
        {
            windowTweener.colapse(false);
        }

    }

    public void Submit(ActivityItem item, bool brodcast = false)
    {
        // The broadcast goes out before the local add, and the same item object is used for both.
        if (brodcast)
        {
            RemoteController.Get.BroadcastMessage(new ActivityRemoteMessage(item));
        }
        activityPanel.Add(item);
    }

    public void Submit(string icon, string label, bool like = false, bool characterColor = true, Character.Type characterType = Character.Type.NONE, params object[] labelArgs)
    {
        Submit(new ActivityItem(icon, label, like, characterColor, characterType, labelArgs));
    }

    /// <summary>
    /// Broadcast variants always use character colouring and Character.Type.NONE.
    /// </summary>
    public void SubmitAndBrodcast(string icon, string label, bool like = false, params object[] labelArgs)
    {
        Submit(new ActivityItem(icon, label, like, true, Character.Type.NONE, labelArgs), true);
    }

    public void SubmitCard(string cardId, string icon, string label, bool like = false, bool characterColor = true, Character.Type characterType = Character.Type.NONE, params object[] labelArgs)
    {
        var activityItem = new ActivityItem(icon, label, like, characterColor, characterType, labelArgs);
        // The constructor has no cardId parameter, so the id is set afterwards.
        activityItem.cardId = cardId;
        Submit(activityItem);
    }

    public void SubmitCardAndBrodcast(string cardId, string icon, string label, bool like = false, params object[] labelArgs)
    {
        var activityItem = new ActivityItem(icon, label, like, true, Character.Type.NONE, labelArgs);
        activityItem.cardId = cardId;
        Submit(activityItem, true);
    }

    public void Reset(bool show = false)
    {
        activityCardViewer.Hide();
        // Clears the panel when show is false or this object is inactive, unless
        // GameStateController reports a load in progress. Example: Reset(true) on an active object
        // keeps its entries, while Reset() from Awake clears them when no load is running.
        if (!show || !gameObject.activeSelf)
        {
            if (!GameStateController.Get.isLoad)
            {
                activityPanel.Clear();
            }
        }
        // The window is hidden only when not showing; the alert is hidden in either case.
        if (windowTweener != null && !show)
        {
            NGUITools.SetActive(windowTweener.gameObject, false);
        }
        if (activityAlert != null)
        {
            NGUITools.SetActive(activityAlert.gameObject, false);
        }
        // Active state changes only when it differs; deactivating this object triggers OnDisable.
        if (NGUITools.GetActive(this.gameObject) != show)
        {
            NGUITools.SetActive(this.gameObject, show);
        }
        if (activityButton != null)
        {
            // The button ends up on only if show is true and the current character is not in
            // interactive mode.
            activityButton.value = show && !GameStateController.Get.currentCharacter.isInteractiveMode();
            // Only the off state is written back to lastToogleValue, so a later on-notification
            // still counts as a change in OnActivityToogle.
            if (!activityButton.value)
            {
                lastToogleValue = activityButton.value;
            }

            if (!activityButton.value)
            {
                // The shrink tween runs only in the toggle handler, so the full scale is restored
                // directly here.
                activityButton.GetComponent<UIButton>().tweenTarget.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Escape turns the toggle off, which closes the panel. Returns true only when it acted on the
    /// key.
    /// </summary>
    private bool OnNavigationEvent(KeyCode keyCode)
    {
        if(keyCode == KeyCode.Escape && activityButton != null && activityButton.value)
        {
            activityButton.value = false;
            return true;
        }
        return false;
    }
}
