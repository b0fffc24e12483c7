/// <summary>
/// After an investigation draw, if the hand flagged a trap, clears the flag and asks whether to
/// draw one more card from the same deck. That new draw is checked again the same way. If no trap
/// was flagged, it simply continues.
/// </summary>
class InvestigationTrapCommand : Command {

  UIDeck deck;

  public InvestigationTrapCommand(UIDeck deck, Command next = null) {
    this.next = next;
    this.deck = deck;
  }

  public override Command execute() {
    if (HandController.Get.isTrapDrawn) {
      HandController.Get.isTrapDrawn = false;
      next = new ConfirmationDialogCommand(new DrawCardStartCommand(deck, 1, new InvestigationTrapCommand(deck, next)), next, NotificationSystem.MessageFactory.createMsgBodyActionInvestigationTrapConfirm());
    }
    return next;
  }
}
