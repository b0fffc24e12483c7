/*
 * Matches the stored flag against the current character's isDelayed state, read fresh on each
 * evaluation.
 */
using Logic;

[SerializeAll]
class DelayedCondition : CurrentCharacterCondition
{
	private bool condition;

    public DelayedCondition() { }

    public DelayedCondition(bool condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
		return condition == GameStateController.Get.currentCharacter.isDelayed;
	}
}
