/// <summary>
/// Compares the stored flag with whether the hand's inventory reports any chargeable cards, so
/// false requires an inventory with none.
/// </summary>
[SerializeAll]
class ChargeableInventoryCardCondition : CurrentCharacterCondition
{
    private bool condition;

    public ChargeableInventoryCardCondition() { }

    public ChargeableInventoryCardCondition(bool condition)
    {
        this.condition = condition;
    }

    public override bool evaluate()
    {
        return condition == HandController.Get.inventory.hasChargeableCards();
        
    }
}
