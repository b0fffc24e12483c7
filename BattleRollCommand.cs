/*
 * Sets up a combat dice roll from card JSON. create reads the "params" table into a dice mode,
 * three conditions (attack, defense, special) and optional success and fail commands for each,
 * then returns the roll command wrapped in a HideCardViewCommand. When executed, the command marks
 * the current character as in battle and clears one battle-use store, on the AI or on
 * RollDiceController. It then returns a DiceRollExecuteCommand carrying a
 * BattleRollCallbackCommand that holds every condition and branch, so the outcome is routed by
 * that callback once the dice report a result.
 */
using System.Collections;
internal class BattleRollCommand : Command
{
    /// <summary>
    /// Dice mode handed to DiceRollExecuteCommand; create builds it from the character's dice, the
    /// universal flag and the AUTO flag.
    /// </summary>
    DiceController.Mode mode;
    DiceRollCondition attackCondition;
    DiceRollCondition defenseCondition;
    DiceRollCondition specialCondition;
    /// <summary>
    /// fail goes to the callback next to the inherited next field, which create fills from its
    /// success argument.
    /// </summary>
    Command fail, attackSuccess, defenseSuccess, specialSuccess;
    Command attackFail, defenseFail, specialFail;
    /// <summary>
    /// Forwarded unchanged to the callback, which decides how it affects the outcome.
    /// </summary>
    bool successInAttackOnly;

    public BattleRollCommand(DiceController.Mode mode, DiceRollCondition attackCondition, DiceRollCondition defenseCondition, DiceRollCondition specialCondition, bool successInAttackOnly, Command next, Command fail
        , Command attackSuccess, Command defenseSuccess, Command specialSuccess
        , Command attackFail, Command defenseFail, Command specialFail)
    {
        this.next = next;
        this.fail = fail;
        this.mode = mode;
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

    public override Command execute()
    {
        // Set before the roll begins; this command never clears it.
        GameStateController.Get.currentCharacter.isInBattle = true;
        // Only AI characters that are not in auto mode keep battle-use state on their AI object;
        // interactive and auto characters use the shared RollDiceController state, so exactly one
        // of the two is cleared.
        if (GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
        {
            GameStateController.Get.currentCharacter.getAI().ClearBattleUse();
        }
        else
        {
           RollDiceController.Get.ClearBattleUse();
        }
        // A fresh callback is built on every execution, so repeated executions share no callback
        // state.
        return new DiceRollExecuteCommand(this.mode, new BattleRollCallbackCommand(attackCondition, defenseCondition, specialCondition, successInAttackOnly, next, fail, attackSuccess, defenseSuccess, specialSuccess, attackFail, defenseFail, specialFail));
    }

    /// <summary>
    /// json["params"] must be a Hashtable; each optional bool defaults to false when missing, and a
    /// present value that is not a bool throws on the cast.
    /// </summary>
    public static Command create(Hashtable json, Command success, Command fail)
    {
        var parameters = (Hashtable)json["params"];
        var characterOnly = false;
        if (parameters["characterOnly"] != null)
        {
            characterOnly = (bool)parameters["characterOnly"];
        }
        var battleOnly = false;
        if (parameters["battleOnly"] != null)
        {
            battleOnly = (bool)parameters["battleOnly"];
        }
        // battleOnly limits the roll to the universal dice rather than the character's own set.
        var mode = (!battleOnly)
            ? GameStateController.Get.currentCharacter.DiceMode
            : DiceController.Mode.UNIVERSAL;
        // Unless characterOnly is set, universal dice are always added. With both flags false the
        // mode is the character's dice plus universal; with both true it is universal only.
        if(!characterOnly)
        {
            mode |= DiceController.Mode.UNIVERSAL;
        }
        // Non-interactive characters get AUTO, which DiceRollExecuteCommand checks to queue an
        // automatic roll.
        if (!GameStateController.Get.currentCharacter.isInteractiveMode())
        {
            mode |= DiceController.Mode.AUTO;
        }

        // A set stays empty when its section is absent, so that section's DiceRollCondition is
        // built from an empty set.
        var attCond = new DiceSidesSet();
        var defCond = new DiceSidesSet();
        var specCond = new DiceSidesSet();
        // Branch commands stay null when their keys are absent, and the callback receives those
        // nulls.
        Command attSuccess = null, defSuccess = null, specSuccess = null, attFail = null, defFail = null, specFail = null;
        var successInAttackOnly = false;
        if (parameters["successInAttackOnly"] != null)
        {
            successInAttackOnly = (bool)parameters["successInAttackOnly"];
        }

        // A present section must contain a "condition" array: casting a missing entry gives null,
        // and the foreach over it throws NullReferenceException.
        if (parameters["attack"] != null)
        {
            var attack = (Hashtable)parameters["attack"];
            foreach (string item in (ArrayList)attack["condition"])
            {
                attCond.diceSet.Add(DiceSidesSet.resolve(item));
            }
            // When the key is absent the condition keeps the DiceSidesSet default for this flag.
            if(attack["anyMatchSuccess"] != null)
            {
                attCond.anyMatchSucces = (bool)attack["anyMatchSuccess"];
            }
            if (attack["success"] != null)
            {
                // Branch commands are parsed with a null second argument, unlike the outer success
                // and fail, which go straight to the constructor.
                attSuccess = CardFactory.Get.parseCommand(attack["success"], null);
            }
            if (attack["fail"] != null)
            {
                attFail = CardFactory.Get.parseCommand(attack["fail"], null);
            }
        }

        // Same parsing as the attack section, into the defense set and branches.
        if (parameters["defense"] != null)
        {
            var defense = (Hashtable)parameters["defense"];
            foreach (string item in (ArrayList)defense["condition"])
            {
                defCond.diceSet.Add(DiceSidesSet.resolve(item));
            }
            if (defense["anyMatchSuccess"] != null)
            {
                defCond.anyMatchSucces = (bool)defense["anyMatchSuccess"];
            }
            if (defense["success"] != null)
            {
                defSuccess = CardFactory.Get.parseCommand(defense["success"], null);
            }
            if (defense["fail"] != null)
            {
                defFail = CardFactory.Get.parseCommand(defense["fail"], null);
            }
        }
        // Same parsing again, for the special set and branches.
        if (parameters["special"] != null)
        {
            var special = (Hashtable)parameters["special"];
            foreach (string item in (ArrayList)special["condition"])
            {
                specCond.diceSet.Add(DiceSidesSet.resolve(item));
            }
            if (special["anyMatchSuccess"] != null)
            {
                specCond.anyMatchSucces = (bool)special["anyMatchSuccess"];
            }
            if (special["success"] != null)
            {
                specSuccess = CardFactory.Get.parseCommand(special["success"], null);
            }
            if (special["fail"] != null)
            {
                specFail = CardFactory.Get.parseCommand(special["fail"], null);
            }
        }
        // success becomes the roll command's next and fail its fail branch; the caller gets the
        // HideCardViewCommand wrapper, not the roll command itself.
        return new HideCardViewCommand(new BattleRollCommand(mode, new DiceRollCondition(attCond), new DiceRollCondition(defCond), new DiceRollCondition(specCond), successInAttackOnly, success, fail, attSuccess, defSuccess, specSuccess, attFail, defFail, specFail));
    }
}
