/// <summary>
/// Opens the quest pile and waits for the card view to hide before continuing. If the pile is
/// already open, the original next is returned. If the hand is disabled, showing the quest waits
/// for the hand's next enable change.
/// </summary>
internal class ShowQuestCommand : Command {

    public ShowQuestCommand(Command next = null) {
        this.next = next;
    }

    public override Command execute() {
        ShowQuestCallbackCommand showQuest = new ShowQuestCallbackCommand(next);

        CardViewController.Get.onHide += showQuest.OnDone;

        if (!HandController.Get.inventory.Quest.isOpen) {
            next = showQuest;
            if (!HandController.Get.IsEnabled()) {
                DelegateCallbackCommand delegateCallback = null;
					// Declared first so that the lambda can unsubscribe the very command that runs
					// it.
					delegateCallback = new DelegateCallbackCommand(() => {
						HandController.Get.onEnableChange -= delegateCallback.OnDone;
						HandController.Get.ShowQuest();
					}, next);
					HandController.Get.onEnableChange += delegateCallback.OnDone;
                next = delegateCallback
;
            } else {
                HandController.Get.ShowQuest();
            }
        }

        return next;
    }


}
