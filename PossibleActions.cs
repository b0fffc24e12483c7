/// <summary>
/// Collects which action kinds are available; the caller calls setPossible once per UIAction. Each
/// flag only ever goes from false to true, since no reset is shown. possibleActionCount counts
/// distinct kinds, because the helper increments only when the flag was not already set. For
/// example, setPossible for Move, Move, then Heal gives a count of 2. Tags outside the six handled
/// cases change nothing. onlyHealPossible holds when healing is the single distinct kind. ToString
/// lists all six flags, which DandelionAI prints when it finds nothing to do.
/// </summary>
public class PossibleActions
{
    public bool actionMove { get; private set; }
    public bool actionFastMove { get; private set; }
    public bool actionInvestigation { get; private set; }
    public bool actionDevelopment { get; private set; }
    public bool actionSpecial { get; private set; }
    public bool actionHeal { get; private set; }

    public int possibleActionCount { get; private set; }

    public bool anyActionPossible
    {
        get
        {
            return actionMove || actionFastMove || actionInvestigation || actionDevelopment || actionSpecial || actionHeal;
        }
    }

    public bool onlyHealPossible
    {
        get
        {
            return actionHeal && possibleActionCount == 1;
        }
    }

    private void increasePossibleActionCount(bool actionIsSetalready)
    {
        if (!actionIsSetalready)
            this.possibleActionCount++;
    }

    public void setPossible(UIAction action)
    {
        switch (action.actionTag)
        {
            case UIAction.ActionTag.Move:
                increasePossibleActionCount(actionMove);
                this.actionMove = true;
                break;

            case UIAction.ActionTag.FastMove:
                increasePossibleActionCount(actionFastMove);
                this.actionFastMove = true;
                break;

            case UIAction.ActionTag.Development:
                increasePossibleActionCount(actionDevelopment);
                this.actionDevelopment = true;
                break;

            case UIAction.ActionTag.Special:
                increasePossibleActionCount(actionSpecial);
                this.actionSpecial = true;
                break;

            case UIAction.ActionTag.Investigation:
                increasePossibleActionCount(actionInvestigation);
                this.actionInvestigation = true;
                break;

            case UIAction.ActionTag.Heal:
                increasePossibleActionCount(actionHeal);
                this.actionHeal = true;
                break;
        }
    }

    public override string ToString()
    {
        return string.Format("[PossibleActions: actionMove={0}, actionFastMove={1}, actionInvestigation={2}, actionDevelopment={3}, actionSpecial={4}, actionHeal={5}]", actionMove, actionFastMove, actionInvestigation, actionDevelopment, actionSpecial, actionHeal);
    }
}
