/*
 * A singleton HUD component that relays game-state events and HUD rendering requests to one of
 * four strategy objects. The strategy is chosen from the current character's mode. The interactive
 * strategy shows prompts and buttons that drive the turn, the remote and auto strategies only show
 * a status message, and the AI strategy also submits the AI's command when a turn has no actions
 * left. The controller subscribes to GameStateController events when enabled, or from Start if the
 * game state did not exist yet. It also owns the menu, rule book, auto-save, audio and map-info
 * widgets.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class HUDController : MonoBehaviour
{

    // singleton
    private static HUDController instance;

    // ui labels
    public UILabel turnCountLabel;
    public UILabel guestGoalLabel;
    public UIToggle ruleBookButton;
    public UIToggle menuButton;
    public UIToggle autoSaveButton;

    // outgoing controlls
    public InfoPanelController infoPanel;
    public NotificationSystem notificationSystem;
    public UITweenable mapInfo;
    public UITweenable panel;
    public UIAnimatedToogle menuOnlinePanel;
    public UIAnimatedToogle menuOffliePanel;
    public UIAnimatedToogle ruleBook;
    public InvactivityController inactivity;

    /// <summary>
    /// The strategy every public show/render call and every game event is forwarded to. It is reset
    /// to the interactive strategy in OnEnable and Hide, and reselected on each character switch.
    /// </summary>
    private Strategy currentStrategy;
    private Strategy aiStrategy, autoStrategy, remoteStrategy, interactiveStrategy;
    /// <summary>
    /// True when OnEnable ran before GameStateController existed, so Start must repeat the
    /// subscription.
    /// </summary>
    private bool initOnStart;

    public static HUDController Get
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        // The strategies are built only after instance is assigned, because the Strategy
        // constructor reads HUDController.Get; reversing these steps would leave every strategy
        // with a null hudController.
        if (instance == null)
        {
            instance = this;
            autoStrategy = new AutoStrategy();
            aiStrategy = new AIStrategy();
            interactiveStrategy = new InteractiveStrategy();
            remoteStrategy = new RemoteStrategy();

        }
        else
        {
            Debug.LogWarning(String.Format("Duplicated singleton: {0} on: {1}", instance, this));
            Destroy(gameObject);
        }

    }


    void Start()
    {
        // Unity runs OnEnable before Start, so this is a second attempt to subscribe once other
        // objects have had their Awake. If the game state is still null here, OnEnable returns
        // early again and nothing is subscribed.
        if (initOnStart) OnEnable();
    }

    private bool OnNavigationEvent(KeyCode keyCode)
    {
        // Escape flips the menu toggle only while the HUD panel is active; every key is reported
        // as handled by returning true.
        if (panel.gameObject.activeSelf)
        {
            if (keyCode == KeyCode.Escape)
            {
                menuButton.value = !menuButton.value;
            }
        }

        return true;
    }

    void OnEnable()
    {
        currentStrategy = interactiveStrategy;

        // Records whether subscription had to be skipped so Start can retry it.
        initOnStart = GameStateController.Get == null;
        if (initOnStart) return;

        GameStateController.Get.onNoMoreActionsInTurn += onNoMoreActionsInTurn;
        GameStateController.Get.onCharacterSwitch += onCharacterSwitch;
        GameStateController.Get.onActionFinished += onActionFinished;
        panel.onFinished += onVisiblityChange;

        // Auto-save starts switched on each time the HUD is enabled.
        if (autoSaveButton != null) autoSaveButton.value = true;

        KeyNavigationController.OnMenuNavigationEvent += OnNavigationEvent;

    }

    void OnDisable()
    {
        // These removals mirror the subscriptions made in OnEnable.
        GameStateController.Get.onNoMoreActionsInTurn -= onNoMoreActionsInTurn;
        GameStateController.Get.onCharacterSwitch -= onCharacterSwitch;
        GameStateController.Get.onActionFinished -= onActionFinished;
        panel.onFinished -= onVisiblityChange;

        KeyNavigationController.OnMenuNavigationEvent -= OnNavigationEvent;

    }

    private void onVisiblityChange(bool isExpanded)
    {
        // While the panel is expanded, the rule book button follows the hand's enabled state. The
        // immediate call syncs it right away instead of waiting for the next change, and
        // collapsing the panel stops the tracking.
        if (isExpanded)
        {
            if (HandController.Get != null) HandController.Get.onEnableChange += onHandEnableChange;
            onHandEnableChange();
        }
        else
        {
            if (HandController.Get != null) HandController.Get.onEnableChange -= onHandEnableChange;
        }
    }

    #region render info

    public void RenderTurn()
    {
        // A counter of zero or below shows "-"; for example, turn 3 shows "3" and turn 0 shows
        // "-".
        turnCountLabel.text = String.Format("{0}", GameStateController.Get.turnCounter <= 0 ? "-" : GameStateController.Get.turnCounter.ToString());
    }

    #endregion

    #region delegates

    private void onNoMoreActionsInTurn()
    {
        currentStrategy.onNoMoreActionsInTurn();
    }

    private void onCharacterSwitch(bool isNewTurn)
    {
        // The strategy is chosen before forwarding, so the switch event is handled by the strategy
        // of the character that now plays.
        SelectNewStrategy();
        currentStrategy.onCharacterSwitch();
    }

    public void SelectNewStrategy()
    {
        // The checks run in a fixed order, so a character reporting several modes gets the first
        // match: interactive, then remote, then auto. A character matching none is treated as AI.
        if (GameStateController.Get.currentCharacter.isInteractiveMode())
        {
            currentStrategy = interactiveStrategy;
        }
        else if (GameStateController.Get.currentCharacter.isRemoteMode())
        {
            currentStrategy = remoteStrategy;
        }
        else if (GameStateController.Get.currentCharacter.isAutoMode())
        {
            currentStrategy = autoStrategy;
        }
        else
        {
            currentStrategy = aiStrategy;
        }
    }

    private void onActionFinished()
    {
        currentStrategy.onActionFinished();
    }

    #endregion

    #region actions

    public void onExit()
    {
        GameStateController.Get.gotoMenu();
    }

    private UIAnimatedToogle getMenu()
    {
        // Online games use the online menu panel; all other games use the offline panel.
        if (GameStateController.Get.remoteGame)
        {
            return menuOnlinePanel;
        }
        else
        {
            return menuOffliePanel;
        }
    }

    public void onToggleMenu()
    {
        // UIToggle.current is the NGUI toggle whose change is being handled, so its new value
        // decides whether the menu expands or collapses.
        if (UIToggle.current.value)
        {
            getMenu().expand();
        }
        else
        {
            getMenu().colapse();
        }
    }

    public void onToggleAutoSave()
    {
        GameStateController.Get.autoSaveActive = UIToggle.current.value;
    }

    private void CloseRuleBook()
    {
        ruleBookButton.value = false;
    }

    private void onHandEnableChange()
    {
        // The rule book button is usable only while the player's hand is enabled.
        ruleBookButton.GetComponent<UIButtonDisabler>().isEnabled = HandController.Get.IsEnabled(); ;
    }

    public void onToggleRoolbook()
    {
        // Handles both directions of the rule book toggle using the toggle's new value.
        SetupRuleBook setup = ruleBook.GetComponent<SetupRuleBook>();
        if (UIToggle.current.value)
        {            
            // If the hand is disabled, the book is not opened and the toggle is turned back off.
            if (!HandController.Get.IsEnabled())
            {
                CloseRuleBook();
                return;
            }
            // Lets the book's own menu action close it by turning the toggle off. The handler is
            // removed again on close, so repeated opens do not stack handlers.
            setup.onMenu+= CloseRuleBook;
            setup.Reset();
            // The hand is disabled while the book is open so the game cannot be played behind it.
            HandController.Get.SetEnabled(false, GameStateController.Get);
            ruleBook.expand();
            
        }
        else
        {
            setup.onMenu -= CloseRuleBook;
            // Plain assignment replaces any earlier onFinished handler. The hand is re-enabled
            // only once the collapse animation reports it is no longer expanded.
            ruleBook.onFinished = delegate (bool isExpand) { if(!isExpand) HandController.Get.SetEnabled(true, GameStateController.Get); };
            ruleBook.colapse();
        }


    }

    public void onToggleAudio()
    {
        if (UIToggle.current.value)
        {
            // A checked toggle means mute. Unchecking restores the volume stored under
            // "GeneralVolume", or 1 if nothing is stored.
            AudioListener.volume = 0;
        }
        else
        {
            AudioListener.volume = PlayerPrefs.GetFloat("GeneralVolume", 1);
        }
    }

    #endregion

    #region public methods

    public void showSelectMoveMapInfo()
    {
        currentStrategy.showSelectMoveMapInfo();
    }

    public void showMapInfo(string key, params object[] args)
    {
        // The key is localized and formatted with args by UIMessage before the map-info panel
        // slides in.
        mapInfo.GetComponent<UIMessage>().SetLocalizedMessage(key, args);
        mapInfo.expand();
    }

    public void showPlaceEnemyMapInfo           (int count, Card.Type type, bool separateRegions = false, int current = 0, Region.PlaceMode mode = Region.PlaceMode.ENEMY)
    {
        // When separateRegions is set, enemies go one per region, so the text shows "1x" plus a
        // "CountOf" progress string. For example, count 3 and current 1 give 1x and CountOf
        // formatted with 1 and 3. Otherwise it shows "3x" and an empty fourth slot. Modes other
        // than ENEMY use the remove wording.
        showMapInfo("{0} {1}x {2} [EnemyMarker] {3}",
            DynamicLocalization.instance.Get(mode == Region.PlaceMode.ENEMY ? "MsgSelectRegion" : "MsgSelectRegionRemove"),
            separateRegions ? 1 : count,
            DynamicLocalization.instance.Get(Enemy.getMsgName(type)),
            separateRegions ? String.Format(DynamicLocalization.instance.Get("CountOf"), current, count) : String.Empty
            );
    }

    public void showPlaceBadFateMapInfo         (int count = 1, int current = 0, Region.PlaceMode mode = Region.PlaceMode.FATE)
    {
        // The progress text appears only for more than one marker. For example, count 2 and
        // current 0 format CountOf with 0 and 2, while count 1 leaves it empty.
        showMapInfo("{0} 1x [BadFateMarker] {1}",
            DynamicLocalization.instance.Get(mode==Region.PlaceMode.FATE ? "MsgSelectRegion" : "MsgSelectRegionRemove"),
            count <= 1 ? String.Empty : String.Format(DynamicLocalization.instance.Get("CountOf"), current, count)
            );
    }
    public void hideMapInfo()
    {
        mapInfo.colapse();
    }

    /// <summary>
    /// Returns the HUD to its idle state: panel and menus closed, toggles reset, dice hidden, map
    /// info collapsed and the interactive strategy active again.
    /// </summary>
    public void Hide()
    {
        infoPanel.Reset();
        panel.colapse();
        NGUITools.SetActive(menuOnlinePanel.gameObject, false);
        NGUITools.SetActive(menuOffliePanel.gameObject, false);

        if (menuButton != null) menuButton.value = false;
        // Auto-save is set back to on, matching OnEnable, rather than being turned off like the
        // other toggles.
        if (autoSaveButton != null) autoSaveButton.value = true;
        if (ruleBookButton != null) ruleBookButton.value = false;

        RollDiceController.Get.Hide(true);
        hideMapInfo();
        currentStrategy = interactiveStrategy;
    }

    public void showSelectQuest()
    {
        currentStrategy.showSelectQuest();
    }

    public void showRollDice()
    {
        currentStrategy.showRollDice();
    }

    public void showRollDiceEnd(string msg)
    {
        currentStrategy.showRollDiceEnd(msg);
    }

    public void showReRollDice(string msg, bool isSkip)
    {
        currentStrategy.showReRollDice(msg, isSkip);
    }

    public void showAction(UIAction action = null)
    {
        currentStrategy.showAction(action);
    }

    public void renderDefault()
    {
        // Nothing is rendered while the HUD panel is inactive; the delayed variant also ends up
        // here.
        if (!panel.gameObject.activeSelf) return;
        currentStrategy.renderDefault();
    }

    public void renderDefaultDelayed()
    {
        // Cancelling first keeps at most one pending call, so repeated requests restart the
        // one-second delay instead of queuing renders.
        cancelDefaultDelayed();
        // Invoke looks the method up by name, so renaming renderDefault would silently break this
        // delay and the cancel below.
        this.Invoke("renderDefault", 1.0f);
    }

    public void cancelDefaultDelayed()
    {
        CancelInvoke("renderDefault");
    }

    public void renderEmpty()
    {
        currentStrategy.renderEmpty();
    }

    public void renderSelectCards(string amount, bool isConfirm, Action onClick)
    {
        currentStrategy.renderSelectCards(amount, isConfirm, onClick);
    }

    public void renderEnemyPreview(bool isPlaceing, Action onClick)
    {
        currentStrategy.renderEnemyPreview(isPlaceing, onClick);
    }

    public void renderCardPreview(Action onClick)
    {
        currentStrategy.renderCardPreview(onClick);
    }

    public void renderDrawCards()
    {
        currentStrategy.renderDrawCards();
    }

    public void renderPlaceEnemy(Region.PlaceMode mode)
    {
        currentStrategy.renderPlaceEnemy(mode);
    }

    public void renderFightEnemy()
    {
        currentStrategy.renderFightEnemy();
    }

    public void renderPlaceBadFate(Region.PlaceMode mode)
    {
        currentStrategy.renderPlaceBadFate(mode);
    }

    public void renderBribe()
    {
        currentStrategy.renderBribe();
    }

    public void renderPlace(string msg)
    {
        currentStrategy.renderPlace(msg);
    }

    public void renderPlayObstacles()
    {
        // The public obstacle names map onto the strategy's Enter/ObstaclePhase pair.
        currentStrategy.renderEnterObstaclePhase();
    }

    public void renderObstaclesAction()
    {
        currentStrategy.renderObstaclePhase();
    }

    #endregion 

    #region strategy

    /// <summary>
    /// The set of HUD reactions every player mode must supply. Each instance keeps the HUD
    /// controller that existed when it was constructed.
    /// </summary>
    private abstract class Strategy
    {
        protected HUDController hudController;

        public Strategy()
        {
            // Reads the singleton at construction, which is why Awake assigns instance before
            // creating the strategies.
            hudController = HUDController.Get;
        }
        public abstract void showSelectMoveMapInfo();
        public abstract void onNoMoreActionsInTurn();
        public abstract void onCharacterSwitch();
        public abstract void onActionFinished();
        public abstract void showSelectQuest();
        public abstract void showRollDice();
        public abstract void showRollDiceEnd(string msg);
        public abstract void showReRollDice(string msg, bool isSkip);
        public abstract void showAction(UIAction action = null);
        public abstract void renderDefault();
        public abstract void renderEmpty();
        public abstract void renderSelectCards(string amount, bool isConfirm, Action onClick);
        public abstract void renderEnemyPreview(bool isPlaceing, Action onClick);
        public abstract void renderCardPreview(Action onClick);
        public abstract void renderDrawCards();
        public abstract void renderPlaceEnemy(Region.PlaceMode mode);
        public abstract void renderFightEnemy();
        public abstract void renderPlaceBadFate(Region.PlaceMode mode);
        public abstract void renderPlace(string msg);
        public abstract void renderBribe();
        public abstract void renderEnterObstaclePhase();
        public abstract void renderObstaclePhase();
        
    }

    /// <summary>
    /// For characters the local player does not control, every event and render request is
    /// funnelled into one status message from handleDefaultInfo. Only the map-info prompt for moves
    /// is left to each subclass.
    /// </summary>
    private abstract class PasiveStrategy : Strategy
    {
        public PasiveStrategy() { }
        protected abstract void handleDefaultInfo();

        public override void onNoMoreActionsInTurn()
        {
            handleDefaultInfo();
        }

        public override void onCharacterSwitch()
        {

            handleDefaultInfo();
        }

        public override void onActionFinished()
        {
            handleDefaultInfo();
        }

        public override void showSelectQuest()
        {
            handleDefaultInfo();
        }

        public override void showRollDice()
        {
            handleDefaultInfo();
        }

        public override void showRollDiceEnd(string msg)
        {
            handleDefaultInfo();
        }

        public override void showReRollDice(string msg, bool isSkip)
        {
            handleDefaultInfo();
        }

        public override void showAction(UIAction action = null)
        {
            handleDefaultInfo();
        }

        public override void renderDefault()
        {
            handleDefaultInfo();
        }

        public override void renderEmpty()
        {
            handleDefaultInfo();
        }

        public override void renderSelectCards(string amount, bool isConfirm, Action onClick)
        {
            handleDefaultInfo();
        }

        public override void renderEnemyPreview(bool isPlaceing, Action onClick)
        {
            handleDefaultInfo();
        }

        public override void renderCardPreview(Action onClick)
        {
            handleDefaultInfo();
        }

        public override void renderDrawCards()
        {
            handleDefaultInfo();
        }

        public override void renderPlaceEnemy(Region.PlaceMode mode)
        {
            handleDefaultInfo();
        }

        public override void renderFightEnemy()
        {
            handleDefaultInfo();
        }

        public override void renderPlaceBadFate(Region.PlaceMode mode)
        {
            handleDefaultInfo();
        }

        public override void renderPlace(string msg)
        {
            handleDefaultInfo();
        }

        public override void renderBribe()
        {
            handleDefaultInfo();
        }

        public override void renderEnterObstaclePhase()
        {
            handleDefaultInfo();
        }

        public override void renderObstaclePhase()
        {
            handleDefaultInfo();
        }
    }

    private class RemoteStrategy : PasiveStrategy
    {
        public RemoteStrategy() : base() { }

        protected override void handleDefaultInfo()
        {
            // Shows which remote player is currently playing.
            hudController.infoPanel.ShowActionMessage("MsgNowPlays", GameStateController.Get.currentCharacter.remoteName);
        }

        public override void showSelectMoveMapInfo() { }
    }

    private class AutoStrategy : PasiveStrategy
    {
        public AutoStrategy() : base() { }

        protected override void handleDefaultInfo()
        {
            hudController.infoPanel.ShowActionMessage("MsgAutoPlay");
        }

        /// <summary>
        /// Auto play shows no move prompt on the map.
        /// </summary>
        public override void showSelectMoveMapInfo() { }
    }

    private class AIStrategy : PasiveStrategy
    {
        /// <summary>
        /// The pending delayed AI command, if any, so a newer request can cancel it.
        /// </summary>
        Coroutine current;

        public AIStrategy() : base() { }

        public override void onNoMoreActionsInTurn()
        {
            // Stopping the earlier coroutine ensures only one AI command is submitted per
            // no-actions event, even if the event fires again within the second.
            if (current != null) hudController.StopCoroutine(current);
            current = hudController.StartCoroutine(onNoMoreActionsInTurnExecute());
        }

        IEnumerator onNoMoreActionsInTurnExecute()
        {
            // The one-second pause happens before the AI is asked for its command; the command is
            // then dispatched and the handle cleared.
            yield return new WaitForSeconds(1);
            var ai = GameStateController.Get.currentCharacter.getAI();
            CommandDispatcher.Get.SubmitCommand(ai.getCommandOnNoMoreActionsInTurn());
            current = null;
        }

        public override void onCharacterSwitch()
        {
            // Unlike the base behaviour, a switch updates the turn label first. renderEmpty then
            // routes back through currentStrategy, already this AI strategy, and shows the "now
            // plays" message.
            hudController.RenderTurn();
            hudController.renderEmpty();
        }

        /// <summary>
        /// Finished AI actions do not refresh the HUD; the next command comes from
        /// onNoMoreActionsInTurn.
        /// </summary>
        public override void onActionFinished()
        {
            // nothing here =)
        }

        protected override void handleDefaultInfo()
        {
            hudController.infoPanel.ShowActionMessage("MsgNowPlays", DynamicLocalization.instance.Get("MsgAIPlayer"));
        }

        public override void showSelectMoveMapInfo()
        {
            // While the AI chooses a move, the map shows a "thinking" notice instead of a move
            // prompt.
            hudController.showMapInfo("MsgPlayerThinksWhereToMove", DynamicLocalization.instance.Get("MsgAIPlayer"));
        }
    }

    /// <summary>
    /// Drives the turn for the local player: shows prompts and buttons whose callbacks advance the
    /// game state.
    /// </summary>
    private class InteractiveStrategy : Strategy
    {
        public InteractiveStrategy() : base() { }

        public override void onNoMoreActionsInTurn()
        {
            // Running out of actions and finishing an action both rerun renderDefault to decide
            // the next prompt.
            renderDefault();
        }

        public override void onCharacterSwitch()
        {
            hudController.RenderTurn();
            renderEmpty();
        }

        public override void onActionFinished()
        {
            renderDefault();
        }

        #region render actions

        private void renderEndTurn()
        {
            // All hand actions are disabled, so ending the turn is the only choice left. The
            // button ends the turn and then clears the panel.
            HandController.Get.disableAllActions();
            hudController.infoPanel.ShowButtonMessage("MsgEndOfThisTurn", "EndTurn", () => {
                GameStateController.Get.endCurrentTurn();
                renderEmpty();
            });
        }

        
        public override void showSelectMoveMapInfo()
        {
            hudController.showMapInfo("MsgSelectMove");
        }

        public override void showSelectQuest()
        {
            hudController.infoPanel.ShowActionMessage("MsgSelectQuest");
        }

        public override void showRollDice()
        {
            hudController.infoPanel.ShowActionMessage("[DiceRoll] {0}", DynamicLocalization.instance.Get("MsgRollDice").ToUpper());
        }

        public override void showRollDiceEnd(string msg)
        {
        
            // The button first hides the inventory; only after that finishes are the dice hidden
            // and the message cleared.
            hudController.infoPanel.ShowActionButtonMessage(msg, "MsgRollEndButtonLabels", delegate () {
                HandController.Get.inventory.Hide(delegate () {                    
                    RollDiceController.Get.Hide();
                    renderEmpty();
                
                });
            });
        }
        public override void showReRollDice(string msg, bool isSkip)
        {
            // The button label depends on isSkip, and the same flag is passed to the reroll, so
            // one button can either skip or reroll.
            hudController.infoPanel.ShowActionButtonMessage(msg, isSkip ? "MsgSkip" : "MsgReRollButtonLabels", delegate () {
                RollDiceController.Get.ExecuteReroll(isSkip);
            });
        }

        public override void showAction(UIAction action = null)
        {
            // Falls back to the hand's current action; if that is also null, nothing is shown.
            if (action == null) action = HandController.Get.currentAction;
            if (action != null)
            {                
                hudController.infoPanel.ShowActionMessage("{0} {1}", action.GetIconKey(), DynamicLocalization.instance.Get(action.GetLabelKey()).ToUpper());
            }
        }

        /// <summary>
        /// Picks the message for the current state in priority order: viewing another character's
        /// sheet, obstacle phase in progress, an action awaiting use, hand disabled, and finally
        /// the normal turn status.
        /// </summary>
        public override void renderDefault()
        {
            // The hand is showing a character other than the one whose turn it is, so only a back
            // button is offered.
            if (GameStateController.Get.currentCharacter != HandController.Get.currentCharacter)
            {
                Character activeCharacter = HandController.Get.currentCharacter;
                hudController.infoPanel.ShowActionButtonMessage("MsgViewingSheet", "MsgBack",
                    delegate
                    {
                        // Going back turns the rule book off and hides the character info. After
                        // the inventory is hidden, it re-enables the hand and switches it to the
                        // current character.
                        hudController.ruleBookButton.GetComponent<UIToggle>().value = false;
                        HandController.Get.HideCharacterInto();
                        HandController.Get.inventory.Hide(delegate() {
                            HandController.Get.SetEnabled(true, GameStateController.Get, true);
                            HandController.Get.switchCharcter(GameStateController.Get.currentCharacter, null);
                            });
                    }, !string.IsNullOrEmpty(activeCharacter.remoteName) ? activeCharacter.remoteName : activeCharacter.avatarNameShort);
            }
            else if (GameStateController.Get.currentCharacter.obsticlePhase == Character.ObsticlePhase.INPROGESS)
            {
                renderObstaclePhase();
            }
            else if (HandController.Get.IsActionMode())
            {
                // The action label is shown only while the dice are idle, so an ongoing roll keeps
                // its own message.
                if (DiceController.Get.IsRollDiceMode(DiceController.Mode.IDLE)) showAction(); 
            }
            else if (!HandController.Get.IsEnabled())
            {
                // noting here =)            
            }
            else
            {
                hudController.hideMapInfo();
                // With no actions left, or none of them active, the turn either ends (obstacle
                // phase DONE) or moves into the obstacle phase first.
                if (GameStateController.Get.actionsInThisTurn <= 0 || !GameStateController.Get.currentCharacter.characterActions.isAnyActionActive())
                {
                    if (GameStateController.Get.currentCharacter.obsticlePhase == Character.ObsticlePhase.DONE)
                    {
                        renderEndTurn();
                    }
                    else
                    {
                        renderEnterObstaclePhase();
                    }

                }
                else if (GameStateController.Get.currentCharacter.characterActions.isOnlyHealActive())
                {
                    hudController.infoPanel.ShowImportantMessage("MsgNeedToHeal");
                }
                else
                {
                    hudController.infoPanel.ShowMessage("MsgActionsInThisTurn", GameStateController.Get.actionsInThisTurn);
                }
            }

        }

        public override void renderEmpty()
        {
            // An action in progress keeps its label; otherwise the message is cleared by passing
            // null.
            if (HandController.Get.IsActionMode() && HandController.Get.currentAction != null)
            {
                showAction();
            }
            else
            {
                hudController.infoPanel.ShowMessage(null);
            }
        }

        public override void renderSelectCards(string amount, bool isConfirm, Action onClick)
        {
            // The click handler is passed only in confirm mode; while selecting, the message has
            // no callback.
            hudController.infoPanel.ShowSelectorMessage(isConfirm ? "MsgConfirmSelection" : "MsgSelectCards", isConfirm ? onClick : null, amount);
        }

        public override void renderEnemyPreview(bool isPlaceing, Action onClick)
        {
            hudController.infoPanel.ShowButtonMessage(
                isPlaceing ? "MsgEnemyPreviewDuringPlaceing" : "MsgEnemyPreview",
                isPlaceing ? "MsgNext" : "MsgExit", onClick);
        }

        public override void renderCardPreview(Action onClick)
        {
            hudController.infoPanel.ShowButtonMessage("MsgPreviewCard", "MsgNext", onClick);
        }

        public override void renderDrawCards()
        {
            hudController.infoPanel.ShowImportantMessage("MsgDrawCard");
        }

        public override void renderPlaceEnemy(Region.PlaceMode mode)
        {
            hudController.infoPanel.ShowActionMessage(mode == Region.PlaceMode.ENEMY ? "MsgPlaceEnemy" : "MsgRemoveEnemy");
        }

        public override void renderFightEnemy()
        {
            hudController.infoPanel.ShowActionMessage("MsgFightEnemy");
        }

        public override void renderPlaceBadFate(Region.PlaceMode mode)
        {
            hudController.infoPanel.ShowActionMessage(mode == Region.PlaceMode.FATE ? "MsgPlaceBadFate" : "MsgRemoveBadFate");
        }

        public override void renderPlace(string msg)
        {
            hudController.infoPanel.ShowActionMessage(msg);
        }

        public override void renderBribe()
        {
            hudController.infoPanel.ShowMessage("MsgBribe");
        }

        public override void renderEnterObstaclePhase()
        {
            // Marks the phase READY and submits the BeforeObstaclesResolve trigger as soon as the
            // prompt appears, before the player presses anything.
            HandController.Get.disableAllActions();
            GameStateController.Get.currentCharacter.obsticlePhase = Character.ObsticlePhase.READY;
            CommandDispatcher.Get.SubmitCommand(new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.BeforeObstaclesResolve));
            hudController.infoPanel.ShowButtonMessage("MsgEnterObstaclePhase", "MsgEnterObstaclePhaseButtonLabel", delegate () {
                // The button hides the inventory and switches the hand away from the character.
                // Only then does it mark the phase INPROGESS, so later renderDefault calls show
                // the obstacle message, and dispatch the obstacle command.
                HandController.Get.inventory.Hide(delegate () {
                    HandController.Get.switchCharcter(null, delegate () {
                        GameStateController.Get.currentCharacter.obsticlePhase = Character.ObsticlePhase.INPROGESS;
                        renderObstaclePhase();
                        CommandDispatcher.Get.SubmitCommand(new ObsticlePhaseCommand(null));
                    });
                });
            });
        }

        public override void renderObstaclePhase()
        {
            hudController.infoPanel.ShowActionMessage("MsgObstaclePhase");
        }

        #endregion
    }
    #endregion
}
