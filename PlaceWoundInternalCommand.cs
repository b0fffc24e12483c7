/// <summary>
/// Places wounds for PlaceWoundCommand. Additional wound spots are filled first, lowering amount
/// through ref; if nothing remains, it finishes. With an action tag, an already wounded action gets
/// a PlacePenaltyCommand unless ifAble is set; an unwounded action receives the wound, and ifAble
/// adds the notification and report. Without a tag, if free slots are no more than amount, wounds
/// go on actions automatically, followed by a penalty unless ifAble is set. Otherwise a placing
/// callback replaces next; interactive mode enters the place-wound state through a deferred
/// command, and passive mode enters it at once and applies AI actions.
/// </summary>
internal class PlaceWoundInternalCommand : ModedCommand, IPlaceable {

	WoundState woundState;
	int amount;
	ActionSlot woundToBePlaces = ActionSlot.Wound;
	HandPlaceType placeType = HandPlaceType.Wound;
	UIAction.ActionTag actionTag;
	bool ifAble;

	public PlaceWoundInternalCommand(WoundState woundState, int amount, Command next = null, UIAction.ActionTag actionTag = UIAction.ActionTag.Unknown, bool ifAble = false) {
		this.woundState = woundState;
		this.amount = amount;
		this.next = next;
		if (woundState == WoundState.REGULAR) {
			woundToBePlaces = ActionSlot.Wound;
			placeType = HandPlaceType.Wound;
		} else {
			woundToBePlaces = ActionSlot.Poison;
			placeType = HandPlaceType.Poison;
		}
		this.actionTag = actionTag;
		this.ifAble = ifAble;
	}

	public int getAmount() {
		return amount;
	}

	public UIAction getAction() {
		return ActionsTools.GetUIActionByTag(actionTag);
	}

	public NotificationSystem.Message getPlaceMessage(int placeLeft = -1) {
		int curPlaceIter = 1;
		if (placeLeft >= 0) {
			curPlaceIter = amount - placeLeft;
		}
		return NotificationSystem.MessageFactory.createMsgPlace(
			placeType,
			amount,
			curPlaceIter
		);
	}

	private Command executeInternal(bool isInteractive) {
		CharacterActions chActions = GameStateController.Get.currentCharacter.characterActions;

		if (chActions.isAdditionaWoundsSlotAvailable()) {
			chActions.autoPlaceWoundsOnSpots(ref amount, woundToBePlaces);
			if (amount <= 0) {
				HandController.Get.disableAllActions();
				return next;
			}
		}
		if (actionTag != UIAction.ActionTag.Unknown) {
			bool isWounded = chActions.isWounded(actionTag);
			if (isWounded && !ifAble) {
				next = new PlacePenaltyCommand(placeType, this, this.next, -2);
			} else if (!isWounded) {
				if (ifAble) {
					next = new DelegateCommand(delegate {
						HUDController.Get.renderEmpty();
						ActivityController.Get.SubmitAndBrodcast(
							placeType == HandPlaceType.Wound ? "Activity-Wound" : "Activity-Wound-Severe",
							placeType == HandPlaceType.Wound ? "ActivityReceivedWounds" : "ActivityReceivedSevereWounds",
							false,
							amount);
					}, next);
				}
				next = new DelegateCommand(delegate {
					chActions.placeWound(woundToBePlaces, actionTag);
					HandController.Get.disableAllActions();
				}, next);
				if (ifAble) {
					if (isInteractive) {
						next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgReceived(placeType, amount, ActionsTools.GetUIActionByTag(actionTag)), next);
					}
				}
			}
		} else {
			if (chActions.getWoundsFreeSlotsNumber() <= amount) {
				chActions.autoPlaceWoundsOnActions(ref amount, woundToBePlaces);
				HandController.Get.disableAllActions();
				if (!ifAble) {
					next = new PlacePenaltyCommand(placeType, this, this.next, -2);
				}
			} else {
				var placeWoundCallback = new PlacingCallBackCommand(next);
				HandController.Get.onPlacingActionFinished += placeWoundCallback.OnDone;
				next = placeWoundCallback;
				if (isInteractive) {
					next = new DelegateCommand(delegate { HandController.Get.enterPlaceWoundState(this, woundState); }, next);
				} else {
					CharacterAI ai = GameStateController.Get.currentCharacter.getAI();
					var uiActions = ai.placeWound(amount);
					HandController.Get.enterPlaceWoundState(this, woundState);
					foreach (UIAction action in uiActions) {
						if (HandController.Get.IsNonePlacingMode()) {
							break;
						}
						action.makeUse(UIAction.InUseMode.Passive, false);
					}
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
