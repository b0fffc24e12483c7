/// <summary>
/// Compares the stored flag with a re-roll state taken from the character's AI when it is
/// AI-controlled but not in auto mode, and otherwise from the roll result panel.
/// </summary>
[SerializeAll]
class ReRollCondition : CurrentCharacterCondition
{
	private bool condition;

    public ReRollCondition() { }

    public ReRollCondition(bool condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
        if (GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
        {
            return condition == GameStateController.Get.currentCharacter.getAI().isReRoll;
        }

		return condition == RollDiceController.Get.resultPanel.isReRoll;
	}
}
