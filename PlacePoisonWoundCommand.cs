/*
 * Turns the current character's regular wounds into poisoned ones by wrapping
 * PlacePoisonWoundInternalCommand with the in-progress flag, an optional notification and an
 * activity report. create maps params, with all meaning -1, and puts a HideCardViewCommand in
 * front.
 */
using System.Collections;
using UnityEngine;



internal class PlacePoisonWoundCommand : Command {

	private int amount;

	public PlacePoisonWoundCommand(int amount, Command next = null) {
		this.amount = amount;
		this.next = next;
	}

	public override Command execute() {
		int cntWounds = GameStateController.Get.currentCharacter.characterActions.getRegularWoundNumber(true);
		// With no regular wounds or a zero amount there is nothing to flip.
		if (cntWounds == 0 || amount == 0) {
			return next;
		}
		// -1 becomes the current count, e.g. 4, and the field keeps that value for the report and
		// the internal step.
		if (amount == -1) {
			amount = cntWounds;
		}
		next = new DelegateCommand(delegate {
			HandController.Get.isPlaceInProgress = false;
			HUDController.Get.renderEmpty();
			ActivityController.Get.SubmitAndBrodcast("Activity-Wound-Severe", "ActivityFlippedWoundsIntoSevereWounds", false, amount);
			if (GameStateController.Get.currentCharacter.isInteractiveMode()) {
				AchievementManager.Get.AddValue(AllGamesCounter.FlippedWound, amount);
			}
		}, next);
		next = new PlacePoisonWoundInternalCommand(amount, next);
		if (GameStateController.Get.currentCharacter.isInteractiveMode()) {
			next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgReceived(HandPlaceType.PoisonWound, amount), next);
		}
		next = new DelegateCommand(delegate {
			HandController.Get.isPlaceInProgress = true;
		}, next);
		return next;
	}

	public static Command create(Hashtable json, Command success, Command fail) {
		Hashtable parms = (Hashtable)json["params"];

		int amount = 0;
		if (parms["amount"] != null) {
			amount = (int)parms["amount"];
		}
		// all overrides any amount given.
		if ((parms["all"] != null) && (bool)parms["all"]) {
			amount = -1;
		}
		return new HideCardViewCommand(new PlacePoisonWoundCommand(amount, success));
	}
}
