/// <summary>
/// True when the stored flag matches whether the current character's obsticlePhase is exactly
/// READY; every other phase counts as not ready.
/// </summary>
[SerializeAll]
class BeforeObstaclesResolveCondition : CurrentCharacterCondition
{
    private bool condition;

    public BeforeObstaclesResolveCondition() { }

    public BeforeObstaclesResolveCondition(bool condition)
    {
        this.condition = condition;
    }

    public override bool evaluate()
    {
        return condition == (GameStateController.Get.currentCharacter.obsticlePhase == Character.ObsticlePhase.READY);
    }
}
