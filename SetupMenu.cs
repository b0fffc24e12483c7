/*
 * Main setup menu that turns button presses into events. Each public On... handler hides the menu,
 * asking Hide to cancel any pending sync command, and then raises its event if anyone has
 * subscribed. Offline resumes a game when an autosave existed at enable time, or starts a local
 * game otherwise. Online goes to matchmaking when the controller reports an authenticated user, or
 * to authentication otherwise. Enabling reactivates the particle effects, forces the default
 * layout and refreshes the autosave line, and Escape quits the application.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SetupMenu : MonoBehaviour {
	
    public List<DeactivableParticleSystem> deactivableFx;

    public GameObject defaultLayout;
    public GameObject iOSLayout;
    public GameObject androidLayout;

    public UILabel autosaveLabel;
    public GameObject autosaveGameObject;


    public GameObject defaultLeaderboardsButton;
    public GameObject defaultMore;

    private UIAnimatedToogle toogle;
    /// <summary>
    /// Set by SetupAutoSave on each enable and read by OnOffline, so an autosave made while the
    /// menu stays enabled is not seen until it is enabled again.
    /// </summary>
    private bool isAutoSeve;

    public event Action onAuthenticate;
	public event Action onMatchmaking;

    public event Action onLocalGame;
    public event Action onResumeGame;
    public event Action onOptions;

    public event Action onMore;

    public event Action onCredits;
    public event Action onRuleBook;
    public event Action onAchievements;
    public event Action onVideoTutorial;
    public event Action onInbox;
    public event Action onLeaderboards;
    public event Action onCardGallery;


	void Awake()
	{
		toogle = GetComponent<UIAnimatedToogle>();
	}
		
	void Show()
	{
        toogle.expand(false);
	}

	public void Hide(bool cancelSync = false)
	{
		if (cancelSync && RemoteController.Get.syncStateComand != null)
		{
			RemoteController.Get.syncStateComand.OnCancel();
		}

		foreach(DeactivableParticleSystem fx in deactivableFx)
        {
			fx.Deactivate();
		}
        toogle.colapse(false);


	}

    /// <summary>
    /// Runs after each toggle animation; only a finished expand invalidates the UIWidget on this
    /// object.
    /// </summary>
    void onFinished(bool isExpand)
    {
        if (isExpand)
        {
            GetComponent<UIWidget>().Invalidate(true);
        }
    }
	void OnEnable()
	{

		// Added with += and removed in OnDisable, so other listeners on the toggle are kept.
		toogle.onFinished += onFinished;
		foreach(DeactivableParticleSystem fx in deactivableFx)
		{
			fx.Activate();
		}
        SetupLayouts();
        SetupAutoSave();
	}

    void OnDisable()
    {
		toogle.onFinished -= onFinished;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// The iOS and Android layouts are always switched off and the default layout on, whatever the
    /// platform.
    /// </summary>
    void SetupLayouts()
    {
        NGUITools.SetActive(iOSLayout, false);
        NGUITools.SetActive(androidLayout, false);

        // set default layout
        NGUITools.SetActive(defaultLayout, true);

    }

    void SetupAutoSave()
    {
        // A null result means there is no autosave. Otherwise the localized "MsgAutoSavedOn" text
        // is used as a format string with the save's time string as {0}.
        var autoSave = GameStateController.Get.getAutoSave();
        isAutoSeve = autoSave != null;
        if (isAutoSeve)
        {
            autosaveLabel.text = String.Format(DynamicLocalization.Localize("MsgAutoSavedOn"), autoSave.getTimeString());
        }
        NGUITools.SetActive(autosaveGameObject, isAutoSeve);
    }

    public void OnCredits()
    {
        Hide(true);
        if (onCredits != null)
        {
            onCredits();
        }
    }

    public void OnRuleBook()
    {
        Hide(true);
        if (onRuleBook != null)
        {
            onRuleBook();
        }
    }

    public void OnAchievements()
    {

		Hide(true);
        if (onAchievements != null)
        {
            onAchievements();
        }
    }

    public void OnLeaderboards()
    {
        Hide(true);
        if (onLeaderboards != null)
        {
            onLeaderboards();
        }
    }

    public void OnCardGallery()
    {
        Hide(true);
        if (onCardGallery != null)
        {
            onCardGallery();
        }
    }

    public void OnVideoTutorial()
    {
        Hide(true);
        if (onVideoTutorial != null)
        {
            onVideoTutorial();
        }
    }

    public void OnInbox()
    {
        Hide(true);
        if (onInbox != null)
        {
            onInbox();
        }
    }

    public void OnOptions()
    {
        Hide(true);
        if (onOptions != null)
        {
            onOptions();
        }
    }

    public void OnMore()
    {
        Hide(true);
        if (onMore != null)
        {
            onMore();
        }
    }

	/// <summary>
	/// Chooses between the resume and local game events from the isAutoSeve flag captured in
	/// SetupAutoSave.
	/// </summary>
	public void OnOffline()
	{

		Hide(true);
        if (isAutoSeve)
        {
            if (onResumeGame != null)
            {
                onResumeGame();
            }
        }
        else  if (onLocalGame != null)
        {
            onLocalGame();
        }
    }

	/// <summary>
	/// Authentication state is checked after hiding, at click time.
	/// </summary>
	public void OnOnline()
	{
		Hide(true);

        if (OnlineGameController.Get.IsAuthenticated())
        {
            if (onMatchmaking != null)
            {
                onMatchmaking();
            }
        }
        else if (onAuthenticate != null)
        {
            onAuthenticate();
        }
	}

}
