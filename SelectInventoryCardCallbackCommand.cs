/*
 * Collects the inventory cards chosen for a SelectInventoryCardCommand and turns them into
 * commands by mode in OnDone. CHARGE cards are charged or drained in place, DISCARD cards are
 * queued for killing, and other cards are shown and used. The player and the AI both select
 * through OnCardSelected, and automatic picks go through OnAutoCardSelected. OnDone also resets
 * and fills the static discardAmount and removeChargeShortAmount, which hold the latest outcome
 * across instances.
 */
using System.Collections.Generic;
using UnityEngine;

internal class SelectInventoryCardCallbackCommand : CallbackCommand {

    private int minAmount;
    /// <summary>
    /// amount caps how many cards may be selected; minAmount is the count needed before confirming
    /// is allowed.
    /// </summary>
    private int amount;
    public bool showFx = true;

    private List<Card> cards;
    private SelectInventoryCardCommand.Mode mode;
    private bool showInfoPanel;

    public InventoryPile pile;

    private static int discardAmount_;
    public static int discardAmount {
        set { discardAmount_ = value; }
        get { return discardAmount_; }
    }

    private static int removeChargeShortAmount_;
    public static int removeChargeShortAmount {
        set { removeChargeShortAmount_ = value; }
        get { return removeChargeShortAmount_; }
    }

    public SelectInventoryCardCallbackCommand(int amount, SelectInventoryCardCommand.Mode mode = SelectInventoryCardCommand.Mode.USE,
                                                Command next = null, bool showInfoPanel = true, int minAmount = 0) {
        this.next = next;
        this.cards = new List<Card>();
        this.amount = amount;
        this.mode = mode;
        this.showInfoPanel = showInfoPanel;
        this.minAmount = minAmount;
    }

    private void onConfirm() {
        if (pile == null)
        {
            HandController.Get.inventory.Hide();
        }
        else
        {
            pile.OnHideInventory();
        }
    }

    public void UpdateInfo() {
        // Remaining equals minAmount minus the number selected. When amount equals minAmount the
        // bare count is shown, otherwise the localized MsgOrMore template; for example, minAmount
        // 2 with one card selected shows 1 and keeps confirm disabled.
        string info = string.Format(amount == minAmount ? "{0}" : DynamicLocalization.Localize("MsgOrMore"), minAmount - cards.Count);
        if (showInfoPanel) {
            HUDController.Get.renderSelectCards(info, minAmount - cards.Count <= 0, onConfirm);
        }
    }

    private bool isMode(SelectInventoryCardCommand.Mode mode) {
        // True only when every bit of the given mode is set; USE is zero, so a USE check always
        // passes.
        return (this.mode & mode) == mode;
    }

    public bool OnCardSelected(UICardBase card) {
        Card model = card.GetModel();
        bool wasSelected = card.GetState() == UICardBase.State.SELECTED;

        if (wasSelected) {
            // Deselecting at the cap reverses the SELECT_MULTI/VIEW swap made when the cap was
            // reached below.
            if (cards.Count >= amount) {
                CardViewController.Get.CardDispatch(UICardBase.State.SELECT_MULTI, UICardBase.State.VIEW);
            }
            card.Dispatch(UICardBase.State.SELECT_MULTI);
            cards.Remove(model);
        } else {
            if (cards.Count < amount) {
                card.Dispatch(UICardBase.State.SELECTED);
                cards.Add(model);
                if (cards.Count >= amount) {
                    CardViewController.Get.CardDispatch(UICardBase.State.VIEW, UICardBase.State.SELECT_MULTI);
                }
            }
        }

        UpdateInfo();

        return false;
    }

    public bool OnAutoCardSelected(UICardBase card) {
        // Automatic picks bypass the cap and the view state changes.
        cards.Add(card.GetModel());
        return false;
    }

    public void OnDone() {

        HUDController.Get.renderEmpty();

        CardViewController.Get.onHide -= OnDone;

        // Each iteration below wraps next, so processing in reverse makes the resulting chain run
        // in the original selection order.
        cards.Reverse();

        discardAmount = 0;
        foreach (Card card in cards) {
            if (isMode(SelectInventoryCardCommand.Mode.CHARGE)) {
                int chargeAmount = card.chargeAmount;
                int removeChargeAmount = card.removeChargeAmount;
                
                if (isMode(SelectInventoryCardCommand.Mode.TWO)) {
                    card.chargeAmount = 2;
                    card.removeChargeAmount = 2;
                } else if (isMode(SelectInventoryCardCommand.Mode.THREE)) {
                    card.chargeAmount = 3;
                    card.removeChargeAmount = 3;
                }

                // additionalCharge goes to the first charged card only and is then cleared.
                if (GameStateController.Get.currentCharacter.additionalCharge > 0)
                {
                    card.chargeAmount += GameStateController.Get.currentCharacter.additionalCharge;
                    GameStateController.Get.currentCharacter.additionalCharge = 0;
                }

                if (isMode(SelectInventoryCardCommand.Mode.REMOVE) &&
                    (isMode(SelectInventoryCardCommand.Mode.HALF) ||  isMode(SelectInventoryCardCommand.Mode.ALL))) {
                    int discardUnits = isMode(SelectInventoryCardCommand.Mode.HALF) ? 2 : 1;
                    // HALF divides the current ChargeValue by 2 and ALL by 1, rounding up, to get
                    // the number of Charge calls; for example, ChargeValue 5 with HALF gives 3
                    // calls.
                    int chargeSteps = (int)Mathf.Ceil((float)card.ChargeValue / discardUnits);
                    for (int j = 0; j < chargeSteps; j++) {
                        card.Charge(isMode(SelectInventoryCardCommand.Mode.CHARGE_REMOVE), showFx, true);
                    }
                } else {

                    if (isMode(SelectInventoryCardCommand.Mode.CHARGE_REMOVE)) {
                        // Stores how far the removal falls short; removing 2 from a card with
                        // ChargeValue 1 stores 1.
                        removeChargeShortAmount = Mathf.Max(card.removeChargeAmount - card.ChargeValue, 0);
                    }
                    card.Charge(isMode(SelectInventoryCardCommand.Mode.CHARGE_REMOVE), showFx, true);
                }

                // The per-card amounts overridden for TWO or THREE are restored after charging.
                card.chargeAmount = chargeAmount;
                card.removeChargeAmount = removeChargeAmount;

                next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.Resource, next);
            } else if (isMode(SelectInventoryCardCommand.Mode.DISCARD)) {
                discardAmount++;
                HandController.Get.inventory.UnBindCard(card, false);
                // The pushes and the chain wrapping both follow the reversed list, so the last
                // card pushed belongs to the first KillCardCommand to run, which reads it as the
                // current card.
                GameStateController.Get.currentlyPlayedTask.Push(card);
                UIDeck deck = GameStateController.Get.GetDeck(card.type);
                next = new TerminateCommand(next);
                next = new KillCardCommand(deck, next);
                next = new DelegateCommand(() => {
                    ActivityController.Get.SubmitCardAndBrodcast(card.id, "Activity-Drew-Card", "ActivityDiscardedCard", false, deck.id, card.description.title);
                }, next);
            } else {
                next = new AutoShowCardCommand(card, card.createUseCommand(next));
            }
        }
        this.isDone = true;
    }

}
