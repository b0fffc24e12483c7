/// <summary>
/// Passes when the game has at least the stored number of characters, counting every character
/// GetAllCharacters returns.
/// </summary>
[SerializeAll]
class PlayerAmountCondition : CurrentCharacterCondition
{
	private int condition;

    public PlayerAmountCondition() { }

    public PlayerAmountCondition(int condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
		return condition <= GameStateController.Get.GetAllCharacters().Count;
	}
}
