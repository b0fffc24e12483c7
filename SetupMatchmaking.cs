/*
 * Drives the online matchmaking panel. Reset clears the panel's widgets and, when asked, starts a
 * quick, named private or invitation match through OnlineGameController. Later controller events
 * rewrite the description of the one status message body it keeps. While the component is enabled
 * it listens to its buttons and to the controller's matchmaking, player and disconnect events.
 * Player joins and leaves refresh the name list and count, a ready change shows or hides the start
 * button, and success stores the player count, hides the panel and raises onRollDice. Failure,
 * cancellation, disconnect and join failure all go through handleFailed, which resets without
 * restarting and shows an important message.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SetupMatchmaking : MonoBehaviour {

    public UIButtonDisabler menuButton;
    public UIEventListener startButtonListener;
    public UIEventListener inviteButtonListener;
    public UITweenable players;
    public UITweenable vote;
    public UILabel playersCnt;
    public UILabel playerNames;
    public Action onShow;
    public SetupMessageController messageController;
    public List<DeactivableParticleSystem> deactivableFx;


    private UIEventListener menuButtonListener;

    private UIAnimatedToogle toogle;


    /// <summary>
    /// Callback that the toggle's finish handler runs when a collapse completes; each Hide call
    /// replaces it, including with null.
    /// </summary>
    private Utils.VoidDelegate OnHide;
	/// <summary>
	/// Body returned by messageController.createMessage, which reuses a single Body object for
	/// every create call, so this field and any later created message share that object.
	/// UpdateMatchmakingStatus does nothing while it is null, which is the state from Reset until
	/// Matchmaking assigns it.
	/// </summary>
	private SetupMessage.Body matchmakingMsg;
    private int currentPlayerCnt = 0;

    public event Utils.VoidDelegate onMenu;
    public event Utils.VoidDelegate onRollDice;
    public event Utils.VoidDelegate onInvite;


    void Awake()
    {
        menuButtonListener = menuButton.GetComponent<UIEventListener>();
        toogle = GetComponent<UIAnimatedToogle>();
        // One handler serves both directions: a finished expand runs onShow, and a finished
        // collapse runs whatever callback the last Hide stored.
        toogle.onFinished = (isExpand) =>
        {
            if (isExpand && onShow != null)
            {
                onShow();
            }
            else if (!isExpand && OnHide != null)
            {
                OnHide();
            }
        };
    }

    /// <summary>
    /// The message area and particle effects are cleared at once, before the collapse animation
    /// starts; onHide runs only when the collapse finishes, through the handler set in Awake.
    /// </summary>
    public void Hide(Utils.VoidDelegate onHide = null)
    {
        messageController.Reset();
        foreach (var fx in deactivableFx)
        {
            fx.Deactivate();
        }
        OnHide = onHide;
        toogle.colapse(false);
    }

    void Update()
    {
        // Escape behaves like the menu button: it hides the panel and raises onMenu once the
        // collapse ends.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnMenu();
        }
    }

    /// <summary>
    /// Each subscription added here is removed in OnDisable, so enabling the panel again does not
    /// stack handlers. The particle effects are activated here but deactivated in Hide, not in
    /// OnDisable.
    /// </summary>
    void OnEnable()
    {
        menuButtonListener.onClick += OnMenu;
        startButtonListener.onClick += CompleteMatchmaking;
        inviteButtonListener.onClick += OnInvite;

        OnlineGameController.Get.disconnected += HandleDisconected;
        OnlineGameController.Get.joiningFailed += HandleJoiningFailed;
		OnlineGameController.Get.matchmakingSucessful += matchmakingSucessful;
		OnlineGameController.Get.matchmakingFailed += matchmakingFailed;
		OnlineGameController.Get.matchmakingCanceled += matchmakingCanceled;
		// An incoming invite is handled by the parameterless Matchmaking overload, which leaves
		// this panel the same way the menu button does.
		OnlineGameController.Get.inviteReceived += Matchmaking;
        OnlineGameController.Get.onMatchmakingReadyChange += OnReadyChange;
        OnlineGameController.Get.onPlayerConnected += OnPlayerJoin;
        OnlineGameController.Get.onPlayerDisconnected += OnPlayerLeft;
        OnlineGameController.Get.matchmakingStart += OnMatchmakingStart;
        OnlineGameController.Get.matchmakingJoin += OnMatchmakingJoin;
        OnlineGameController.Get.matchmakingCreate += OnMatchmakingCreate;

        foreach (var fx in deactivableFx)
        {
            fx.Activate();
        }
    }

    void OnDisable()
    {
        menuButtonListener.onClick -= OnMenu;
        startButtonListener.onClick -= CompleteMatchmaking;
        inviteButtonListener.onClick -= OnInvite;

        OnlineGameController.Get.disconnected -= HandleDisconected;
        OnlineGameController.Get.joiningFailed -= HandleJoiningFailed;
        OnlineGameController.Get.matchmakingSucessful -= matchmakingSucessful;
        OnlineGameController.Get.matchmakingFailed -= matchmakingFailed;
        OnlineGameController.Get.matchmakingStart -= OnMatchmakingStart;
        OnlineGameController.Get.matchmakingCanceled -= matchmakingCanceled;
        OnlineGameController.Get.inviteReceived -= Matchmaking;
        OnlineGameController.Get.onMatchmakingReadyChange -= OnReadyChange;
        OnlineGameController.Get.onPlayerConnected -= OnPlayerJoin;
        OnlineGameController.Get.onPlayerDisconnected -= OnPlayerLeft;
        OnlineGameController.Get.matchmakingJoin -= OnMatchmakingJoin;
        OnlineGameController.Get.matchmakingCreate -= OnMatchmakingCreate;
    }

    /// <summary>
    /// Clears chat, switches the status text to the waiting key and reads the current player list.
    /// </summary>
    private void OnMatchmakingStart()
    {

        ChatController.Get.Reset(true);
        UpdateMatchmakingStatus("MatchmakingWaitingForOthersToJoinGameLabel");
        UpdatePlayers();
    }

    private void OnMatchmakingJoin()
    {
        UpdateMatchmakingStatus("MatchmakingJoining");
    }

    private void OnMatchmakingCreate()
    {
        UpdateMatchmakingStatus("MatchmakingCreating");
    }

    private void OnPlayerJoin(string memberId)
    {
        Debug.Log("-OnPlayerJoin id:" + memberId);
        UpdatePlayers();
    }

    private void OnPlayerLeft(string memberId)
    {
        Debug.Log("-OnPlayerLeft id:" + memberId);
        // UpdatePlayers is called by name through Invoke after 0.1 seconds, so renaming that
        // method breaks this call without a compile error.
        Invoke("UpdatePlayers", 0.1f);
    }

    /// <summary>
    /// Rebuilds the comma-separated names and the count from the controller's list. The players
    /// widget expands only with more than one player: a count of 1 collapses it, and a count of 3
    /// expands it.
    /// </summary>
    private void UpdatePlayers()
    {
        var playersName = OnlineGameController.Get.GetPlayerNames();
        playerNames.text = string.Join(", ", playersName.ToArray());
        currentPlayerCnt = playersName.Count;

        Debug.Log(string.Format("-UpdatePlayers cnt: {0} - {1}", currentPlayerCnt, playerNames.text));

        playersCnt.text = string.Format("{0}", currentPlayerCnt);
        if (currentPlayerCnt > 1)
        {
            players.expand(false);
        }
        else
        {
            players.colapse();
        }
    }

    void OnMenu(GameObject go)
    {
        OnMenu();
    }

    void OnMenu()
    {
        Hide(onMenu);
    }

    void OnInvite(GameObject go)
    {
        OnInvite();
    }

    void OnInvite()
    {
        OnlineGameController.Get.InviteToCurrentMatch();
    }

    #region Matchmaking

    /// <summary>
    /// This overload does not start matchmaking. It hides the panel and raises onMenu, the same as
    /// the menu button.
    /// </summary>
    public void Matchmaking()
    {
        OnMenu();

    }

    /// <summary>
    /// The start button is shown only while the controller reports the match as ready.
    /// </summary>
    private void OnReadyChange(bool isReady)
    {
        Debug.LogWarning("-OnReadyChange: isReady:" + isReady);
        if (isReady)
        {
            startButtonListener.GetComponent<UITweenable>().expand(false);
        }
        else
        {
            startButtonListener.GetComponent<UITweenable>().colapse();
        }
    }

    /// <summary>
    /// After completion is requested, the start button is hidden and the vote widget is shown.
    /// matchmakingSucessful later hides the whole panel.
    /// </summary>
    private void CompleteMatchmaking(GameObject go)
    {
        OnlineGameController.Get.CompleteMatchmaking();
        startButtonListener.GetComponent<UITweenable>().colapse();
        vote.expand(false);
    }

    /// <summary>
    /// Changes only the description of the shared body. ShowOrUpdate relabels the message if one is
    /// on screen, or creates one otherwise.
    /// </summary>
    private void UpdateMatchmakingStatus(string status)
    {
        if (matchmakingMsg == null)
        {
            return;
        }
        matchmakingMsg.msgDescription = status;
        messageController.ShowOrUpdate(matchmakingMsg);
    }

    /// <summary>
    /// A non-empty connectionString joins by invitation. Otherwise an empty gameName starts a quick
    /// match, and a non-empty gameName starts a private match and becomes the message title.
    /// matchmakingMsg is set before the controller call, so status events raised during that call
    /// already find a body to update.
    /// </summary>
    public void Matchmaking(string gameName, string connectionString = null)
    {
	
		if (!String.IsNullOrEmpty(connectionString))
		{
			matchmakingMsg = messageController.createMessage("MatchmakingInProgressLabel", true,
																			   "MatchmakingJoiningRoomWithInvitation");
			OnlineGameController.Get.PrivateMatch(gameName, connectionString);
		}
		else
		{
			if (String.IsNullOrEmpty(gameName))
			{
				matchmakingMsg = messageController.createMessage("MatchmakingInProgressLabel", true,
																				   "MatchmakingInitializing");
				OnlineGameController.Get.QuickMatch();	
			}
			else
			{
				matchmakingMsg = messageController.createMessage(gameName, true,
	                                                              "MatchmakingInitializing", 
	                                                              "MatchmakingPrivateGameName");
				OnlineGameController.Get.PrivateMatch(gameName);
			}
		}
        
		
        messageController.ShowOrUpdate(matchmakingMsg);
        GameStateController.Get.remoteGame = true;
    }

	/// <summary>
	/// The player count comes from the number of ids passed in. The panel hides with no callback,
	/// and onRollDice is raised right away rather than after the collapse.
	/// </summary>
	private void matchmakingSucessful(List<string> playersIds)
	{
		Debug.Log("-Setup Menu: matchmakingSucessful, numberOfPlayers: " + playersIds.Count);
		GameStateController.Get.numberOfPlayers = playersIds.Count;
        Hide();
        if (onRollDice != null)
        {
            onRollDice();
        }
    }

	/// <summary>
	/// Returns without changing anything when RemoteController.Get is null. Otherwise it hides the
	/// players, vote and start widgets, and shows the invite button only when matchmaking is true.
	/// cancelSync cancels a pending sync command. With matchmaking true it starts a new match
	/// through Matchmaking(gameName, connectionString).
	/// </summary>
	public void Reset(string gameName = null, bool matchmaking = true, bool cancelSync = true, string connectionString = null)
	{
		if (RemoteController.Get == null)
		{
			return;
		}
		// Clearing the body stops status events from changing messages until a new match is
		// started.
		matchmakingMsg = null;
		currentPlayerCnt = 0;
		NGUITools.SetActive(players.gameObject, false);
		NGUITools.SetActive(vote.gameObject, false);
		NGUITools.SetActive(startButtonListener.gameObject, false);
		NGUITools.SetActive(inviteButtonListener.gameObject, matchmaking);
		Debug.LogWarning("-MENU: Reseting voting");

		if (cancelSync && RemoteController.Get.syncStateComand != null)
		{
		    RemoteController.Get.syncStateComand.OnCancel();
		}

		if(matchmaking)
		{
			Matchmaking(gameName, connectionString);
		}
	}

    /// <summary>
    /// Shows a plain message titled by the given key, with a spinner by default.
    /// </summary>
    public void Render(string statusLabelKey, bool showSpeener = true)
    {
        messageController.ShowMessage(statusLabelKey, showSpeener);
    }

    private void matchmakingFailed()
    {
        Debug.Log("-Setup Menu: matchmakingFailed");
        handleFailed("MatchmakingFailedLabel", "MatchmakingFailedDescriptionLabel");
    }

    /// <summary>
    /// Cancellation is reported with the same texts as a failure.
    /// </summary>
    private void matchmakingCanceled()
    {
        Debug.Log("-Setup Menu: matchmakingCanceled");
        handleFailed("MatchmakingFailedLabel", "MatchmakingFailedDescriptionLabel");
    }


    /// <summary>
    /// Restores the system sleep timeout and resets with matchmaking off, so no new match starts
    /// and the invite button is hidden; by default Reset also cancels a pending sync. Then it shows
    /// an important message, whose title takes the important color.
    /// </summary>
    public void handleFailed(string title, string description = null)
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        Reset(null, false);
        messageController.ShowImportantMessage(title, description);
    }

    #endregion
    #region Disconnected Handling

    public void HandleDisconected()
    {
        HandlePlayerDisconnected();
    }

	/// <summary>
	/// The description key depends on whether another player's id is given; HandleDisconected
	/// passes none.
	/// </summary>
	public void HandlePlayerDisconnected(string playerId = null)
    {
		handleFailed("GameDisconnectedLabel", 
		             playerId == null ? "GameDisconnectedDescriptionLabel" : "GameDisconnectedByOtherDescriptionLabel"); 
    }

    public void HandleJoiningFailed()
    {
        handleFailed("JoiningFailedLabel", "JoiningFailedDescriptionLabel");
    }
    #endregion
}
