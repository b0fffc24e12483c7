/*
 * Places bad fate tokens on the current character's action slots. They go either on one tagged
 * action or on slots chosen by the player, the AI or automatic assignment. executeInternal builds
 * the chain back to front, and executeNext wraps the result with the in-progress flag, an optional
 * notification and the activity and achievement report. As an IPlaceable it gives the hand placing
 * code the amount, the target action and the progress message.
 */
using System.Collections;
using System.Collections.Generic;


class PlaceBadFateOnActionCommand : ModedCommand , IPlaceable {
    int amount;
    Hashtable variableAmount;
    bool ifAble;
    UIAction.ActionTag actionTag;

    public PlaceBadFateOnActionCommand(int amount, Command next = null, UIAction.ActionTag actionTag = UIAction.ActionTag.Unknown, bool ifAble = false, Hashtable variableAmount = null) {
        this.amount = amount;
        this.next = next;
        this.variableAmount = variableAmount;
        this.ifAble = ifAble;
        this.actionTag = actionTag;
    }

    /// <summary>
    /// The wrapper runs in this order: set isPlaceInProgress, show the received notification to an
    /// interactive character, then clear the flag, submit the activity and count the achievement.
    /// </summary>
    private Command executeNext()
    {
        next = new DelegateCommand(new System.Action(() => {
            HandController.Get.isPlaceInProgress = false;
            ActivityController.Get.SubmitAndBrodcast("Activity-Fate-Foul", "ActivityPlacedFoulFateOnCharacterSheet", false, amount); 
            if (GameStateController.Get.currentCharacter.isInteractiveMode())
                AchievementManager.Get.AddValue(AllGamesCounter.PlacedFoulFate, 1);
        }), next);

        if (GameStateController.Get.currentCharacter.isInteractiveMode()){
            next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgReceived(HandPlaceType.BadFate, amount, getAction()), next);
        }
        next = new DelegateCommand(new System.Action(() => {
            HandController.Get.isPlaceInProgress = true;
        }), next);
        return next;
    }

    public int getAmount() {
        return amount;
    }

    public UIAction getAction() {
        return ActionsTools.GetUIActionByTag(actionTag);
    }

    /// <summary>
    /// Reports which placement step is in progress. With amount 3 and placeLeft 1 the message shows
    /// step 2, and with no placeLeft it shows step 1.
    /// </summary>
    public NotificationSystem.Message getPlaceMessage(int placeLeft = -1) {

        int i = 1;
        if( placeLeft >= 0 )  i = amount - placeLeft;

        return NotificationSystem.MessageFactory.createMsgPlace(HandPlaceType.BadFate, amount, i);
    }

    Command executeInternal(bool isInteractive) {

        // A variable amount replaces the fixed one, and a result of 0 returns next with nothing
        // placed.
        if (variableAmount != null) {
            amount = ResourceSet.getAmount(variableAmount);
        }

        if (amount == 0) {
            return next;
        }

        CharacterActions actions = GameStateController.Get.currentCharacter.characterActions;

        next = new DelegateCommand(new System.Action(() => {
            HUDController.Get.renderEmpty();
        }), next);

        // A tag of 0 means no specific action; any other tag targets that action only.
        int at = (int)actionTag;
        if (at != 0) {
            bool isBad = actions.isBadFate(actionTag);
            // If the slot already holds bad fate, a penalty follows unless ifAble is set. With
            // ifAble set nothing is placed and executeNext is skipped.
            if (isBad && !ifAble) {
                next = new PlacePenaltyCommand(HandPlaceType.BadFate, this, next, -2);
            } else if (!isBad) {
                next = new DelegateCommand(new System.Action(() =>
                {
                    actions.placeBadFate(actionTag);                    
                    HandController.Get.disableAllActions();
                }), next);
                if (ifAble) {
                    next = executeNext();
                }
            }
            
        } else { 
            
            // When the free slots are at most the amount, for example 2 free slots for 3 tokens,
            // the slots are filled automatically, and amount is passed by ref so the call can
            // change it. Without ifAble a penalty command is added; it is wrapped first, so it
            // runs after the assignment and receives this command.
            if (actions.getBadFateFreeSlotsNumber() <= amount) {

                if (!ifAble) {
                    next = new PlacePenaltyCommand(HandPlaceType.BadFate, this, next, -2);
                }
                next = new DelegateCommand(new System.Action(() => {

                    actions.autoAssignBadFate(ref amount);
                    HandController.Get.disableAllActions();
                }), next);
            } else { 

                // The callback holds the chain until the hand reports that placing has finished.
                PlacingCallBackCommand callBack = new PlacingCallBackCommand(next);
                HandController.Get.onPlacingActionFinished += callBack.OnDone;
                next = callBack;

                if (isInteractive) {
                    next = new DelegateCommand(new System.Action(() => {
                        HandController.Get.enterPlaceBadFate(this);
                    }), next);
                } else { 

                    // Passive play enters placing mode at once and uses the actions the AI picked,
                    // stopping as soon as the hand leaves placing mode.
                    HandController.Get.enterPlaceBadFate(this);
                    CharacterAI AIController = GameStateController.Get.currentCharacter.getAI();
                    List<UIAction> toPlace = AIController.placeBadFateAction(amount);

                    foreach (UIAction action in toPlace) {
                        if (HandController.Get.IsNonePlacingMode()) {
                            break;
                        }
                        action.makeUse(UIAction.InUseMode.Passive);
                    }
                }
            }
        }

        // executeNext is added here unless ifAble is set together with a tag; in that case it was
        // added above, and only when the slot was free.
        if (!ifAble || (int)actionTag == 0) {
            next = executeNext(); 
        }

        return next;

    }

    public override Command executeInteractive() {
        return executeInternal(true);
    }

    public override Command executePassive() {
        
        return executeInternal(false);
    }

    public static Command create(Hashtable json, Command success, Command fail) {

        Hashtable parameters = (Hashtable) json["params"];
        UIAction.ActionTag actionTag = UIAction.ActionTag.Unknown;
        int amount = 0;
        bool ifAble = false;
        if (parameters["amount"] != null) {
            // A given actionTag forces amount to 1, and a variable_amount key passes the whole
            // params table on to ResourceSet.getAmount.
            amount = (int)parameters["amount"];
        }
        if (parameters["actionTag"] != null)
        {
            actionTag = EnumUtils.Parse<UIAction.ActionTag>((string)parameters["actionTag"]).Value;
            amount = 1;
        }

        if (parameters["ifAble"] != null) {
            ifAble = (bool)parameters["ifAble"];
        }

        return new HideCardViewCommand(new PlaceBadFateOnActionCommand(amount, success, actionTag, ifAble, ((parameters["variable_amount"] != null) ? parameters : null)));
    }
}
