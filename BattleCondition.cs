/// <summary>
/// Compares the stored flag with the current character's isInBattle, so constructing with false
/// requires the character to be out of battle.
/// </summary>
[SerializeAll]
class BattleCondition : CurrentCharacterCondition
{
    private bool condition;

    public BattleCondition() { }

    public BattleCondition(bool condition)
    {
        this.condition = condition;
    }

    public override bool evaluate()
    {
        return condition == GameStateController.Get.currentCharacter.isInBattle;
    }
}
