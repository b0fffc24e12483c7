/*
 * Shows the top cards of one or more decks and then lets a DrawCardCallbackCommand discard or keep
 * them. create reads the amount and flags from the JSON params and defers all deck reads until the
 * command runs after the card view is hidden. The two SELECT deck types first let the player or
 * the AI choose which deck to look at, while other types preview at once. executeCommand either
 * shows the cards and waits for a pick or a hide, or in passive mode finishes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class PreviewCardCommand : ModedCommand {

  List<Card> cards;
  bool discardAll;
  /// <summary>
  /// Passed into the callback's isResolveAllRemaingSetback slot. There it moves remaining traps
  /// into the selection, which keeps them out of the leftover discard.
  /// </summary>
  bool dontDiscardSetbeks;
  bool selectOne;

  public PreviewCardCommand(List<Card> cards, bool discardAll = false, bool dontDiscardSetbeks = false, bool selectOne = false, Command next = null) {
    this.next = next;
    this.cards = cards;
    this.discardAll = discardAll;
    this.dontDiscardSetbeks = dontDiscardSetbeks;
    this.selectOne = selectOne;
  }

  /// <summary>
  /// Appends the deck's top cards. A null result adds nothing.
  /// </summary>
  static void SubmitCard(List<Card> cards, List<Card> cardsToSubmit) {
    if (cardsToSubmit != null) {
      cards.AddRange(cardsToSubmit);
    }
  }

  public override Command executePassive() {
    return executeCommand(false);
  }

  public override Command executeInteractive() {
    return executeCommand(true);
  }

  protected Command executeCommand(bool isInteractive) {
    if (cards.Count > 0) {
      // drawCardOnDone is false, so OnDone only discards leftovers, and only when discardAll is
      // set.
      DrawCardCallbackCommand command = new DrawCardCallbackCommand(next, false, discardAll, dontDiscardSetbeks);
      // The callback shares this list and removes picked cards from it.
      command.allCards = cards;

      if (isInteractive) {
        // Hiding the view runs OnDone, which unsubscribes itself.
        CardViewController.Get.onHide += command.OnDone;
        foreach (Card card in cards) {
          card.Instatiate();
        }
        // With selectOne, picking any card calls OnCardSelected, which ends the preview on the
        // first pick. Otherwise the HUD gives a button that hides the view.
        if (selectOne) {
          foreach (Card card in cards) {
            card.view.onCardSelected = command.OnCardSelected;
          }
          HUDController.Get.renderDrawCards();
        } else {
          HUDController.Get.renderCardPreview(() => CardViewController.Get.Hide());
        }
        CardViewController.Get.Show(cards, UICardBase.Action.Draw, UICardBase.Position.Any, selectOne ? UICardBase.State.SELECT_SIMPLE : UICardBase.State.VIEW);
      } else
        command.OnDone();
      return command;
    }
    // With no cards, the preview is skipped.
    return next;
  }

  public static Command create(Hashtable json, Command success, Command fail) {
    Hashtable param = (Hashtable)json["params"];
    int amount = 1;
    bool discardAll = false;
    bool dontDiscardSetbeks = false;
    bool selectOne = false;
    List<Card> cards = new List<Card>();
    // Missing keys keep the defaults: amount 1 and every flag false.
    if (param["amount"] != null) {
      amount = (int)param["amount"];
    }
    if (param["discardAll"] != null) {
      discardAll = (bool)param["discardAll"];
    }
    if (param["dontDiscardSetbeks"] != null) {
      dontDiscardSetbeks = (bool)param["dontDiscardSetbeks"];
    }
    if (param["selectOne"] != null) {
      selectOne = (bool)param["selectOne"];
    }
    string deckType = (string)param["deck"];
    // Deferred so deck contents are read when the command runs, after the card view has been
    // hidden.
    return new HideCardViewCommand(new CommandDelegateCommand((Command command) => {
      if (string.Compare(deckType, "SELECT_Investigation") == 0) {
        // An empty deck gives a null option. If all options are null, the delegate falls through
        // to the plain continuation.
        Command magic = GameStateController.Get.TrailMagicDeck.GetCount() > 0 ? new PreviewCardCommand(GameStateController.Get.TrailMagicDeck.GetModel().GetTop(amount), discardAll, dontDiscardSetbeks, selectOne, command) : null;
        Command diplomacy = GameStateController.Get.TrailDiplomacyDeck.GetCount() > 0 ? new PreviewCardCommand(GameStateController.Get.TrailDiplomacyDeck.GetModel().GetTop(amount), discardAll, dontDiscardSetbeks, selectOne, command) : null;
        Command combat = GameStateController.Get.TrailCombatDeck.GetCount() > 0 ? new PreviewCardCommand(GameStateController.Get.TrailCombatDeck.GetModel().GetTop(amount), discardAll, dontDiscardSetbeks, selectOne, command) : null;
        if (magic != null || diplomacy != null || combat != null) {
          if (GameStateController.Get.currentCharacter.isInteractiveMode()) {
            return new NotificationCommand(NotificationSystem.MessageFactory.createMsgSelectInvestigationDeck(), magic, diplomacy, combat);
          } else {
            CharacterAI AI = GameStateController.Get.currentCharacter.getAI();
            return AI.pickInvestigationDeck(magic, diplomacy, combat);
          }
        }
      } else if (string.Compare(deckType, "SELECT_Fate") == 0) {
        Command good = GameStateController.Get.FateGoodDeck.GetCount() > 0 ? new PreviewCardCommand(GameStateController.Get.FateGoodDeck.GetModel().GetTop(amount), discardAll, dontDiscardSetbeks, selectOne, command) : null;
        Command bad = GameStateController.Get.FateBadDeck.GetCount() > 0 ? new PreviewCardCommand(GameStateController.Get.FateBadDeck.GetModel().GetTop(amount), discardAll, dontDiscardSetbeks, selectOne, command) : null;
        if (good != null || bad != null) {
          if (GameStateController.Get.currentCharacter.isInteractiveMode()) {
            // The middle slot is null, so only good and bad are offered.
            return new NotificationCommand(NotificationSystem.MessageFactory.createMsgSelectGoodOrBadFateDeck(), good, null, bad);
          } else {
            CharacterAI AI = GameStateController.Get.currentCharacter.getAI();
            return AI.pickFate(good, bad);
          }
        }
      } else {
        if (string.Compare(deckType, "XP") == 0)
          PreviewCardCommand.SubmitCard(cards, GameStateController.Get.GetCharacterDevelopmentDeck(GameStateController.Get.currentCharacter.characterType).GetModel().GetTop(amount));
        else if (string.Compare(deckType, "Investigation") == 0) {
          // The Investigation type previews all three trail decks together, with amount cards from
          // each. For amount 2 that is up to six cards.
          PreviewCardCommand.SubmitCard(cards, GameStateController.Get.TrailMagicDeck.GetModel().GetTop(amount));
          PreviewCardCommand.SubmitCard(cards, GameStateController.Get.TrailDiplomacyDeck.GetModel().GetTop(amount));
          PreviewCardCommand.SubmitCard(cards, GameStateController.Get.TrailCombatDeck.GetModel().GetTop(amount));
        } else
          PreviewCardCommand.SubmitCard(cards, GameStateController.Get.GetDeck(deckType).GetModel().GetTop(amount));
        return new PreviewCardCommand(cards, discardAll, dontDiscardSetbeks, selectOne, command);
      }
      return command;
    }, success));
  }
}
