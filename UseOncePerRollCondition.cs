/*
 * Compares the stored flag with the negated roll-use validation for the card in play, asking the
 * AI for a non-auto AI character and the roll dice controller otherwise.
 */
using Logic;

[SerializeAll]
class UseOncePerRollCondition : CurrentCharacterCondition
{
	private bool condition;

    public UseOncePerRollCondition() { }

    public UseOncePerRollCondition(bool condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
        // The card comes from the dispatcher, or from the played task when the dispatcher holds
        // none.
        Card card = GameStateController.Get.currentCharacter.cardDispatcher.currentCard;
        if (card == null)
        {
            card = GameStateController.Get.currentlyPlayedTask.CurrentCard();
        }

        if (GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
        {
            return condition == !GameStateController.Get.currentCharacter.getAI().ValidateRollUse(card);
        }

		return condition == !RollDiceController.Get.ValidateRollUse(card);
	}
}
