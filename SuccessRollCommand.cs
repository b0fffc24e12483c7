/*
 * Rolls dice and branches on the outcome: execute hands off to a DiceRollExecuteCommand whose
 * follow-up, SuccessRollCallbackCommand, is given the success condition and both the next and fail
 * commands.
 */
using System.Collections;
using UnityEngine;

class SuccessRollCommand : Command
{
    DiceController.Mode mode;
    Command fail;
    DiceRollCondition condition;

    public SuccessRollCommand(DiceController.Mode mode, DiceRollCondition condition, Command next, Command fail = null)
    {
        this.next = next;
        this.mode = mode;
        this.fail = fail;
        this.condition = condition;
    }

    public override Command execute()
    {
        return new DiceRollExecuteCommand(mode, new SuccessRollCallbackCommand(condition, this.next, this.fail));
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        Hashtable parameters = (Hashtable)json["params"];

        // The command is wrapped in a delegate so that the dice mode and success condition come
        // from whoever is the current character when it runs, not when it is parsed.
        return new CommandDelegateCommand(delegate (Command command)
        {
            DiceController.Mode diceMode = GameStateController.Get.currentCharacter.DiceMode;

            if (!GameStateController.Get.currentCharacter.isInteractiveMode())
            {
                // A non-interactive character gets the AUTO bit added to its dice mode.
                diceMode |= DiceController.Mode.AUTO;
            }

            return new HideCardViewCommand(new SuccessRollCommand(diceMode, new DiceRollCondition(GameStateController.Get.currentCharacter.getCharacterDiceSuccess()), success, fail));
        });
    }
}
