/// <summary>
/// Completes on the card view's next hide, then unsubscribes from it.
/// </summary>
internal class ShowQuestCallbackCommand : CallbackCommand {

    public ShowQuestCallbackCommand(Command next = null) {
        this.next = next;
    }

    public void OnDone() {
        CardViewController.Get.onHide -= OnDone;
        this.isDone = true;
    }

}
