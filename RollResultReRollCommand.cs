/*
 * Lets a player or the AI reroll dice from the current result. When a matchSide is given,
 * execution narrows the mode to the dice showing that side, and returns next at once if none show
 * it. With all set it queues a ReRollCommand that replaces the current card. Otherwise it hands
 * mode, amount and orMore to RollDiceController or the AI so dice can be chosen. Both paths end in
 * a RollEnd trigger dispatch before next.
 */
using System.Collections;
internal class RollResultReRollCommand : ModedCommand
{
    int amount;
    DiceController.Mode mode;
    bool all;
    GenericDiceSide matchSide;
    bool orMore;

    public RollResultReRollCommand(DiceController.Mode mode = DiceController.Mode.NONE, int amount = 1, bool orMore = false, bool all = false, GenericDiceSide matchSide = null, Command next = null)
    {
        this.next = next;
        this.mode = mode;
        this.amount = amount;
        this.orMore = orMore;
        this.all = all;
        this.matchSide = matchSide;
    }

    public override Command executeInteractive()
    {
        if (matchSide != null)
        {
            DiceController.Mode finMode = DiceController.Mode.NONE;
            UIRollResultPanel ui = RollDiceController.Get.resultPanel;
            var side = ui.FindAll(matchSide, true);
            if (side != null && side.Count > 0)
            {
                foreach (var item in side)
                {
                    // The union of the matched dice types is intersected with mode: mode with
                    // character and universal dice, with matches only on universal dice, becomes
                    // universal only.
                    finMode |= item.ds.diceType;
                }
                this.mode &= finMode;
                // A single match turns this into a full reroll. mode and all are fields, so a
                // second execution of the same instance starts from these narrowed values.
                if (side.Count == 1)
                {
                    all = true;
                }
            }
            else
            {
                // No match: both the reroll and the RollEnd dispatch are skipped.
                return this.next;
            }
        }
        if (all)
        {
            this.next = new ReRollCommand(this.mode, removeCurrentCard: true);
        }
        else
        {
            RollDiceController.Get.SetReRoll(this.mode, this.amount, this.orMore);
        }
        this.next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollEnd, this.next, true);
        return this.next;
    }
    public override Command executePassive()
    {
        CharacterAI ai = GameStateController.Get.currentCharacter.getAI();
        if (matchSide != null)
        {
            DiceController.Mode finMode = DiceController.Mode.NONE;
            var side = ai.FindAll(matchSide, true);
            if (side != null && side.Count > 0)
            {
                foreach (var item in side)
                {
                    finMode |= item.ds.diceType;
                }
                this.mode &= finMode;
                if (side.Count == 1)
                {
                    all = true;
                }
            }
            else
            {
                return this.next;
            }
        }
        // Set before either branch, so the AI is flagged for the full reroll too.
        ai.isReRoll = true;
        if (all)
        {
            this.next = new ReRollCommand(this.mode, removeCurrentCard: true);
        }
        else
        {
            ai.onReRoll(this.mode, this.amount, this.orMore);
        }
        this.next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollEnd, this.next, true);
        return this.next;
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        var parameters = (Hashtable)json["params"];
        var mode = DiceController.Mode.NONE;
        var amount = 1;
        var all = false;
        var orMore = false;
        GenericDiceSide matchSide = null;
        var characterOnly = false;
        if (parameters["characterOnly"] != null)
        {
            characterOnly = (bool)parameters["characterOnly"];
        }
        if (parameters["all"] != null)
        {
            all = (bool)parameters["all"];
        }
        if (parameters["orMore"] != null)
        {
            orMore = (bool)parameters["orMore"];
        }
        if (parameters["mode"] != null)
        {
            mode = EnumUtils.Parse<DiceController.Mode>((string)parameters["mode"]).Value;
            // ANY expands to the character's dice plus universal unless characterOnly is set.
            if (mode == DiceController.Mode.ANY)
            {
                mode = GameStateController.Get.currentCharacter.DiceMode;
                if(!characterOnly)
                {
                    mode |= DiceController.Mode.UNIVERSAL;
                }
            }
        }
        if (parameters["match"] != null)
        {
            matchSide = DiceSidesSet.resolve((string)parameters["match"]);
        }
        // With all set, amount stays 1 and any "amount" key is ignored; a present value must be a
        // boxed int for the cast.
        if (!all && parameters["amount"] != null)
        {
            amount = (int)parameters["amount"];
        }
        // mode stays NONE when no "mode" key is given.
        return new RollResultReRollCommand(mode, amount, orMore, all, matchSide, success);
    }
}
