/*
 * Shows one card in the card view and waits on a DrawCardCallbackCommand until the card is picked,
 * the view hides, or an optional timer runs out. The card is shown only after the view has been
 * hidden, and the chain continues into the callback.
 */
using UnityEngine;

class ShowCardCommand : Command {
  Card card;
  UICardBase.State state;
  DrawCardCallbackCommand command;
  UICardBase.Action action;

  public ShowCardCommand(Card card, UICardBase.State state = UICardBase.State.VIEW, Command next = null, bool drawCardOnDone = true, UICardBase.Action action = UICardBase.Action.Show, float autoContinueDelay = -1.0f) {
    this.card = card;
    this.state = state;
    this.next = next;
    this.action = action;
    this.command = new DrawCardCallbackCommand(next, drawCardOnDone);
    // The timer starts at construction, not when the card is shown. A delay of 0 or less turns it
    // off.
    if (autoContinueDelay > 0.0f) {
      this.command.SetAutoDone(autoContinueDelay);
    }
  }

  public override Command execute() {
    return new HideCardViewCommand(new DelegateCommand(() => {
      UICardBase view = card.Instatiate();
      view.onCardSelected = command.OnCardSelected;
      CardViewController.Get.onHide += command.OnDone;
      CardViewController.Get.Show(card, action,
                                  UICardBase.Position.Any, state);
    }, command));
  }
}

/// <summary>
/// Shows a card in the VIEW_AUTO state, with drawing on done enabled.
/// </summary>
class AutoShowCardCommand : Command {

  Card card;
  public AutoShowCardCommand(Card card, Command next = null) {
    this.card = card;
    this.next = next;
  }

  public override Command execute() {
    return new ShowCardCommand(card, UICardBase.State.VIEW_AUTO, next, true, UICardBase.Action.Show);
  }
}
