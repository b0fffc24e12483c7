/*
 * Keeps a character's eight action slots as ActionSlot flag values and reads and changes the
 * wounds, severe wounds (the Poison flag), bad fate, Used and PassiveMode marks on them. Five
 * action slots (move, fast move, investigation, development, special) take wounds, and so do two
 * extra wound slots when additionalWoundSlotsAvailable is set. Those five slots plus heal take bad
 * fate. Counting methods feed the capacity checks. Static per-slot helpers edit the flags and
 * spend a counter, and instance methods walk the slots in a fixed order, so the earliest slots are
 * filled or healed first. Placement methods broadcast a remote message for each slot they change,
 * tagged through HandController's action switches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System;



[System.Serializable]
[SerializeAll]
public class CharacterActions
{
    /// <summary>
    /// Capacity used by getBadFateFreeSlotsNumber: one bad fate for each of the six slots that
    /// getBadFateNumber reads.
    /// </summary>
    public static readonly int BADFATE_SLOTS_NUMBER = 6;
    /// <summary>
    /// Wound capacity without the extra slots, one per wound-taking action slot; canAddWound and
    /// getWoundsFreeSlotsNumber compare counts against it.
    /// </summary>
    public static readonly int WOUNDS_SLOTS_NUMBER = 5;
    /// <summary>
    /// The five action slots plus the two extra wound slots.
    /// </summary>
    public static readonly int WOUNDS_SLOTS_WITH_ADDITIONAL_NUMBER = 7;

    public ActionSlot actionMove;
    public ActionSlot actionFastMove;
    public ActionSlot actionInvestigation;
    public ActionSlot actionDevelopment;
    public ActionSlot actionSpecial;
    public ActionSlot actionHeal;

    /// <summary>
    /// Wound-only extra slots; the count methods and the OnSpots heal, remove and poison methods
    /// skip them unless additionalWoundSlotsAvailable is true.
    /// </summary>
    public ActionSlot actionFirstWoundSlot;
    public ActionSlot actionSecondWoundSlot;

    /// <summary>
    /// Set only by the second constructor; the parameterless one leaves it false, so the extra
    /// slots stay out of counts.
    /// </summary>
    public bool additionalWoundSlotsAvailable;

    public CharacterActions()
    {

    }

    public CharacterActions(bool additionalWoundSlotsAvailable)
    {
        this.additionalWoundSlotsAvailable = additionalWoundSlotsAvailable;
    }

    /// <summary>
    /// Counts slots rather than wound weight, so a single severe wound is enough to return true.
    /// </summary>
    public bool anyActionToHeal()
    {
        return getRegularAndSevereWoundNumber() > 0;
    }


    public bool anyActionToHealRegular()
    {
        return getRegularWoundNumber() > 0;
    }

    public bool anyActionToHealSevere()
    {
        return getSevereWoundNumber() > 0;
    }

    public bool anyBadFateActionToRemove()
    {
        return getBadFateNumber() > 0;
    }

    /// <summary>
    /// True when the extra slots are enabled and at least one of the two holds no wound of either
    /// kind, so a wound could still be placed there.
    /// </summary>
    public bool isAdditionaWoundsSlotAvailable()
    {
        if (additionalWoundSlotsAvailable)
        {
            return
                (actionFirstWoundSlot & ActionSlot.WoundAndPoison) == ActionSlot.Active ||
                (actionSecondWoundSlot & ActionSlot.WoundAndPoison) == ActionSlot.Active;
        }

        return false;
    }

    /// <summary>
    /// Healing cost, where a regular wound costs 1 and a severe one costs 2. For example, two
    /// regular and one severe wound give 2 + 2*1 = 4. Passing false leaves the two extra slots out
    /// of both counts.
    /// </summary>
    public int getWoundNumberToHeal(bool additionalWoundSlots = true)
    {
        return getRegularWoundNumber(additionalWoundSlots) + 2 * getSevereWoundNumber(additionalWoundSlots);
    }

    /// <summary>
    /// Counts slots whose Wound flag is set; actionHeal is never counted. The extra slots are added
    /// only when both the field and the argument allow them.
    /// </summary>
    public int getRegularWoundNumber(bool additionalWoundSlots = true)
    {
        int woundNumber = 0;
        woundNumber +=
            ((actionMove & ActionSlot.Wound) == ActionSlot.Wound ? 1 : 0) +
            ((actionFastMove & ActionSlot.Wound) == ActionSlot.Wound ? 1 : 0) +
            ((actionInvestigation & ActionSlot.Wound) == ActionSlot.Wound ? 1 : 0) +
            ((actionDevelopment & ActionSlot.Wound) == ActionSlot.Wound ? 1 : 0) +
            ((actionSpecial & ActionSlot.Wound) == ActionSlot.Wound ? 1 : 0);

        if (additionalWoundSlotsAvailable && additionalWoundSlots)
        {
            woundNumber +=
                ((actionFirstWoundSlot & ActionSlot.Wound) == ActionSlot.Wound ? 1 : 0) +
                ((actionSecondWoundSlot & ActionSlot.Wound) == ActionSlot.Wound ? 1 : 0);
        }

        return woundNumber;
    }

    /// <summary>
    /// Only the two extra slots and only when they are enabled, so the result is 0 to 2.
    /// </summary>
    public int getAdditionalRegularWoundSlotNumber()
    {
        int woundNumber = 0;
        if (additionalWoundSlotsAvailable)
        {
            woundNumber +=
                ((actionFirstWoundSlot & ActionSlot.Wound) == ActionSlot.Wound ? 1 : 0) +
                ((actionSecondWoundSlot & ActionSlot.Wound) == ActionSlot.Wound ? 1 : 0);
        }

        return woundNumber;
    }

    /// <summary>
    /// Same as the regular count for the extra slots, but testing the Poison flag.
    /// </summary>
    public int getAdditionalSevereWoundSlotNumber()
    {
        int woundNumber = 0;
        if (additionalWoundSlotsAvailable)
        {
            woundNumber +=
                ((actionFirstWoundSlot & ActionSlot.Poison) == ActionSlot.Poison ? 1 : 0) +
                ((actionSecondWoundSlot & ActionSlot.Poison) == ActionSlot.Poison ? 1 : 0);
        }

        return woundNumber;
    }

    /// <summary>
    /// Counts slots with the Poison flag across the five action slots, plus the extra slots under
    /// the same two conditions as the regular count.
    /// </summary>
    public int getSevereWoundNumber(bool additionalWoundSlots = true)
    {
        int woundNumber = 0;
        woundNumber +=
            ((actionMove & ActionSlot.Poison) == ActionSlot.Poison ? 1 : 0) +
            ((actionFastMove & ActionSlot.Poison) == ActionSlot.Poison ? 1 : 0) +
            ((actionInvestigation & ActionSlot.Poison) == ActionSlot.Poison ? 1 : 0) +
            ((actionDevelopment & ActionSlot.Poison) == ActionSlot.Poison ? 1 : 0) +
            ((actionSpecial & ActionSlot.Poison) == ActionSlot.Poison ? 1 : 0);

        if (additionalWoundSlotsAvailable && additionalWoundSlots)
        {
            woundNumber +=
                ((actionFirstWoundSlot & ActionSlot.Poison) == ActionSlot.Poison ? 1 : 0) +
                ((actionSecondWoundSlot & ActionSlot.Poison) == ActionSlot.Poison ? 1 : 0);
        }

        return woundNumber;
    }

    /// <summary>
    /// One count per slot carrying either kind of wound, so a slot with both flags still counts
    /// once. canAddWound and getWoundsFreeSlotsNumber compare this with the capacities.
    /// </summary>
    public int getRegularAndSevereWoundNumber(bool additionalWoundSlots = true)
    {
        int woundNumber = 0;
        woundNumber +=
            ((actionMove & ActionSlot.WoundAndPoison) != ActionSlot.Active ? 1 : 0) +
            ((actionFastMove & ActionSlot.WoundAndPoison) != ActionSlot.Active ? 1 : 0) +
            ((actionInvestigation & ActionSlot.WoundAndPoison) != ActionSlot.Active ? 1 : 0) +
            ((actionDevelopment & ActionSlot.WoundAndPoison) != ActionSlot.Active ? 1 : 0) +
            ((actionSpecial & ActionSlot.WoundAndPoison) != ActionSlot.Active ? 1 : 0);

        if (additionalWoundSlotsAvailable && additionalWoundSlots)
        {
            woundNumber +=
                ((actionFirstWoundSlot & ActionSlot.WoundAndPoison) != ActionSlot.Active ? 1 : 0) +
                ((actionSecondWoundSlot & ActionSlot.WoundAndPoison) != ActionSlot.Active ? 1 : 0);
        }

        return woundNumber;
    }


    /// <summary>
    /// Unlike the wound counts, this includes actionHeal and never the extra slots, giving 0 to 6.
    /// </summary>
    public int getBadFateNumber()
    {
        int badFateNumber = 0;

        badFateNumber =
            ((actionMove & ActionSlot.BadFate) == ActionSlot.BadFate ? 1 : 0) +
            ((actionFastMove & ActionSlot.BadFate) == ActionSlot.BadFate ? 1 : 0) +
            ((actionInvestigation & ActionSlot.BadFate) == ActionSlot.BadFate ? 1 : 0) +
            ((actionDevelopment & ActionSlot.BadFate) == ActionSlot.BadFate ? 1 : 0) +
            ((actionSpecial & ActionSlot.BadFate) == ActionSlot.BadFate ? 1 : 0) +
            ((actionHeal & ActionSlot.BadFate) == ActionSlot.BadFate ? 1 : 0);

        return badFateNumber;
    }

    /// <summary>
    /// Example: with extra slots enabled, 6 wounded slots gives 6 &lt; 7, so true; without them, 5
    /// wounded slots gives 5 &lt; 5, so false.
    /// </summary>
    public bool canAddWound
    {
        get
        {
            int normalWounds = getRegularAndSevereWoundNumber();
            if (additionalWoundSlotsAvailable)
            {
                return normalWounds < WOUNDS_SLOTS_WITH_ADDITIONAL_NUMBER;
            }
            else
            {
                return normalWounds < WOUNDS_SLOTS_NUMBER;
            }
        }
    }

    /// <summary>
    /// Free wound spaces, e.g. 7 - 3 = 4 with the extra slots enabled and three wounded slots.
    /// </summary>
    public int getWoundsFreeSlotsNumber()
    {
        int normalWounds = getRegularAndSevereWoundNumber();
        if (additionalWoundSlotsAvailable)
        {
            return WOUNDS_SLOTS_WITH_ADDITIONAL_NUMBER - normalWounds;
        }
        else
        {
            return WOUNDS_SLOTS_NUMBER - normalWounds;
        }
    }

    public int getBadFateFreeSlotsNumber()
    {
        return BADFATE_SLOTS_NUMBER - getBadFateNumber();
    }

    /// <summary>
    /// Lowers a slot by one wound step: a severe wound turns into a regular one and a regular wound
    /// is cleared. A slot without wounds comes back unchanged, and other flags are kept.
    /// </summary>
    public static ActionSlot deceraseWound(ActionSlot slot)
    {
        if ((slot & ActionSlot.Poison) == ActionSlot.Poison)
        {
            slot &= ~ActionSlot.Poison;
            slot |= ActionSlot.Wound;
        }
        else if ((slot & ActionSlot.Wound) == ActionSlot.Wound)
        {
            slot &= ~ActionSlot.Wound;
        }

        return slot;
    }

    /// <summary>
    /// Spends woundCounter on one slot and leaves the rest in it for the next slot. Without
    /// allowFlip a severe wound costs 2 and clears the whole slot at once. With allowFlip every
    /// step costs 1, so a severe wound with counter 1 becomes regular, and with counter 2 it is
    /// cleared.
    /// </summary>
    public static void autoDeceraseWound(ref ActionSlot slot, ref int woundCounter, bool allowFlip = false)
    {
        // Worked out once before the loop, from the slot's state on entry.
        int pennalty = (slot & ActionSlot.Poison) == ActionSlot.Poison && !allowFlip ? 2 : 1;

        // Stops when the slot has no wound or the counter can't pay; with allowFlip false, a
        // counter of 1 leaves a severe wound untouched.
        while (woundCounter >= pennalty && (slot & ActionSlot.WoundAndPoison) != ActionSlot.Active)
        {
            woundCounter -= pennalty;
            slot = allowFlip ? deceraseWound(slot) : removeAllWound(slot);
        }
    }

    /// <summary>
    /// One counter point per step on a slot with a regular wound. With allowFlip the step goes
    /// through deceraseWound; otherwise only the Wound flag is cleared.
    /// </summary>
    public static void autoRemoveRegularWound(ref ActionSlot slot, ref int woundCounter, bool allowFlip = false)
    {
        while (woundCounter > 0 && (slot & ActionSlot.Wound) == ActionSlot.Wound)
        {
            woundCounter -= 1;
            slot = allowFlip ? deceraseWound(slot) : removeRegularWound(slot);
        }
    }

    /// <summary>
    /// Same for the Poison flag. With allowFlip a severe wound is lowered to a regular one, and the
    /// loop then ends because the Poison test fails.
    /// </summary>
    public static void autoRemoveSevereWound(ref ActionSlot slot, ref int woundCounter, bool allowFlip = false)
    {
        while (woundCounter > 0 && (slot & ActionSlot.Poison) == ActionSlot.Poison)
        {
            woundCounter -= 1;
            slot = allowFlip ? deceraseWound(slot) : removeSevereWound(slot);
        }
    }

    /// <summary>
    /// The flag is cleared in one step, so at most 1 is taken from the counter for each slot.
    /// </summary>
    public static void autoRemoveBadFate(ref ActionSlot slot, ref int badFateCounter)
    {
        while (badFateCounter > 0 && (slot & ActionSlot.BadFate) == ActionSlot.BadFate)
        {
            badFateCounter -= 1;
            slot = removeBadFate(slot);
        }
    }

    /// <summary>
    /// Clears both wound flags and keeps every other flag.
    /// </summary>
    public static ActionSlot removeAllWound(ActionSlot slot)
    {
        slot = removeSevereWound(slot);
        slot = removeRegularWound(slot);
        return slot;
    }

    public static ActionSlot removeBadFate(ActionSlot slot)
    {
        if ((slot & ActionSlot.BadFate) == ActionSlot.BadFate)
        {
            slot &= ~ActionSlot.BadFate;
        }

        return slot;
    }

    public static ActionSlot removeRegularWound(ActionSlot slot)
    {
        if ((slot & ActionSlot.Wound) == ActionSlot.Wound)
        {
            slot &= ~ActionSlot.Wound;
        }

        return slot;
    }

    public static ActionSlot removeSevereWound(ActionSlot slot)
    {
        if ((slot & ActionSlot.Poison) == ActionSlot.Poison)
        {
            slot &= ~ActionSlot.Poison;
        }

        return slot;
    }

    /// <summary>
    /// Heals up to amount wound points over the five action slots in order, then passes what is
    /// left to the extra slots when additionalWoundSlots is true. amount is a copy, so the caller
    /// gets no remainder back.
    /// </summary>
    public void healAutoWounds(int amount, bool additionalWoundSlots = true, bool allowFlip = false)
    {
        autoHealWounds(ref amount, allowFlip);
        if (additionalWoundSlots)
        {
            autoHealWoundsOnSpots(ref amount, allowFlip);
        }
    }

    /// <summary>
    /// Same two-stage pass as healAutoWounds, but it touches only regular wounds.
    /// </summary>
    public void removeAutoRegularWounds(int amount, bool additionalWoundSlots = true, bool allowFlip = false)
    {
        autoRemoveRegularWounds(ref amount, allowFlip);
        if (additionalWoundSlots)
        {
            autoRemoveRegularWoundsOnSpots(ref amount, allowFlip);
        }
    }

    /// <summary>
    /// Same two-stage pass, but it touches only severe wounds.
    /// </summary>
    public void removeAutoSevereWounds(int amount, bool additionalWoundSlots = true, bool allowFlip = false)
    {
        autoRemoveSevereWounds(ref amount, allowFlip);
        if (additionalWoundSlots)
        {
            autoRemoveSevereWoundsOnSpots(ref amount, allowFlip);
        }
    }


    /// <summary>
    /// Does nothing unless the extra slots are enabled; the first extra slot is healed before the
    /// second.
    /// </summary>
    public void autoHealWoundsOnSpots(ref int wounds, bool allowFlip = false)
    {
        if (additionalWoundSlotsAvailable)
        {
            autoDeceraseWound(ref actionFirstWoundSlot, ref wounds, allowFlip);
            autoDeceraseWound(ref actionSecondWoundSlot, ref wounds, allowFlip);
        }
    }

    public void autoRemoveRegularWoundsOnSpots(ref int wounds, bool allowFlip = false)
    {
        if (additionalWoundSlotsAvailable)
        {
            autoRemoveRegularWound(ref actionFirstWoundSlot, ref wounds, allowFlip);
            autoRemoveRegularWound(ref actionSecondWoundSlot, ref wounds, allowFlip);
        }
    }

    public void autoRemoveSevereWoundsOnSpots(ref int wounds, bool allowFlip = false)
    {
        if (additionalWoundSlotsAvailable)
        {
            autoRemoveSevereWound(ref actionFirstWoundSlot, ref wounds, allowFlip);
            autoRemoveSevereWound(ref actionSecondWoundSlot, ref wounds, allowFlip);
        }
    }

    /// <summary>
    /// The order decides which wounds heal first: move, fast move, investigation, development,
    /// special. wounds is passed by reference so the remainder can go on to autoHealWoundsOnSpots.
    /// </summary>
    public void autoHealWounds(ref int wounds, bool allowFlip = false)
    {
        autoDeceraseWound(ref actionMove, ref wounds, allowFlip);
        autoDeceraseWound(ref actionFastMove, ref wounds, allowFlip);
        autoDeceraseWound(ref actionInvestigation, ref wounds, allowFlip);
        autoDeceraseWound(ref actionDevelopment, ref wounds, allowFlip);
        autoDeceraseWound(ref actionSpecial, ref wounds, allowFlip);
    }

    public void autoRemoveRegularWounds(ref int wounds, bool allowFlip = false)
    {
        autoRemoveRegularWound(ref actionMove, ref wounds, allowFlip);
        autoRemoveRegularWound(ref actionFastMove, ref wounds, allowFlip);
        autoRemoveRegularWound(ref actionInvestigation, ref wounds, allowFlip);
        autoRemoveRegularWound(ref actionDevelopment, ref wounds, allowFlip);
        autoRemoveRegularWound(ref actionSpecial, ref wounds, allowFlip);
    }

    public void autoRemoveSevereWounds(ref int wounds, bool allowFlip = false)
    {
        autoRemoveSevereWound(ref actionMove, ref wounds, allowFlip);
        autoRemoveSevereWound(ref actionFastMove, ref wounds, allowFlip);
        autoRemoveSevereWound(ref actionInvestigation, ref wounds, allowFlip);
        autoRemoveSevereWound(ref actionDevelopment, ref wounds, allowFlip);
        autoRemoveSevereWound(ref actionSpecial, ref wounds, allowFlip);
    }

    /// <summary>
    /// Clears up to amount bad fates over the six slots in order, at most one from each.
    /// </summary>
    public void removeAutoBadFate(int amount)
    {
        autoRemoveBadFate(ref actionMove, ref amount);
        autoRemoveBadFate(ref actionFastMove, ref amount);
        autoRemoveBadFate(ref actionInvestigation, ref amount);
        autoRemoveBadFate(ref actionDevelopment, ref amount);
        autoRemoveBadFate(ref actionSpecial, ref amount);
        autoRemoveBadFate(ref actionHeal, ref amount);
    }

    /// <summary>
    /// The argument alone decides whether the two extra slots are cleared;
    /// additionalWoundSlotsAvailable is not read here.
    /// </summary>
    public void removeAllWounds(bool additionalWoundSlots = true)
    {
        actionMove = removeAllWound(actionMove);
        actionFastMove = removeAllWound(actionFastMove);
        actionInvestigation = removeAllWound(actionInvestigation);
        actionDevelopment = removeAllWound(actionDevelopment);
        actionSpecial = removeAllWound(actionSpecial);
        if (additionalWoundSlots)
        {
            actionFirstWoundSlot = removeAllWound(actionFirstWoundSlot);
            actionSecondWoundSlot = removeAllWound(actionSecondWoundSlot);
        }
    }

    public void removeAllRegularWounds(bool additionalWoundSlots = true)
    {
        actionMove = removeRegularWound(actionMove);
        actionFastMove = removeRegularWound(actionFastMove);
        actionInvestigation = removeRegularWound(actionInvestigation);
        actionDevelopment = removeRegularWound(actionDevelopment);
        actionSpecial = removeRegularWound(actionSpecial);
        if (additionalWoundSlots)
        {
            actionFirstWoundSlot = removeRegularWound(actionFirstWoundSlot);
            actionSecondWoundSlot = removeRegularWound(actionSecondWoundSlot);
        }
    }

    public void removeAllSevereWounds(bool additionalWoundSlots = true)
    {
        actionMove = removeSevereWound(actionMove);
        actionFastMove = removeSevereWound(actionFastMove);
        actionInvestigation = removeSevereWound(actionInvestigation);
        actionDevelopment = removeSevereWound(actionDevelopment);
        actionSpecial = removeSevereWound(actionSpecial);
        if (additionalWoundSlots)
        {
            actionFirstWoundSlot = removeSevereWound(actionFirstWoundSlot);
            actionSecondWoundSlot = removeSevereWound(actionSecondWoundSlot);
        }
    }

    /// <summary>
    /// Clears bad fate on the same six slots that getBadFateNumber counts.
    /// </summary>
    public void removeAllBadFate()
    {
        actionMove = removeBadFate(actionMove);
        actionFastMove = removeBadFate(actionFastMove);
        actionInvestigation = removeBadFate(actionInvestigation);
        actionDevelopment = removeBadFate(actionDevelopment);
        actionSpecial = removeBadFate(actionSpecial);
        actionHeal = removeBadFate(actionHeal);
    }

    /// <summary>
    /// Adds woundState only to a slot with no wound of either kind while the counter is positive.
    /// It then takes 1 from the counter and broadcasts the slot's new combined value with the
    /// action's tag.
    /// </summary>
    private void autoPlaceWound(ref ActionSlot woundPlace, ActionSlot woundState, ref int woundCounter, UIAction action)
    {
        if (woundCounter > 0 && (woundPlace & ActionSlot.WoundAndPoison) == ActionSlot.Active)
        {
            woundPlace |= woundState;
            woundCounter -= 1;

            RemoteController.Get.BroadcastMessage(new WoundExecuteRemoteMessage(woundPlace, action.actionTag));
        }
    }

    /// <summary>
    /// Each extra slot takes at most one wound, and what remains in wounds is left for the caller.
    /// additionalWoundSlotsAvailable is not read here.
    /// </summary>
    public void autoPlaceWoundsOnSpots(ref int wounds, ActionSlot woundState)
    {
        autoPlaceWound(ref actionFirstWoundSlot, woundState, ref wounds, HandController.Get.firstWoundSlotActionSwitch);
        autoPlaceWound(ref actionSecondWoundSlot, woundState, ref wounds, HandController.Get.secondWoundSlotActionSwitch);
    }
    /// <summary>
    /// Fills free action slots one wound each, in the order move, fast move, investigation,
    /// development, special, until wounds reaches 0.
    /// </summary>
    public void autoPlaceWoundsOnActions(ref int wounds, ActionSlot woundState)
    {
        autoPlaceWound(ref actionMove, woundState, ref wounds, HandController.Get.moveActionSwitch);
        autoPlaceWound(ref actionFastMove, woundState, ref wounds, HandController.Get.fastMoveActionSwitch);
        autoPlaceWound(ref actionInvestigation, woundState, ref wounds, HandController.Get.investigationActionSwitch);
        autoPlaceWound(ref actionDevelopment, woundState, ref wounds, HandController.Get.developmentActionSwitch);
        autoPlaceWound(ref actionSpecial, woundState, ref wounds, HandController.Get.specialActionSwitch);
    }

    /// <summary>
    /// Turns a regular wound into a severe one: it clears Wound, sets Poison, takes 1 from the
    /// counter and broadcasts. Slots without a regular wound are skipped.
    /// </summary>
    private void autoPoisonWound(ref ActionSlot woundPlace, ref int woundCounter, UIAction action)
    {
        if (woundCounter > 0 && (woundPlace & ActionSlot.Wound) == ActionSlot.Wound)
        {
            woundPlace &= ~ActionSlot.Wound;
            woundPlace |= ActionSlot.Poison;
            woundCounter -= 1;

            RemoteController.Get.BroadcastMessage(new WoundPoisonExecuteRemoteMessage(action.actionTag));
        }
    }

    public void autoPoisonWoundsOnSpots(ref int wounds)
    {
        if (additionalWoundSlotsAvailable)
        {
            autoPoisonWound(ref actionFirstWoundSlot, ref wounds, HandController.Get.firstWoundSlotActionSwitch);
            autoPoisonWound(ref actionSecondWoundSlot, ref wounds, HandController.Get.secondWoundSlotActionSwitch);
        }
    }

    /// <summary>
    /// wounds is taken by value, so upgrades that found no regular wound are not reported back.
    /// </summary>
    public void autoPoisonWounds(int wounds)
    {
        autoPoisonWound(ref actionMove, ref wounds, HandController.Get.moveActionSwitch);
        autoPoisonWound(ref actionFastMove, ref wounds, HandController.Get.fastMoveActionSwitch);
        autoPoisonWound(ref actionInvestigation, ref wounds, HandController.Get.investigationActionSwitch);
        autoPoisonWound(ref actionDevelopment, ref wounds, HandController.Get.developmentActionSwitch);
        autoPoisonWound(ref actionSpecial, ref wounds, HandController.Get.specialActionSwitch);
    }

    /// <summary>
    /// Adds bad fate only where none is present, taking 1 from count, and broadcasts it with the
    /// action's tag.
    /// </summary>
    private void _autoAssignBadFate(ref ActionSlot slot, ref int count, UIAction action)
    {
        if ((slot & ActionSlot.BadFate) == ActionSlot.Active && count > 0)
        {
            slot = slot | ActionSlot.BadFate;
            count -= 1;
            RemoteController.Get.BroadcastMessage(new BadFateExecuteRemoteMessage(true, action.actionTag));
        }
    }

    /// <summary>
    /// True when any bit of value is set in the slot.
    /// </summary>
    private bool _isValue(ActionSlot slot, ActionSlot value)
    {
        return (slot & value) != ActionSlot.Active;
    }

    private bool _isBadFate(ActionSlot slot)
    {
        return _isValue(slot, ActionSlot.BadFate);
    }

    private bool _isWounded(ActionSlot slot)
    {
        return _isValue(slot, ActionSlot.WoundAndPoison);
    }

    public void autoAssignBadFate(ref int count)
    {
        _autoAssignBadFate(ref actionMove, ref count, HandController.Get.moveActionSwitch);
        _autoAssignBadFate(ref actionFastMove, ref count, HandController.Get.fastMoveActionSwitch);
        _autoAssignBadFate(ref actionInvestigation, ref count, HandController.Get.investigationActionSwitch);
        _autoAssignBadFate(ref actionDevelopment, ref count, HandController.Get.developmentActionSwitch);
        _autoAssignBadFate(ref actionSpecial, ref count, HandController.Get.specialActionSwitch);
        _autoAssignBadFate(ref actionHeal, ref count, HandController.Get.healActionSwitch);

    }

    /// <summary>
    /// Reads the slot by tag, adds bad fate only if it is absent, writes the slot back and
    /// broadcasts.
    /// </summary>
    public void placeBadFate(UIAction.ActionTag actionTag)
    {
        ActionSlot tempSlot = GetActionSlotByTag(actionTag);

        if (!_isBadFate(tempSlot))
        {
            tempSlot |= ActionSlot.BadFate;
            SetActionSlotByTag(actionTag, tempSlot);

            RemoteController.Get.BroadcastMessage(new BadFateExecuteRemoteMessage(true, actionTag));
        }
    }

    /// <summary>
    /// Only a slot with no wound takes woundType. Unlike autoPlaceWound, the broadcast carries
    /// woundType itself rather than the slot's combined value.
    /// </summary>
    public void placeWound(ActionSlot woundType, UIAction.ActionTag actionTag)
    {
        ActionSlot tempSlot = GetActionSlotByTag(actionTag);

        if (!_isWounded(tempSlot))
        {
            tempSlot |= woundType;
            SetActionSlotByTag(actionTag, tempSlot);


            RemoteController.Get.BroadcastMessage(new WoundExecuteRemoteMessage(woundType, actionTag));
        }
    }

    public bool isBadFate(UIAction.ActionTag actionTag)
    {
        return _isBadFate(GetActionSlotByTag(actionTag));
    }

    public bool isWounded(UIAction.ActionTag actionTag)
    {
        return _isWounded(GetActionSlotByTag(actionTag));
    }

    /// <summary>
    /// Maps a tag to its slot's current value; callers change a slot by writing it back through
    /// SetActionSlotByTag, as placeBadFate and placeWound do. A tag with no case gives Active.
    /// </summary>
    public ActionSlot GetActionSlotByTag(UIAction.ActionTag actionTag)
    {
        switch (actionTag)
        {
            case UIAction.ActionTag.Development:
                {
                    return actionDevelopment;
                }
            case UIAction.ActionTag.FastMove:
                {
                    return actionFastMove;
                }
            case UIAction.ActionTag.FirstWound:
                {
                    return actionFirstWoundSlot;
                }
            case UIAction.ActionTag.Heal:
                {
                    return actionHeal;
                }
            case UIAction.ActionTag.Investigation:
                {
                    return actionInvestigation;
                }
            case UIAction.ActionTag.Move:
                {
                    return actionMove;
                }
            case UIAction.ActionTag.SecondWound:
                {
                    return actionSecondWoundSlot;
                }
            case UIAction.ActionTag.Special:
                {
                    return actionSpecial;
                }

        }

        return ActionSlot.Active;
    }

    /// <summary>
    /// A tag with no case changes nothing.
    /// </summary>
    public void SetActionSlotByTag(UIAction.ActionTag actionTag, ActionSlot slot)
    {
        switch (actionTag)
        {
            case UIAction.ActionTag.Development:
                {
                    actionDevelopment = slot;
                    break;
                }
            case UIAction.ActionTag.FastMove:
                {
                    actionFastMove = slot;
                    break;
                }
            case UIAction.ActionTag.FirstWound:
                {
                    actionFirstWoundSlot = slot;
                    break;
                }
            case UIAction.ActionTag.Heal:
                {
                    actionHeal = slot;
                    break;
                }
            case UIAction.ActionTag.Investigation:
                {
                    actionInvestigation = slot;
                    break;
                }
            case UIAction.ActionTag.Move:
                {
                    actionMove = slot;
                    break;
                }
            case UIAction.ActionTag.SecondWound:
                {
                    actionSecondWoundSlot = slot;
                    break;
                }
            case UIAction.ActionTag.Special:
                {
                    actionSpecial = slot;
                    break;
                }

        }
    }


    /// <summary>
    /// Clears Used on all eight slots; wounds, bad fate and PassiveMode stay.
    /// </summary>
    public void resetUseFlag()
    {
        actionMove &= ~ActionSlot.Used;
        actionFastMove &= ~ActionSlot.Used;
        actionInvestigation &= ~ActionSlot.Used;
        actionDevelopment &= ~ActionSlot.Used;
        actionSpecial &= ~ActionSlot.Used;
        actionHeal &= ~ActionSlot.Used;
        actionFirstWoundSlot &= ~ActionSlot.Used;
        actionSecondWoundSlot &= ~ActionSlot.Used;
    }

    /// <summary>
    /// Sets PassiveMode on all eight slots; resetPassiveFlag removes it again.
    /// </summary>
    public void setPassiveFlag()
    {
        actionMove |= ActionSlot.PassiveMode;
        actionFastMove |= ActionSlot.PassiveMode;
        actionInvestigation |= ActionSlot.PassiveMode;
        actionDevelopment |= ActionSlot.PassiveMode;
        actionSpecial |= ActionSlot.PassiveMode;
        actionHeal |= ActionSlot.PassiveMode;
        actionFirstWoundSlot |= ActionSlot.PassiveMode;
        actionSecondWoundSlot |= ActionSlot.PassiveMode;
    }

    public void resetPassiveFlag()
    {
        actionMove &= ~ActionSlot.PassiveMode;
        actionFastMove &= ~ActionSlot.PassiveMode;
        actionInvestigation &= ~ActionSlot.PassiveMode;
        actionDevelopment &= ~ActionSlot.PassiveMode;
        actionSpecial &= ~ActionSlot.PassiveMode;
        actionHeal &= ~ActionSlot.PassiveMode;
        actionFirstWoundSlot &= ~ActionSlot.PassiveMode;
        actionSecondWoundSlot &= ~ActionSlot.PassiveMode;
    }

    /// <summary>
    /// A slot counts as active only if it is unused and carries no wound of either kind; bad fate
    /// and PassiveMode don't affect the result.
    /// </summary>
    public bool isActive(ActionSlot slot)
    {
        return (slot & (ActionSlot.Used | ActionSlot.Wound | ActionSlot.Poison)) == ActionSlot.Active;
    }

    /// <summary>
    /// Move and fast move share one use: if either is used or wounded, both count as spent.
    /// </summary>
    public bool isMoveUsed()
    {
        return !isActive(actionMove) || !isActive(actionFastMove);
    }

    /// <summary>
    /// Reads GameStateController's current character. &amp;&amp; binds tighter than ||, so the move
    /// part also needs !isMoveUsed, which means both move slots are active. Development also needs
    /// a non-empty XP deck and special needs isSpecialActionPossible. Investigation and heal need
    /// only an active slot.
    /// </summary>
    public bool isAnyActionActive()
    {
        Character current = GameStateController.Get.currentCharacter;

        return 
            (isActive(actionMove) || 
            (isActive(actionFastMove) && current.location.CountMoveDestinations(2, true, 0) > 0)) && 
            !isMoveUsed() ||
            isActive(actionInvestigation) ||
            (isActive(actionDevelopment) && current.XPDeck.GetCount() > 0) ||
            (isActive(actionSpecial) && current.isSpecialActionPossible) ||
            isActive(actionHeal);  
    }

    /// <summary>
    /// True only when heal is active and every other slot fails the same tests used in
    /// isAnyActionActive.
    /// </summary>
    public bool isOnlyHealActive()
    {
        Character current = GameStateController.Get.currentCharacter;

        if (isActive(actionHeal))
        {
            bool otherActive = (
                (isActive(actionMove) || (isActive(actionFastMove) && current.location.CountMoveDestinations(2, true, 0) > 0) ) && 
                !isMoveUsed() ||
                isActive(actionInvestigation) ||
                (isActive(actionDevelopment) && current.XPDeck.GetCount() > 0) ||
                (isActive(actionSpecial) && current.isSpecialActionPossible)
            );

            return !otherActive;
        }

        return false;
    }
}
