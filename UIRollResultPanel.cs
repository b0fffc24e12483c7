/*
 * Builds and tracks the grid of rolled dice results and decides after each change whether the roll
 * still has moves left. Init resets the grid and adds one item per rolled side; in a battle that
 * is not a reroll it first splits each side into elementary ones. Each item reports placement or
 * spending through OnPlacedOrUsed, which updates the tracking lists, may turn a sword into a
 * shield after a dodge, queues a trigger command and evaluates again. In reroll mode the
 * evaluation instead counts picked dice against the allowed number and fires onReRoll once enough
 * are chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRollResultPanel : MonoBehaviour
{
    public UIGrid grid;

    public UILabel header;

    public UILabel headerHint;

    public UILabel headerReroll;
    public UILabel hintDodge;

    public UISelectionInfo resultSelectionInfo;

    private List<UIRollResultItem> items = new List<UIRollResultItem>();

    private List<UIRollResultItem> dodgeItems = new List<UIRollResultItem>();

    public Action onNoMorePossibilities;
    public Action onMorePossibilities;
    public Action onReRoll;

    public GameObject rollResultItemPrefab;

    public UIButtonDisabler resetDiceButton;
	
	public DiceController.Mode reRollableDices = DiceController.Mode.NONE;//Resolve the reroll-table dices
    public DiceController.Mode diceToReRoll = DiceController.Mode.NONE;//Assemble the set of dices to reroll
    public bool isBattle;

    public bool isReRoll;

    /// <summary>
    /// isSingleReRollSelection is derived in RenderReroll; isOrMoreReRollSelection and
    /// minRerollDices must be set before it runs.
    /// </summary>
    public bool isSingleReRollSelection;
    public bool isOrMoreReRollSelection;
    public int availableRerollDices;
	public int minRerollDices;

    public int selectedRerollDices;

    /// <summary>
    /// Sides still waiting for a slot; the non-reroll evaluation looks only at these. A new list is
    /// made on every Reset.
    /// </summary>
    private List<GenericDiceSide> diceNotPlacedOrUsed;

    public List<GenericDiceSide> notAssignedToReRoll = new List<GenericDiceSide>(); //Dies that stays in slot  and are not to reroll
    public List<GenericDiceSide> used = new List<GenericDiceSide>(); //Dies that user spend and are not rerolable

    //==============================================================
    // Reroll
    //==============================================================

    private void RenderDodge(bool enabled)
    {
        NGUITools.SetActive(hintDodge.gameObject, enabled);
    }

    private void UpdateRerollInfo()
    {
        // When every allowed die is picked, the header says none are left; otherwise it asks for
        // minRerollDices, wrapped in the "or more" text when more may be chosen.
        if (availableRerollDices == selectedRerollDices)
        {
            headerReroll.text = DynamicLocalization.Localize("MsgNoMoreDiceToReRoll");
        }
        else
        {
			string haseToPick = string.Format(isOrMoreReRollSelection ? DynamicLocalization.Localize("MsgOrMore") : "{0}",minRerollDices);
            headerReroll.text = string.Format(DynamicLocalization.Localize("MsgChooseDiceToReRoll"), haseToPick);
        }
    }

    public void RenderReroll(bool enabled)
    {
        isReRoll = enabled;
        NGUITools.SetActive(header.gameObject, !enabled);
        NGUITools.SetActive(headerHint.gameObject, !enabled);
        NGUITools.SetActive(headerReroll.gameObject, enabled);

        if (isReRoll)
        {
			// With "or more", the cap is every rolled side whose non-empty mode lies fully within
			// reRollableDices; otherwise it is exactly minRerollDices. Example: modes A and A|B
			// with reRollableDices A give a cap of 1.
			availableRerollDices = isOrMoreReRollSelection ? currentRollResult.diceSet.FindAll(obj => {return (obj.diceType != DiceController.Mode.NONE && ((obj.diceType&reRollableDices) == obj.diceType)); }).Count : minRerollDices;
            selectedRerollDices = 0;
			isSingleReRollSelection = (minRerollDices == 1 && !isOrMoreReRollSelection);
            UpdateRerollInfo();

            validateRerollStatus();
        }
        else
        {
            selectedRerollDices = 0;
			isSingleReRollSelection = false;
            isOrMoreReRollSelection = false;
        }
    }

	
    void OnEnable()
    {
        // While the roll dialog is open, enabling keeps the prompt and disabling keeps the items.
        if(!RollDiceController.Get.isOpen)
            HideSelectionInfo();

        ResetScrollPosition();
    }

    void OnDisable()
    {
        if(!RollDiceController.Get.isOpen)
            Reset(false);
    }

//==============================================================
// Result 
//==============================================================

    public DiceSidesSet rollResult { get; private set; }
    /// <summary>
    /// currentRollResult is the set passed to Init and is edited when a sword turns into a shield;
    /// rollResult is a separate set rebuilt from the items as they are added.
    /// </summary>
    public DiceSidesSet currentRollResult { get; private set; }

    public void Init(DiceSidesSet rollResult)
    {
        resetDiceButton.isEnabled = false;
        this.currentRollResult = rollResult;
        isBattle = RollDiceController.Get.isBattle;
        // Reset runs before RenderReroll, which reads currentRollResult and validates the
        // still-empty item list.
        Reset();
        RenderReroll(isReRoll);
        RenderDodge(false);

        foreach (GenericDiceSide ds in rollResult.diceSet)
        {
            // In a battle that is not a reroll, each side is split into its getElementar parts,
            // one item each.
            if (isBattle && !isReRoll)
            {
                foreach (GenericDiceSide dsE in ds.getElementar())
                {
                    // Items are added without evaluating, and one evaluation runs after the loop
                    // instead of one per die.
                    Add(dsE, false);
                }
            }
            else
            {
                Add(ds, false);
            }

        }
        ResetScrollPosition();
        evaluateNoMorePossibilities();
    }

    public void Add(GenericDiceSide ds, bool repositionAndEvaluate = true)
    {
        UIRollResultItem item = NGUITools.AddChild(grid.gameObject, rollResultItemPrefab).GetComponent<UIRollResultItem>();
        InitItem(ds, item);
        items.Add(item);

        // Any battle dodge shows the dodge hint; dodge items are tracked so validateDodgeStatus
        // can turn them on and off.
        if (isBattle && item.IsDodge(ds))
        {
            RenderDodge(true);
            dodgeItems.Add(item);
        }

        if (repositionAndEvaluate)
        {
            grid.repositionNow = true;
            evaluateNoMorePossibilities();
        }
    }

    private void validateDodgeStatus()
    {
        // Dodges are selectable only while an available sword item exists, because confirming a
        // dodge turns that sword into a shield.
        bool hasAvailableSword = Find(UIRollResultItem.sword) != null;
        foreach (var dodgeItem in dodgeItems)
        {
            if(!dodgeItem.isUsed())
                dodgeItem.setSelectable(hasAvailableSword);
        }
    }

    public void validateRerollStatus()
    {
        foreach (UIRollResultItem item in items)
        {
            // An item is offered for reroll when its die has a mode sharing a bit with
            // reRollableDices, it is not yet picked and picks remain; other unpicked items go
            // idle, and picked items keep their reroll look.
            if (item.ds.diceType != DiceController.Mode.NONE && ((item.ds.diceType & reRollableDices) != 0) && !item.isSelecterdToReroll && availableRerollDices > selectedRerollDices)
            {
                item.setSelectable(true);
            }
            else if (!item.isSelecterdToReroll)
            {
                item.Disable();
            }
        }
    }

    public UIRollResultItem Find(GenericDiceSide ds, bool onlyAvaiable = true)
    {
        if (ds == null) return null;
        // Returns the first match; with onlyAvaiable set, used, placed and reroll items are
        // skipped.
        return items.Find(obj => obj.ds.matchWith(ds) && (!onlyAvaiable || obj.available));
    }

    public int  Count(GenericDiceSide ds, bool onlyAvaialbe = true)
    {
        List<UIRollResultItem> found = FindAll(ds, onlyAvaialbe);

        // A null ds makes FindAll return null, which is counted here as 0.
        return found == null ? 0 : found.Count;
    }

    public List<UIRollResultItem> FindAll(GenericDiceSide ds, bool onlyAvaialbe = true)
    {
        if (ds == null) return null;
        return items.FindAll(obj => obj.ds.matchWith(ds) && (!onlyAvaialbe || obj.available));
    }

    /**
     * Wire all relevant events from and to the item
     **/
    private void InitItem(GenericDiceSide ds, UIRollResultItem item)
    {
        item.Init(ds, this);
        item.onPlacedOrUsed = OnPlacedOrUsed;
        // Each item adds its side to every tracking list, so an item that is reused for a new side
        // is registered again after its old side was removed.
        rollResult.diceSet.Add(ds);
        diceNotPlacedOrUsed.Add(ds);
        notAssignedToReRoll.Add(ds);
    }

    private void OnPlacedOrUsed(UIRollResultItem item, bool isSpend)
    {
        item.OnTooltip(false);
        GenericDiceSide ds = item.ds;
        diceNotPlacedOrUsed.Remove(ds);
        // A used item's side goes into used, so a later Init keeps it used; a placed item turns on
        // the reset button.
        if (item.isUsed())
        {
            used.Add(ds);
        }
        else
        {
            resetDiceButton.isEnabled = true;
        }

        //Convert sword into shield if user do not spend the dice
        if (isBattle && item.IsDodge(ds))
        {
            dodgeItems.Remove(item);
            UIRollResultItem sword = Find(UIRollResultItem.sword);
            // Only a placement or a confirmed dodge, not a spend, converts; the first available
            // sword item is reused for a new shield of the same character.
            if (sword != null && !isSpend)
            {
                diceNotPlacedOrUsed.Remove(sword.ds);// Reset this dice.
                rollResult.diceSet.Remove(sword.ds);
                notAssignedToReRoll.Remove(sword.ds);
                // The old side leaves all lists, including the Init set; InitItem then adds the
                // shield to the others and the next line adds it to currentRollResult.
                currentRollResult.diceSet.Remove(sword.ds);
                // Sword become Shield, we are using the same object instance from scene to save the HEAP grater deygre then just destroing and creating new ones
                ShieldDiceSide shild = new ShieldDiceSide(sword.ds.characterType);
                InitItem(shild, sword);//Wire new Item with dice logic
                currentRollResult.diceSet.Add(shild);
            }
        }
		CommandDispatcher.Get.InsertCommand(new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollResultPlace, null, true));
        evaluateNoMorePossibilities();
    }

    //==============================================================
    // Dispatch events
    //==============================================================

    public void evaluateNoMorePossibilities()
    {
        if (isReRoll)
        {
            validateRerollStatus();
            // Fires onReRoll once all allowed dice, or at least minRerollDices, are picked.
            // Example: min 2, available 4, selected 2 starts the reroll; otherwise the roll-dice
            // HUD is shown.
            if (availableRerollDices == selectedRerollDices || minRerollDices <= selectedRerollDices)
            {
                onReRoll();
            }else
            {
                HUDController.Get.showRollDice();
            }
        }
        else
        {
            List<UIRollSuccesSlot> availableSlots = RollDiceController.Get.succesPanel.AvailableSlots();

            // With no free slots left the roll has no more possibilities.
            bool isMorePossibilities = false;

            // Dodges are checked again first, since a sword may just have become a shield.
            validateDodgeStatus();

            // Stops at the first unplaced side that matches any free slot.
            foreach (GenericDiceSide ds in diceNotPlacedOrUsed)
            {
                foreach (var slot in availableSlots)
                {
                    if (ds.matchWith(slot.ds, isBattle))
                    {
                        isMorePossibilities = true;
                        break;
                    }
                }

                if (isMorePossibilities)
                    break;
            }

            // At most one of the two callbacks fires per evaluation, and only if it is set.
            if (!isMorePossibilities && onNoMorePossibilities != null)
                onNoMorePossibilities();
            else if (isMorePossibilities && onMorePossibilities != null)
                onMorePossibilities();
        }
    }

    public void ShowSelectionInfo(Transform target, string info, Action onConfirm, Action onCancel)
    {
        if(target == null)
        {
            Debug.LogWarning("UIRollResultPanel::ShowSelectionInfo failed - Traget can not be null !!!");
            return;
        }
		resultSelectionInfo.onConfirm = onConfirm;
        resultSelectionInfo.onCancel = onCancel;
        resultSelectionInfo.Show(target, info);
    }

    public void HideSelectionInfo()
    {
        resultSelectionInfo.Hide();
    }

    //==============================================================
    // Reroll evaluation
    //==============================================================

    private void DecreaseReRollPosibilities()
    {
        // Caps picks at availableRerollDices; each accepted pick refreshes the header and sends
        // the accumulated mode to the dice controller again.
        if (selectedRerollDices < availableRerollDices)
        {
            ++selectedRerollDices;
            UpdateRerollInfo();
            DiceController.Get.SetRollDiceMode(diceToReRoll, false);
        }
    }

    public void AddDiceToReRoll(UIRollResultItem item)
    {
        DiceController.Mode diceTypeAdded = item.ds.diceType;

        notAssignedToReRoll.Remove(item.ds);

        // Starting from NONE, the mode is taken as it is; later picks OR their bits in, so the
        // mask covers every die type picked.
        if (diceToReRoll == DiceController.Mode.NONE)
        {
            diceToReRoll = diceTypeAdded;
        }
        else
        {
            diceToReRoll |= diceTypeAdded;
        }

        DecreaseReRollPosibilities();
    }

    //==============================================================
    // Button events
    //==============================================================

    public void Reset(bool resetRollResult = true)
    {
        // OnDisable resets with false and keeps rollResult; items are destroyed and lists emptied
        // either way. The used list is kept, so spent sides stay used when Init runs again.
        if (resetRollResult)
            rollResult = new DiceSidesSet();

        diceNotPlacedOrUsed = new List<GenericDiceSide>();

        foreach (UIRollResultItem item in items)
        {
            Destroy(item.gameObject);
        }
        dodgeItems.Clear();
        items.Clear();

        notAssignedToReRoll.Clear();

        ResetScrollPosition();
    }

    public void ResetScrollPosition() { 
        Transform panel = grid.transform.parent;
        panel.GetComponent<UIScrollView>().ResetPosition();
    }
}
