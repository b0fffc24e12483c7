/// <summary>
/// Replays a discard for the current character. The card is unbound from that character, killed in
/// the deck with the given id, and its type is stored as the last discarded type.
/// </summary>
[SerializeAll]
public class KillCardRemoteMessage : BasicRemoteMessage {

    public string cardId;
    public string deckId;

    public KillCardRemoteMessage() {
    }

    public KillCardRemoteMessage(Card card, UIDeck deck) {
        cardId = card.id;
        deckId = deck.id;
    }

    public override void Execute() {
        GameStateController game = GameStateController.Get;
        Card card = game.FindCardById(cardId);
        game.currentCharacter.UnBindCard(card);
        game.GetDeck(deckId).KillCard(card, false);
        game.currentCharacter.lastDiscardedCardType = card.type;
        // A good fate card discarded by any character other than DANDELION has its id pushed onto
        // a stack kept by the game.
        if (card.type == Card.Type.FateGood && game.currentCharacter.characterType != Character.Type.DANDELION) {
            game.discardedGoodFateCardsByNotDadnelion.Push(card.id);
        }
    }
}
