/*
 * Lays out one row of roll-success slots for up to two dice conditions and tracks the dice dropped
 * onto them. Each Add fills the next slots in order with a header, then one slot per required die
 * with an "or" marker between alternatives, and wires each die slot back to OnPlace. The first Add
 * targets header1 and condition1, and later ones target header2 and condition2. Reset empties the
 * layout for new conditions, while Clear keeps the layout and only undoes placements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRollSuccesRow : MonoBehaviour
{
    public List<UIRollSuccesSlot> slots;
    public UIRollSuccesHeader header1;
    public UIRollSuccesHeader header2;

    private DiceSidesSet rollResult = new DiceSidesSet();
    private bool secondCondtions;
    private int index;
    private DiceRollCondition condition1;
    private DiceRollCondition condition2;

    /// <summary>
    /// Builds "Header" plus the type name, but SUCCESS uses the current character type instead, so
    /// the result must name a member such as HeaderGeralt.
    /// </summary>
    private static UIRollSuccesSlot.Type GetHeaderType(UIRollSuccesHeader.Type type)
    {
        string s;
        if (type != UIRollSuccesHeader.Type.SUCCESS)
            s = string.Format("Header{0}", (type.ToString()).UppercaseFirst());
        else
            s = string.Format("Header{0}",
                (GameStateController.Get.currentCharacter.characterType.ToString()).UppercaseFirst());

        return EnumUtils.Parse<UIRollSuccesSlot.Type>(s).Value;
    }

    /// <summary>
    /// Non-success slots are "Slot" plus the die name, so a Sword die gives SlotSword; success
    /// slots use "SlotSuccess" plus the character.
    /// </summary>
    private static UIRollSuccesSlot.Type GetSlotType(UIRollSuccesHeader.Type type, string dice)
    {
        string s;
        if (type != UIRollSuccesHeader.Type.SUCCESS)
            s = string.Format("Slot{0}", dice);
        else
            s = string.Format("Slot{0}",
                "Success" + (GameStateController.Get.currentCharacter.characterType.ToString()).UppercaseFirst());

        // Only Yarpen's success slots also carry the die name, so SlotSuccessYarpen plus
        // DoubleShield gives SlotSuccessYarpenDoubleShield.
        if (type == UIRollSuccesHeader.Type.SUCCESS && GameStateController.Get.currentCharacter.characterType == Character.Type.YARPEN)
        {
            s += dice;
        }

        return EnumUtils.Parse<UIRollSuccesSlot.Type>(s).Value;
    }

    private void InitSlot(UIRollSuccesHeader.Type type, GenericDiceSide ds)
    {
        var slot = slots[index++];
        slot.Init(GetSlotType(type, ds.ToString()), secondCondtions, ds);
        slot.onPlace = OnPlace;
    }

    public void Add(UIRollSuccesHeader.Type type, DiceRollCondition condition)
    {
        // The flag is read before SetCondition sets it, so the first Add fills header1 and every
        // later Add until Reset fills header2.
        getHeader(secondCondtions).Init(type, "MsgSuccess", "MsgFail");

        slots[index++].Init(GetHeaderType(type));
        var and = condition.getCondition().and;
        foreach (var ds in condition.getCondition().diceSet)
        {
            // Because of index > 1, the marker is left out only before the first die after the
            // first header: header at 0, die at 1, marker at 2, next die at 3.
            if (!and && index > 1)
                slots[index++].Init(UIRollSuccesSlot.Type.DiceResultOr);

            InitSlot(type, ds);
        }

        SetCondition(condition);
    }

    private void SetCondition(DiceRollCondition condition)
    {
        if (secondCondtions)
        {
            condition2 = condition;
        }
        else
        {
            secondCondtions = true;
            condition1 = condition;
        }
    }

    private DiceRollCondition GetCondition(bool secondCondtions)
    {
        return secondCondtions ? condition2 : condition1;
    }

    /// <summary>
    /// rollResult holds every die placed on the row since the last Reset or Clear, across both
    /// conditions. Marks are cleared before and after evaluation so that each check starts
    /// unmarked.
    /// </summary>
    private void OnPlace(GenericDiceSide ds, bool secondCondtions)
    {
        rollResult.diceSet.Add(ds);
        rollResult.ResetMark();
        var ok = GetCondition(secondCondtions)
            .evaluate(rollResult);
        var header = getHeader(secondCondtions);
        header.UpdateState(ok);
        rollResult.ResetMark();
    }

    private UIRollSuccesHeader getHeader(bool secondCondtions)
    {
        if (secondCondtions)
        {
            NGUITools.SetActive(header2.gameObject, true);
            return header2;
        }
        else
        {
            return header1;
        }
    }

    public void Reset()
    {
        rollResult = new DiceSidesSet();
        if (header2 != null)
            NGUITools.SetActive(header2.gameObject, false);

        if (condition1 != null)
            condition1.onEvaluate = null;
        if (condition2 != null)
            condition2.onEvaluate = null;

        secondCondtions = false;
        index = 0;
        foreach (var slot in slots)
        {
            slot.Init(UIRollSuccesSlot.Type.SlotEmpty);
            slot.onPlace = null;
        }
    }

    public void Clear()
    {
        header1.UpdateState(false);
        if (header2 != null)
            header2.UpdateState(false);

        rollResult = new DiceSidesSet();
        foreach (var slot in slots)
            slot.Clear();
    }

    public List<UIRollSuccesSlot> AvailableSlots()
    {
        var availableSlots = new List<UIRollSuccesSlot>();
        foreach (var slot in slots)
        {
            if (slot.available && slot.ds != null)
            {
                availableSlots.Add(slot);
            }
        }

        return availableSlots;
    }
}
