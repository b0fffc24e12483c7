/*
 * Turns a dispatched task into an event card on top of the event deck and shows it. The chain then
 * waits until the player selects the card or, when not interactive, until the card view hides.
 * ExecuteEventCallbackCommand then removes the card and runs its draw task. The static sender
 * field holds the sending character while the event is open and is cleared once the card leaves
 * the deck.
 */
using System.Collections;
using System.Collections.Generic;

[SerializeAll]
class EventCommand : ModedCommand {
   
    string id;
    string senderName;
    object task;
    object description;

    public EventCommand(): base() { }

    public EventCommand(string senderName, string id, object task, object description, Command next = null) {
        this.id = id;
        this.next = next;
        this.task = task;
        this.description = description;
        this.senderName = senderName;
    }

    Command executeInternal(bool isInteractive) {

        Character character =  GameStateController.Get.GetCharacter(senderName);
        // The description must be a Hashtable, and the card subheader shows the sending
        // character's avatar name.
        CardDesctiption cardDescription = CardFactory.Get.createCardDescription((Hashtable)description, null);
        cardDescription.subheader = character.avatarName;
        Card eventCard = CardFactory.createCard(Card.Type.Event, cardDescription, id);
        eventCard.drawTask = new Task(task, eventCard);

        UIDeck deck = GameStateController.Get.EventDeck;
        deck.AddTop(eventCard);
        deck.InstantiateCard(eventCard);

        ExecuteEventCallbackCommand callBack = new ExecuteEventCallbackCommand(eventCard, next);
        ExecuteEventCallbackCommand.sender = character;

        if (isInteractive) {
            eventCard.view.onCardSelected = (UICardBase c) => {
                callBack.OnDone();
                return true;
            };
        } else {
            CardViewController.Get.onHide += callBack.OnDone;
        }

        // The callback replaces next, so the chain resumes only after OnDone has set isDone.
        next = callBack;

        CardViewController.Get.Show(eventCard, UICardBase.Action.Show,
            UICardBase.Position.Any, isInteractive ? UICardBase.State.SELECT_SIMPLE : UICardBase.State.VIEW_AUTO, Card.Type.Unknown);
        return next;
    }

    public override Command executeInteractive() {
        return executeInternal(true);
    }

    public override Command executePassive() {
        return executeInternal(false);
    }
}

class ExecuteEventCallbackCommand : CallbackCommand {
    public static Character sender = null;
    Card eventCard;
    public ExecuteEventCallbackCommand(Card eventCard, Command next=null) {
        this.next = next;
        this.eventCard = eventCard;
    }

    public void OnDone() {
        // The follow-up is built back to front, so the kill command runs first, then the card's
        // draw command, then the delegate that removes the card and clears sender, then the
        // original next.
        UIDeck deck = GameStateController.Get.EventDeck;
        next = new DelegateCommand(() => {
            deck.Remove(eventCard);
            sender = null;
        }, next);
        
        next = eventCard.createDrawCommand(next);
        next = new KillCardCommand(deck, next);
        isDone = true;
    }
}
