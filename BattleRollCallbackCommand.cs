/// <summary>
/// Receives a battle roll's outcome and hands it to a BattleResultCallbackCommand built from the
/// three conditions and every branch. The roll goes to the results panel for an interactive
/// character, to the AI for a non-auto AI, and straight to that callback otherwise. Afterwards it
/// swaps its own continuation for a RollResultEnd trigger dispatch that is given the same callback,
/// then marks itself done.
/// </summary>
internal class BattleRollCallbackCommand : DiceRollCallbackCommand
{
    DiceRollCondition attackCondition;
    DiceRollCondition defenseCondition;
    DiceRollCondition specialCondition;
    /// <summary>
    /// These branches are only carried here and passed unchanged to the result command.
    /// </summary>
    Command fail, attackSuccess, defenseSuccess, specialSuccess;
    Command attackFail, defenseFail, specialFail;
    bool successInAttackOnly;

    public BattleRollCallbackCommand(DiceRollCondition attackCondition, DiceRollCondition defenseCondition, DiceRollCondition specialCondition, bool successInAttackOnly, Command next, Command fail
        , Command attackSuccess, Command defenseSuccess, Command specialSuccess
        , Command attackFail, Command defenseFail, Command specialFail)
    {
        // next is the inherited continuation; OnDone later overwrites it.
        this.next = next;
        this.fail = fail;
        this.attackCondition = attackCondition;
        this.defenseCondition = defenseCondition;
        this.specialCondition = specialCondition;
        this.attackSuccess = attackSuccess;
        this.defenseSuccess = defenseSuccess;
        this.specialSuccess = specialSuccess;
        this.attackFail = attackFail;
        this.defenseFail = defenseFail;
        this.specialFail = specialFail;
        this.successInAttackOnly = successInAttackOnly;
    }
    /// <summary>
    /// Shows or scores the result, then dispatches RollResultEnd before running the battle
    /// branches.
    /// </summary>
    public override void OnDone(DiceSidesSet rollResult)
    {
        // Detaches first, so a later roll result does not reach this command again.
        DiceController.Get.onDiceResult -= OnDone;
        // This one instance goes to whichever route runs below and to the trigger dispatch.
        var resultCallback = new BattleResultCallbackCommand(attackCondition, defenseCondition, specialCondition, successInAttackOnly, next, fail, attackSuccess, defenseSuccess, specialSuccess, attackFail, defenseFail, specialFail);
        if (GameStateController.Get.currentCharacter.isInteractiveMode())
        {
            // The panel calls the result callback only once the player has finished with it.
            RollDiceController.Get.onDone += resultCallback.OnDone;
            RollDiceController.Get.showBattleRollResult(rollResult, attackCondition, defenseCondition, specialCondition);
        }
        else if(GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
        {
            // The AI is given the result command's OnDone to call once it has handled the roll.
            GameStateController.Get.currentCharacter.getAI().onBattleRollResult(rollResult, attackCondition, defenseCondition, specialCondition, resultCallback.OnDone);
        }
        else
        {
            // An auto-mode character scores at once, without panel or AI handling.
            resultCallback.OnDone(rollResult);
        }
        // The last argument is false only for a non-auto AI.
        this.next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollResultEnd, resultCallback, !(GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode()));
        this.isDone = true;
    }
}
