/// <summary>
/// Compares the stored flag with whether a roll result is present: the AI's hasRollResult for AI
/// characters outside auto mode, otherwise whether the roll dice controller is open.
/// </summary>
[SerializeAll]
class RollResultCondition : CurrentCharacterCondition
{
	private bool condition;

    public RollResultCondition() { }

    public RollResultCondition(bool condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
	    if (GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
	    {
	        return condition == GameStateController.Get.currentCharacter.getAI().hasRollResult;
	    }

		return condition == RollDiceController.Get.isOpen;
	}
}
