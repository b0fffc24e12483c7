/// <summary>
/// Compares the stored flag with the last roll's success, read from the AI's isWin when an AI
/// character is not in auto mode and from the roll dice controller otherwise.
/// </summary>
[SerializeAll]
class RollResultSuccessCondition : CurrentCharacterCondition
{
	private bool condition;

    public RollResultSuccessCondition() { }

    public RollResultSuccessCondition(bool condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
        if (GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
        {
            return condition == GameStateController.Get.currentCharacter.getAI().isWin;
        }

		return condition == RollDiceController.Get.isSuccess;
	}
}
