/*
 * Runs the hand panel of the HUD for the character whose turn it is. It binds to that character's
 * stat events, mirrors the stats into labels with effects, and turns the character's action slots
 * into clickable switches. A small state machine separates normal play (IDLE, ACTION) from placing
 * states, where clicks add or remove wounds and bad fate on slots until a placement count runs out
 * and the earlier state returns. Three nested strategies, picked from the current character's
 * mode, set passive flags and remote camera mode and decide what action mode maps to. The hand is
 * enabled only when three flags, each owned by a different kind of caller, are all clear.
 */
using I2.Loc;
using UnityEngine;
using System;

public class HandController : MonoBehaviour
{

    /// <summary>
    /// Singleton set by the first Awake; later instances destroy themselves, and the nested
    /// strategies read it in their constructors.
    /// </summary>
    private static HandController instance;

    /// <summary>
    /// Tweened panel whose onFinished handler is reassigned before every colapse and expand; the
    /// handler gets whether the tween ended expanded, and only the most recently assigned handler
    /// runs.
    /// </summary>
    private UITweenable panel;

    public UIEventListener background;

    /// <summary>
    /// One switch per action slot; each raises onAction on click and onCancel on cancel, subscribed
    /// in OnEnable and removed in OnDisable.
    /// </summary>
    public UIAction moveActionSwitch;
    public UIAction fastMoveActionSwitch;
    public UIAction investigationActionSwitch;
    public UIAction developmentActionSwitch;
    public UIAction specialActionSwitch;
    public UIAction healActionSwitch;

    /// <summary>
    /// Extra wound slot switches, shown only when the character's actions report
    /// additionalWoundSlotsAvailable; their handlers pass no command, so a click does something
    /// only in a placing state.
    /// </summary>
    public UIAction firstWoundSlotActionSwitch;
    public UIAction secondWoundSlotActionSwitch;

    /// <summary>
    /// Refreshed all at once by updateUILabels and one at a time by the bound character's change
    /// events.
    /// </summary>
    public UILabel completedQuestsLabel;
    public UILabel victoryPointsLabel;

    public UILabel goldLabel;

    public UILabel combatLeadLabel;
    public UILabel combatEvidenceLabel;

    public UILabel magicLeadLabel;
    public UILabel magicEvidenceLabel;

    public UILabel diplomacyLeadLabel;
    public UILabel diplomacyEvidenceLabel;

    public FXHandDispatcher fxDispatcher;

    public DelayInfoController delayedInfo;

    public UIAvatar avatart;
    public UIEventListener avatarListener;

    public Inventory inventory;

    /// <summary>
    /// Current mode and the mode setState replaced; restoreLastState goes back to lastState when a
    /// placement completes.
    /// </summary>
    private State state;
    private State lastState;

	[HideInInspector]
    public bool isTrapDrawn;

	/// <summary>
	/// Set by the fast move command chain, cleared by OnCancelAction and reset.
	/// </summary>
	public bool isFastActionMove;

	public bool skipConsumeAction;
	public bool isActionSubmit;

    /// <summary>
    /// Wound bit OR-ed into a slot on each click in PLACE_WOUND; holds ActionSlot.Active otherwise,
    /// the default that SetPlaceing and CompletePlacingAction write.
    /// </summary>
    private ActionSlot woundToBePlaces;
    /// <summary>
    /// Placements left, loaded from placeSource.getAmount() and lowered by onExecute; zero or below
    /// ends the placement.
    /// </summary>
    private int placeCount;
    /// <summary>
    /// Makes healing call deceraseWound instead of removeAllWound; only enterRemoveWoundState sets
    /// it and CompletePlacingAction clears it, so the other enter methods keep whatever value it
    /// has.
    /// </summary>
    private bool allowFlip;

    /// <summary>
    /// Supplies the amount and the notification messages for the running placement; null outside
    /// one.
    /// </summary>
    private IPlaceable placeSource;

    /// <summary>
    /// Raised last in CompletePlacingAction, after every placing field is cleared and the earlier
    /// state restored.
    /// </summary>
    public VoidDelegate onPlacingActionFinished;

    // ui events
    public Action onShowQuest;
    public Action onHideQuest;
    public Action onEnableChange;
    /// <summary>
    /// Raised first in OnCancelAction, before action mode is left.
    /// </summary>
    public VoidGoDelegate onCancelAction;
    
    /// <summary>
    /// IDLE and ACTION are the normal modes; every other value is a placing state entered through
    /// SetPlaceing, in which OnAction edits the clicked slot instead of running a command.
    /// </summary>
    enum State
    {
        IDLE,
        ACTION, // action appies
        REMOVE_WOUND, // remove wound
        REMOVE_REGULAR_WOUND, // remove wound
        REMOVE_SEVERE_WOUND, // remove wound
        REMOVE_BAD_FATE, // remove bad fate
        PLACE_WOUND, // place wound
        PLACE_REGULAR_INTO_SEVERE_WOUND, // place regular wound into severe
        PLACE_BAD_FATE
    }

    /// <summary>
    /// Created once in Awake; currentStrategy is picked by SelectNewStrategy and set to null by
    /// Hide, which turns SetActionMode into a no-op.
    /// </summary>
    private Strategy currentStrategy;
    private Strategy aiStrategy;
    private Strategy remoteStrategy;
    private Strategy interactiveStrategy;

    /// <summary>
    /// Raised by reset after the new character is bound and before the views are refreshed.
    /// </summary>
    public Action onHandCharacterSwitch;

    /// <summary>
    /// Character whose events are bound; may differ from GameStateController's current character
    /// (isInteractiveMode compares the two) and is filled lazily by currentCharacterActions.
    /// </summary>
    private Character _currentCharacter;

    /// <summary>
    /// Last IsEnabled result, so onEnableChange fires only when the value changes; reset sets it
    /// back to true.
    /// </summary>
    private bool lastIsEnabled = true;

    public static HandController Get
    {
        get
        {
            return instance;
        }
    }

    public HandController()
    {
    }

    /// <summary>
    /// The strategies must be built after instance is assigned, because Strategy's constructor
    /// copies HandController.Get. The panel tween and game object start inactive; reset's expand
    /// shows the panel later.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            remoteStrategy = new RemoteStrategy();
            aiStrategy = new AIStrategy();
            interactiveStrategy = new InteractiveStrategy();
        }
        else
        {
            Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));

            // A duplicate is destroyed and returns before it touches state or the panel.
            Destroy(gameObject);

            return;
        }
        state = State.IDLE;

        panel = GetComponent<UITweenable>();
        panel.enabled = false;

        NGUITools.SetActiveSelf(gameObject, false);
    }

    /// <summary>
    /// Priority is interactive, then remote, else AI, read from GameStateController's current
    /// character, not from _currentCharacter.
    /// </summary>
    private void SelectNewStrategy()
    {
        if (GameStateController.Get.currentCharacter.isInteractiveMode())
        {
            currentStrategy = interactiveStrategy;
        }
        else
        {
            if (GameStateController.Get.currentCharacter.isRemoteMode())
            {
                currentStrategy = remoteStrategy;
            }
            else
            {
                currentStrategy = aiStrategy;
            }
        }
    }

    /// <summary>
    /// True only when the current character exists, is interactive, and is the same object the hand
    /// has bound; between a turn change and the matching reset the last check fails.
    /// </summary>
    public bool isInteractiveMode()
    {
        return GameStateController.Get.currentCharacter != null
                && GameStateController.Get.currentCharacter.isInteractiveMode()
                && GameStateController.Get.currentCharacter == currentCharacter;
    }

    /// <summary>
    /// Shows another character's hand without starting a turn; a null character means
    /// GameStateController's current one. If the switch lock is held, the hand is disabled, an
    /// action is running, that character is already shown, or the current character is AI, onDone
    /// runs at once and nothing changes. Otherwise the panel collapses, reset(character, false)
    /// rebinds without clearing use flags or activity, and onDone runs when reset's expand
    /// finishes, because the same handler receives that expand callback.
    /// </summary>
    public void switchCharcter(Character character = null, Action onDone = null)
    {
        if (character == null)
        {
            character = GameStateController.Get.currentCharacter;
        }

        if (GameStateController.Get.characterSwitchLock
            || !IsEnabled()
            || IsActionMode() || character == currentCharacter || GameStateController.Get.currentCharacter.isAIMode())
        {
            if (onDone != null)
            {
                onDone();
            }
            return;
        }

        SelectNewStrategy();

        delayedInfo.colapse();

        panel.onFinished = (isExpand) =>
        {
            if (!isExpand)
            {
                reset(character, false);
                // With the hand enabled and no force, this refresh is deferred by 0.1 s.
                TriggerUpdateEnabled(false);
            }
            else if (onDone != null)
            {
                onDone();
            }
        };

        panel.colapse();
    }

	/**
	 * Loads the current character's data into the HUD.
	 * */
    private void onCharacterSwitch(bool isNewTurn)
    {
        // Cleared so the previous turn's action is not kept as lastAction.
        lastAction = null;

        SelectNewStrategy();

        delayedInfo.colapse();

        // Turn start waits for the collapse to finish; the expand callback that reset causes later
        // lands in the same handler and does nothing.
        panel.onFinished = (isExpand) =>
        {
            if (!isExpand)
            {
                Character c = GameStateController.Get.currentCharacter;

                c.SetHighlite(true);

                reset(c);

                // A disconnected player gets a notification, then an activity entry, then
                // EndTurnCommand, so the turn passes without any action.
                if (c.disconnected)
                {
                    CommandDispatcher.Get.SubmitCommand(
                        new NotificationCommand(
                            NotificationSystem.MessageFactory.createMsgPlayerLeft(c.remoteName),
                            new DelegateCommand(
                                () => {
									ActivityController.Get.Submit(
										"Activity-"+c.name,
										string.Format(
											DynamicLocalization.instance.Get("ActivityPlayerLeft"),
											c.remoteName,
											GameStateController.Get.turnCounter
										)
									);
                                },
                                new EndTurnCommand())));
                }
                else
                {
                    // Otherwise these run in order: the turn notification, an activity entry with
                    // a camera flight, then TurnStart triggers.
                    CommandDispatcher.Get.SubmitCommand(
                        new NotificationCommand(
                            NotificationSystem.MessageFactory.createMsgNowPlayes(),
                            new DelegateCommand(
                                () => {
									ActivityController.Get.Submit(
										"Activity-"+c.name,
										string.Format(
											DynamicLocalization.instance.Get("ActivityTurnChange"+c.name),
											GameStateController.Get.turnCounter
										)
									);
									BoardCameraController.Get.FlyToCurrentCharacter();
                                },
                            new DispatchTriggersCommand(
                                TaskDispatcher.Trigger.Event.TurnStart,
                                null,
                                true
                            ))));
                    // Called directly, not queued like the surrounding steps.
                    inventory.verifyQuest();
                    
                    // Built when dispatched: if the character has enqueued commands and is not
                    // remote, they replace the callback behind a notification. A command that
                    // clears characterSwitchLock is also submitted here.
                    CommandDispatcher.Get.SubmitCommand(
                        new CommandDelegateCommand(
                            callback => {
                                if (!c.enqueuedCommands.Empty && !c.isRemoteMode())
                                {
                                    callback = new NotificationCommand(
                                        NotificationSystem.MessageFactory.createMsgEnqueuedEvents(),
                                        c.enqueuedCommands);
                                }

                                CommandDispatcher.Get.SubmitCommand(
                                        new DelegateCommand(()=>
                                        {
                                            GameStateController.Get.characterSwitchLock = false;
                                        }));

                                return callback;
                            }));

                    // For an AI character the next AI command is added to the enqueued commands
                    // when that list is not empty, or submitted directly otherwise; the camera
                    // flies to the current character either way.
                    CommandDispatcher.Get.SubmitCommand(
                        new DelegateCommand(
                            () => {
                                if (c.isAIMode())
                                {
                                    Command command = GameStateController.Get.currentCharacter.getAI().getNextActionCommand();

                                    if (!c.enqueuedCommands.Empty)
                                    {
                                        c.enqueuedCommands.Add(command);
                                    }
                                    else
                                    {
                                        CommandDispatcher.Get.SubmitCommand(command);
                                    }
                                }
                                BoardCameraController.Get.FlyToCurrentCharacter();
                            }));

                    panel.GetComponent<UIPanel>().Invalidate(true);
                }
            }
        };

        panel.colapse();
    }

    /// <summary>
    /// Only when the hand is enabled and the current character is not AI; the hand is disabled
    /// under the GameStateController flag, which applies at once because disabling is never
    /// deferred.
    /// </summary>
    public void ShowCharacterInto()
    {
        if (IsEnabled()
            && !GameStateController.Get.currentCharacter.isAIMode())
        {
            
            HandController.Get.SetEnabled(false, GameStateController.Get, false);
            currentCharacter.characterInfoPanel.expand();
        }
    }
    /// <summary>
    /// Does nothing unless the info panel is active; the hand is re-enabled only after the collapse
    /// finishes, and that enable goes through the 0.1 s delay.
    /// </summary>
    public void HideCharacterInto()
    {
        if (currentCharacter != null && NGUITools.GetActive(currentCharacter.characterInfoPanel))
        {
            currentCharacter.characterInfoPanel.onFinished = (isExpand) =>
            {
                if (!isExpand)
                {
                    HandController.Get.SetEnabled(true, GameStateController.Get);
                }
            };
            currentCharacter.characterInfoPanel.colapse();
        }
    }

    /// <summary>
    /// Cancels any running action and hides the inventory first; the panel collapses after that.
    /// When the collapse ends, events are unbound, switches reset, remote camera mode is turned
    /// off, onDone runs, and the strategy is dropped.
    /// </summary>
    public void Hide(Action onDone)
    {
        HideCharacterInto();

        OnCancelAction();

        panel.onFinished = (isExpand) =>
        {
            UnBindCharacter();
            ResetActions();
            BoardCameraController.Get.SetRemoteMode(false);
            if (onDone != null)
            {
                onDone();
            }

            currentStrategy = null;
        };
        Get.inventory.Hide(() =>
        {
            panel.colapse();
        });
    }

    /// <summary>
    /// Binds GameStateController's current character the first time it is read with none bound, so
    /// a read before any reset also subscribes the stat events.
    /// </summary>
    private CharacterActions currentCharacterActions
    {
        get
        {
            if (_currentCharacter == null)
            {
                // good place to set proper charcter for the actions
                resetCurrentCharacter();
            }

            return _currentCharacter.characterActions;
        }
    }

    /// <summary>
    /// Subscribes every switch and the turn change event; OnDisable removes the same handlers.
    /// </summary>
    private void OnEnable()
    {
        avatarListener.onClick += onAvatarClick;

        moveActionSwitch.onAction += OnMoveAction;
        fastMoveActionSwitch.onAction += OnFastMoveAction;
        investigationActionSwitch.onAction += OnInvestigationAction;
        developmentActionSwitch.onAction += OnDevelopmentAction;
        specialActionSwitch.onAction += OnSpecialAction;
        healActionSwitch.onAction += OnHealAction;

        firstWoundSlotActionSwitch.onAction += OnFirstWoundSlotAction;
        secondWoundSlotActionSwitch.onAction += OnSecondWoundSlotAction;

        GameStateController.Get.onCharacterSwitch += onCharacterSwitch;

        moveActionSwitch.onCancel += OnCancelAction;
        fastMoveActionSwitch.onCancel += OnCancelAction;
        investigationActionSwitch.onCancel += OnCancelAction;
        developmentActionSwitch.onCancel += OnCancelAction;
        specialActionSwitch.onCancel += OnCancelAction;
        healActionSwitch.onCancel += OnCancelAction;

        firstWoundSlotActionSwitch.onCancel += OnCancelAction;
        secondWoundSlotActionSwitch.onCancel += OnCancelAction;

        SelectNewStrategy();
    }

    private void OnDisable()
    {
        avatarListener.onClick -= onAvatarClick;

        moveActionSwitch.onAction -= OnMoveAction;
        fastMoveActionSwitch.onAction -= OnFastMoveAction;
        investigationActionSwitch.onAction -= OnInvestigationAction;
        developmentActionSwitch.onAction -= OnDevelopmentAction;
        specialActionSwitch.onAction -= OnSpecialAction;
        healActionSwitch.onAction -= OnHealAction;

        firstWoundSlotActionSwitch.onAction -= OnFirstWoundSlotAction;
        secondWoundSlotActionSwitch.onAction -= OnSecondWoundSlotAction;

        // Only this unsubscribe checks for null.
        if (GameStateController.Get != null)
        {
            GameStateController.Get.onCharacterSwitch -= onCharacterSwitch;
        }

        moveActionSwitch.onCancel -= OnCancelAction;
        fastMoveActionSwitch.onCancel -= OnCancelAction;
        investigationActionSwitch.onCancel -= OnCancelAction;
        developmentActionSwitch.onCancel -= OnCancelAction;
        specialActionSwitch.onCancel -= OnCancelAction;
        healActionSwitch.onCancel -= OnCancelAction;

        firstWoundSlotActionSwitch.onCancel -= OnCancelAction;
        secondWoundSlotActionSwitch.onCancel -= OnCancelAction;
    }

    public void ShowQuest()
    {
        if (onShowQuest != null)
        {
            onShowQuest();
        }
    }

    public void HideQuest()
    {
        if (onHideQuest != null)
        {
            onHideQuest();
        }
    }

    /// <summary>
    /// Order: listeners are told, the fast move flag is cleared, action mode is left (the strategy
    /// picks the resulting state), the current character's actions are broadcast, and ActionCancel
    /// triggers are dispatched.
    /// </summary>
    public void OnCancelAction()
    {
        if(onCancelAction != null)
        {
            onCancelAction();
        }
        isFastActionMove = false;
        Get.SetActionMode(false);
        if (GameStateController.Get.currentCharacter != null)
        {
            RemoteController.Get.BroadcastMessage(new CharacterActionsSyncRemoteMessage(GameStateController.Get.currentCharacter));
        }
        CommandDispatcher.Get.SubmitCommand(new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.ActionCancel));
    }

    /// <summary>
    /// onBindCard is set to null, dropping every handler on it, while the stat events lose only
    /// this class's handlers.
    /// </summary>
    private void UnBindCharacter()
    {
        if (_currentCharacter != null)
        {
            _currentCharacter.onBindCard = null;

            _currentCharacter.onCombatEvidenceChanged -= OnCombatEvidenceChanged;
            _currentCharacter.onCombatLeadChanged -= OnCombatLeadChanged;

            _currentCharacter.onDiplomacyEvidenceChanged -= OnDiplomacyEvidenceChanged;
            _currentCharacter.onDiplomacyLeadChanged -= OnDiplomacyLeadChanged;

            _currentCharacter.onMagicEvidenceChanged -= OnMagicEvidenceChanged;
            _currentCharacter.onMagicLeadChanged -= OnMagicLeadChanged;

            _currentCharacter.onGoldChanged -= OnGoldChanged;
            _currentCharacter.onVictoryPointsChanged -= OnVictoryPointsChanged;
            _currentCharacter.onCompletedQuestChanged -= OnCompletedQuestChanged;
        }
    }

    /// <summary>
    /// Must be paired with UnBindCharacter, as resetCurrentCharacter does; otherwise handlers would
    /// be added twice and each change would play its effect twice.
    /// </summary>
    private void BindCharacter()
    {
        if (_currentCharacter != null)
        {
            _currentCharacter.onCombatEvidenceChanged += OnCombatEvidenceChanged;
            _currentCharacter.onCombatLeadChanged += OnCombatLeadChanged;

            _currentCharacter.onDiplomacyEvidenceChanged += OnDiplomacyEvidenceChanged;
            _currentCharacter.onDiplomacyLeadChanged += OnDiplomacyLeadChanged;

            _currentCharacter.onMagicEvidenceChanged += OnMagicEvidenceChanged;
            _currentCharacter.onMagicLeadChanged += OnMagicLeadChanged;

            _currentCharacter.onGoldChanged += OnGoldChanged;
            _currentCharacter.onVictoryPointsChanged += OnVictoryPointsChanged;
            _currentCharacter.onCompletedQuestChanged += OnCompletedQuestChanged;
        }
    }

    private void resetCurrentCharacter(Character character = null)
    {
        UnBindCharacter();

        // A null argument picks GameStateController's current character.
        _currentCharacter = character == null ? GameStateController.Get.currentCharacter : character;

        BindCharacter();
    }

    public Character currentCharacter
    {
        get
        {
            return _currentCharacter;
        }
    }

    private void reset(Character character = null, bool fullReset = true)
    {

        // Runs before rebinding, so it closes the old character's info panel.
        HideCharacterInto();

        resetCurrentCharacter(character);

        if (onHandCharacterSwitch != null)
        {
            onHandCharacterSwitch();
        }

        delayedInfo.setDelay(character.isDelayed);
        avatart.Reset(currentCharacter);

        // Both wound slot switches are shown or hidden together.
        NGUITools.SetActive(firstWoundSlotActionSwitch.gameObject, currentCharacterActions.additionalWoundSlotsAvailable);
        NGUITools.SetActive(secondWoundSlotActionSwitch.gameObject, currentCharacterActions.additionalWoundSlotsAvailable);

        updateUILabels();
        inventory.init();

        currentCharacter.cardDispatcher.UpdateLocationIndicators();

		isFastActionMove = false;
        skipConsumeAction = false;
		isActionSubmit = false;
        isTrapDrawn = false;

        // All three disable flags are cleared so the hand counts as enabled, and lastIsEnabled is
        // set true so the reset itself raises no onEnableChange.
        disableCardView = false;
        disableNotification = false;
        disableGameState = false;
        lastIsEnabled = true;

        inAction = false;
        nonAction = false;

        // Assigned directly, not through setState, so lastState and the icons stay as they were;
        // the strategy then sets or clears the passive flag.
        state = State.IDLE;
        currentStrategy.onReset();
        // A partial reset from switchCharcter keeps the use flags and the activity log.
        if (fullReset)
        {
            currentCharacterActions.resetUseFlag();
            ActivityController.Get.Reset(true);
        }

        // The expand fires panel.onFinished with isExpand true; switches and the delayed info
        // follow.
        panel.expand();
        ResetActions();
        delayedInfo.expandIfNeeded();
    }

    public void ResetActions()
    {
        // Returns early when there is no current character, since currentCharacterActions would
        // read it.
        if(GameStateController.Get.currentCharacter == null)
        {
            return;
        }

        CharacterActions characterActions = currentCharacterActions;

        moveActionSwitch.Reset(characterActions.actionMove);

        fastMoveActionSwitch.Reset(characterActions.actionFastMove);
        investigationActionSwitch.Reset(characterActions.actionInvestigation);

        developmentActionSwitch.Reset(characterActions.actionDevelopment);

        specialActionSwitch.Reset(characterActions.actionSpecial);

        if (characterActions.additionalWoundSlotsAvailable)
        {
            firstWoundSlotActionSwitch.Reset(characterActions.actionFirstWoundSlot);
            secondWoundSlotActionSwitch.Reset(characterActions.actionSecondWoundSlot);
        }

        healActionSwitch.Reset(characterActions.actionHeal);

    }

    /// <summary>
    /// Each switch starts a placement of placeFlag against its own slot; reverse is passed through
    /// unchanged. The heal switch joins only for bad fate and is disabled for wounds, and the wound
    /// slot switches are not started here.
    /// </summary>
    private void Place(ActionSlot placeFlag, bool reverse = false)
    {
        CharacterActions characterActions = currentCharacterActions;

        moveActionSwitch.PlaceStart(characterActions.actionMove, placeFlag, reverse);
        fastMoveActionSwitch.PlaceStart(characterActions.actionFastMove, placeFlag, reverse);
        investigationActionSwitch.PlaceStart(characterActions.actionInvestigation, placeFlag, reverse);

        developmentActionSwitch.PlaceStart(characterActions.actionDevelopment, placeFlag, reverse);

        specialActionSwitch.PlaceStart(characterActions.actionSpecial, placeFlag, reverse);

        if (placeFlag == ActionSlot.BadFate)
        {
            healActionSwitch.PlaceStart(characterActions.actionHeal, placeFlag, reverse);
        }
        else
        {
            healActionSwitch.UpdateView(characterActions.actionHeal, UIAction.DISABLED);
        }
    }

    /**
     * Update action icons based on state
     * */
    public void updateActionIcons()
    {

        Character character = currentCharacter;

        CharacterActions characterActions = currentCharacterActions;

        // Placing states map to a slot flag; reverse is true for every removal and for
        // regular-into-severe, where an existing wound is picked, and false where new marks are
        // added.
        if (state == State.REMOVE_WOUND)
        {
            Place(ActionSlot.WoundAndPoison, true);
        }
        else if (state == State.REMOVE_REGULAR_WOUND)
        {
            Place(ActionSlot.Wound, true);
        }
        else if (state == State.REMOVE_SEVERE_WOUND)

        {
            Place(ActionSlot.Poison, true);
        }
        else if (state == State.REMOVE_BAD_FATE)
        {
            Place(ActionSlot.BadFate, true);
        }
        else if (state == State.PLACE_WOUND)
        {
            Place(ActionSlot.WoundAndPoison);
        }
        else if (state == State.PLACE_REGULAR_INTO_SEVERE_WOUND)
        {
            Place(ActionSlot.Wound, true);
        }
        else if (state == State.PLACE_BAD_FATE)
        {
            Place(ActionSlot.BadFate);
        }
        else
        {
            // In IDLE and ACTION, move needs only an unused move, while fast move also needs
            // CountMoveDestinations with these arguments to find at least one destination; with
            // zero destinations fast move stays disabled even when move is unused.
            int moveDestinationsCount = character.location.CountMoveDestinations(2, true, 0);


            // Development needs a non-empty XP deck, investigation is always enabled, and the
            // wound slot switches are always disabled here.
            bool devEnabled = character.XPDeck.GetCount() > 0 ? true : false;
            bool fastMoveEnabled = moveDestinationsCount > 0;
            bool specialActionEnabled = character.isSpecialActionPossible;

            moveActionSwitch.UpdateView(characterActions.actionMove, !characterActions.isMoveUsed());
            fastMoveActionSwitch.UpdateView(characterActions.actionFastMove, fastMoveEnabled && !characterActions.isMoveUsed());
            investigationActionSwitch.UpdateView(characterActions.actionInvestigation, UIAction.ENABLED);
            developmentActionSwitch.UpdateView(characterActions.actionDevelopment, devEnabled);
            specialActionSwitch.UpdateView(characterActions.actionSpecial, specialActionEnabled);

            if (characterActions.additionalWoundSlotsAvailable)
            {
                firstWoundSlotActionSwitch.UpdateView(characterActions.actionFirstWoundSlot, UIAction.DISABLED);
                secondWoundSlotActionSwitch.UpdateView(characterActions.actionSecondWoundSlot, UIAction.DISABLED);
            }

            healActionSwitch.UpdateView(characterActions.actionHeal, characterActions.anyActionToHeal());
        }
    }
    /// <summary>
    /// Greys every switch; the wound slot switches only when they exist.
    /// </summary>
    public void disableAllActions()
    {
        CharacterActions characterActions = currentCharacterActions;

        moveActionSwitch.UpdateView(characterActions.actionMove, UIAction.DISABLED);
        fastMoveActionSwitch.UpdateView(characterActions.actionFastMove, UIAction.DISABLED);
        investigationActionSwitch.UpdateView(characterActions.actionInvestigation, UIAction.DISABLED);

        developmentActionSwitch.UpdateView(characterActions.actionDevelopment, UIAction.DISABLED);
        specialActionSwitch.UpdateView(characterActions.actionSpecial, UIAction.DISABLED);

        if (characterActions.additionalWoundSlotsAvailable)
        {
            firstWoundSlotActionSwitch.UpdateView(characterActions.actionFirstWoundSlot, UIAction.DISABLED);
            secondWoundSlotActionSwitch.UpdateView(characterActions.actionSecondWoundSlot, UIAction.DISABLED);
        }

        healActionSwitch.UpdateView(characterActions.actionHeal, UIAction.DISABLED);
    }

    /// <summary>
    /// Disables only switches whose slot has the Poison bit and leaves the others, heal included,
    /// as they are; for example a move slot holding Poison is disabled while an unpoisoned
    /// investigation slot is not.
    /// </summary>
    public void disablePoisonedActions()
    {
        CharacterActions characterActions = currentCharacterActions;

        if ((characterActions.actionMove & ActionSlot.Poison) != 0)
        {
            moveActionSwitch.UpdateView(characterActions.actionMove, UIAction.DISABLED);
        }
        if ((characterActions.actionFastMove & ActionSlot.Poison) != 0)
        {
            fastMoveActionSwitch.UpdateView(characterActions.actionFastMove, UIAction.DISABLED);
        }
        if ((characterActions.actionInvestigation & ActionSlot.Poison) != 0)
        {
            investigationActionSwitch.UpdateView(characterActions.actionInvestigation, UIAction.DISABLED);
        }

        if ((characterActions.actionDevelopment & ActionSlot.Poison) != 0)
        {
            developmentActionSwitch.UpdateView(characterActions.actionDevelopment, UIAction.DISABLED);
        }

        if ((characterActions.actionSpecial & ActionSlot.Poison) != 0)
        {
            specialActionSwitch.UpdateView(characterActions.actionSpecial, UIAction.DISABLED);
        }

        if (characterActions.additionalWoundSlotsAvailable)
        {
            if ((characterActions.actionFirstWoundSlot & ActionSlot.Poison) != 0)
            {
                firstWoundSlotActionSwitch.UpdateView(characterActions.actionFirstWoundSlot, UIAction.DISABLED);
            }

            if ((characterActions.actionSecondWoundSlot & ActionSlot.Poison) != 0)
            {
                secondWoundSlotActionSwitch.UpdateView(characterActions.actionSecondWoundSlot, UIAction.DISABLED);
            }
        }
    }

    /// <summary>
    /// Full refresh without effects; the change handlers below refresh one label each and also play
    /// an effect.
    /// </summary>
    public void updateUILabels()
    {
        updateUIGoldLabels();
        updateUIVictoryPointsLabel();
        updateUICompletedQuestsLabel();

        updateUICombatLeadLabel();
        updateUICombatEvidenceLabel();

        updateUIMagicLeadLabel();
        updateUIMagicEvidenceLabel();

        updateUIDiplomacyLeadLabel();
        updateUIDiplomacyEvidenceLabel();

        updateSpecialAction();
    }

    public void updateUIGoldLabels()
    {
        goldLabel.text = string.Format("{0}", currentCharacter.gold);
    }

    public void updateUIVictoryPointsLabel()
    {
        victoryPointsLabel.text = string.Format("{0}", currentCharacter.victoryPoints);
    }

    public void updateUICompletedQuestsLabel()
    {
        completedQuestsLabel.text = string.Format("{0}", currentCharacter.completedQuests);
    }

    private void updateUICombatLeadLabel()
    {
        combatLeadLabel.text = string.Format("{0}", currentCharacter.lead.recalculatedCombatLead);
    }

    private void updateUICombatEvidenceLabel()
    {
        combatEvidenceLabel.text = string.Format("{0}", currentCharacter.lead.recalculatedCombatEvidence);
    }

    private void updateUIMagicLeadLabel()
    {
        magicLeadLabel.text = string.Format("{0}", currentCharacter.lead.recalculatedMagicLead);
    }

    private void updateUIMagicEvidenceLabel()
    {
        magicEvidenceLabel.text = string.Format("{0}", currentCharacter.lead.recalculatedMagicEvidence);
    }
    private void updateUIDiplomacyLeadLabel()
    {
        diplomacyLeadLabel.text = string.Format("{0}", currentCharacter.lead.recalculatedDiplomacyLead);
    }

    private void updateUIDiplomacyEvidenceLabel()
    {
        diplomacyEvidenceLabel.text = string.Format("{0}", currentCharacter.lead.recalculatedDiplomacyEvidence);
    }

    /// <summary>
    /// Each handler plays the effect for the direction isAdd, then rewrites its label from the
    /// character's current value.
    /// </summary>
    private void OnCombatEvidenceChanged(bool isAdd)
    {
        fxDispatcher.DispatchProofRed(isAdd);
        updateUICombatEvidenceLabel();
    }

    private void OnMagicEvidenceChanged(bool isAdd)
    {
        fxDispatcher.DispatchProofBlue(isAdd);
        updateUIMagicEvidenceLabel();
    }

    private void OnDiplomacyEvidenceChanged(bool isAdd)
    {
        fxDispatcher.DispatchProofPurple(isAdd);
        updateUIDiplomacyEvidenceLabel();
    }
    private void OnCombatLeadChanged(bool isAdd)
    {
        fxDispatcher.DispatchLedaRed(isAdd);
        updateUICombatLeadLabel();
    }

    private void OnMagicLeadChanged(bool isAdd)
    {
		fxDispatcher.DispatchLedaBlue(isAdd);
        updateUIMagicLeadLabel();
    }

    private void OnDiplomacyLeadChanged(bool isAdd)
    {
        fxDispatcher.DispatchLedaPurple(isAdd);
        updateUIDiplomacyLeadLabel();
    }

    private void OnGoldChanged(bool isAdd)
    {
        fxDispatcher.DispatchGold(isAdd);
        updateUIGoldLabels();
    }

    private void OnVictoryPointsChanged(bool isAdd)
    {
        fxDispatcher.DispatchVP(isAdd);
        updateUIVictoryPointsLabel();
    }

    private void OnCompletedQuestChanged(bool isAdd)
    {
        fxDispatcher.DispatchQuest(isAdd);
        updateUICompletedQuestsLabel();
    }

    /// <summary>
    /// Label key and icon name come from the current character.
    /// </summary>
    private void updateSpecialAction()
    {
        specialActionSwitch.SetLabel(currentCharacter.SpecialActionLabelKey);
        specialActionSwitch.SetIcons(currentCharacter.SpecialActionIconName);
    }

    /// <summary>
    /// Picks the state from the counts: (2, 0) gives REMOVE_REGULAR_WOUND, (0, 1) gives
    /// REMOVE_SEVERE_WOUND, and (1, 1) or (0, 0) gives REMOVE_WOUND, which onHealedExecute narrows
    /// on the first heal.
    /// </summary>
    public void enterRemoveWoundState(IPlaceable placeSource, int amountRegularWounds, int amountSevereWounds, bool allowFlip)
    {
        State newState = State.REMOVE_WOUND;

        if (amountRegularWounds > 0 && amountSevereWounds == 0)
        {
            newState = State.REMOVE_REGULAR_WOUND;
        }
        else if (amountRegularWounds == 0 && amountSevereWounds > 0)
        {
            newState = State.REMOVE_SEVERE_WOUND;
        }

        SetPlaceing(newState, placeSource);
        this.allowFlip = allowFlip;
    }

    public void enterRemoveRegularWoundState(IPlaceable placeSource)
    {
        SetPlaceing(State.REMOVE_REGULAR_WOUND, placeSource);
    }

    public void enterRemoveSevereWoundState(IPlaceable placeSource)
    {
        SetPlaceing(State.REMOVE_SEVERE_WOUND, placeSource);
    }

    public void enterRemoveBadFateState(IPlaceable placeSource)
    {
        SetPlaceing(State.REMOVE_BAD_FATE, placeSource);
    }

    /// <summary>
    /// REGULAR places the Wound bit; any other wound state places Poison.
    /// </summary>
    public void enterPlaceWoundState(IPlaceable placeSource, WoundState woundState)
    {
        SetPlaceing(State.PLACE_WOUND, placeSource, woundState == WoundState.REGULAR ? ActionSlot.Wound : ActionSlot.Poison);
    }

    public void enterWoundToPoisoned(IPlaceable placeSource)
    {
        SetPlaceing(State.PLACE_REGULAR_INTO_SEVERE_WOUND, placeSource);
    }

    public void enterPlaceBadFate(IPlaceable placeSource)
    {
        SetPlaceing(State.PLACE_BAD_FATE, placeSource);
    }

    /// <summary>
    /// Stores the wound bit and source, publishes the first message (index -1) for an interactive
    /// character, redraws the switches through setState, then loads placeCount from the source.
    /// Because woundState defaults to Active, every entry except PLACE_WOUND resets
    /// woundToBePlaces, and re-entering mid-placement reloads placeCount.
    /// </summary>
    private void SetPlaceing(State placingState, IPlaceable placeSource, ActionSlot woundState = ActionSlot.Active)
    {
        woundToBePlaces = woundState;

        this.placeSource = placeSource;

        if (GameStateController.Get.currentCharacter.isInteractiveMode())
        {
            HUDController.Get.notificationSystem.PublishOrUpdate(placeSource.getPlaceMessage(-1));
        }

        setState(placingState);

        placeCount = placeSource.getAmount();
    }

    /// <summary>
    /// Two separate holders of action mode; the hand is in action mode while either is true.
    /// </summary>
    private bool inAction;
    private bool nonAction;

    /// <summary>
    /// No-op without a strategy. action=false sets nonAction instead of inAction. Ending an action
    /// moves currentAction to lastAction. The strategy maps the combined flag to a state; for
    /// example, with inAction true and nonAction false, SetActionMode(false) clears both and the
    /// interactive strategy returns IDLE, while the AI strategy still returns ACTION.
    /// </summary>
    public void SetActionMode(bool isActionMode, bool action = true)
    {
        if (currentStrategy == null)
        {
            return;
        }

        if (action)
        {
            inAction = isActionMode;
        }
        else
        {
            nonAction = isActionMode;
        }

        if (action && !isActionMode)
        {
            lastAction = currentAction;
            currentAction = null;
        }

        setState(currentStrategy.onActionMode(inAction || nonAction));
    }

    /// <summary>
    /// Each flag belongs to one kind of caller in SetEnabled.
    /// </summary>
    private bool disableCardView;
    private bool disableNotification;
    private bool disableGameState;

    public bool IsActionMode()
    {
        return state == State.ACTION;
    }

    public bool IsIdleMode()
    {
        return state == State.IDLE;
    }

    public bool IsRemoveWoundMode()
    {
        return state == State.REMOVE_WOUND;
    }

    public bool IsRemoveRegularWoundMode()
    {
        return state == State.REMOVE_REGULAR_WOUND;
    }

    public bool IsRemoveSeverWoundMode()
    {
        return state == State.REMOVE_SEVERE_WOUND;
    }

    /// <summary>
    /// True in both ACTION and IDLE.
    /// </summary>
    public bool IsNonePlacingMode()
    {
        return IsActionMode() || IsIdleMode();
    }

    private void restoreLastState()
    {
        setState(lastState);
    }

    /// <summary>
    /// lastState is kept when REMOVE_WOUND narrows to REMOVE_REGULAR_WOUND or REMOVE_SEVERE_WOUND,
    /// so completing returns to the state from before removal started: IDLE to REMOVE_WOUND sets
    /// lastState to IDLE, narrowing to REMOVE_SEVERE_WOUND keeps it, and restoreLastState returns
    /// IDLE.
    /// </summary>
    private void setState(State newState)
    {
        if (!IsRemoveWoundMode() || (newState != State.REMOVE_REGULAR_WOUND && newState != State.REMOVE_SEVERE_WOUND))
        {
            lastState = state;
        }

        state = newState;

        // IDLE draws icons only when actions are available this turn; ACTION disables everything;
        // placing states draw through Place.
        if (IsIdleMode())
        {
            if (GameStateController.Get.avaiableActionsInThisTurn)
            {
                updateActionIcons();
            }
            else
            {
                disableAllActions();
            }
        }
        else if (IsActionMode())
        {
            disableAllActions();
        }
        else
        {
            updateActionIcons();
        }

        // The HUD default render is cancelled, then scheduled again only when the hand is enabled;
        // the inventory follows the same flags.
        HUDController.Get.cancelDefaultDelayed();
        if (IsEnabled())
        {
            HUDController.Get.renderDefaultDelayed();
        }
        inventory.SetEnable(IsEnabled(), IsActionMode());
    }

    public bool IsEnabled()
    {
        return !disableCardView && !disableNotification && !disableGameState;
    }

    /// <summary>
    /// Bloom is on while any disable flag is set. Switches are refreshed only when a current
    /// character exists: icons and a camera flight need an enabled, interactive hand outside ACTION
    /// with actions available this turn; otherwise all switches are disabled. onEnableChange fires
    /// only on a change.
    /// </summary>
    private void UpdateEnabled()
    {
        BoardCameraController.Get.SetBloomMode(disableCardView || disableNotification || disableGameState);

        HUDController.Get.cancelDefaultDelayed();

        if (GameStateController.Get.currentCharacter != null)
        {
            if (IsEnabled() && GameStateController.Get.avaiableActionsInThisTurn)
            {
                if (isInteractiveMode())
                {
                    if (!IsActionMode())
                    {
                        updateActionIcons();
                        BoardCameraController.Get.FlyToCurrentCharacter();
                    }
                }
                else
                {
                    disableAllActions();
                }
            }
            else
            {
                disableAllActions();
            }

            if (IsEnabled() && !IsActionMode())
            {
                HUDController.Get.renderDefaultDelayed();
            }

            inventory.SetEnable(IsEnabled(), IsActionMode());
        }

        if (lastIsEnabled != IsEnabled() && onEnableChange != null)
        {
            onEnableChange();
        }

        lastIsEnabled = IsEnabled();
    }

    private void TriggerUpdateEnabled(bool force = false)
    {
        // Any pending deferred update is cancelled first. Enabling without force waits 0.1 s, so
        // repeated enables in that window give one refresh and a disable in that window cancels
        // it; disabling or force runs at once.
        CancelInvoke("UpdateEnabled");
        if (IsEnabled() && !force)
        {
            Invoke("UpdateEnabled", 0.1f);
        }
        else
        {
            // needed on fast reset
            UpdateEnabled();
        }
    }

    /// <summary>
    /// The caller's type picks the flag; another caller type changes no flag but still triggers an
    /// update. For example, GameStateController passing false sets disableGameState, IsEnabled
    /// turns false, and the update runs at once.
    /// </summary>
    public void SetEnabled(bool isEnabled, MonoBehaviour caller, bool force = false)
    {
        if (caller is CardViewController)
        {
            disableCardView = !isEnabled;
        }
        else if (caller is NotificationSystem)
        {
            disableNotification = !isEnabled;
        }
        else if (caller is GameStateController)
        {
            disableGameState = !isEnabled;
        }

        TriggerUpdateEnabled(force);
    }

    private void onAvatarClick(GameObject go)
    {
        BoardCameraController.Get.FlyToCurrentCharacter();
    }

    public delegate void VoidDelegate();
    public delegate void VoidGoDelegate(GameObject go = null);

    /// <summary>
    /// woundToBePlaces is captured before onExecute because completing resets it to Active; the
    /// broadcast sends the captured bit.
    /// </summary>
    void onWoundPlacedExecute(ref ActionSlot slot, UIAction action)
    {
        ActionSlot woundState = woundToBePlaces;
        slot = slot | woundToBePlaces;
        onExecute();

        RemoteController.Get.BroadcastMessage(new WoundExecuteRemoteMessage(woundState, action.actionTag));
    }

    /// <summary>
    /// Needs the Wound bit and throws ArgumentException without it; the slot loses Wound and gains
    /// Poison, and placement ends early once no regular wound remains.
    /// </summary>
    void onPlaceRegularIntoSevereWoundExecute(ref ActionSlot slot, UIAction action)
    {
        if ((slot & ActionSlot.Wound) == 0) throw new ArgumentException();
        slot = slot & ~ActionSlot.Wound;
        slot = slot | ActionSlot.Poison;
        onExecute(currentCharacterActions.getRegularWoundNumber(true) == 0);

        RemoteController.Get.BroadcastMessage(new WoundPoisonExecuteRemoteMessage(action.actionTag));
    }

    void onHealedExecute(ref ActionSlot slot, UIAction action)
    {
        // Severity is read before the slot is changed.
        bool isSevere = (slot & ActionSlot.Poison) != 0;

        slot = !allowFlip ? CharacterActions.removeAllWound(slot) : CharacterActions.deceraseWound(slot);

        // The first heal narrows REMOVE_WOUND to the kind just healed; SetPlaceing then reloads
        // placeCount from the source.
        if (IsRemoveWoundMode())
        {
            if (isSevere)
            {
                enterRemoveSevereWoundState(this.placeSource);
            }
            else
            {
                enterRemoveRegularWoundState(this.placeSource);
            }
        }

        // Example with placeCount 3: one heal leaves 2, so both extra slots are tried; if both
        // hold a regular wound and the regular count equals the extra regular slots,
        // decreaseAmount becomes 3 and onExecute completes.
        int decreaseAmount = 1;
        int remainingCount = placeCount - decreaseAmount;

        RemoteController.Get.BroadcastMessage(new HealedExecuteRemoteMessage(action.actionTag, allowFlip));
        if (currentCharacterActions.additionalWoundSlotsAvailable)
        {
            int additionalRegularWoundSlotsAvailable = currentCharacterActions.getAdditionalRegularWoundSlotNumber();
            int additionalSevereWoundsSlotsAvailable = currentCharacterActions.getAdditionalSevereWoundSlotNumber();

            // Extra slots are considered only when 1 or 2 placements remain, only in the narrowed
            // state for that wound kind, and only when the wound count equals the extra slot count
            // of that kind.
            if (remainingCount == 1 || remainingCount == 2)
            {
                bool healBothSlots = remainingCount == 2;

                if (additionalRegularWoundSlotsAvailable > 0 && currentCharacterActions.getRegularWoundNumber(true) == additionalRegularWoundSlotsAvailable && IsRemoveRegularWoundMode())
                {
                    decreaseAmount += healAdditionalWoundSlots(ActionSlot.Wound, healBothSlots);
                }
                else if (additionalSevereWoundsSlotsAvailable > 0 && currentCharacterActions.getSevereWoundNumber(true) == additionalSevereWoundsSlotsAvailable && IsRemoveSeverWoundMode())
                {
                    decreaseAmount += healAdditionalWoundSlots(ActionSlot.Poison, healBothSlots);
                }
            }
        }

        // Placement also ends when no wound of the healed kind remains.
        var converted = !isSevere ? currentCharacterActions.getRegularWoundNumber() : currentCharacterActions.getSevereWoundNumber();

        onExecute(converted == 0, decreaseAmount);
    }

    /**
     * Heals the given wound kind on the additional wound slots, second slot first.
     * Returns the number of healed slots.
     * */
    private int healAdditionalWoundSlots(ActionSlot wound, bool healBothSlots)
    {
        int healed = 0;

        if ((currentCharacterActions.actionSecondWoundSlot & wound) != 0)
        {
            currentCharacterActions.actionSecondWoundSlot = removeWound(currentCharacterActions.actionSecondWoundSlot, wound);
            RemoteController.Get.BroadcastMessage(new HealedExecuteRemoteMessage(UIAction.ActionTag.SecondWound, allowFlip));
            healed++;

            // With one slot to heal, it returns after the second slot; if the second had no such
            // wound, the first is still checked, so at most one is healed.
            if (!healBothSlots)
            {
                return healed;
            }
        }

        if ((currentCharacterActions.actionFirstWoundSlot & wound) != 0)
        {
            currentCharacterActions.actionFirstWoundSlot = removeWound(currentCharacterActions.actionFirstWoundSlot, wound);
            RemoteController.Get.BroadcastMessage(new HealedExecuteRemoteMessage(UIAction.ActionTag.FirstWound, allowFlip));
            healed++;
        }

        return healed;
    }

    private static ActionSlot removeWound(ActionSlot slot, ActionSlot wound)
    {
        // Wound selects regular removal; any other value selects severe removal.
        return wound == ActionSlot.Wound ? CharacterActions.removeRegularWound(slot) : CharacterActions.removeSevereWound(slot);
    }

    /// <summary>
    /// Ends early once no bad fate remains.
    /// </summary>
    void onRemovedBadFateExecute(ref ActionSlot slot, UIAction action)
    {
        slot = CharacterActions.removeBadFate(slot);
        onExecute(currentCharacterActions.getBadFateNumber() == 0);

        RemoteController.Get.BroadcastMessage(new BadFateExecuteRemoteMessage(false, action.actionTag));
    }

    void onBadFateExecute(ref ActionSlot slot, UIAction action)
    {

        // Ends early once all BADFATE_SLOTS_NUMBER slots hold bad fate.
        slot = slot | ActionSlot.BadFate;
        onExecute(currentCharacterActions.getBadFateNumber() == CharacterActions.BADFATE_SLOTS_NUMBER);

        RemoteController.Get.BroadcastMessage(new BadFateExecuteRemoteMessage(true, action.actionTag));
    }

    void onExecute(bool condition = false, int decreaseAmount = 1)
    {
        // Example with amount 3: the first click leaves 2 and shows message index 1, the second
        // leaves 1 and shows index 0, and the third reaches 0 and completes; a true condition
        // completes at any point.
        placeCount -= decreaseAmount;

        if (placeCount <= 0 || condition)
        {
            CompletePlacingAction();
        }
        else
        {
            updateActionIcons();
            if (GameStateController.Get.currentCharacter.isInteractiveMode())
            {
                HUDController.Get.notificationSystem.PublishOrUpdate(placeSource.getPlaceMessage(placeCount - 1));
            }
        }
    }

    public bool isPlaceInProgress
    {
        get;
        set;
    }

    /// <summary>
    /// Clears every placing field and restores the state before notifying, so an
    /// onPlacingActionFinished handler can start a new placement without it being overwritten.
    /// </summary>
    private void CompletePlacingAction()
    {
        woundToBePlaces = ActionSlot.Active;
        placeCount = 0;
        placeSource = null;
        allowFlip = false;

        // The placement notification is collapsed and the HUD cleared before the state returns.
        HUDController.Get.notificationSystem.ManualColapse();
        HUDController.Get.renderEmpty();

        restoreLastState();

        // Whatever setState drew for the restored state, every switch ends up disabled.
        disableAllActions();

        if (onPlacingActionFinished != null)
        {
            onPlacingActionFinished();
        }
    }

    /// <summary>
    /// Set only by OnAction and moved to lastAction when action mode ends.
    /// </summary>
    public UIAction currentAction
    {
        get;
        private set;
    }

    /// <summary>
    /// Cleared at turn start and by the bad fate trigger chain.
    /// </summary>
    public UIAction lastAction
    {
        get;
        set;
    }

    /// <summary>
    /// In a placing state the click edits the slot by reference and the command is ignored.
    /// Otherwise a non-null command starts an action: current and last action are recorded, the HUD
    /// shows it, action mode is entered, switches are disabled, and ActionSelect triggers run
    /// before the command. A null command outside placing does nothing.
    /// </summary>
    void OnAction(UIAction actionSwitch, Command command, ref ActionSlot actionSlot)
    {
        if ( state == State.REMOVE_WOUND
            || state == State.REMOVE_REGULAR_WOUND
            || state == State.REMOVE_SEVERE_WOUND
           )
        {
            onHealedExecute(ref actionSlot, actionSwitch);
        }
        else if (state == State.PLACE_WOUND)
        {
            onWoundPlacedExecute(ref actionSlot, actionSwitch);
        }
        else if (state == State.PLACE_REGULAR_INTO_SEVERE_WOUND)
        {
            onPlaceRegularIntoSevereWoundExecute(ref actionSlot, actionSwitch);
        }
        else if (state == State.PLACE_BAD_FATE)
        {
            onBadFateExecute(ref actionSlot, actionSwitch);
        }
        else if (state == State.REMOVE_BAD_FATE)
        {
            onRemovedBadFateExecute(ref actionSlot, actionSwitch);
        }
        else if (command != null)
        {
            lastAction = currentAction;
            currentAction = actionSwitch;
            HUDController.Get.showAction(actionSwitch);
            SetActionMode(true);
            disableAllActions();
            CommandDispatcher.Get.SubmitCommand(
                new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.ActionSelect, command));
        }
    }

    /// <summary>
    /// The chain is built when the delegate runs, so ignoreBadFateOnAction is read then; when it is
    /// set, BadFateActionCommand runs without the ActionBadFate trigger dispatch.
    /// </summary>
    private Command getBadFateCommand(UIAction actionSwitch, ActionSlot actionSlot)
    {
        return new CommandDelegateCommand(
            callback => getBadFateTriggerCommand(
                    new BadFateActionCommand(
                        actionSwitch,
                        actionSlot,
                        null
                    ),
                    !GameStateController.Get.currentCharacter.ignoreBadFateOnAction
                )
            );
    }

    /// <summary>
    /// Unless bad fate is ignored, the continuation is wrapped in BadFateCommand and, for an
    /// interactive hand, preceded by the fast move notification; next follows in either case.
    /// </summary>
    private Command getFastMoveBadFateCommand(Command next)
    {
        return new CommandDelegateCommand(
            callback => {
                if (!GameStateController.Get.currentCharacter.ignoreBadFateOnAction)
                {
                    callback = new BadFateCommand(callback);
                    if (isInteractiveMode())
                    {
                        callback = new NotificationCommand(
                                NotificationSystem.MessageFactory.createMsgActionFastMove(),
                                callback);
                    }
                }
                return callback;
            },
            next);
    }

    /// <summary>
    /// With dispatchTrigger false, next is returned unwrapped; otherwise ActionBadFate triggers
    /// run, lastAction is cleared, and the continuation follows.
    /// </summary>
    private Command getBadFateTriggerCommand(Command next = null, bool dispatchTrigger = true)
    {
        if (!dispatchTrigger)
        {
            return next;
        }

        return new CommandDelegateCommand(
            callback => new DispatchTriggersCommand(
                TaskDispatcher.Trigger.Event.ActionBadFate,
                new CommandDelegateCommand(
                    command => {
                        Get.lastAction = null;
                        return command;
                    },
                    callback
                )),
            next);
    }

    /// <summary>
    /// Each handler builds its command on every click and passes its slot by reference; in placing
    /// states only the slot is used.
    /// </summary>
    void OnMoveAction()
    {
        OnAction(moveActionSwitch, new MoveCommand(1, false, getBadFateCommand(moveActionSwitch, currentCharacterActions.actionMove)), ref currentCharacterActions.actionMove);
    }

    void OnFirstWoundSlotAction()
    {
        OnAction(firstWoundSlotActionSwitch, null, ref currentCharacterActions.actionFirstWoundSlot);
    }

    void OnSecondWoundSlotAction()
    {
        OnAction(secondWoundSlotActionSwitch, null, ref currentCharacterActions.actionSecondWoundSlot);
    }

    /// <summary>
    /// Order: the fast move flag is set, the move runs, then ActionBadFate triggers, the extra fast
    /// move bad fate step, and finally the same bad fate step every other action ends with.
    /// </summary>
    void OnFastMoveAction()
    {
        OnAction(
            fastMoveActionSwitch,
            new DelegateCommand(
                () => {
                    isFastActionMove = true;
                },
                new MoveCommand(
                    2,
                    true,
                    getBadFateTriggerCommand(
                        getFastMoveBadFateCommand(
                            getBadFateCommand(fastMoveActionSwitch, currentCharacterActions.actionFastMove)),
                        true))
                ),
            ref currentCharacterActions.actionFastMove);
    }

    void OnInvestigationAction()
    {
        OnAction(
            investigationActionSwitch,
            new DelegateCommand(
                () => {
                    // The trap flag is cleared before the investigation command runs.
                    isTrapDrawn = false;
                },
                new InvestigationCommand(
                    getBadFateCommand(investigationActionSwitch, currentCharacterActions.actionInvestigation),
                    1, false, true, false, false, false, false
                )
            ),
            ref currentCharacterActions.actionInvestigation);
    }

    private void OnDevelopmentAction()
    {
        OnAction(developmentActionSwitch, new DevelopmentCommand(getBadFateCommand(developmentActionSwitch, currentCharacterActions.actionDevelopment)), ref currentCharacterActions.actionDevelopment);
    }

    private void OnSpecialAction()
    {
        OnAction(specialActionSwitch, new SpecialCommand(getBadFateCommand(specialActionSwitch, currentCharacterActions.actionSpecial)), ref currentCharacterActions.actionSpecial);
    }

    private void OnHealAction()
    {
        // RestCommand keeps a copy of the heal slot; its ActionSubmitCommand marks the character's
        // stored slot used.
        OnAction(healActionSwitch, new RestCommand(ref currentCharacterActions.actionHeal, getBadFateCommand(healActionSwitch, currentCharacterActions.actionHeal)), ref currentCharacterActions.actionHeal);
    }

    /// <summary>
    /// The base constructor copies HandController.Get, so a strategy built before instance is
    /// assigned would hold null.
    /// </summary>
    private abstract class Strategy
    {
        protected HandController handController;

        public Strategy()
        {
            handController = HandController.Get;
        }

        public abstract void onReset();
        public abstract State onActionMode(bool isActionMode);
    }

    /// <summary>
    /// Sets the passive flag and normal camera, and always returns ACTION, so SetActionMode never
    /// brings an AI hand back to IDLE and its switches stay disabled.
    /// </summary>
    private class AIStrategy : Strategy
    {
        public AIStrategy() : base()
        {
        }

        override public void onReset()
        {
            HandController.Get.currentCharacterActions.setPassiveFlag();
            BoardCameraController.Get.SetRemoteMode(false);
        }

        override public State onActionMode(bool isActionMode)
        {
            return State.ACTION;
        }
    }

    /// <summary>
    /// Sets the passive flag and remote camera mode; action mode maps to ACTION, otherwise IDLE.
    /// </summary>
    private class RemoteStrategy : Strategy
    {

        public RemoteStrategy() : base()
        {
        }
        override public void onReset()
        {
            HandController.Get.currentCharacterActions.setPassiveFlag();
            BoardCameraController.Get.SetRemoteMode(true);
        }

        override public State onActionMode(bool isActionMode)
        {
            if (isActionMode)
            {
                return State.ACTION;
            }
            else
            {
                return State.IDLE;
            }
        }
    }

    /// <summary>
    /// Clears the passive flag so the player can use the actions; the state mapping matches the
    /// remote one.
    /// </summary>
    private class InteractiveStrategy : Strategy
    {
        public InteractiveStrategy() : base()
        {
        }

        override public void onReset()
        {
            HandController.Get.currentCharacterActions.resetPassiveFlag();
            BoardCameraController.Get.SetRemoteMode(false);
        }

        override public State onActionMode(bool isActionMode)
        {
            if (isActionMode)
            {
                return State.ACTION;
            }
            else
            {
                return State.IDLE;
            }
        }
    }
}
