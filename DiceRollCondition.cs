/*
 * Matches a roll against one required set of dice sides. matchDiceSides leaves its short, match
 * and above counts in static fields on DiceSidesSet, and the next match overwrites them, so they
 * are copied here straight after the call. onEvaluate then receives the result.
 */
using System;

// The faces one roll section requires; evaluate keeps the counts of the last match.
public class DiceRollCondition
{
    private DiceSidesSet condition;
    public Action<bool> onEvaluate;
    public int resultShort, resultMatch, resultAbove;

    public DiceRollCondition(DiceSidesSet condition)
    {
        this.condition = condition;
    }

    public DiceSidesSet getCondition()
    {
        return condition;
    }

    public bool evaluate(DiceSidesSet roll)
    {
        bool result = DiceSidesSet.matchDiceSides(condition, roll);
        resultShort = DiceSidesSet.resultShort;
        resultMatch = DiceSidesSet.resultMatch;
        resultAbove = DiceSidesSet.resultAbove;
        if (onEvaluate != null)
        {
            onEvaluate(result);
        }
        return result;
    }
}
