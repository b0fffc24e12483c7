/// <summary>
/// Poisons regular wounds for PlacePoisonWoundCommand. When additional regular wound slots exist,
/// autoPoisonWoundsOnSpots handles those first and lowers amount through ref; if nothing remains,
/// actions are disabled and the chain continues. If the remaining regular wounds number no more
/// than amount, they are all poisoned automatically. Otherwise the hand enters the
/// wound-to-poisoned state, and a PlacingCallBackCommand on onPlacingActionFinished replaces next;
/// in passive mode AI actions run until placing mode ends. The place message position is amount
/// minus placeLeft.
/// </summary>
internal class PlacePoisonWoundInternalCommand : ModedCommand, IPlaceable {
	int amount;

	public PlacePoisonWoundInternalCommand(int amount, Command next = null) {
		this.amount = amount;
		this.next = next;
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
			HandPlaceType.PoisonWound,
			amount,
			curPlaceIter
		);
	}

	private Command executeInternal(bool isInteractive) {
		CharacterActions chActions = GameStateController.Get.currentCharacter.characterActions;
		if (chActions.getAdditionalRegularWoundSlotNumber() > 0) {
			chActions.autoPoisonWoundsOnSpots(ref amount);
			if (amount <= 0) {
				HandController.Get.disableAllActions();
				return next;
			}
		}

		if (chActions.getRegularWoundNumber(true) <= amount) {
			chActions.autoPoisonWounds(amount);
			HandController.Get.disableAllActions();
		} else {
			var placeWoundCallback = new PlacingCallBackCommand(next);
			HandController.Get.onPlacingActionFinished += placeWoundCallback.OnDone;
			next = placeWoundCallback;
			HandController.Get.enterWoundToPoisoned(this);
			if (!(isInteractive)) {
				CharacterAI ai = GameStateController.Get.currentCharacter.getAI();
				var uiActions = ai.posionWound(amount);
				foreach (UIAction action in uiActions) {
					if (HandController.Get.IsNonePlacingMode()) {
						break;
					}
					action.makeUse(UIAction.InUseMode.Passive, false);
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
