/*
 * Lets the player or AI choose cards from an inventory deck and hands them to a
 * SelectInventoryCardCallbackCommand, which applies the mode. nextCommand filters the deck and
 * sizes the selection. It then auto-selects when there are no more candidates than the amount, or
 * otherwise defers to interactiveLogic or passiveLogic. When nothing matches it goes straight to
 * next, setting the callback's static results to zero discards and, for charge removal, a
 * shortfall equal to the whole requested amount. create builds the command from JSON params.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class SelectInventoryCardCommand : ModedCommand {

    /// <summary>
    /// Bit flags combined with |; isMode tests that all bits of a value are set, and DISCARD_RANDOM
    /// equals DISCARD | RANDOM.
    /// </summary>
    public enum Mode
    {
        USE = 0,
        CHARGE = 1,
        DISCARD = 2,
        RANDOM = 4,
        ADD = 0x08,
        REMOVE = 0x10,
        HALF = 0x20,
        ALL = 0x40,
        TWO = 0x80,
        THREE = 0x100,
        CHARGE_ADD = CHARGE | ADD,
        CHARGE_ADD_TWO = CHARGE | ADD | TWO,
        CHARGE_REMOVE = CHARGE | REMOVE,
        CHARGE_REMOVE_TWO = CHARGE | REMOVE | TWO,
        CHARGE_REMOVE_THREE = CHARGE | REMOVE | THREE,
        DISCARD_RANDOM = 6,
        CHARGE_REMOVE_HALF = CHARGE | REMOVE | HALF,
        CHARGE_REMOVE_ALL = CHARGE | REMOVE | ALL,
        CHARGE_ADD_ALL = CHARGE | ADD | ALL
    }

    private Mode mode;
    private int amount;

    private Card.Type filter;
    private bool reversFilter;
    private bool orMore;

    private UIDeck deck;

    private Hashtable variableAmount;
   
    public SelectInventoryCardCommand(UIDeck deck, int amount, Command next = null, Mode mode = Mode.USE, Card.Type filter = Card.Type.Unknown, bool reversFilter = false, Hashtable variableAmount = null, bool orMore = false) {
        this.next = next;
        this.amount = amount;
        this.filter = filter;
        this.mode = mode;
        this.reversFilter = reversFilter;
        this.deck = deck;
        this.variableAmount = variableAmount;
        this.orMore = orMore;
    }

    /// <summary>
    /// A filter of Unknown selects from the character's inventoryXP deck; any other filter selects
    /// the deck of that card type.
    /// </summary>
    public SelectInventoryCardCommand(int amount, Command next = null, Mode mode = Mode.USE, Card.Type filer = Card.Type.Unknown, bool reversFilter = false, Hashtable variableAmount = null, bool orMore = false) :
        this(filer == Card.Type.Unknown ? GameStateController.Get.currentCharacter.inventoryXP : GameStateController.Get.currentCharacter.GetDeck(filer),
                        amount, next, mode, filer, reversFilter, variableAmount, orMore) {
        
    }

    private delegate Command SelectDelegate(SelectInventoryCardCallbackCommand command, List<Card> cards, UIDeck deck);


    public override Command executeInteractive() {
        return nextCommand(interactiveLogic, true);
    }

    public override Command executePassive() {
        return nextCommand(passiveLogic, false);
    }

    private bool isMode(Mode mode) {
        return (this.mode & mode) == mode;
    }

    private Command nextCommand(SelectDelegate selectLogic, bool isInteractive) {
        if (variableAmount != null)
        {
            // A variable amount is resolved at execution time and replaces the stored amount.
            amount = ResourceSet.getAmount(variableAmount);
        }

        List<Card> selectedCards = deck.FindAll(item => {
            bool res = true;
            if (filter != Card.Type.Unknown) {
                res = reversFilter ? item.isNotType(filter) : item.isType(filter);
            }
            // In charge modes only chargeable cards qualify, and without ADD they must also report
            // IsCharge.
            return res && (!isMode(Mode.CHARGE) || (item.chargeable && (isMode(Mode.CHARGE_ADD) || item.IsCharge)));
        });

        if (selectedCards.Count > 0) {
            // HALF and ALL act on every candidate, so the amount becomes the candidate count.
            if (isMode(Mode.HALF) || isMode(Mode.ALL)) {
                amount = selectedCards.Count;
            }
            
            // RANDOM keeps a shuffled subset of amount cards and destroys the views of the rest.
            if (isMode(Mode.RANDOM) && selectedCards.Count > amount) {
                selectedCards.Shuffle();
                List<Card> final = selectedCards.GetRange(0, amount);
                List<Card> discarded = selectedCards.GetRange(amount, selectedCards.Count - amount);
                foreach (Card card in discarded) {
                    card.view.Destroy();
                }
                selectedCards = final;
            }


            // For example, amount 2 with 5 candidates and no orMore gives a cap and a minimum of
            // 2, with the info panel shown only when interactive; orMore raises the cap to all 5.
            SelectInventoryCardCallbackCommand command = new SelectInventoryCardCallbackCommand(!orMore ? Math.Min(amount, selectedCards.Count) : selectedCards.Count, mode, next, isInteractive && selectedCards.Count > amount, Math.Min(amount, selectedCards.Count));
            // With no more candidates than the amount there is nothing to choose, so all of them
            // are taken and the callback completes at once.
            if (selectedCards.Count <= amount) {
                foreach(Card card in selectedCards) {
                    command.OnAutoCardSelected(card.view);
                }
                command.OnDone();
                return command;
            }
            
            return selectLogic(command, selectedCards, deck);
        }

        SelectInventoryCardCallbackCommand.discardAmount = 0;
        // The shortfall defaults to the full removal requested: 2 for TWO, 3 for THREE, otherwise
        // 1.
        if (isMode(Mode.CHARGE_REMOVE)) {
            if (isMode(Mode.TWO)) {
                SelectInventoryCardCallbackCommand.removeChargeShortAmount = 2;
            } else if (isMode(Mode.THREE)) {
                SelectInventoryCardCallbackCommand.removeChargeShortAmount = 3;
            } else {
                SelectInventoryCardCallbackCommand.removeChargeShortAmount = 1;
            }
        } else {
            SelectInventoryCardCallbackCommand.removeChargeShortAmount = 0;
        }

        return next;
    }

    private Command interactiveLogic(SelectInventoryCardCallbackCommand command, List<Card> cards, UIDeck deck) {
        // The current card view is hidden before the selection view opens; the callback completes
        // on the next hide.
        return new HideCardViewCommand(
                new DelegateCommand(() => {
                    command.showFx = false;
                    CardViewController.Get.onHide += command.OnDone;
                    foreach (Card card in cards) {
                        card.view.onCardSelected = command.OnCardSelected;
                    }
                    // The pile for the filter, when found, has its counter collapsed and is what
                    // onConfirm hides instead of the whole inventory.
                    command.pile = HandController.Get.inventory.GetPile(filter);
                    if (command.pile != null)
                    {
                        command.pile.counterLabelTweener.colapse();
                    }
                    command.UpdateInfo();
                    CardViewController.Get.Show(cards, UICardBase.Action.Open, UICardBase.Position.Any, UICardBase.State.SELECT_MULTI, filter, reversFilter);
                }, command));
    }

    private Command passiveLogic(SelectInventoryCardCallbackCommand command, List<Card> cards, UIDeck deck) {
        CharacterAI characterAI = GameStateController.Get.currentCharacter.getAI();

        // The AI selects through OnCardSelected, up to the amount. The info panel is off for
        // passive runs, so no selection HUD is drawn, and the callback completes immediately.
        characterAI.pickCardSelection(cards, command.OnCardSelected, Math.Min(amount, cards.Count), deck, mode);
        command.OnDone();
        return command;
    }


    
    public static Command create(Hashtable json, Command success, Command fail) {
        Hashtable parameters = (Hashtable)json["params"];
        int amount = 1;
        Card.Type filter = Card.Type.Unknown;
        SelectInventoryCardCommand.Mode mode = SelectInventoryCardCommand.Mode.USE;
        bool reversFilter = false;
        bool orMore = false;
        if (parameters["amount"] != null) {
            amount = (int)parameters["amount"];
        }
        if (parameters["mode"] != null) {
            // An unrecognised mode name makes Parse return null, and .Value then throws
            // InvalidOperationException.
            mode = EnumUtils.Parse<SelectInventoryCardCommand.Mode>((string)parameters["mode"]).Value;
        }
        if (parameters["filter"] != null) {
            filter = CardFactory.cardTypeParser((string)parameters["filter"]);
        }
        if (parameters["reversFilter"] != null) {
            reversFilter = (bool)parameters["reversFilter"];
        }
        if (parameters["orMore"] != null) {
            orMore = (bool)parameters["orMore"];
        }

        // When variable_amount is present, the whole params table is passed on for
        // ResourceSet.getAmount to read at execution time.
        SelectInventoryCardCommand command = new SelectInventoryCardCommand(amount, success, mode, filter, reversFilter,
                parameters["variable_amount"] == null ? null : parameters, orMore);


        return command;
    }
}
