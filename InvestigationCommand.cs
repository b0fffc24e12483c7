/*
 * Builds the investigation action as one prepared command for each trail deck (magic, diplomacy,
 * combat). The player picks one through a notification, or the AI picks one. Unless notAction is
 * set, each deck command is wrapped to submit the investigation action before the draw and end it
 * afterwards. The draw itself is built only when it runs, so extra-draw bonuses and resolve-all
 * flags are read from the character when a deck is chosen, not at construction.
 */
using UnityEngine;

class InvestigationCommand : ModedCommand {

  private Command magic;
  private Command diplomacy;
  private Command combat;
  /// <summary>
  /// Shared by all three deck commands and never reset, so a bonus added in one run stays in amount
  /// for later runs of this instance.
  /// </summary>
  private int amount;

  public InvestigationCommand(Command next = null, int amount = 1, bool notAction = false, bool isDiscardAllRemaing = true,
    bool isResolveAllRemaingSetback = false, bool isResolveOneRemaingSetback = false, bool isDrawDiscarded = false, bool isResolveAll = false) {
    this.next = next;
    this.amount = amount;
    // Built in the constructor, so next must already be set above. The three commands differ only
    // in the trail deck passed.
    magic = createDrawInvestigationCardCommand(GameStateController.Get.TrailMagicDeck, notAction, isDiscardAllRemaing, isResolveAllRemaingSetback, isResolveOneRemaingSetback, isDrawDiscarded, isResolveAll);
    diplomacy = createDrawInvestigationCardCommand(GameStateController.Get.TrailDiplomacyDeck, notAction, isDiscardAllRemaing, isResolveAllRemaingSetback, isResolveOneRemaingSetback, isDrawDiscarded, isResolveAll);
    combat = createDrawInvestigationCardCommand(GameStateController.Get.TrailCombatDeck, notAction, isDiscardAllRemaing, isResolveAllRemaingSetback, isResolveOneRemaingSetback, isDrawDiscarded, isResolveAll);
  }

  private Command createDrawInvestigationCardCommand(UIDeck deck, bool notAction = false, bool isDiscardAllRemaing = false,
    bool isResolveAllRemaingSetback = false, bool isResolveOneRemaingSetback = false, bool isDrawDiscarded = false, bool isResolveAll = false) {
    if (notAction) {
      return createSimpleDrawInvestigationCardCommand(next, deck, isDiscardAllRemaing, isResolveAllRemaingSetback, isResolveOneRemaingSetback, isDrawDiscarded, isResolveAll);
    } else {
      return new ActionSubmitCommand(HandController.Get.investigationActionSwitch,
                                     createSimpleDrawInvestigationCardCommand(
        new ActionEndCommand(HandController.Get.investigationActionSwitch, next),
        deck, isDiscardAllRemaing, isResolveAllRemaingSetback, isResolveOneRemaingSetback, isDrawDiscarded, isResolveAll)
                                     );
    }
  }

  Command createSimpleDrawInvestigationCardCommand(Command next, UIDeck deck, bool isDiscardAllRemaing = false,
    bool isResolveAllRemaingSetback = false, bool isResolveOneRemaingSetback = false, bool isDrawDiscarded = false,
    bool isResolveAll = false) {
    return new CommandDelegateCommand((Command command) => {
      if (GameStateController.Get.currentCharacter.drawAdditionalInvestigation > 0) {
        // Example: amount 1 with drawAdditionalInvestigation 2 draws 3 cards, and the bonus is
        // cleared.
        amount += GameStateController.Get.currentCharacter.drawAdditionalInvestigation;
        GameStateController.Get.currentCharacter.drawAdditionalInvestigation = 0;
      }
      // After the draw, InvestigationTrapCommand checks the hand's trap flag and can offer another
      // draw from the same deck.
      command = new DrawCardStartCommand(deck, amount, new InvestigationTrapCommand(deck, command), null, isDiscardAllRemaing,
        isResolveAllRemaingSetback, isResolveOneRemaingSetback, isDrawDiscarded, GameStateController.Get.currentCharacter.resolveAllDrawn || isResolveAll);
      // resolveAllDrawn is used once and is cleared after it goes into this draw.
      GameStateController.Get.currentCharacter.resolveAllDrawn = false;
      return command;
    }, next);
  }

  public override Command executeInteractive() {
    return new NotificationCommand(NotificationSystem.MessageFactory.createMsgActionInvestigation(), magic, diplomacy, combat);
  }

  public override Command executePassive() {
    CharacterAI AI = GameStateController.Get.currentCharacter.getAI();
    return AI.pickInvestigationDeck(magic, diplomacy, combat);
  }
}
