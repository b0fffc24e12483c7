/// <summary>
/// Plays a task. Ordinary cards are first instantiated in the current character's deck and shown.
/// The chain then waits on an ExecuteTaskCallbackCommand, which inserts the card's use command when
/// the player selects the card or, passively, when the card view hides. Quests, side quests and
/// shadow runs skip the display and chain the use command directly.
/// </summary>
internal class ExecuteTaskCommand : ModedCommand {

    private TaskPanert taskParent;
    private bool isShadow;


    public ExecuteTaskCommand(TaskPanert taskParent, Command next = null, bool isShadow = false) {
        this.next = next;
        this.taskParent = taskParent;
        this.isShadow = isShadow;
    }

    private Command executeInternal(bool isInteractive) {
        
        if (!(taskParent is SideQuest) && !(taskParent is Quest) && !isShadow) {
            Card card = taskParent.getParentCard();

            UIDeck deck = GameStateController.Get.currentCharacter.GetDeck(card);
            deck.InstantiateCard(card);

            ExecuteTaskCallbackCommand command = new ExecuteTaskCallbackCommand(card, next);
            if (isInteractive) {
                card.view.onCardSelected = (UICardBase c) => {
                    command.OnDone();
                    return true;
                };
            } else {
                CardViewController.Get.onHide += command.OnDone;
            }

            next = command;
            HUDController.Get.cancelDefaultDelayed();
            HUDController.Get.renderDrawCards();
            // Interactive hands show non-event cards with the Show action; event cards and
            // non-interactive hands open them instead.
            CardViewController.Get.Show(card, HandController.Get.isInteractiveMode() && !card.isEvent() ? UICardBase.Action.Show : UICardBase.Action.Open, UICardBase.Position.Any, isInteractive ? UICardBase.State.SELECT_SIMPLE : UICardBase.State.VIEW_AUTO);
            
            // The card is unbound from the inventory, which is then disabled.
            HandController.Get.inventory.UnBindCard(taskParent.getParentCard(), false);
            HandController.Get.inventory.SetEnable(false, true);
        
        } else {
            next = taskParent.createUseCommand(next);
        }
        
        return next;
    }

    public override Command executeInteractive() {
        return executeInternal(true);
    }

    public override Command executePassive() {
        return executeInternal(false);
    }

}
