/// <summary>
/// Passes when the card in play, taken from the dispatcher or else the played task, holds at least
/// the stored charge.
/// </summary>
[SerializeAll]
class ChargeAmountCondition : CurrentCharacterCondition
{
	private int condition;

    public ChargeAmountCondition() { }

    public ChargeAmountCondition(int condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
        Card card = GameStateController.Get.currentCharacter.cardDispatcher.currentCard;
        if (card == null)
        {
            card = GameStateController.Get.currentlyPlayedTask.CurrentCard();
        }

        // A missing card counts as charge 0, so only thresholds of 0 or below then pass.
        return condition <= (card == null ? 0 : card.ChargeValue);
	}
}
