/*
 * Drives the front-end menus and the hand-off into and out of a match as a state machine that
 * lives on one scene-wide instance. Each nested State subscribes to its panel's and the
 * controllers' events in Init, unsubscribes in Exit, and moves on by asking SetupMain.SetState for
 * a new state. Some panels already sit in the scene and are only reused. Others are built from
 * prefabs on entry and destroyed on exit. Show and Hide run the camera transitions around a match,
 * calling the current state's onExpand or onColapse hook once an animation finishes.
 */
using System;

using UnityEngine;

/// <summary>
/// Reached by the nested states through the static Get. It owns the panel references they share and
/// the single currentState they replace.
/// </summary>
public class SetupMain
	: MonoBehaviour
{
    /// <summary>
    /// Shared by every state. The menu state hides it, and the other states show it with either
    /// false or true.
    /// </summary>
    public BoardOverlay overlay;

    public SetupMenu menuPanel;
    public SetupOffline offlinePanel;

    /// <summary>
    /// Filled only when a prefab-built state instantiates its panel, and left pointing at the
    /// destroyed object after that state exits.
    /// </summary>
    protected SetupOnline onlinePanel;
    public GameObject onlinePanelPrefab;

    protected SetupGameEnd gameEndPanel;
    public GameObject gameEndPanelPrefab;
    
    protected SetupGameResume gameResumePanel;
    public GameObject gameResumePanelPrefab;

    public MenuOnline menuOnlinePanel;
    public SetupMore morePanel;
    public SetupOptions optionsPanel;
    public SetupMatchmaking matchmakingPanel;
    public SetupIntro introPanel;

    public GameObject ruleBookPanelPrefab;
    public GameObject creditsPanelPrefab;
    public GameObject achievementsPanelPrefab;
    public GameObject leaderboardsPanelPrefab;
    public GameObject cardGalleryPanelPrefab;
    public GameObject videoTutorialPrefab;

    protected SetupRuleBook ruleBookPanel;
    protected SetupCredits creditsPanel;
    protected SetupAchievements achievementsPanel;
    protected SetupVideoTutorial  videoTutorialPanel;
    protected SetupLeaderboards leaderboardsPanel;
    protected SetupCardGallery cardGalleryPanel;

    protected string tutorialKey = "tutorial-check";

    /// <summary>
    /// Set by the first Awake to run. Get returns null before then, so a State built earlier would
    /// hold a null setup.
    /// </summary>
    private static SetupMain instance;
    public static SetupMain Get
    {
        get { return instance; }
    }

    /// <summary>
    /// Null until the first SetState. After that it is always the state whose handlers are
    /// currently subscribed.
    /// </summary>
    private State currentState;

    public Camera menuCamera;
    /// <summary>
    /// The transition Hide expands to cover the menu when a match starts; Show collapses it again
    /// on the way back.
    /// </summary>
    public UIAnimatedToogle gameTransition;

    /// <summary>
    /// Keeps the first instance and destroys the whole GameObject of any later one, so references
    /// taken from Get stay valid.
    /// </summary>
    void Awake()
    {
        if( instance == null) {
            instance = this;
        }
        else {
            Debug.LogWarning( $"Duplicated singleton: {instance} on: {this}");
            Destroy( gameObject);
        }
    }
    
    /// <summary>
    /// Runs Exit on the old state before Init on the new one, so the old state's handlers are
    /// removed before the new state subscribes. This matters because several states subscribe to
    /// the same matchmaking panel's onMenu. currentState is assigned before Init because Init may
    /// itself call SetState. For example, AuthenticateState does this when the player is already
    /// authenticated, and the nested call then correctly exits the new state.
    /// </summary>
    protected void SetState(State newState)
    {
        if(currentState != null) {
            currentState.Exit();
        }
        currentState = newState;
        newState.Init();
    }

    /// <summary>
    /// When true, the intro key is deleted on every Init, so the intro branch is taken each time
    /// Init runs.
    /// </summary>
    public bool resetShowIntro = true;
    public void Init()
    {
        // Key whose presence records that the intro has already been shown.
        string PREF_SHOW_INTRO = "intro";
        if (resetShowIntro)
        {
            PlayerPrefs.DeleteKey(PREF_SHOW_INTRO);
        }

        // First run, or any run with resetShowIntro set: shows the intro and writes the key at
        // once, so the next Init skips it.
        if (PlayerPrefs.HasKey(PREF_SHOW_INTRO) == false)
        {
            SetState(new IntroState());
            PlayerPrefs.SetInt(PREF_SHOW_INTRO, 1);
            PlayerPrefs.Save();
        }
        else if ( OnlineGameController.Get.IsLaunchInvitation()) {
            SetState(new AuthenticateState( (state)=> SetState( new MenuState())));
        }
        else {
            SetState ( new MenuState());
        }
    }

    /// <summary>
    /// Returns from a match to a menu state. The callback ignores the expand event and acts only
    /// when the game-start transition reports it has collapsed. It first gives the state that is
    /// still current (the in-game one) its onExpand hook, then collapses gameTransition, re-enables
    /// the menu camera, and finally switches to onShowState.
    /// </summary>
    void Show(State onShowState)
    {
        // Replaces any earlier onFinished handler on this transition rather than adding to it.
        GameStateController.Get.gameStartTransition.onFinished = (bool isExpand) => {
			if (isExpand == false) {
                currentState.onExpand();
                gameTransition.colapse();
                NGUITools.SetActiveSelf(menuCamera.gameObject, true);
                SetState(onShowState);
            }
        };
        // Assigning the handler before starting the animation ensures the finished callback cannot
        // be missed.
        GameStateController.Get.gameStartTransition.colapse();
    }

    /// <summary>
    /// Covers the menu when a match begins. Once gameTransition reports it has fully expanded, the
    /// current state's onColapse hook runs and the menu camera is switched off. Until then the menu
    /// camera stays on.
    /// </summary>
    void Hide()
    {
        gameTransition.onFinished = (bool isExpand) =>
		{
			if (isExpand == true)
            {
                currentState.onColapse();
                NGUITools.SetActiveSelf(menuCamera.gameObject, false);
            }
        };
        gameTransition.expand();
    }

    /// <summary>
    /// onlinePanel is assigned only by OnlineSetupState.getPanel, so this relies on that state
    /// having built its panel. Before that the field is null.
    /// </summary>
    public void OnReceivedSetupPlayerSelection(string playerId, Character.Type characterType, int questGoal, float timeLimit)
    {
        onlinePanel.SetReady(playerId, characterType, questGoal, timeLimit);
    }

    #region states
    /// <summary>
    /// Base for every menu and match phase. A state is built, made current by SetState, then
    /// receives Init, then Exit when replaced. The onExpand and onColapse hooks fire only through
    /// Show and Hide.
    /// </summary>
    protected abstract class State
    {
        protected SetupMain setup;
        /// <summary>
        /// Captures the singleton when the state is constructed, not when it is initialised. A
        /// state created as a field initialiser therefore binds to whatever instance exists at that
        /// moment.
        /// </summary>
        public State()
        {
            setup = SetupMain.Get;
        }
        /// <summary>
        /// Must subscribe everything that Exit later removes, because SetState calls Exit exactly
        /// once on the way out.
        /// </summary>
        public abstract void Init();
        public virtual void Exit() { }
        /// <summary>
        /// Called by Show on the state that is current when the game-start transition finishes
        /// collapsing, before the next state is set.
        /// </summary>
        public virtual void onExpand() { }
        /// <summary>
        /// Called by Hide on the current state after gameTransition finishes expanding.
        /// </summary>
        public virtual void onColapse() { }
    }

    /// <summary>
    /// The main menu. It maps each menu button event to a new state and also reacts to
    /// authentication, disconnection and incoming invites.
    /// </summary>
    class MenuState : State
    {
        SetupMenu menuPanel;
        /// <summary>
        /// Optional action that replaces the authentication step at the end of Init.
        /// </summary>
        System.Action onInit;
        public MenuState() : base() { }
        public MenuState( System.Action onInit) : base() {
            this.onInit = onInit;
        }
        /// <summary>
        /// Each entry into the menu tears down any online session. It clears the ordered playing
        /// characters, disconnects, resets chat and lets the screen sleep again. This holds even
        /// when arriving from a match, disconnection or failed authentication.
        /// </summary>
        override public void Init()
        {
            menuPanel = setup.menuPanel;
            menuPanel.onResumeGame += onResumeGame;
            menuPanel.onLocalGame += onLocalGame;
            menuPanel.onMatchmaking += onMatchmaking;
            menuPanel.onMore += onMore;
            menuPanel.onOptions += onOptios;
            menuPanel.onAuthenticate += onAuthenticate;
            menuPanel.onLeaderboards += onLeaderboards;
            menuPanel.onCardGallery += onCardGallery;
            menuPanel.onCredits += onCredits;
            menuPanel.onRuleBook += onRuleBook;
            menuPanel.onAchievements += onAchievements;
            menuPanel.onVideoTutorial += onVideoTutorial;

            OnlineGameController.Get.disconnected += onDisconnected;
            OnlineGameController.Get.authenticationSucessful += onInitAuthenticated;
            OnlineGameController.Get.inviteReceived += onInviteReceived;

            // The menu is the only state here that hides the overlay.
            setup.overlay.Hide();
            NGUITools.SetActive(menuPanel.gameObject, true);
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            GameStateController.Get.orderedPlaingCharacters.Clear();

            OnlineGameController.Get.Disconnect(true);
            ChatController.Get.Reset(false); 

            // When a callback was supplied, it runs instead of the authentication check. Neither
            // onInitAuthenticated nor Authenticate is reached then.
            if (onInit != null)
            {
                onInit();
                return;
            }

            // Already authenticated: handles pending invitations immediately. Otherwise
            // authentication starts, and the authenticationSucessful subscription above calls
            // onInitAuthenticated when it completes.
            if (OnlineGameController.Get.IsAuthenticated())
            {
                onInitAuthenticated();
            }
            else
            {
                OnlineGameController.Get.Authenticate();
            }
        }

        /// <summary>
        /// Mirrors every subscription made in Init. A missing removal would let this discarded menu
        /// state keep switching states on later button presses or invites.
        /// </summary>
        public override void Exit()
        {
            menuPanel.onResumeGame -= onResumeGame;
            menuPanel.onLocalGame -= onLocalGame;
            menuPanel.onMatchmaking -= onMatchmaking;
            menuPanel.onMore -= onMore;
            menuPanel.onOptions -= onOptios;
            menuPanel.onAuthenticate -= onAuthenticate;
            menuPanel.onLeaderboards -= onLeaderboards;
            menuPanel.onCardGallery -= onCardGallery;
            menuPanel.onCredits -= onCredits;
            menuPanel.onRuleBook -= onRuleBook;
            menuPanel.onAchievements -= onAchievements;
            menuPanel.onVideoTutorial -= onVideoTutorial;

            OnlineGameController.Get.disconnected -= onDisconnected;
            OnlineGameController.Get.authenticationSucessful -= onInitAuthenticated;
            OnlineGameController.Get.inviteReceived -= onInviteReceived;
        }

        /// <summary>
        /// Reached both directly from Init and from the authenticationSucessful event. A non-empty
        /// launch invitation takes priority over a pending invite. Both go to MatchmakingState with
        /// a connection string after hiding the menu panel. SetPresencesStatus runs in every
        /// branch, including after the state has already changed.
        /// </summary>
        void onInitAuthenticated()
        {
            Debug.Log("-onInitAuthenticated");
            var invitation = OnlineGameController.Get.GetLaunchInvitation();
            if (invitation.Length > 0) {
                menuPanel.Hide(true);
                setup.SetState(new MatchmakingState(invitation, true));
            }
            else if (OnlineGameController.Get.invitePending) {
                menuPanel.Hide(true);
                setup.SetState( new MatchmakingState( OnlineGameController.Get.GetInvitation(), true));
            }

			OnlineGameController.Get.SetPresencesStatus( "Main Menu");
        }

        /// <summary>
        /// Clears the remote and queued command state left by a dropped connection, but stays in
        /// the menu.
        /// </summary>
        void onDisconnected()
        {
            RemoteController.Get.Clear();
            CommandDispatcher.Get.Clear();
        }
        void onResumeGame()
        {
            setup.SetState(new GameResumeState());
        }
        void onLocalGame()
        {
            setup.SetState(new OfflineSetupState());
        }
        void onMatchmaking()
        {
            setup.SetState(new OnlineMenuState());
        }
        void onMore()
        {
            setup.SetState(new MoreState());
        }
        void onOptios()
        {
            setup.SetState(new OptionState());
        }
        void onCredits()
        {
            setup.SetState(new CreditsState());
        }
        void onRuleBook()
        {
            setup.SetState(new RuleBookState());
        }
        void onAchievements()
        {
            setup.SetState(new AchievementsState());
        }
        void onLeaderboards()
        {
            setup.SetState(new LeaderboardsState());
        }
        void onCardGallery()
        {
            setup.SetState(new CardGalleryState());
        }
        void onVideoTutorial()
        {
            setup.SetState(new VideoTutorialState());
        }
        void onAuthenticate()
        {
            setup.SetState(new AuthenticateState());
        }

        /// <summary>
        /// An invite arriving while the menu is open skips the online menu and goes straight to
        /// matchmaking with the invitation's connection string.
        /// </summary>
        void onInviteReceived()
        {
            menuPanel.Hide(true);
            setup.SetState( new MatchmakingState( OnlineGameController.Get.GetInvitation(), true));
        }
    }

	/// <summary>
	/// Options screen. It reuses the scene panel, resets it on each entry, and only offers a return
	/// to the menu.
	/// </summary>
	class OptionState : State
    {
        SetupOptions optionsPanel;
		public OptionState() : base() { }
		override public void Init ()
		{
            optionsPanel = setup.optionsPanel;
            optionsPanel.onMenu += onMenu;
            optionsPanel.Reset();

			NGUITools.SetActive(optionsPanel.gameObject, true);
            setup.overlay.Show(false);
		}
		
		override public void Exit ()
		{
            optionsPanel.onMenu -= onMenu;
        }

		void onMenu()
		{
			setup.SetState(new MenuState());
		}
	}

    /// <summary>
    /// Same pattern as the options state, for the scene's "more" panel.
    /// </summary>
    class MoreState : State
    {
        SetupMore morePanel;
        public MoreState() : base() { }
        override public void Init()
        {
            morePanel = setup.morePanel;
            morePanel.onMenu += onMenu;
            morePanel.Reset();

            NGUITools.SetActive(morePanel.gameObject, true);
            setup.overlay.Show(false);
        }

        override public void Exit()
        {
            morePanel.onMenu -= onMenu;
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }
    }

    /// <summary>
    /// Shown on a first run (see Init). Its panel is not reset on entry, and leaving it always
    /// leads to the main menu.
    /// </summary>
    class IntroState : State
    {
        SetupIntro panel;
        public IntroState() : base() { }
        override public void Init()
        {
            panel = setup.introPanel;
            panel.onMenu += onMenu;

            NGUITools.SetActive(panel.gameObject, true);
            setup.overlay.Show(false);
        }

        override public void Exit()
        {
            panel.onMenu -= onMenu;
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }
    }

    /// <summary>
    /// Unlike the scene panels, this state builds a fresh rule book panel from its prefab on every
    /// entry and destroys it on exit. No panel state carries over between visits.
    /// </summary>
    class RuleBookState : State
    {
        SetupRuleBook panel;
        public RuleBookState() : base() { }

        /// <summary>
        /// Parents the new instance under the SetupMain object and stores it on setup as well as
        /// returning it.
        /// </summary>
        SetupRuleBook getPanel()
        {
            GameObject panelGo = NGUITools.AddChild(setup.gameObject, setup.ruleBookPanelPrefab);
            setup.ruleBookPanel = panelGo.GetComponent<SetupRuleBook>();
            return setup.ruleBookPanel;
        }

        override public void Init()
        {
            panel = getPanel();
            panel.onMenu += onMenu;
            panel.Reset();

            NGUITools.SetActive(panel.gameObject, true);
            setup.overlay.Show(false);
        }

        /// <summary>
        /// Unsubscribes before destroying, so the destroyed panel's event no longer references this
        /// state.
        /// </summary>
        override public void Exit()
        {
            panel.onMenu -= onMenu;
            NGUITools.Destroy(panel.gameObject);
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }
    }

    /// <summary>
    /// Prefab-built panel with the same lifecycle as the rule book: created in Init, destroyed in
    /// Exit.
    /// </summary>
    class CreditsState : State
    {
        SetupCredits panel;
        public CreditsState() : base() { }

        SetupCredits getPanel()
        {
            GameObject panelGo = NGUITools.AddChild(setup.gameObject, setup.creditsPanelPrefab);
            setup.creditsPanel = panelGo.GetComponent<SetupCredits>();
            return setup.creditsPanel;
        }

        override public void Init()
        {
            panel = getPanel();
            panel.onMenu += onMenu;
            panel.Reset();

            NGUITools.SetActive(panel.gameObject, true);
            setup.overlay.Show(false);
        }

        override public void Exit()
        {
            panel.onMenu -= onMenu;
            NGUITools.Destroy(panel.gameObject);
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }
    }

    /// <summary>
    /// Prefab-built achievements panel, created on each entry and destroyed on exit.
    /// </summary>
    class AchievementsState : State
    {
        SetupAchievements panel;
        public AchievementsState() : base() { }

        SetupAchievements getPanel()
        {
            GameObject panelGo = NGUITools.AddChild( setup.gameObject, setup.achievementsPanelPrefab);
            setup.achievementsPanel = panelGo.GetComponent< SetupAchievements>();
            return setup.achievementsPanel;
        }

        public override void Init()
        {
            panel = getPanel();
            panel.onMenu += onMenu;
            panel.Reset();

            NGUITools.SetActive(panel.gameObject, true);
            setup.overlay.Show(false);
        }

        public override void Exit()
        {
            panel.onMenu -= onMenu;
            NGUITools.Destroy(panel.gameObject);
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }
    }

    /// <summary>
    /// Prefab-built leaderboards panel, created on each entry and destroyed on exit.
    /// </summary>
    class LeaderboardsState : State
    {
        SetupLeaderboards panel;
        public LeaderboardsState() : base() { }

        SetupLeaderboards getPanel()
        {
            GameObject panelGo = NGUITools.AddChild(setup.gameObject, setup.leaderboardsPanelPrefab);
            setup.leaderboardsPanel = panelGo.GetComponent< SetupLeaderboards>();
            return setup.leaderboardsPanel;
        }

        public override void Init()
        {
            panel = getPanel();
            panel.onMenu += onMenu;
            panel.Reset();

            NGUITools.SetActive(panel.gameObject, true);
            setup.overlay.Show(false);
        }

        public override void Exit()
        {
            panel.onMenu -= onMenu;
            NGUITools.Destroy(panel.gameObject);
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }
    }

    /// <summary>
    /// Prefab-built card gallery panel, created on each entry and destroyed on exit.
    /// </summary>
    class CardGalleryState : State
    {
        SetupCardGallery panel;
        public CardGalleryState() : base() { }

        SetupCardGallery getPanel()
        {
            GameObject panelGo = NGUITools.AddChild(setup.gameObject, setup.cardGalleryPanelPrefab);
            setup.cardGalleryPanel = panelGo.GetComponent< SetupCardGallery>();
            return setup.cardGalleryPanel;
        }

        public override void Init()
        {
            panel = getPanel();
            panel.onMenu += onMenu;
            panel.Reset();

            NGUITools.SetActive(panel.gameObject, true);
            setup.overlay.Show(false);
        }

        public override void Exit()
        {
            panel.onMenu -= onMenu;
            NGUITools.Destroy(panel.gameObject);
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }
    }

    /// <summary>
    /// Prefab-built tutorial panel. It also marks the "tutorial" preference on each entry.
    /// </summary>
    class VideoTutorialState : State
    {
        SetupVideoTutorial  panel;
        public VideoTutorialState() : base() { }

        SetupVideoTutorial getPanel()
        {
            GameObject panelGo = NGUITools.AddChild(setup.gameObject, setup.videoTutorialPrefab);
            setup.videoTutorialPanel = panelGo.GetComponent< SetupVideoTutorial>();
            return setup.videoTutorialPanel;
        }

        public override void Init()
        {
            panel = getPanel();
            panel.onMenu += onMenu;
            panel.Reset();

            NGUITools.SetActive(panel.gameObject, true);
            setup.overlay.Show(false);

            // Written on every entry and saved at once, so the flag persists even if the app stops
            // while the video is playing.
            PlayerPrefs.SetInt("tutorial", 1);
            PlayerPrefs.Save();
        }

        public override void Exit()
        {
            panel.onMenu -= onMenu;
            NGUITools.Destroy(panel.gameObject);
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }
    }

    /// <summary>
    /// Ensures the player is authenticated before online play. It shows the matchmaking panel as a
    /// waiting screen while authentication runs.
    /// </summary>
    class AuthenticateState : State
    {
        public SetupMatchmaking panel;
        /// <summary>
        /// When set, success hands control to this action instead of the default move to
        /// OnlineMenuState.
        /// </summary>
        System.Action<AuthenticateState> onSuccess;

        public AuthenticateState() : base() {}
        public AuthenticateState( System.Action<AuthenticateState> onSuccess) : base() {
            this.onSuccess = onSuccess;
        }

        public override void Init()
        {
            panel = setup.matchmakingPanel;

            // Already authenticated: succeeds synchronously inside Init and shows no panel. Exit
            // later removes handlers that were never added, which leaves the events unchanged.
            if ( OnlineGameController.Get.IsAuthenticated()) {
                onAuthenticationSucessful();
            }
            else {
                panel.onMenu += onMenu;
                OnlineGameController.Get.authenticationSucessful += onAuthenticationSucessful;
                OnlineGameController.Get.authenticationFailed += onAuthenticationFailed;

                // Clears the panel to an empty, non-matchmaking layout before showing the
                // authentication label.
                panel.Reset(null, false, false, null);
                panel.Render("AuthenticationLabel", true);
                // Authentication starts only once the panel reports it is shown, so the waiting
                // screen is visible before any result can arrive.
                panel.onShow = () =>
                {
                    OnlineGameController.Get.Authenticate();
                };

                NGUITools.SetActive(panel.gameObject, true);
                setup.overlay.Show(false);
            }
        }

        /// <summary>
        /// Clears onShow so a later show of this shared panel does not start another
        /// authentication.
        /// </summary>
        public override void Exit()
        {
            panel.onMenu -= onMenu;
            panel.onShow = null;
            OnlineGameController.Get.authenticationSucessful -= onAuthenticationSucessful;
            OnlineGameController.Get.authenticationFailed -= onAuthenticationFailed;
        }

        /// <summary>
        /// With a callback (the launch-invitation path in Init), the callback decides the next
        /// state and the panel is left as is. Otherwise the panel is hidden and the online menu
        /// opens.
        /// </summary>
        void onAuthenticationSucessful()
        {
            if ( onSuccess != null) {
                onSuccess( this);
                return;
            }

            panel.Hide(null);
            setup.SetState(new OnlineMenuState());
        }

        /// <summary>
        /// Stays in this state and shows the failure on the panel. The player leaves through the
        /// panel's menu button.
        /// </summary>
        void onAuthenticationFailed(string error)
        {
            panel.handleFailed("AuthenticationFailedLabel", "AuthenticationFailedDescriptionLabel");
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }
    }

    /// <summary>
    /// Looks for or joins a match on the shared matchmaking panel. A non-empty connectionString
    /// joins a specific game; otherwise gameName, or null for public matchmaking, is passed to
    /// Reset.
    /// </summary>
    class MatchmakingState : State
    {
        string connectionString;
        SetupMatchmaking matchmakingPanel;
        string gameName;

        public MatchmakingState() : base() {}
        public MatchmakingState(string gameName) : base()
        {
            this.gameName = gameName;
        }

        /// <summary>
        /// Only the connection string is stored; the flag just selects this overload.
        /// </summary>
        public MatchmakingState(string connectionString, bool useConnectionString) : base() {
            this.connectionString = connectionString;
        }

        public override void Init()
        {
            matchmakingPanel = setup.matchmakingPanel;
            matchmakingPanel.onMenu += onMenu;
            matchmakingPanel.onRollDice += onRollDice;

            // If the panel is hidden, Reset waits for onShow, which clears itself so the deferred
            // reset runs once. If the panel is already visible, for example when arriving from
            // AuthenticateState on the same panel, no show event would come, so Reset runs
            // immediately.
            bool active = NGUITools.GetActive( matchmakingPanel);
            if ( active == false)
            {
                matchmakingPanel.onShow = () =>
                {
                    matchmakingPanel.onShow = null;

                    // Example: an invitation supplies a non-empty connection string, so Reset gets
                    // null for the game name and the string as its last argument. Public
                    // matchmaking has both null and takes this branch with a null name.
                    if (String.IsNullOrEmpty(connectionString))
                    {
                        matchmakingPanel.Reset( gameName, true, true, null);
                    }
                    else
                    {
                        matchmakingPanel.Reset( null, true, true, connectionString);
                    }
                };
            }
			else
			{
				if (String.IsNullOrEmpty(connectionString))
				{
					matchmakingPanel.Reset( gameName, true, true, null);
				}
				else
				{
					matchmakingPanel.Reset( null, true, true, connectionString);
				}
			}

            NGUITools.SetActive(matchmakingPanel.gameObject, true);
            setup.overlay.Show(false);
        }

        public override void Exit()
        {
            matchmakingPanel.onMenu -= onMenu;
            matchmakingPanel.onRollDice -= onRollDice;
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }

        /// <summary>
        /// Matchmaking is done once the panel asks for the turn-order dice roll, which starts the
        /// match transition.
        /// </summary>
        void onRollDice()
        {
            setup.SetState(new OrderRollDiceState());
        }
    }

    /// <summary>
    /// Local game setup on the scene panel. Start moves to GameState, which hides the menu and
    /// begins the match.
    /// </summary>
    class OfflineSetupState : State
    {
        SetupOffline offlinePanel;
        public OfflineSetupState() : base() { }

        public override void Init()
        {
            offlinePanel = setup.offlinePanel;
            offlinePanel.onMenu += onMenu;
            offlinePanel.onStart += onStart;
            offlinePanel.Reset();

            NGUITools.SetActive(offlinePanel.gameObject, true);
            setup.overlay.Show(false);
        }

        public override void Exit()
        {
            offlinePanel.onMenu -= onMenu;
            offlinePanel.onStart -= onStart;
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }

        void onStart()
        {
            setup.SetState(new GameState());
        }
    }

    /// <summary>
    /// Chooses between public and private online games. It also sets the presence status on every
    /// entry.
    /// </summary>
    class OnlineMenuState : State
    {
        MenuOnline panel;
        public OnlineMenuState() : base() { }

        override public void Init()
        {
            panel = setup.menuOnlinePanel;
            panel.onMenu += onMenu;
            panel.onMatchmakingPublic += onMatchmakingPublic;
            panel.onMatchmakingPrivate += onMatchmakingPrivate;
            panel.Reset();

			NGUITools.SetActive(panel.gameObject, true);
            setup.overlay.Show(false);

            OnlineGameController.Get.SetPresencesStatus( "Online Game");
        }

        override public void Exit()
        {
            panel.onMenu -= onMenu;
            panel.onMatchmakingPublic -= onMatchmakingPublic;
            panel.onMatchmakingPrivate -= onMatchmakingPrivate;
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }

        void onMatchmakingPublic()
        {
            setup.SetState(new MatchmakingState());
        }

        /// <summary>
        /// The private game name chosen on the panel goes to the single-string MatchmakingState
        /// constructor.
        /// </summary>
        void onMatchmakingPrivate(string gameName)
        {
            setup.SetState(new MatchmakingState(gameName));
        }
    }

    /// <summary>
    /// Pre-match setup for an online game on a prefab-built panel. Its lifetime sets the window in
    /// which OnReceivedSetupPlayerSelection can reach the panel.
    /// </summary>
    class OnlineSetupState : State
    {
        SetupOnline onlinePanel;
        public OnlineSetupState() : base() { }

        SetupOnline getPanel()
        {
            GameObject panelGo = NGUITools.AddChild(setup.gameObject, setup.onlinePanelPrefab);
            setup.onlinePanel = panelGo.GetComponent<SetupOnline>();
            return setup.onlinePanel;
        }

        public override void Init()
        {
            onlinePanel = getPanel();
            onlinePanel.onMenu += onMenu;
            onlinePanel.onStart += onStart;
            onlinePanel.onDisconected += onDisconnected;
            onlinePanel.Reset( true);

            NGUITools.SetActive( onlinePanel.gameObject, true);
            setup.overlay.Show(false);
        }

        public override void Exit()
        {
            onlinePanel.onMenu -= onMenu;
            onlinePanel.onStart -= onStart;
            onlinePanel.onDisconected -= onDisconnected;
            NGUITools.Destroy(onlinePanel.gameObject);
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }

        /// <summary>
        /// A disconnect reported by this panel leads to the disconnection screen rather than back
        /// to the menu.
        /// </summary>
        void onDisconnected()
        {
            setup.SetState(new DisconnectedState());
        }

        void onStart()
        {
            setup.SetState(new GameState());
        }
    }

    /// <summary>
    /// Offers to resume a saved local game, start a new one, or go back. The panel is built from
    /// its prefab each time and destroyed on exit.
    /// </summary>
    class GameResumeState : State
    {
        SetupGameResume panel;
        public GameResumeState() : base() { }

        SetupGameResume getPanel()
        {
            GameObject panelGo = NGUITools.AddChild(setup.gameObject, setup.gameResumePanelPrefab);
            setup.gameResumePanel = panelGo.GetComponent<SetupGameResume>();
            return setup.gameResumePanel;
        }

        public override void Init()
        {
            panel = getPanel();
            panel.onMenu += onMenu;
            panel.onStart += onStart;
            panel.onNew += onNew;
            panel.Reset();

            NGUITools.SetActive(panel.gameObject, true);
            setup.overlay.Show(false);

			OnlineGameController.Get.SetPresencesStatus( "Offline Game");
        }

        public override void Exit()
        {
            panel.onMenu -= onMenu;
            panel.onStart -= onStart;
            panel.onNew -= onNew;
            NGUITools.Destroy(panel.gameObject);
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }

        void onStart()
        {
            setup.SetState(new GameState());
        }

        void onNew()
        {
            setup.SetState(new OfflineSetupState());
        }
    }

    /// <summary>
    /// Post-match results on a prefab-built panel. Start from here goes to a new GameState, and it
    /// is the one prefab state that shows the overlay with true.
    /// </summary>
    class GameEndState : State
    {
        SetupGameEnd gameEndPanel;
        public GameEndState() : base() { }

        SetupGameEnd getPanel()
        {
            GameObject panelGo = NGUITools.AddChild(setup.gameObject, setup.gameEndPanelPrefab);
            setup.gameEndPanel = panelGo.GetComponent<SetupGameEnd>();
            return setup.gameEndPanel;
        }

        public override void Init()
        {
            gameEndPanel = getPanel();
            gameEndPanel.onMenu += onMenu;
            gameEndPanel.onStart += onStart;
            gameEndPanel.Reset();

            NGUITools.SetActive(gameEndPanel.gameObject, true);
            setup.overlay.Show(true);
        }

        public override void Exit()
        {
            gameEndPanel.onMenu -= onMenu;
            gameEndPanel.onStart -= onStart;
            NGUITools.Destroy(gameEndPanel.gameObject);
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }

        void onStart()
        {
            setup.SetState(new GameState());
        }
    }

    /// <summary>
    /// Starts an online match by hiding the menu and syncing game state between players. It then
    /// runs the turn-order dice roll before the waiting screen.
    /// </summary>
    class OrderRollDiceState : State
    {
        /// <summary>
        /// Created together with this state, and its base constructor captures the singleton at
        /// that moment. The sync callbacks below call methods on this same instance, so they act on
        /// the waiting screen shown later through Show.
        /// </summary>
        WaitngForDiceRollsState waitngForDiceRollsState = new WaitngForDiceRollsState();

        public OrderRollDiceState() : base() { }

        public override void Init()
        {
            OnlineGameController.Get.disconnected += onDisconnected;
            OnlineGameController.Get.onPlayerDisconnected += onPlayerDisconnected;
            GameStateController.Get.onMenu += onMenu;
            OnlineGameController.Get.inviteReceived += onMenu;

            // Starts the covering transition. onColapse runs only after it has fully expanded.
            setup.Hide();
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // The three delegates run when syncing succeeds, times out, or asks for a re-roll.
            // Success and re-roll call SetState from the waiting state. Each SetState exits
            // whatever state is current at that time.
            CommandDispatcher.Get.SubmitCommand(new SyncGameStateCommand( new DelegateCommand(()=>{
                waitngForDiceRollsState.onVotingComplted();
            }), new DelegateCommand(()=>{
                Debug.LogError("onTimeOut");
                onMenu();
            }), new DelegateCommand(()=>{
                Debug.LogError("onRollAgain");
                waitngForDiceRollsState.onRollAgain();
            })));
        }

        public override void Exit()
        {
            GameStateController.Get.onMenu -= onMenu;
            OnlineGameController.Get.inviteReceived -= onMenu;
            OnlineGameController.Get.disconnected -= onDisconnected;
            OnlineGameController.Get.onPlayerDisconnected -= onPlayerDisconnected;
        }

        /// <summary>
        /// Runs after Hide's transition has covered the menu. It prepares roll order, then queues a
        /// notification whose roll command leads on to onWaitngForDiceRollsState.
        /// </summary>
        public override void onColapse()
        {
            GameStateController.Get.InitRollOrder();
            CommandDispatcher.Get.InsertCommand(new NotificationCommand(
                NotificationSystem.MessageFactory.createMsgRollDiceOrder(),
                new OrderRollCommand(new DelegateCommand(onWaitngForDiceRollsState)),
                null, null));
        }

        /// <summary>
        /// Runs when Show brings the menu back while this state is still current. For example, the
        /// timeout path calls onMenu, which calls Show.
        /// </summary>
        public override void onExpand()
        {
            Debug.LogWarning("GameState: RESET GAME STATE");
            GameStateController.Get.InitReset(false, false);
        }

        /// <summary>
        /// Also reached when an invite arrives mid-roll. The command queue is cleared right after
        /// starting the transition back.
        /// </summary>
        void onMenu()
        {
            setup.Show(new MenuState());
            CommandDispatcher.Get.Clear();
        }

        void onDisconnected()
        {
            setup.Show(new DisconnectedState());
        }

        void onPlayerDisconnected(string memberId)
        {
            setup.Show(new DisconnectedState(memberId));
        }

        /// <summary>
        /// Brings the menu camera back and shows the waiting panel through Show, so this state's
        /// onExpand runs first.
        /// </summary>
        void onWaitngForDiceRollsState()
        {
            setup.Show(waitngForDiceRollsState);
        }
    }

    /// <summary>
    /// Waiting screen on the shared matchmaking panel, shown while other players finish their
    /// turn-order rolls.
    /// </summary>
    class WaitngForDiceRollsState : State
    {
        public SetupMatchmaking waitingPanel;

        public WaitngForDiceRollsState() : base() { }

        public override void Init()
        {
            waitingPanel = setup.matchmakingPanel;
            waitingPanel.onMenu += onMenu;

            // Forwards player disconnects straight to the panel. Exit removes the same handler, so
            // the panel does not keep receiving them after this state ends.
            OnlineGameController.Get.onPlayerDisconnected += waitingPanel.HandlePlayerDisconnected;

            waitingPanel.Reset(null, false, false, null);
            waitingPanel.Render("MatchmakingWaitingForOthersRollLabel", true);

            NGUITools.SetActive(waitingPanel.gameObject, true);
            setup.overlay.Show(true);

            // Reports this player's identifier to the shared sync command once the waiting screen
            // is up.
            RemoteController.Get.syncStateComand.OnStart(OnlineGameController.Get.playerIdentifier());
        }

        /// <summary>
        /// Called from the sync success delegate set up in OrderRollDiceState.
        /// </summary>
        public void onVotingComplted()
        {
            setup.SetState(new OnlineSetupState());
        }

        public override void Exit()
        {
            waitingPanel.Hide(null);
            waitingPanel.onMenu -= onMenu;
            OnlineGameController.Get.onPlayerDisconnected -= waitingPanel.HandlePlayerDisconnected;
        }

        /// <summary>
        /// A re-roll starts the whole roll-order state again, including another Hide transition.
        /// </summary>
        public void onRollAgain()
        {
            setup.SetState(new OrderRollDiceState());
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }
    }

    /// <summary>
    /// Shown after a connection loss or a player leaving. An optional member id is passed to the
    /// panel.
    /// </summary>
    class DisconnectedState : State
    {
        public SetupMatchmaking panel;
        string memberId;
        public DisconnectedState() : base() { }
        public DisconnectedState( string memberId) : base() { this.memberId = memberId; }

        public override void Init()
        {
            // Drops queued commands before tearing down the connection, so none run against the
            // disconnected session.
            CommandDispatcher.Get.Clear();
            
            panel = setup.matchmakingPanel;
            panel.onMenu += onMenu;
            panel.HandlePlayerDisconnected(memberId);

            NGUITools.SetActive(panel.gameObject, true);
            // The connection is closed here as well as on the next MenuState entry.
            OnlineGameController.Get.Disconnect(true);
            ChatController.Get.Reset(false);

            setup.overlay.Show(true);
        }

        public override void Exit()
        {
            panel.Hide(null);
            panel.onMenu -= onMenu;
        }

        /// <summary>
        /// Runs if a Show transition finishes while this state is current. It switches the playlist
        /// and resets game state with the same arguments GameState uses.
        /// </summary>
        public override void onExpand()
        {
			PlaylistSwitcher.Get.ChangeTo( "Menu");

            Debug.LogWarning("GameState: RESET GAME STATE");
            GameStateController.Get.InitReset(true, false);
        }

        void onMenu()
        {
            setup.SetState(new MenuState());
        }
    }

    /// <summary>
    /// An active match. It hides the menu, keeps the screen awake, and routes menu, end-game,
    /// disconnect and invite events back to menu states through Show.
    /// </summary>
    class GameState : State
    {
        public GameState() : base() { }

        public override void Init()
        {
            OnlineGameController.Get.disconnected += onDisconnected;
            OnlineGameController.Get.onPlayerDisconnected += onPlayerDisconnected;
            GameStateController.Get.onMenu += onMenu;
            GameStateController.Get.onEndGame += onEndGame;
            OnlineGameController.Get.inviteReceived += onInviteReceived;

            // The match itself is initialised later, in onColapse, once the transition has covered
            // the menu.
            setup.Hide();
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        public override void Exit()
        {
            GameStateController.Get.onMenu -= onMenu;
            OnlineGameController.Get.disconnected -= onDisconnected;
            OnlineGameController.Get.onPlayerDisconnected -= onPlayerDisconnected;
            GameStateController.Get.onEndGame -= onEndGame;
            OnlineGameController.Get.inviteReceived -= onInviteReceived;
        }

        /// <summary>
        /// Starts the match only after gameTransition has fully expanded.
        /// </summary>
        public override void onColapse()
        {
            GameStateController.Get.Init();
        }

        /// <summary>
        /// Runs when Show returns from the match. It restores menu music and resets the game state
        /// before the next state's Init.
        /// </summary>
        public override void onExpand()
        {
			PlaylistSwitcher.Get.ChangeTo( "Menu");

			Debug.LogWarning("GameState: RESET GAME STATE");
            GameStateController.Get.InitReset(true, false);
        }

        void onMenu()
        {
            setup.Show(new MenuState());
        }

        /// <summary>
        /// Does not switch state itself but asks the game controller to go to the menu.
        /// </summary>
        void onInviteReceived()
        {
            GameStateController.Get.gotoMenu();
        }

        /// <summary>
        /// The game controller handles the disconnect first and decides when to invoke the callback
        /// that shows the disconnection screen.
        /// </summary>
        void onDisconnected()
        {
            GameStateController.Get.onDisconected(()=>{
				setup.Show(new DisconnectedState());
			});
        }

        /// <summary>
        /// A single player leaving is passed to the game controller, and this state stays current.
        /// </summary>
        void onPlayerDisconnected(string memberId)
        {
            GameStateController.Get.onPlayerDisconnected(memberId);
        }

        void onEndGame()
        {
            setup.Show(new GameEndState());
        }
    }
    #endregion
}
