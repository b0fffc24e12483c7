/*
 * Compares the stored flag with the negation of the character's ValidateCardUseInTurn for the card
 * in play, taken from the dispatcher or else the currently played task.
 */
using Logic;

[SerializeAll]
class UseOncePerTurnCondition : CurrentCharacterCondition
{
	private bool condition;

    public UseOncePerTurnCondition () {}

    public UseOncePerTurnCondition(bool condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
        Card card = GameStateController.Get.currentCharacter.cardDispatcher.currentCard;
        if (card == null)
        {
            card = GameStateController.Get.currentlyPlayedTask.CurrentCard();
        }
		return condition ==
			!GameStateController.Get.currentCharacter.ValidateCardUseInTurn(card);
	}
}
