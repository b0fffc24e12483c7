/// <summary>
/// Rerolls dice of the given mode through an interactive path and a passive one. Each path removes
/// matching entries from a not-assigned-to-reroll list, sets the dice controller to IDLE, turns
/// bloom off, optionally replaces the current card, and then hands off to DiceRollExecuteCommand.
/// Only the passive path adds AUTO, so the AI's dice roll without input. ReRollCallbackCommand
/// unsubscribes itself when the result arrives, shows it on the panel or passes it to the AI, and
/// then marks itself done.
/// </summary>
internal class ReRollCommand : ModedCommand
{
    DiceController.Mode mode;
    bool removeCurrentCard;
    public ReRollCommand(DiceController.Mode mode, bool removeCurrentCard = false)
    {
        this.mode = mode;
        this.removeCurrentCard = removeCurrentCard;
    }
    /// <summary>
    /// Order matters: Peek runs after Pop, so it reads the task's state after the removal.
    /// </summary>
    void RemoveCurrentCardFromPlayedTask()
    {
        GameStateController.Get.currentlyPlayedTask.Pop();
        GameStateController.Get.currentlyPlayedTask.Push(GameStateController.Get.currentlyPlayedTask.Peek());
    }

    public override Command executeInteractive()
    {
        RollDiceController.Get.rollResultPanel.colapse(false);
        // Removes items whose dice type is not NONE and whose bits all lie inside mode; NONE-typed
        // items always stay. With a mode holding two dice bits, an item typed with just one of
        // them is removed.
        RollDiceController.Get.resultPanel.notAssignedToReRoll.RemoveAll(obj => obj.diceType != DiceController.Mode.NONE && (obj.diceType & this.mode) == obj.diceType);
        DiceController.Get.SetRollDiceMode(DiceController.Mode.IDLE, true);
        BoardCameraController.Get.SetBloomMode(false);
        // The inventory is disabled on the interactive path only.
        HandController.Get.inventory.SetEnable(false, true);
        if (removeCurrentCard)
        {
            RemoveCurrentCardFromPlayedTask();
        }
        return new DiceRollExecuteCommand(this.mode, new ReRollCallbackCommand(next: this.next));
    }
    public override Command executePassive()
    {
        CharacterAI ai = GameStateController.Get.currentCharacter.getAI();
        ai.notAssignedToReRoll.RemoveAll(obj => obj.diceType != DiceController.Mode.NONE && (obj.diceType & this.mode) == obj.diceType);
        DiceController.Get.SetRollDiceMode(DiceController.Mode.IDLE, true);
        BoardCameraController.Get.SetBloomMode(false);
        if (removeCurrentCard)
        {
            RemoveCurrentCardFromPlayedTask();
        }
        // AUTO is added here so DiceRollExecuteCommand queues the automatic roll for the AI.
        return new DiceRollExecuteCommand(this.mode | DiceController.Mode.AUTO, new ReRollCallbackCommand(next: this.next));
    }
}
internal class ReRollCallbackCommand : DiceRollCallbackCommand
{
    public ReRollCallbackCommand(Command next = null)
    {
        this.next = next;
    }
    public override void OnDone(DiceSidesSet rollResult)
    {
        // Unsubscribing first keeps later rolls from calling this same callback again.
        DiceController.Get.onDiceResult -= OnDone;
        if (GameStateController.Get.currentCharacter.isInteractiveMode())
        {
            RollDiceController.Get.AddBeforeRollResult(RollDiceController.Get.resultPanel.notAssignedToReRoll);
            RollDiceController.Get.showReRollResult(rollResult);
            HandController.Get.SetEnabled(false, GameStateController.Get, false);
        }
        else
        {
            CharacterAI ai = GameStateController.Get.currentCharacter.getAI();
            ai.onReRollResult(rollResult);
        }
        // Set on both paths, after the result has been delivered.
        this.isDone = true;
    }
}
