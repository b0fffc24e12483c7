/// <summary>
/// Finishes a player action: marks the action switch used unless consumption is skipped, reports
/// the finish to the game state and syncs the current character to remote peers. The returned chain
/// runs ActionEnd triggers first. It then leaves action mode and, for an AI with actions left this
/// turn, submits the AI's next action, before reaching the original next.
/// </summary>
internal class ActionEndCommand : CallbackCommand {

    private UIAction actionSwitch;

    public ActionEndCommand(UIAction actionSwitch, Command next = null) {
        this.next = next;
        this.actionSwitch = actionSwitch;
    }

    public override Command execute() {
        if (!HandController.Get.skipConsumeAction)
        {
            this.actionSwitch.completedInUse();
        }

        GameStateController.Get.actionFinished();

        RemoteController.Get.BroadcastMessage(new CharacterStateSyncRemoteMessage(GameStateController.Get.currentCharacter));
        next = new DelegateCommand(() => {
            HandController.Get.SetActionMode(false, true);
            HandController.Get.isActionSubmit = false;
            if (!HandController.Get.skipConsumeAction && GameStateController.Get.actionsInThisTurn > 0 && GameStateController.Get.currentCharacter.isAIMode()) {
                CharacterAI ai = GameStateController.Get.currentCharacter.getAI();
                CommandDispatcher.Get.SubmitCommand(ai.getNextActionCommand());
            }
        }, next);
        next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.ActionEnd, next);
        return next;
    }

}
