/// <summary>
/// Matches the stored flag against the character actions' anyActionToHealRegular result, computed
/// on each evaluation.
/// </summary>
[SerializeAll]
class RegularWoundedCondition : CurrentCharacterCondition
{
    private bool condition;

    public RegularWoundedCondition() { }

    public RegularWoundedCondition(bool condition)
    {
        this.condition = condition;
    }

    public override bool evaluate()
    {
        return condition == GameStateController.Get.currentCharacter.characterActions.anyActionToHealRegular();
    }
}
