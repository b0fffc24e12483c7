/// <summary>
/// Sends the id of a card to unbind. The receiver finds the card by id and unbinds it from the
/// hand's inventory.
/// </summary>
[SerializeAll]
public class InventoryUnbindCardRemoteMessage : BasicRemoteMessage {

    public string cardId;

    public InventoryUnbindCardRemoteMessage() {
    }

    public InventoryUnbindCardRemoteMessage(Card card) {
        cardId = card.id;
    }

    public override void Execute() {
        HandController.Get.inventory.UnBindCard(GameStateController.Get.FindCardById(cardId));
    }
}
