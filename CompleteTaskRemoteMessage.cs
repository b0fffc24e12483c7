/// <summary>
/// Marks the card with the sent id as DONE on the receiving machine; only its state changes.
/// </summary>
[SerializeAll]
public class CompleteTaskRemoteMessage : BasicRemoteMessage {

    public string cardId;

    public CompleteTaskRemoteMessage() {
    }

    public CompleteTaskRemoteMessage(Card card) {
        cardId = card.id;
    }

    public override void Execute() {
        GameStateController.Get.FindCardById(cardId).state = TaskPanert.State.DONE;
    }
}
