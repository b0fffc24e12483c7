/// <summary>
/// Performs the rest action. If the character is not set to break rest, it submits the heal action,
/// heals two regular wounds and one severe wound, and ends the action. If it is set to break rest,
/// it submits and ends the action without healing. Both paths mark the stored ActionSlot as used.
/// Interactive characters first see a wound-removal notification before that check.
/// </summary>
class RestCommand : Command {

  ActionSlot actionSlot;

  public RestCommand(ref ActionSlot actionSlot, Command next = null) {
    this.next = next;
    this.actionSlot = actionSlot;
  }

  public override Command execute() {
    int amountRegularWounds = 2;
    int amountSevereWounds = 1;
    next = new VerifyBreakRestCommand(
      // Make rest
      new CommandDelegateCommand((Command command) => {
      command = new DelegateCommand(() => actionSlot |= ActionSlot.Used,
                                    new HealCommand(amountRegularWounds, amountSevereWounds, true, new ActionEndCommand(HandController.Get.healActionSwitch, command)));
      command = new ActionSubmitCommand(HandController.Get.healActionSwitch, command);
      return command;
    }, next),
      // End rest
      new CommandDelegateCommand((Command command) => {
      command = new DelegateCommand(() => actionSlot |= ActionSlot.Used, new ActionEndCommand(HandController.Get.healActionSwitch, command));
      command = new ActionSubmitCommand(HandController.Get.healActionSwitch, command);
      return command;
    }, next));
    if (GameStateController.Get.currentCharacter.isInteractiveMode()) {
      next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgRemoveWounds(true, amountRegularWounds, amountSevereWounds), next, null, null);
    }
    return next;
  }
}

/// <summary>
/// Chooses between the two rest paths at run time: endRest when the current character's
/// isBreakRestAction is set, otherwise makeRest.
/// </summary>
class VerifyBreakRestCommand : Command {

  Command endRest;

  public VerifyBreakRestCommand(Command makeRest, Command endRest) {
    this.next = makeRest;
    this.endRest = endRest;
  }

  public override Command execute() {
    if (GameStateController.Get.currentCharacter.isBreakRestAction)
      next = endRest;
    return next;
  }
}
