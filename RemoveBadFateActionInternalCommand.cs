/// <summary>
/// Removes bad fate actions for RemoveBadFateActionCommand. When the current bad fate count is at
/// most amount, every bad fate is removed at once and next is returned. Otherwise a
/// PlacingCallBackCommand subscribed to onPlacingActionFinished replaces next, and the hand enters
/// the remove-bad-fate state with this object as its IPlaceable source. In passive mode the AI's
/// chosen actions are applied until the hand leaves placing mode. The place message position is
/// amount minus placeLeft, e.g. 3 minus 1 left gives 2.
/// </summary>
internal class RemoveBadFateActionInternalCommand : ModedCommand, IPlaceable {

	int amount;

	public RemoveBadFateActionInternalCommand(int amount, Command next = null) {
		this.next = next;
		this.amount = amount;
	}


	public int getAmount() {
		return amount;
	}

	public UIAction getAction() {
		return null;
	}

	public NotificationSystem.Message getPlaceMessage(int placeLeft = -1) {
		int curPlaceIter = 1;
		if (placeLeft >= 0) {
			curPlaceIter = amount - placeLeft;
		}
		return NotificationSystem.MessageFactory.createMsgPlace(
			HandPlaceType.RemoveBadFate,
			amount,
			curPlaceIter
		);
	}

	private Command executeInternal(bool isInteractive) {
		int cntBadFate = GameStateController.Get.currentCharacter.characterActions.getBadFateNumber();

		if (GameStateController.Get.currentCharacter.characterActions.getBadFateNumber() <= amount) {
			GameStateController.Get.currentCharacter.characterActions.removeAllBadFate();

		} else if (cntBadFate <= amount) {
			GameStateController.Get.currentCharacter.characterActions.removeAutoBadFate(amount);

		} else {
			var placeRemoveFatesCallback = new PlacingCallBackCommand(next);
			HandController.Get.onPlacingActionFinished += placeRemoveFatesCallback.OnDone;
			next = placeRemoveFatesCallback;
			HandController.Get.enterRemoveBadFateState(this);
			if (!(isInteractive)) {
				CharacterAI ai = GameStateController.Get.currentCharacter.getAI();
				var uiActions = ai.removeBadFateAction(this.amount);
				foreach (UIAction action in uiActions) {
					if (HandController.Get.IsNonePlacingMode()) {
						break;
					}
					action.makeUse(UIAction.InUseMode.Passive);
				}
			}
		}
		return this.next;
	}

	public override Command executeInteractive() {
		return this.executeInternal(true);
	}

	public override Command executePassive() {
		return this.executeInternal(false);
	}
}
