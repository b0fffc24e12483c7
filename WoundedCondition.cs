/// <summary>
/// Compares the stored flag with the current character's anyActionToHeal result, evaluated afresh
/// on each call.
/// </summary>
[SerializeAll]
class WoundedCondition : CurrentCharacterCondition
{
	private bool condition;

    public WoundedCondition() { }

    public WoundedCondition(bool condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
		return condition == GameStateController.Get.currentCharacter.characterActions.anyActionToHeal();
	}
}
