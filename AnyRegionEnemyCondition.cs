/// <summary>
/// True when the stored flag matches the result of Region.AnyRegionEnemy(); passing false inverts
/// the test.
/// </summary>
[SerializeAll]
class AnyRegionEnemyCondition : CurrentCharacterCondition
{
    private bool condition;

    public AnyRegionEnemyCondition() { }

    public AnyRegionEnemyCondition(bool condition)
    {
        this.condition = condition;
    }

    public override bool evaluate()
    {
        return condition == Region.AnyRegionEnemy();
    }
}
