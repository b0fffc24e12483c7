/// <summary>
/// Interactive play shows a notification and submits the special action first. Both paths then
/// charge every chargeable Geralt potion card, since ALL mode replaces the zero amount with the
/// match count.
/// </summary>
internal class GeraltSpecialCommand : ModedCommand {

    public GeraltSpecialCommand(Command next = null) {
        this.next = next;
    }

    public override Command executeInteractive() {
        return new NotificationCommand(NotificationSystem.MessageFactory.createMsgActionGeraltSpecial(), new ActionSubmitCommand(HandController.Get.specialActionSwitch, executePassive()));
    }

    public override Command executePassive() {
        return new SelectInventoryCardCommand(0, next, SelectInventoryCardCommand.Mode.CHARGE_ADD_ALL, Card.Type.XPGeraltPotion);
    }
}
