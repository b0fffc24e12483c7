/*
 * Starts a dice roll by subscribing the callback's OnDone to dice results, locking the hand,
 * binding the current card and setting the dice mode minus the character's blocked dice. It
 * returns a RollStart trigger dispatch that continues into the callback, preceded by an automatic
 * roll when the mode has AUTO.
 */
using UnityEngine;
internal class DiceRollExecuteCommand : Command
{
    DiceController.Mode mode;
    DiceRollCallbackCommand command;
    public DiceRollExecuteCommand(DiceController.Mode mode, DiceRollCallbackCommand command)
    {
        this.command = command;
        this.mode = mode;
    }

    public override Command execute()
    {
        DiceController.Get.onDiceResult += command.OnDone;
        HandController.Get.SetActionMode(true, false);
        var card = GameStateController.Get.currentlyPlayedTask.CurrentCard();
        if (card != null)
        {
            RollDiceController.Get.BindExecution(card.Instatiate());
        }
        // One-shot handler: on the first roll it clears itself, then queues a RollRollingStart
        // dispatch that disables the inventory.
        DiceController.Get.onRoll = () =>
        {
            DiceController.Get.onRoll = null;
            CommandDispatcher.Get.InsertCommand(new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollRollingStart, new DelegateCommand(() =>
            {
                HandController.Get.inventory.SetEnable(false, true);
            }), true));
        };
        // Blocked bits are masked out, so a mode with character and universal dice and a blocked
        // universal bit rolls only character dice.
        DiceController.Get.SetRollDiceMode(mode & ~GameStateController.Get.currentCharacter.blockedDice, true);
        this.next = this.command;
        // The AUTO check uses the unmasked mode field.
        if ((this.mode & DiceController.Mode.AUTO) == DiceController.Mode.AUTO)
        {
            this.next = new DelegateCommand(() => DiceController.Get.AutoRoll(), next);
        }
        return this.next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollStart, this.next, false);
    }
}
