/// <summary>
/// Branches on the current character's isBreakSpecialAction flag: when it is set, execution
/// continues with stopSpecial, otherwise with makeSpecial, which is stored as next.
/// </summary>
internal class VerifyBreakSpecialCommand : Command {

    private Command stopSpecial;

    public VerifyBreakSpecialCommand(Command makeSpecial = null, Command stopSpecial = null) {
        this.next = makeSpecial;
        this.stopSpecial = stopSpecial;
    }

    public override Command execute() {
        if (GameStateController.Get.currentCharacter.isBreakSpecialAction) {
            next = stopSpecial;
        }
        return next;
    }

}
