/*
 * Removes wounds from the current character, either automatically when the requested amounts cover
 * what is present or by putting the hand into a remove-wound placing state. In that state the hand
 * reads this object through IPlaceable. getAmount and getPlaceMessage check the current hand mode
 * and zero the unused amount, which changes the stored fields. A PlacingCallBackCommand subscribed
 * to onPlacingActionFinished replaces next, so the chain resumes when placing ends. In passive
 * mode the character's AI supplies the actions.
 */
using System;

internal class HealInternalCommand : ModedCommand, IPlaceable {

	int amountRegularWounds;
	int amountSevereWounds;
	bool allowFlip;

	public HealInternalCommand(int amountRegularWounds, int amountSevereWounds, bool allowFlip = false, Command next = null) {
		this.next = next;
		this.amountRegularWounds = amountRegularWounds;
		this.amountSevereWounds = amountSevereWounds;
		this.allowFlip = allowFlip;
	}


	/// <summary>
	/// Permanently zeroes the amount that does not match the hand's mode, then returns the larger
	/// one; e.g. 2 regular and 1 severe in severe mode gives 1.
	/// </summary>
	public int getAmount() {
		if (HandController.Get.IsRemoveSeverWoundMode()) {
			amountRegularWounds = 0;
		} else if (HandController.Get.IsRemoveRegularWoundMode()) {
			amountSevereWounds = 0;
		}
		return Math.Max(amountRegularWounds, amountSevereWounds);
	}

	public UIAction getAction() {
		return null;
	}

	public NotificationSystem.Message getPlaceMessage(int placeLeft = -1) {
		int curPlaceIter = 1;
		int maxNum = 0;
		if (placeLeft >= 0) {
			if (HandController.Get.IsRemoveSeverWoundMode()) {
				amountRegularWounds = 0;
			} else if (HandController.Get.IsRemoveRegularWoundMode()) {
				amountSevereWounds = 0;
			}
			maxNum = getAmount();
			// Position counts from the total; with 3 to place and 2 left it is 1. Without
			// placeLeft, maxNum stays 0 and the position stays 1.
			curPlaceIter = maxNum - placeLeft;
		}
		return NotificationSystem.MessageFactory.createMsgPlaceRemoveWound(
			amountRegularWounds,
			amountSevereWounds,
			allowFlip,
			maxNum,
			curPlaceIter
		);
	}

	private Command executeInternal(bool isInteractive) {
		// Counts read with true and with false feed different branches below. All are taken before
		// anything is removed.
		int cntRegularWounds = GameStateController.Get.currentCharacter.characterActions.getRegularWoundNumber(true);
		int cntSevereWounds = GameStateController.Get.currentCharacter.characterActions.getSevereWoundNumber(true);
		int cntRegularWoundsUnfinished = GameStateController.Get.currentCharacter.characterActions.getRegularWoundNumber(false);
		int cntSevereWoundsUnfinished = GameStateController.Get.currentCharacter.characterActions.getSevereWoundNumber(false);

		// Negative amounts mean all. The branches are tried in order, and only the first match
		// acts.
		if (amountRegularWounds < 0 && amountSevereWounds < 0) {
			GameStateController.Get.currentCharacter.characterActions.removeAllWounds();
			amountRegularWounds = 0;
			amountSevereWounds = 0;

		} else if (amountSevereWounds < 0 || (
			   amountSevereWounds >= cntSevereWounds
			&& cntSevereWounds > 0
			&& ((amountRegularWounds == 0) || (cntRegularWounds == 0))
			&& !allowFlip)) {
			// Reached when severe is -1, or when the amount covers every severe wound, no regular
			// part applies, and flipping is off; e.g. 2 severe asked, 2 present, 0 regular asked.
			GameStateController.Get.currentCharacter.characterActions.removeAllSevereWounds();
			amountSevereWounds = 0;

		} else if (amountRegularWounds < 0 || (
			   amountRegularWounds >= cntRegularWounds
			&& cntRegularWounds > 0
			&& ((amountSevereWounds == 0) || (cntSevereWounds == 0)))) {
			// The same rule for regular wounds, but without the allowFlip condition.
			GameStateController.Get.currentCharacter.characterActions.removeAllRegularWounds();
			amountRegularWounds = 0;

		} else if (amountSevereWounds >= cntSevereWoundsUnfinished && (cntSevereWounds > 0) && ((amountRegularWounds == 0) || (cntRegularWoundsUnfinished == 0))) {
			// These two auto branches compare against the counts read with false and return next
			// directly.
			GameStateController.Get.currentCharacter.characterActions.removeAutoSevereWounds(amountSevereWounds, true, allowFlip);
			return next;

		} else if (amountRegularWounds >= cntRegularWoundsUnfinished && (cntRegularWounds > 0) && ((amountSevereWounds == 0) || (cntSevereWoundsUnfinished == 0))) {
			GameStateController.Get.currentCharacter.characterActions.removeAutoRegularWounds(amountRegularWounds);
			return next;

		} else if ((cntSevereWoundsUnfinished > 0 && amountSevereWounds > 0) || (cntRegularWoundsUnfinished > 0 && amountRegularWounds > 0)) {
			// Otherwise, if anything is left to remove, the player or the AI chooses. The callback
			// takes over next and carries the chain on when placing finishes.
			var placeWoundCallback = new PlacingCallBackCommand(next);
			HandController.Get.onPlacingActionFinished += placeWoundCallback.OnDone;
			next = placeWoundCallback;
			HandController.Get.enterRemoveWoundState(this, amountRegularWounds, amountSevereWounds, allowFlip);
			if (!(isInteractive)) {
				CharacterAI ai = GameStateController.Get.currentCharacter.getAI();
				var uiActions = ai.healWound(amountRegularWounds, amountSevereWounds);
				// AI actions are applied one by one until the hand leaves placing mode, so any
				// surplus actions are ignored.
				foreach (UIAction action in uiActions) {
					if (HandController.Get.IsNonePlacingMode()) {
						break;
					}
					action.makeUse(UIAction.InUseMode.Passive);
				}
			}
		}
		return next;
	}

	public override Command executeInteractive() {
		return this.executeInternal(true);
	}

	public override Command executePassive() {
		return this.executeInternal(false);
	}
}
