/*
 * Drives the dice-roll result screen as a scene singleton. BindExecution binds the card and resets
 * per-roll state. showSuccessRollResult or showBattleRollResult then hides the inventory, wires
 * the result-panel callbacks, merges any queued dice sides, initialises both panels and expands
 * the result panel. When expansion finishes, the panel evaluates the remaining possibilities and
 * queues inventory re-validation. Rerolls go out as ReRollCommand through CommandDispatcher and
 * come back through showReRollResult. Hide collapses the panel, then passes the final result to
 * onDone and destroys the bound card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RollDiceController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake. Any later instance destroys its own GameObject
    /// instead of replacing this one.
    /// </summary>
    static RollDiceController instance;

    public UIAnimatedToogle rollResultPanel;
    public GameObject rollExecutionCardSlot;
    public GameObject rollResultCardSlot;

    public UIRollSuccesPanel succesPanel;
    public UIRollResultPanel resultPanel;

    public Action<DiceSidesSet> onDone;

    public bool isBattle;
    public bool isOpen;

    public enum PotionLockType
    {
        NONE,
        REGULAR,
        EXCLUSIVE
    }

    public static RollDiceController Get { get { return instance; } }

    public bool isSuccess { get; private set; }

    public PotionLockType potionLockPerRoll { get; set; }

    /// <summary>
    /// Sides added through AddBeforeRollResult are appended to the next result shown.
    /// showRollResult empties the list after appending it, showReRollResult appends it without
    /// emptying it, and BindExecution clears it.
    /// </summary>
    List<GenericDiceSide> beforeRollReults = new List<GenericDiceSide>();
    /// <summary>
    /// Card ids used in the current roll. Cleared by BindExecution.
    /// </summary>
    List<String> usedCardRollIds = new List<String>();
    /// <summary>
    /// Card ids used during the current battle. Only ClearBattleUse empties this list.
    /// </summary>
    List<String> usedCardBattleIds = new List<String>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));
            Destroy(gameObject);
            return;
        }
    }

    void Start()
    {
        
    }

    public UICardBase targetCard { get; private set; }

    #region Validation

    /// <summary>
    /// Returns true when the card's id is already registered for this roll, so true means the card
    /// has already been used.
    /// </summary>
    public bool ValidateRollUse(Card card)
    {
        var exists = usedCardRollIds.Exists(obj => obj == card.id);
        return exists;
    }

    public bool ValidateBattleUse(Card card)
    {
        var exists = usedCardBattleIds.Exists(obj => obj == card.id);
        return exists;
    }

    public void ClearBattleUse()
    {
        usedCardBattleIds.Clear();
    }

    public void RegisterUse(Card card)
    {
        usedCardRollIds.Add(card.id);
        // Battle use is recorded only if the current character is in battle at the moment the card
        // is registered.
        if (GameStateController.Get.currentCharacter.isInBattle)
            usedCardBattleIds.Add(card.id);
    }

    #endregion

    public void AddBeforeRollResult(List<GenericDiceSide> list)
    {
        beforeRollReults.AddRange(list);
    }

    public void SetReRoll(DiceController.Mode reRollableDices, int amount,bool orMore = false)
    {
        // Clears any earlier dice selection before storing the new reroll rules.
        resultPanel.diceToReRoll = DiceController.Mode.NONE;
        resultPanel.reRollableDices = reRollableDices;
        resultPanel.minRerollDices = amount;
        resultPanel.isOrMoreReRollSelection = orMore;
        resultPanel.isReRoll = true;
        succesPanel.Clear();

        // Re-renders at once only while the result panel is open. Otherwise the settings stay on
        // resultPanel until it is next initialised.
        if (isOpen)
            resultPanel.Init(resultPanel.currentRollResult);
    }

    /// <summary>
    /// Parameterless overload, because Invoke in OnReRoll calls methods by name without arguments.
    /// </summary>
    public void ExecuteReroll()
    {
        ExecuteReroll(false);
    }

    public void ExecuteReroll(bool isSkip)
    {
        if (isSkip)
        {
            // A skip shows the current result again through the reroll path instead of rolling.
            showReRollResult(resultPanel.currentRollResult);
            return;
        }

        // Rolls only the dice the player selected on the result panel.
        CommandDispatcher.Get.InsertCommand(new ReRollCommand(resultPanel.diceToReRoll, false));
    }

    public void DisableReRoll()
    {
        resultPanel.RenderReroll(false);
    }

    #region showing and hiding

    public void BindExecution(UICardBase card)
    {
        if(targetCard != card)
        {
            // A different card replaces the bound one and the old card is destroyed. Rebinding the
            // same card keeps it.
            CleanUpCard();
        }

        potionLockPerRoll = PotionLockType.NONE;
        usedCardRollIds.Clear();
        beforeRollReults.Clear();

        BindCard(card, rollExecutionCardSlot);
    }

    void BindResult(UICardBase card)
    {
        BindCard(card, rollResultCardSlot);    
    }

    #region Event handlers

    void OnNoMorePossibilities()
    {
        if (!isSuccess)
            onEnd(false);
        else
            onEnd(true);
    }

    void OnMorePossibilities()
    {
        // On failure the roll-dice HUD is shown again instead of ending the roll.
        if (!isSuccess)
            HUDController.Get.showRollDice();
        else
            onEnd(true);
    }

    void OnReRoll()
    {
        if (resultPanel.isSingleReRollSelection)
        {
            // A single-die selection rerolls by itself after 0.3 s, without asking.
            Invoke("ExecuteReroll", 0.3f);
            return;
        }
        // The second argument is true only when no minimum is set and no die is selected.
        HUDController.Get.showReRollDice("MsgRollResultInfoReroll",resultPanel.minRerollDices == 0 && resultPanel.selectedRerollDices == 0);
    }

    void OnSuccess()
    {
        // Success events that arrive after Hide has set isOpen to false are ignored.
        if (!isOpen)
            return;

        isSuccess = true;
        onEnd(true);
    }

    #endregion

    #region success roll showing 

    public void showBattleRollResult(DiceSidesSet rollResult, DiceRollCondition attack, DiceRollCondition defense, DiceRollCondition magic)
    {
        // The initializer runs later, inside the inventory-hide callback of showRollResult, so
        // isBattle is set just before succesPanel is initialised.
        showRollResult(rollResult, 
            () =>
                {
                    isBattle = true;
                    succesPanel.Init(attack, defense, magic);
                });
    }

    public void showSuccessRollResult(DiceSidesSet rollResult, DiceRollCondition condition)
    {
        showRollResult(rollResult, () =>
            {
                isBattle = false;
                succesPanel.Init(condition);
            }); 
    }

    void ValidateInventory()
    {
        // Queues the RollResultStart triggers, with a command that re-enables the inventory.
        // Called by name 0.3 s after expansion, and called directly by DieReset.
        CommandDispatcher.Get.InsertCommand(new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollResultStart,
            new DelegateCommand(() =>
            {
                HandController.Get.inventory.SetEnable(true, true);
            }, null), true));
    }

    void showRollResult(DiceSidesSet rollResult, Action initSuccesCondition)
    {
        // All setup waits until the inventory has finished hiding. isOpen becomes true only at the
        // end of this callback.
        HandController.Get.inventory.Hide(() =>
        {
            ActivityController.Get.SubmitAndBrodcast("Activity-Action-DiceRoll", "ActivityRolledDice", false,
                rollResult.ToString("White", true));
            
            // Clears the previous roll's success so that OnNoMorePossibilities and
            // OnMorePossibilities judge only this roll.
            isSuccess = false;
            succesPanel.onSucces = OnSuccess;
            resultPanel.onNoMorePossibilities = OnNoMorePossibilities;
            resultPanel.onMorePossibilities = OnMorePossibilities;
            resultPanel.onReRoll = OnReRoll;
            BindResult(targetCard);
            HandController.Get.SetEnabled(false, GameStateController.Get, false);
            
            initSuccesCondition();
            
            // Changes the caller's DiceSidesSet by adding the queued sides to it before the panel
            // renders it.
            rollResult.diceSet.AddRange(beforeRollReults);
            resultPanel.used.Clear();
            resultPanel.Init(rollResult);
            
            beforeRollReults.Clear();
            
            Expand();
            
            isOpen = true;
        });
    }

    void Expand()
    {
        // Replaces any earlier handler. Hide installs its own handler before collapsing, so this
        // one does not react to Hide's collapse.
        rollResultPanel.onFinished = (isExpand) =>
        {
            if (isOpen)
            {
                if (isExpand)
                {
                    resultPanel.evaluateNoMorePossibilities();

                    Invoke("ValidateInventory", 0.3f);
                    rollResultPanel.GetComponent<UIPanel>().Invalidate(true);
                    resultPanel.grid.Reposition();
                }
                else
                {
                    HUDController.Get.showRollDice();
                    // A collapse while the panel is still open cancels the pending inventory
                    // validation scheduled after the last expansion.
                    CancelInvoke("ValidateInventory");
                }
            }
        };
        rollResultPanel.expand(false);
    }

    public void showReRollResult(DiceSidesSet rollResult)
    {
        // The reroll path keeps the callbacks and inventory state from showRollResult and only
        // re-renders the panels.
        DisableReRoll();

        BindResult(targetCard);

        rollResult.diceSet.AddRange(beforeRollReults);

        succesPanel.Clear();

        resultPanel.Init(rollResult);
        Expand();
    }

    public void DieReset()
    {
        isSuccess = false;
        succesPanel.Clear();
        // Re-initialises from the result panel's own current roll, through the rollResult
        // property.
        resultPanel.Init(rollResult);
        resultPanel.grid.repositionNow = true;

        // Runs at once here, not after the 0.3 s delay used on expansion.
        ValidateInventory();
    }

    void onEnd(bool isSuccess)
    {
        // The parameter hides the isSuccess property. The message key depends on the argument
        // only.
        HUDController.Get.showRollDiceEnd(!isSuccess ? "MsgHudRollDiceEndNoMorePossibilities" : "MsgHudRollDiceEndSuccess");
    }

    #endregion

    #region New Element showing and hiding

    public void CleanUpCard()
    {
        if (targetCard != null)
        {
            targetCard.Destroy();
            targetCard = null;
        }
    }

    public void Hide(bool quit = false)
    {
        DisableReRoll();

        HandController.Get.SetEnabled(true, GameStateController.Get, false);
        // On the collapse callback, onDone receives the panel's final result unless quit is set,
        // and the card is destroyed after that.
        rollResultPanel.onFinished = (isExpand) =>
        {
            if (!isExpand)
            {
                if (!quit && onDone != null)
                    onDone(resultPanel.rollResult);
                CleanUpCard();
            }
        };
        isOpen = false;
        // If the panel is inactive, no collapse runs. The card is destroyed at once and onDone is
        // not called.
        if (rollResultPanel.gameObject.activeSelf)
            rollResultPanel.colapse(false);
        else
        {
            CleanUpCard();
        }
    }

    #endregion

    public DiceSidesSet rollResult
    {
        get
        {
            return resultPanel.rollResult;
        }
    }

    void BindCard(UICardBase card, GameObject slot)
    {
        // Assigned before the null check, so a null card clears the binding without destroying the
        // previous card.
        targetCard = card;

        if (card == null)
        {
            Debug.LogWarning("Dice Roll BindCard is null");
            return;
        }

        Transform card_trans = card.transform;
        // Moves the card and all its descendants onto the slot's layer.
        card_trans.ChangeLayersRecursively(slot.layer);
        card_trans.parent = slot.transform;
        // Quest cards are scaled to 0.8 on x and y. All other cards keep their natural scale.
        card_trans.localScale = card.GetModel().isQuest() ? new Vector3(0.8f, 0.8f, 1f) : Vector3.one;
        card_trans.localPosition = Vector3.zero;
        card_trans.localRotation = Quaternion.identity;

        card.Dispatch(UICardBase.State.PREVIEW);
    }

    #endregion
}

/// <summary>
/// Sets the layer on the transform and on every descendant, depth first. One overload takes a layer
/// index. The other takes a layer name, looked up with LayerMask.NameToLayer, which returns -1 for
/// an unknown name.
/// </summary>
internal static class TransformExtensiuons
{
    public static void ChangeLayersRecursively(this Transform trans, string name)
    {
        trans.gameObject.layer = LayerMask.NameToLayer(name);
        foreach (Transform child in trans)
        {
            child.ChangeLayersRecursively(name);
        }
    }

    public static void ChangeLayersRecursively(this Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach (Transform child in trans)
        {
            child.ChangeLayersRecursively(layer);
        }
    }
}
