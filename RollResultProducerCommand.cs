/*
 * Adds dice sides to the pre-roll result, through RollDiceController in interactive mode or the AI
 * in passive mode, then dispatches RollEnd before next. create reads the "foreach" count and the
 * current character type as soon as it is called, not inside a delegate. "select" yields a
 * SelectResultCommand over up to three producers and "produce" a single producer; with neither
 * key, success is returned directly and no RollEnd dispatch happens.
 */
using System.Collections;
using System.Collections.Generic;
internal class RollResultProducerCommand : ModedCommand
{
    List<GenericDiceSide> produce;

    public RollResultProducerCommand(List<GenericDiceSide> produce, Command next)
    {
        this.produce = produce;
        this.next = next;
    }

    public override Command executeInteractive()
    {
        // The same list instance is handed over on every execution of this command.
        RollDiceController.Get.AddBeforeRollResult(this.produce);
        this.next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollEnd, this.next, true);
        return this.next;
    }

    public override Command executePassive()
    {
        GameStateController.Get.currentCharacter.getAI().AddBeforeRollResult(this.produce);
        this.next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollEnd, this.next, true);
        return this.next;
    }

    /// <summary>
    /// Expands items amount times, as [a, b] with amount 2 gives [a, b, a, b], and stamps each new
    /// side with the given character type. Only the first side of a call goes into resultButtons.
    /// </summary>
    static List<GenericDiceSide> getProduce(ArrayList items, int amount, Character.Type characterType, List<GenericDiceSide> resultButtons = null)
    {
        bool first = true;
        List<GenericDiceSide> ans = new List<GenericDiceSide>();
        for (int i = 0; i < amount; i++)
        {
            foreach (string item in items)
            {
                GenericDiceSide ds = DiceSidesSet.resolve(item);
                ds.characterType = characterType;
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
        int count = 1;
        // The type is captured now, so later changes of current character do not affect these
        // sides.
        Character.Type type = GameStateController.Get.currentCharacter.characterType;
        // A roll with no matching side gives count 0 and an empty produce list.
        if (parameters["foreach"] != null)
        {
            if (GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
            {
                count = GameStateController.Get.currentCharacter.getAI().Count(DiceSidesSet.resolve((string)parameters["foreach"]), false);
            }
            else
            {
                count = RollDiceController.Get.resultPanel.Count(DiceSidesSet.resolve((string)parameters["foreach"]), false); 
            }
        }
        if (parameters["select"] != null)
        {
            var select = (Hashtable)parameters["select"];
            var pureResults = new List<GenericDiceSide>();
            // Each present alternative adds one side to the shared pureResults, provided count is
            // at least one and its list is not empty.
            var first = select["first"] == null ? null : new RollResultProducerCommand(getProduce((ArrayList)select["first"], count, type, pureResults), success);
            Command secound = select["secound"] == null ? null : new RollResultProducerCommand(getProduce((ArrayList)select["secound"], count, type, pureResults), success);
            Command third = select["third"] == null ? null : new RollResultProducerCommand(getProduce((ArrayList)select["third"], count, type, pureResults), success);
            return new SelectResultCommand(pureResults, first, secound, third);
        }
        else if (parameters["produce"] != null)
        {
            return new RollResultProducerCommand(getProduce((ArrayList)parameters["produce"], count, type), success);
        }
        // Returning success itself skips the RollEnd dispatch.
        return success;
    }
}
