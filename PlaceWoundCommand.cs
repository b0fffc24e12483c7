/*
 * Gives the current character regular or poisoned wounds after applying any wound prevention
 * stored on the character, then builds the chain that places them through
 * PlaceWoundInternalCommand. The chain, built back to front, runs: set in-progress, notify, place,
 * report, dispatch ActionPlace triggers, clear in-progress. When ifAble is set together with an
 * action tag, the notification and report are left out here, because the internal command adds
 * them only if the wound is actually placed.
 */
using System.Collections;
using UnityEngine;


internal class PlaceWoundCommand : Command {

	WoundState woundState;
	int amount;
	HandPlaceType placeType;
	Hashtable variableAmount;
	UIAction.ActionTag actionTag;
	bool ifAble;

	public PlaceWoundCommand(WoundState woundState, int amount, Command next = null, UIAction.ActionTag actionTag = UIAction.ActionTag.Unknown, bool ifAble = false, Hashtable variableAmount = null) {
		this.woundState = woundState;
		this.amount = amount;
		this.next = next;
		this.variableAmount = variableAmount;
		if (woundState == WoundState.REGULAR) {
			placeType = HandPlaceType.Wound;
		} else {
			placeType = HandPlaceType.Poison;
		}
		this.actionTag = actionTag;
		this.ifAble = ifAble;
	}

	public override Command execute() {
		Character character = GameStateController.Get.currentCharacter;
		// A variable amount replaces the fixed one each time execute runs.
		if (variableAmount != null) {
			amount = ResourceSet.getAmount(variableAmount);
		}
		if (character.preventWound.isPrevent) {
			int oldAmount = amount;
			if (character.preventWound.preventAll) { return next; }
			if (woundState == WoundState.REGULAR) {
				// A positive prevention amount is subtracted and the result clamped to 0..100,
				// e.g. 3 wounds minus 1 gives 2; the prevention is then decreased by the original
				// amount. A negative prevention amount blocks the wounds entirely, and zero leaves
				// them unchanged.
				if (character.preventWound.woundAmount > 0) {
					amount -= character.preventWound.woundAmount;
					amount = Mathf.Clamp(amount, 0, 100);
					character.preventWound.DecreaseWoundAmount(oldAmount);
				}
				else if (character.preventWound.woundAmount < 0) return next;
			}
			else if (woundState == WoundState.POISONED) {
				if (character.preventWound.severeWoundAmount > 0) {
					amount -= character.preventWound.severeWoundAmount;
					amount = Mathf.Clamp(amount, 0, 100);
					character.preventWound.DecreaseSevereWoundAmount(oldAmount);
				}
				else if (character.preventWound.severeWoundAmount < 0) return next;
			}
		}


		// If everything was prevented or there is nothing to place, the whole chain is skipped.
		if (amount == 0) {
			return next;
		}

		next = new DelegateCommand(delegate {
			HandController.Get.isPlaceInProgress = false;
		}, next);
		next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.ActionPlace, next);
		if (!ifAble || (actionTag == UIAction.ActionTag.Unknown)) {
			next = new DelegateCommand(delegate {
				HUDController.Get.renderEmpty();
				ActivityController.Get.SubmitAndBrodcast(
					placeType == HandPlaceType.Wound ? "Activity-Wound" : "Activity-Wound-Severe",
					placeType == HandPlaceType.Wound ? "ActivityReceivedWounds" : "ActivityReceivedSevereWounds",
					false,
					amount);
				if (GameStateController.Get.currentCharacter.isInteractiveMode()) {
					AchievementManager.Get.AddValue(placeType == HandPlaceType.Wound ? AllGamesCounter.ReceivedWound : AllGamesCounter.ReceivedSevereWound, amount);
				}
			}, next);
		}
		next = new PlaceWoundInternalCommand(woundState, amount, next, actionTag, ifAble);
		if (!ifAble || (actionTag == UIAction.ActionTag.Unknown)) {
			if (character.isInteractiveMode()) {
				next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgReceived(placeType, amount, ActionsTools.GetUIActionByTag(actionTag)), next);
			}
		}
		next = new DelegateCommand(delegate {
			HandController.Get.isPlaceInProgress = true;
		}, next);
		return next;
	}

	public static Command create(Hashtable json, Command success, Command fail) {
		Hashtable parms = (Hashtable)json["params"];

		int amount = 0;
		// Wound type 1 is regular and 2 is poisoned; any other value throws, and a missing key
		// defaults to regular.
		int woundType = 1;
		if (parms["amount"] != null) {
			amount = (int)parms["amount"];
		}
		if (parms["wound"] != null) {
			woundType = (int)parms["wound"];
		}

		WoundState woundState = WoundState.NONE;
		switch (woundType) {
			case 1:
				woundState = WoundState.REGULAR;
				break;
			case 2:
				woundState = WoundState.POISONED;
				break;
			default:
				throw new System.ArgumentException();
		}

		UIAction.ActionTag actionTag = UIAction.ActionTag.Unknown;
		bool ifAble = false;
		// Targeting a single action sets amount to 1, replacing the amount key.
		if (parms["actionTag"] != null) {
			actionTag = EnumUtils.Parse<UIAction.ActionTag>((string)parms["actionTag"]).Value;
			amount = 1;
		}
		if (parms["ifAble"] != null) {
			ifAble = (bool)parms["ifAble"];
		}
		// When variable_amount is present, the whole params table is passed so ResourceSet can
		// read it at execute time.
		return new HideCardViewCommand(new PlaceWoundCommand(woundState, amount, success, actionTag, ifAble, parms["variable_amount"] == null ? null : parms));
	}
}
