/*
 * Handles enemies chosen from the card view. When done, each selected enemy is queued to move, to
 * be removed from its region with an activity entry, or to be fought. Unlike its base class it
 * never draws cards, and card views are destroyed only outside interactive mode.
 */
using UnityEngine;

class SelectEnamyCallbackCommand : DrawCardCallbackCommand {
  bool remove;
  Region region;
  RegionDirection direction;
  bool move;

  public SelectEnamyCallbackCommand(Command next = null, bool remove = false, Region region = null,
                                    bool move = false, RegionDirection direction = RegionDirection.NEIGHBOURS) :
    base(next, false, false, false, false) {
    this.remove = remove;
    this.region = region;
    this.direction = direction;
    this.move = move;
  }

  public override void OnDone() {
    bool onTest = GameStateController.Get.currentCharacter.isInteractiveMode();
    CardViewController.Get.onHide -= OnDone;
    foreach (Card card in selectedCards) {
      if (card.isViewBinded() && !onTest) {
        card.Destroy();
      }
      if (move) {
        next = new CommandDelegateCommand((command) => new HideCardViewCommand(new RegionMoveCurrentEnemyCommand(card as Enemy, null, direction, command)), next);
      } else if (remove) {
        next = new DelegateCommand(() => ActivityController.Get.Submit((card as Enemy).getActivityIcon(), string.Format(DynamicLocalization.instance.Get("ActivityRemovedEnemyFromRegion"), region.regionIcon), false), next);
        next = new CommandDelegateCommand((command) => new HideCardViewCommand(new KillCardCommand(card, command)), next);
      } else {
        next = new EnemyFightCommand(card as Enemy, next, true);
      }
    }

    if (!onTest) {
      // In non-interactive mode allCards must be set before OnDone runs, because this loop uses it
      // without a null check.
      foreach (Card card in allCards) {
        if (card.isViewBinded()) {
          card.Destroy();
        }
      }
    }
    isDone = true;
  }
}
