/// <summary>
/// True when the stored flag equals the isFate flag of the region containing the current
/// character's location.
/// </summary>
[SerializeAll]
class CurrentRegionBadFateCondition : CurrentCharacterCondition
{
    private bool condition;

    public CurrentRegionBadFateCondition() { }

    public CurrentRegionBadFateCondition(bool condition)
    {
        this.condition = condition;
    }

    public override bool evaluate()
    {
        return condition == GameStateController.Get.currentCharacter.location.region.isFate;
    }
}
