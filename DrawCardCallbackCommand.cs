/*
 * Collects the cards a player or the AI picks from a draw and, once done, builds the steps that
 * resolve and discard them. OnCardSelected moves a card from allCards into selectedCards and can
 * finish at once. OnDone also runs from the card view's onHide event or from the timer set by
 * SetAutoDone. OnDone uses the flags to move some remaining cards into the selection, wraps next
 * in draw, show and discard steps, and sets isDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class DrawCardCallbackCommand : CallbackCommand {
  protected List<Card> selectedCards;
  protected bool drawCardOnDone;
  protected bool isDiscardAllRemaing;
  protected bool isResolveAllRemaingSetback;
  protected bool isResolveOneRemaingSetback;
  protected bool isResolveAll;
  /// <summary>
  /// Set when a selected or force-resolved card is a trap. OnDone reads it, and it is reported to
  /// the hand when MonitorTrapCard is set.
  /// </summary>
  protected bool isTrapDrawn;
  /// <summary>
  /// Cards still on offer. When it is null, all handling of remaining cards is skipped.
  /// </summary>
  public List<Card> allCards;

  public DrawCardCallbackCommand(Command next = null, bool drawCardOnDone = true,
                                 bool isDiscardAllRemaing = false,
                                 bool isResolveAllRemaingSetback = false,
                                 bool isResolveOneRemaingSetback = false,
                                 bool isResolveAll = false) {
    this.next = next;
    selectedCards = new List<Card>();
    this.drawCardOnDone = drawCardOnDone;
    this.isDiscardAllRemaing = isDiscardAllRemaing;
    this.isResolveAllRemaingSetback = isResolveAllRemaingSetback;
    this.isResolveOneRemaingSetback = isResolveOneRemaingSetback;
    this.isResolveAll = isResolveAll;
  }

  IEnumerator DelayedCallbeck(float delay, System.Action callback) {
    yield return new WaitForSeconds(delay);
    callback();
  }

  public void SetAutoDone(float delay) {
    // Runs on the game state controller's coroutine runner, so OnDone fires after delay seconds
    // even if the player has not acted.
    GameStateController.Get.StartCoroutine(DelayedCallbeck(delay, OnDone));
  }

  public bool MonitorTrapCard { get; set; }

  public bool OnCardSelected(UICardBase card) {
    return OnCardSelected(card, true);
  }

  void Select(Card card) {
    if (card.isTrap()) {
      isTrapDrawn = true;
    }
    selectedCards.Add(card);
    if (allCards != null) {
      // Removing the card from allCards keeps a picked card from also being discarded as a
      // leftover.
      allCards.Remove(card);
    }
  }

  public bool OnCardSelected(UICardBase card, bool makeDone) {
    Select(card.GetModel());
    if (makeDone) {
      CardViewController.Get.DisableCards();
      OnDone();
    }
    return true;
  }

  /// <summary>
  /// Each helper returns a CommandDelegateCommand that builds its step only when it runs, with
  /// commandIn as the continuation.
  /// </summary>
  Command CreateDrawCommand(Card card, Command commandIn) {
    return new CommandDelegateCommand((Command command) => {
      ActivityController.Get.SubmitCardAndBrodcast(card.id, "Activity-Drew-Card", "ActivityDrewCard", false, GameStateController.Get.GetDeck(card.type).id, card.description.title);
      command = card.createDrawCommand(command);
      if (card.isQuest()) {
        // For quest cards, each side quest and the support quest add their own draw step around
        // the card's step.
        foreach (SideQuest sideQuest in ((Quest)card).sideQuests) {
          command = sideQuest.createDrawCommand(command);
        }
        command = ((Quest)card).supportQuest.createDrawCommand(command);
      }
      return command;
    }, commandIn);
  }

  Command DiscardCard(Card card, Command command) {
    return new CommandDelegateCommand((Command commandIn) => {
      return new KillCardCommand(card, commandIn);
    }, command);
  }

  Command DrawCard(Card card, Command command) {
    return new CommandDelegateCommand((Command commandIn) => {
      // A player gets a selectable card that resolves through its own callback. The AI sees the
      // card for autoHideDelay, and the draw is chained directly.
      return !GameStateController.Get.currentCharacter.isAIMode() ?
        new ShowCardCommand(card, UICardBase.State.SELECT_SIMPLE, commandIn, true, UICardBase.Action.Draw) :
        new ShowCardCommand(card, UICardBase.State.VIEW, CreateDrawCommand(card, commandIn), false, UICardBase.Action.Draw, CardViewController.autoHideDelay);
    }, command);
  }

  Command DiscardRemainigCards(Command command) {
    if (allCards != null && isDiscardAllRemaing) {
      foreach (Card card in allCards) {
        command = DiscardCard(card, command);
      }
    }
    return command;
  }

  Command DiscardSlectedCards(Command command) {
    if (selectedCards != null) {
      foreach (Card card in selectedCards) {
        command = DiscardCard(card, command);
      }
    }
    return command;
  }

  public virtual void OnDone() {
    // Unsubscribing first keeps a later hide of the card view from running OnDone a second time.
    CardViewController.Get.onHide -= OnDone;
    HUDController.Get.renderEmpty();
    bool orderedResolved = false;
    if (allCards != null) {
      // Loops over a copy because matching cards are removed from allCards inside the loop.
      foreach (Card card in new List<Card>(allCards)) {
        // isResolveAll takes every card, and isResolveAllRemaingSetback takes every trap.
        // isResolveOneRemaingSetback takes only the first trap, because orderedResolved is true
        // after that. Forced cards go to the front of selectedCards.
        if (isResolveAll || ((isResolveAllRemaingSetback || (isResolveOneRemaingSetback && !orderedResolved)) && card.isTrap())) {
          orderedResolved = true;
          isTrapDrawn = true;
          selectedCards.Insert(0, card);
          allCards.Remove(card);
        }
      }
    }
    if (drawCardOnDone) {
      bool isAIMode = GameStateController.Get.currentCharacter.isAIMode();
      // Example: one card picked, no monitored trap and not AI, so leftovers are discarded and
      // only that card's draw is chained.
      if (selectedCards.Count == 1 && (!GameStateController.Get.currentCharacter.monitorSetbaks || !isTrapDrawn) && !isAIMode) {
        next = DiscardRemainigCards(next);
        next = CreateDrawCommand(selectedCards[0], next);
      } else if (selectedCards.Count > 1 || (GameStateController.Get.currentCharacter.monitorSetbaks && isTrapDrawn) || isAIMode) {
        next = new DispatchTriggersCommand(
          TaskDispatcher.Trigger.Event.DrawSetbeck,
          new CommandDelegateCommand((Command command) => {
            foreach (Card card in selectedCards) {
              if (card.isTrap() && GameStateController.Get.currentCharacter.discardAllSetbaks) {
                if (GameStateController.Get.currentCharacter.drawInvestigationForEachDiscardedSetback) {
                  command = new DrawCardStartCommand(card.parentDeck.getView(), 1, command);
                }
              } else
                command = DrawCard(card, command);
            }
            // Both character flags last for one use and are cleared after this pass.
            GameStateController.Get.currentCharacter.drawInvestigationForEachDiscardedSetback = false;
            GameStateController.Get.currentCharacter.discardAllSetbaks = false;
            return command;
          }, next), false);
        next = DiscardSlectedCards(next);
        next = DiscardRemainigCards(next);
        next = new HideCardViewCommand(next);
      }
    } else
      next = DiscardRemainigCards(next);
    if (MonitorTrapCard && isTrapDrawn) HandController.Get.isTrapDrawn = true;
    isDone = true;
  }
}
