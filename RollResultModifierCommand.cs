/*
 * Spends one rolled dice side and adds new ones to the current roll result, on the UI panel in
 * interactive mode or in the AI's roll list otherwise. create builds its commands inside a
 * delegate, so the "foreach" count is read from the live roll when that delegate is invoked. With
 * "select" it builds up to three alternative modifiers offered through a SelectResultCommand, with
 * "produce" a single modifier, and otherwise a modifier that adds nothing. Each execution then
 * continues through a RollEnd trigger dispatch before the given next command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
internal class RollResultModifierCommand : ModedCommand
{
    /// <summary>
    /// Side to consume first; null means produce without spending anything.
    /// </summary>
    GenericDiceSide spend;
    List<GenericDiceSide> produce;

    public RollResultModifierCommand(GenericDiceSide spend, List<GenericDiceSide> produce, Command next)
    {
        this.spend = spend;
        this.produce = produce;
        this.next = next;
    }

    public override Command executeInteractive()
    {
        Character.Type type = GameStateController.Get.currentCharacter.characterType;
        UIRollResultPanel ui = RollDiceController.Get.resultPanel;
        // If no match is found and spend is set, nothing is produced.
        UIRollResultItem target = ui.Find(this.spend, true);
        if (target != null)
        {
            target.Use();
            // Produced sides take the spent die's character type, and fall back to the current
            // character's type when nothing is spent.
            type = target.ds.characterType;
        }
        // When spend is set but not found, no sides are added, yet the RollEnd dispatch below
        // still runs.
        if (target != null || this.spend == null)
        {
            int n = 0;
            foreach (var side in this.produce)
            {
                side.characterType = type;
                ui.currentRollResult.diceSet.Add(side);
                // ++n == Count is true only for the last side: three sides give false, false,
                // true.
                ui.Add(side, ++n == this.produce.Count);
            }
        }
        this.next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollEnd, this.next, true);
        return this.next;
    }

    public override Command executePassive()
    {
        Character.Type type = GameStateController.Get.currentCharacter.characterType;
        CharacterAI ai = GameStateController.Get.currentCharacter.getAI();
        // Same matching and fallback as the interactive path, but against the AI's roll list.
        CharacterAI.RollItem target = ai.Find(this.spend, true);
        if (target != null)
        {
            ai.Use(target);
            type = target.ds.characterType;
        }
        if (target != null || this.spend == null)
        {
            foreach (var side in this.produce)
            {
                side.characterType = type;
                ai.AddRollResult(side);
            }
        }
        this.next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollEnd, this.next, true);
        return this.next;
    }

    /// <summary>
    /// Repeats the items list amount times, so [a, b] with amount 2 gives [a, b, a, b]; amount 0
    /// gives an empty list. Only the first resolved side of a call goes into resultButtons.
    /// </summary>
    static List<GenericDiceSide> getProduce(ArrayList items, int amount, List<GenericDiceSide> resultButtons = null)
    {
        bool first = true;
        List<GenericDiceSide> ans = new List<GenericDiceSide>();
        for (int i = 0; i < amount; i++)
        {
            foreach (string item in items)
            {
                GenericDiceSide ds = DiceSidesSet.resolve(item);
                ans.Add(ds);
                if (resultButtons != null && first)
                {
                    first = false;
                    resultButtons.Add(ds);
                }
            }
        }
        return ans;
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        var parameters = (Hashtable)json["params"];
        return new CommandDelegateCommand(new CommandDelegate((command) =>
        {
            GenericDiceSide spend = null;
            int count = 1;
            // count is the number of matching sides in the current roll, so a roll with no match
            // produces nothing.
            if (parameters["foreach"] != null)
            {
                // AI characters not in auto mode are counted from the AI's roll list, all others
                // from the result panel.
                if(GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
                {
                    count = GameStateController.Get.currentCharacter.getAI().Count(DiceSidesSet.resolve((string)parameters["foreach"]), false);
                }
                else
                {
                    count = RollDiceController.Get.resultPanel.Count(DiceSidesSet.resolve((string)parameters["foreach"]), false);
                }
                
            }
            if (parameters["spend"] != null)
            {
                spend = DiceSidesSet.resolve((string)parameters["spend"]);
            }
            if (parameters["select"] != null)
            {
                var select = (Hashtable)parameters["select"];
                var pureResults = new List<GenericDiceSide>();
                // The first alternative is stored by reassigning the delegate's own parameter. All
                // three calls share pureResults, so when count is at least one it holds one
                // representative side per present alternative, in first, secound, third order.
                command = select["first"] == null ? null : new RollResultModifierCommand(spend, getProduce((ArrayList)select["first"], count, pureResults), success);
                Command secound = select["secound"] == null ? null : new RollResultModifierCommand(spend, getProduce((ArrayList)select["secound"], count, pureResults), success);
                Command third = select["third"] == null ? null : new RollResultModifierCommand(spend, getProduce((ArrayList)select["third"], count, pureResults), success);
                return new SelectResultCommand(pureResults, command, secound, third);
            }
            else if (parameters["produce"] != null)
            {
                return new RollResultModifierCommand(spend, getProduce((ArrayList)parameters["produce"], count), success);
            }
            // With neither key, the modifier produces an empty list and only spends a found side
            // and dispatches RollEnd.
            return new RollResultModifierCommand(spend, new List<GenericDiceSide>(), success);
        }));
    }
}
