/// <summary>
/// Base for roll callbacks whose OnDone receives the finished roll's sides.
/// </summary>
abstract class DiceRollCallbackCommand: CallbackCommand {
    public abstract void OnDone(DiceSidesSet rollResult);
}
