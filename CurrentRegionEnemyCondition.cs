/// <summary>
/// True when the stored flag equals the areEnemies flag of the current character's region, read
/// through its location.
/// </summary>
[SerializeAll]
class CurrentRegionEnemyCondition : CurrentCharacterCondition
{
    private bool condition;

    public CurrentRegionEnemyCondition() { }

    public CurrentRegionEnemyCondition(bool condition)
    {
        this.condition = condition;
    }

    public override bool evaluate()
    {
        return condition == GameStateController.Get.currentCharacter.location.region.areEnemies;
    }
}
