/// <summary>
/// Finishes on the card view's next hide, then unsubscribes from that event.
/// </summary>
internal class CardCallbackCommand : CallbackCommand {

    public CardCallbackCommand(Command next = null) {
        this.next = next;
    }

    public void OnDone() {
        CardViewController.Get.onHide -= OnDone;
        this.isDone = true;
    }
}
