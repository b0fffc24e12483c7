/// <summary>
/// Asks the current character for its special command and ends the special action afterwards.
/// </summary>
class SpecialCommand : Command {

  public SpecialCommand(Command next = null) {
    this.next = next;
  }

  public override Command execute() {
    return GameStateController.Get.currentCharacter.getSpecialCommand(new ActionEndCommand(HandController.Get.specialActionSwitch, next));
  }
}
