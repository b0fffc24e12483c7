/*
 * Stores the params' deck value in the current character's drawCardTypeBlock and then passes
 * straight on to success.
 */
using System.Collections;

class DrawCardBlockCommand : Command {
  public DrawCardBlockCommand(Command next) {
    this.next = next;
  }

  public override Command execute() {
    return next;
  }

  public static Command create(Hashtable json, Command success, Command fail) {
    Hashtable param = (Hashtable)json["params"];
    // Without params the field keeps its previous value.
    if (param != null) {
      GameStateController.Get.currentCharacter.drawCardTypeBlock = (string)param["deck"];
    }
    return new DrawCardBlockCommand(success);
  }
}
