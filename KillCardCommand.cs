/*
 * Discards the card on top of the played-task stack into a deck. execute unbinds the card from the
 * current character and runs the card's own discard command first when it has one. makeKill then
 * removes the card from the deck once any discard animation ends and dispatches CardKill triggers.
 * create reads the deck name from a string params value.
 */
using System.Collections;

internal class KillCardCommand : Command {

    private UIDeck deck;

    public KillCardCommand(UIDeck deck, Command next = null) {
        this.next = next;
        this.deck = deck;
    }

    public KillCardCommand(Card card, Command next = null) {
        // The card is pushed so that execute finds it as the current card; the TerminateCommand
        // wrapped around next runs after the kill.
        GameStateController.Get.currentlyPlayedTask.Push(card);
        this.next = new TerminateCommand(next);
        deck = GameStateController.Get.GetDeck(card.type);
    }

    private Command makeKill(Card card, Command command) {
        if (!card.isEvent()) {
            RemoteController.Get.BroadcastMessage(new KillCardRemoteMessage(card, deck));
        }

        DelegateCallbackCommand killCard = new DelegateCallbackCommand(() => {
            deck.KillCard(card, false);
            // Records the last discarded type; good-fate cards discarded by anyone but Dandelion
            // also have their ids stacked separately.
            GameStateController.Get.currentCharacter.lastDiscardedCardType = card.type;
            if (card.type == Card.Type.FateGood && GameStateController.Get.currentCharacter.characterType != Character.Type.DANDELION) {
                GameStateController.Get.discardedGoodFateCardsByNotDadnelion.Push(card.id);
            }
        }, new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.CardKill, command));
        // Only a bound view that is neither in a deck nor disabled waits for the hide event; a
        // remote character's hidden card waits without playing the discard animation.
        if (card.isViewBinded() && card.view.GetState() != UICardBase.State.DECK && card.view.GetState() != UICardBase.State.DISABLED) {
            CardViewController.Get.onHide += killCard.OnDone;
            if (!GameStateController.Get.currentCharacter.isRemoteMode() || card.view.isVisible) {
                card.view.KillAction(UICardBase.Action.Discard);
            }

        } else {
            killCard.OnDone();
        }

        return killCard;
    }

    public override Command execute() {
        Character character = GameStateController.Get.currentCharacter;
        Card card = GameStateController.Get.currentlyPlayedTask.CurrentCard();
        character.UnBindCard(card);

        if (card.isDiscardTask()) {

            return card.createDiscardCommand(new CommandDelegateCommand((Command command) => {
                return makeKill(card, command);
            },next));
        }

        return makeKill(card, next);

    }

    public static Command create(Hashtable json, Command success, Command fail) {
        string param = (string)json["params"];
        UIDeck deck = GameStateController.Get.GetDeck(param);

        KillCardCommand command = new KillCardCommand(deck, success);

        return command;
    }
}
