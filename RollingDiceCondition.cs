/*
 * Compares the stored flag with DiceController.Get.isRolling at the moment of evaluation.
 */
using Logic;

[SerializeAll]
class RollingDiceCondition : CurrentCharacterCondition
{
	private bool condition;

    public RollingDiceCondition() { }

    public RollingDiceCondition(bool condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
		return condition == DiceController.Get.isRolling;
	}
}
