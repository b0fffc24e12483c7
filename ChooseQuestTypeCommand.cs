/// <summary>
/// Sets which quest deck type the current character follows, and skips the choice when there is
/// nothing to choose. getNextCommand scans the allowed quest types and builds a
/// SetCharacterQuestTypeCommand for each one it finds. With no allowed type it returns next, and
/// with exactly one it returns that type's command. With several it returns null, and the caller
/// then asks the player through a notification or lets the AI pick.
/// </summary>
class ChooseQuestTypeCommand : ModedCommand {

  private Command magic;
  private Command diplomacy;
  private Command combat;

  public ChooseQuestTypeCommand(Command next = null) {
    this.next = next;
  }

  Command getNextCommand() {
    QuestType[] questTypes = GameStateController.Get.currentCharacter.getAllowedQuestTypes();
    bool haveMagic = false;
    bool haveDiplomacy = false;
    bool haveCombat = false;
    foreach (QuestType questType in questTypes) {
      if (questType == QuestType.MAGIC) {
        haveMagic = true;
        magic = new SetCharacterQuestTypeCommand(QuestType.MAGIC, next);
      } else if (questType == QuestType.DIPLOMACY) {
        haveDiplomacy = true;
        diplomacy = new SetCharacterQuestTypeCommand(QuestType.DIPLOMACY, next);
      } else if (questType == QuestType.COMBAT) {
        haveCombat = true;
        combat = new SetCharacterQuestTypeCommand(QuestType.COMBAT, next);
      }
    }

    int n = 0;
    if (haveMagic) n++;
    if (haveDiplomacy) n++;
    if (haveCombat) n++;

    // Example: with MAGIC and COMBAT allowed, n is 2, so the method returns null and the caller
    // offers the choice.
    if (n == 0) return next;
    else if (n == 1) {
      if (haveMagic) return magic;
      else if (haveDiplomacy) return diplomacy;
      else return combat;
    }

    return null;
  }

  public override Command executeInteractive() {
    Command command = getNextCommand();
    if (command != null) return command;

    HUDController.Get.showSelectQuest();
    // The options are given in the order diplomacy, magic, combat, while the AI call below takes
    // magic first.
    return new NotificationCommand(NotificationSystem.MessageFactory.createMsgChooseQuestDeck(), diplomacy, magic, combat);
  }

  public override Command executePassive() {
    Command command = getNextCommand();
    if (command != null) return command;

    CharacterAI AI = GameStateController.Get.currentCharacter.getAI();
    return AI.pickQuestDeck(magic, diplomacy, combat);
  }
}
