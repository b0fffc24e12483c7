/// <summary>
/// Asks the player or the AI which of three Geralt dice modes to block. The choice is stored on the
/// Geralt character, and a blocked-die notification is shown before continuing. The die commands
/// are rebuilt on each run, so they capture the current next.
/// </summary>
class SelectGeraltDiceCommand : ModedCommand {

  private Command die_1;
  private Command die_2;
  private Command die_3;

  private Geralt geratCharacter;

  public SelectGeraltDiceCommand(Geralt geratCharacter, Command next = null) {
    this.next = next;
    this.geratCharacter = geratCharacter;
  }

  Command createDieCommand(DiceController.Mode mode) {
    return new DelegateCommand(() => {
      // Runs only when its option is picked, so blockedDice stays unchanged until then.
      geratCharacter.blockedDice = mode;
    }, new NotificationCommand(NotificationSystem.MessageFactory.createMsgDiceBlocked(mode), next, null, null));
  }

  void initDieCommands() {
    die_1 = createDieCommand(DiceController.Mode.GERALT_1);
    die_2 = createDieCommand(DiceController.Mode.GERALT_2);
    die_3 = createDieCommand(DiceController.Mode.GERALT_3);
  }

  public override Command executeInteractive() {
    initDieCommands();
    return new NotificationCommand(NotificationSystem.MessageFactory.createMsgSelectGeraltDiceBlocked(), die_1, die_2, die_3);
  }

  public override Command executePassive() {
    initDieCommands();
    CharacterAI AI = GameStateController.Get.currentCharacter.getAI();
    return AI.pickDie(die_1, die_2, die_3);
  }
}
