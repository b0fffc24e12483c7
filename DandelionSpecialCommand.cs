/// <summary>
/// Gives 2 gold. Interactively the break flag is checked first: if unset, a notification and a
/// special-action submit lead to the gold; if set, a different notification and submit continue
/// without gold.
/// </summary>
internal class DandelionSpecialCommand : ModedCommand {

    public DandelionSpecialCommand(Command next = null) {
        this.next = next;
    }

    public override Command executeInteractive() {
        return new VerifyBreakSpecialCommand(
            new NotificationCommand(NotificationSystem.MessageFactory.createMsgActionDandelionSpecial(false), new ActionSubmitCommand(HandController.Get.specialActionSwitch, executePassive()))
            , new NotificationCommand(NotificationSystem.MessageFactory.createMsgActionDandelionSpecial(true), new ActionSubmitCommand(HandController.Get.specialActionSwitch, next)));
    }

    public override Command executePassive() {
        return new ResourceCommand(new GoldResource(2), next);
    }
}
