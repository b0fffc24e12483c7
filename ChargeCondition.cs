/// <summary>
/// Compares the stored flag with whether the card in play, taken from the dispatcher or else the
/// played task, has any charge; a missing card counts as uncharged.
/// </summary>
[SerializeAll]
class ChargeCondition : CurrentCharacterCondition
{
	private bool condition;

    public ChargeCondition() { }

    public ChargeCondition(bool condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
        Card card = GameStateController.Get.currentCharacter.cardDispatcher.currentCard;

        if (card == null) // try another way
        {
            card = GameStateController.Get.currentlyPlayedTask.CurrentCard();
        }

        return condition == (card != null && card.ChargeValue > 0);
    }
}
