/// <summary>
/// Captures the turn counter when constructed and passes once the counter has advanced past it.
/// </summary>
[SerializeAll]
class NewTurnCondition : CurrentCharacterCondition
{
    private int turnCnt;

    public NewTurnCondition()
    {
        turnCnt = GameStateController.Get.turnCounter;
    }

    public override bool evaluate()
    {
        return turnCnt < GameStateController.Get.turnCounter;
    }
}
