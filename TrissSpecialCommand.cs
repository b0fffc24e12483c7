/// <summary>
/// Interactive play notifies and submits the special action first; both paths then select one
/// chargeable Triss spell card and add a charge to it.
/// </summary>
internal class TrissSpecialCommand : ModedCommand {

    public TrissSpecialCommand(Command next = null) {
        this.next = next;
    }

    public override Command executeInteractive() {
        return new NotificationCommand(NotificationSystem.MessageFactory.createMsgActionTrissSpecial(), new ActionSubmitCommand(HandController.Get.specialActionSwitch, executePassive()));
    }

    public override Command executePassive() {
        return new SelectInventoryCardCommand(1, next, SelectInventoryCardCommand.Mode.CHARGE_ADD, Card.Type.XPTrissSpell);
    }
}
