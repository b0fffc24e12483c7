/// <summary>
/// Compares the stored flag with the character actions' anyActionToHealSevere result for the
/// current character.
/// </summary>
[SerializeAll]
class SevereWoundedCondition : CurrentCharacterCondition
{
	private bool condition;

    public SevereWoundedCondition() { }

    public SevereWoundedCondition(bool condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
        return condition == GameStateController.Get.currentCharacter.characterActions.anyActionToHealSevere();
	}
}
