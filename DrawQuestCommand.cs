/*
 * Draws quest cards from the deck that matches the current character's quest type. Both modes show
 * the quest selection HUD and build a single DrawCardStartCommand. Passive mode also reads the
 * AI's rush mode, which can add a victory point filter.
 */
using System.Collections;

class DrawQuestCommand : ModedCommand {
  /// <summary>
  /// In single-quest games or AI rush mode, only quests worth this many victory points pass the
  /// filter.
  /// </summary>
  private readonly int VictoryPointValueMatchingQuestForsSingleQuestGame = 8;

  public DrawQuestCommand(Command next = null) {
    this.next = next;
  }

  public override Command executeInteractive() {
    return createCommand(false);
  }

  public override Command executePassive() {
    return createCommand(true);
  }

  private Command createCommand(bool isPassive) {
    HUDController.Get.showSelectQuest();
    UIDeck deck = GameStateController.Get.GetQuestDeck(GameStateController.Get.currentCharacter.questType);
    int amount = 2;
    // Extra quest draws are used once: with drawAdditionalQuest 1, amount becomes 3 and the
    // counter resets to 0.
    if (GameStateController.Get.currentCharacter.drawAdditionalQuest > 0) {
      amount += GameStateController.Get.currentCharacter.drawAdditionalQuest;
      GameStateController.Get.currentCharacter.drawAdditionalQuest = 0;
    }
    DrawCardStartCommand drawCardStartCommand = new DrawCardStartCommand(deck, amount, next);
    bool checkSimpleQuestBug = false;
    if (isPassive) {
      CharacterAI AI = GameStateController.Get.currentCharacter.getAI();
      checkSimpleQuestBug = AI.isRushMode;
    }
    if (GameStateController.Get.questGoal == 1 || checkSimpleQuestBug) {
      // The filter casts each card to Quest and compares its victoryPoints.
      drawCardStartCommand.setFilter((obj) => (obj as Quest).victoryPoints == VictoryPointValueMatchingQuestForsSingleQuestGame);
    }
    return drawCardStartCommand;
  }

  public static Command create(Hashtable json, Command success, Command fail) {
    return new DrawQuestCommand(success);
  }
}
