/// <summary>
/// Runs the development action: draw two cards from the current character's XP deck, then end the
/// action. In interactive mode a notification first offers to submit the action, which leads into
/// the same draw.
/// </summary>
class DevelopmentCommand : ModedCommand {
  public DevelopmentCommand(Command next = null) {
    this.next = next;
  }

  public override Command executeInteractive() {
    return new NotificationCommand(NotificationSystem.MessageFactory.createMsgActionDevelopment(), new ActionSubmitCommand(HandController.Get.developmentActionSwitch, executePassive()), null, null);
  }

  public override Command executePassive() {
    return new DrawCardStartCommand(GameStateController.Get.currentCharacter.XPDeck, 2, new ActionEndCommand(HandController.Get.developmentActionSwitch, next));
  }
}
