/// <summary>
/// Sends a card id and a character type. On arrival both are looked up, and the card is bound to
/// that character through BindCard.
/// </summary>
[SerializeAll]
public class KillCardInventoryRemoteMessage : BasicRemoteMessage {

    public string cardId;
    public Character.Type characterType;

    public KillCardInventoryRemoteMessage() {
    }

    public KillCardInventoryRemoteMessage(Card card, Character character) {
        cardId = card.id;
        characterType = character.characterType;
    }

    public override void Execute() {
        GameStateController.Get.GetCharacterByType(characterType).BindCard(GameStateController.Get.FindCardById(cardId));
    }
}
