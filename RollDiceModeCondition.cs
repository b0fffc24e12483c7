/*
 * Treats the character as rolling when the dice controller is not IDLE or a battle is running,
 * then compares that with the stored flag.
 */
using Logic;

[SerializeAll]
class RollDiceModeCondition : CurrentCharacterCondition
{
	private bool condition;

    public RollDiceModeCondition() { }

    public RollDiceModeCondition(bool condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
		return condition ==
			   (!DiceController.Get.IsRollDiceMode(DiceController.Mode.IDLE) || GameStateController.Get.currentCharacter.isInBattle);
	}
}
