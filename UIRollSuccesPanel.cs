/*
 * Lays out the roll's success conditions on up to two rows and raises onSucces once every shown
 * condition has reported a true evaluation. Conditions with an empty dice set are skipped; each
 * kept one is counted, added to a row and bound so that its first true result unbinds it and
 * lowers the counter. The first kept condition goes to row1 and later ones to row2, which is shown
 * only then. Clear restores the counter and binds every condition again so evaluation can start
 * over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRollSuccesPanel : MonoBehaviour
{
    //======================================================================================================================================================
    // Components
    //======================================================================================================================================================

    public UIRollSuccesRow row1;
    public UIRollSuccesRow row2;

    //======================================================================================================================================================
    // Helpers
    //======================================================================================================================================================

    public Action onSucces;

    private bool seccondRow;

    private int cntConditions;

    private int maxConditions;

    private List<DiceRollCondition> conditions = new List<DiceRollCondition>();

//======================================================================================================================================================
// Init
//======================================================================================================================================================

    public void Init(DiceRollCondition attack, DiceRollCondition defense, DiceRollCondition magic)
    {
        Reset();
        AddCondition(UIRollSuccesHeader.Type.ATTACK, attack);
        AddCondition(UIRollSuccesHeader.Type.DEFENSE, defense);
        AddCondition(UIRollSuccesHeader.Type.SPECIAL, magic);
    }

    private void Bind(DiceRollCondition condition)
    {
        condition.onEvaluate = (bool result) => {
            if (result)
            {
                // Unbinding on the first success stops the same condition from counting twice.
                condition.onEvaluate = null;
                onEvaluateSuccess();
            }
        };
    }

    public void Init(DiceRollCondition condition)
    {
        Reset();
        AddCondition(UIRollSuccesHeader.Type.SUCCESS, condition);
    }



    private void AddCondition(UIRollSuccesHeader.Type type, DiceRollCondition condition)
    {
        if (condition.getCondition().diceSet.Count > 0)
        {
            ++cntConditions;
            ++maxConditions;
            getRow().Add(type, condition);
            conditions.Add(condition);
            Bind(condition);
        }
    }

    private UIRollSuccesRow getRow()
    {
        // The row depends only on call order: the first call gets row1, and every later call shows
        // and returns row2.
        if (seccondRow) {
            NGUITools.SetActive(row2.gameObject, true);
            return row2; 
        }

        seccondRow = true;
        return row1;
    }

    private void onEvaluateSuccess()
    {
        // Example: two kept conditions give a count of 2; the second success brings it to 0 and
        // fires onSucces.
        if (--cntConditions <= 0 && onSucces != null)
        {
            onSucces();
        }
    }

    private void Reset()
    {
        conditions.Clear();
        cntConditions = 0;
        maxConditions = 0;
        seccondRow = false;
        row1.Reset();
        row2.Reset();
        NGUITools.SetActive(row2.gameObject, false);
    }

    //the method is called to avoid suspended callbacks when panel is closing
    public void Clear()
    {
        // maxConditions holds the number of kept conditions, so this resets the success countdown.
        cntConditions = maxConditions;
        row1.Clear();
        row2.Clear();

        foreach (var condition in conditions)
        {
            Bind(condition);
        }
    }

    public List<UIRollSuccesSlot> AvailableSlots()
    {
        List<UIRollSuccesSlot> slots = new List<UIRollSuccesSlot>();
        // Free slots of both rows, row1 first.
        slots.AddRange(row1.AvailableSlots());
        slots.AddRange(row2.AvailableSlots());
        return slots;
    }
}
