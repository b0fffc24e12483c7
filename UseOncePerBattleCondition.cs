/*
 * With a true flag, passes if the character is in battle and the card in play fails battle-use
 * validation, asked of the AI for non-auto AI characters and of the roll dice controller
 * otherwise.
 */
using Logic;

[SerializeAll]
class UseOncePerBattleCondition : CurrentCharacterCondition
{
	private bool condition;

    public UseOncePerBattleCondition() { }

    public UseOncePerBattleCondition(bool condition)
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

		// Outside battle the compared value is false, so a true flag never passes there.
		bool isInBattle = GameStateController.Get.currentCharacter.isInBattle;
        if (GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
        {
            return condition == (isInBattle && !GameStateController.Get.currentCharacter.getAI().ValidateBattleUse(card));
        }

		return condition == (isInBattle && !RollDiceController.Get.ValidateBattleUse(card));
	}
}
