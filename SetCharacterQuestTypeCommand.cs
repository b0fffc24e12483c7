/// <summary>
/// Sets the current character's quest type to the given value, then continues to next.
/// </summary>
class SetCharacterQuestTypeCommand : Command {
  QuestType questType;

  public SetCharacterQuestTypeCommand(QuestType questType, Command next = null) {
    this.next = next;
    this.questType = questType;
  }

  public override Command execute() {
    GameStateController.Get.currentCharacter.questType = questType;
    return next;
  }
}
