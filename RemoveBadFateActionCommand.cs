/*
 * Removes bad fate actions from the current character. It resolves the amount, then chains the
 * in-progress flag, an optional notification, an activity report,
 * RemoveBadFateActionInternalCommand, and a final step that redraws the HUD and clears the flag.
 * The activity is reported with the requested amount before the removal happens.
 */
using System;
using System.Collections;
using System.Linq;

internal class RemoveBadFateActionCommand : Command {

	private int amount;
	bool isAction;
	private Hashtable variableAmount;

	public RemoveBadFateActionCommand(int amount, bool isAction = false, Command next = null, Hashtable variableAmount = null) {
		this.amount = amount;
		this.isAction = isAction;
		this.next = next;
		this.variableAmount = variableAmount;
	}

	public override Command execute() {
		if (variableAmount != null) {
			amount = ResourceSet.getAmount(variableAmount);
		}
		// The chain is skipped when nothing is removable or the amount is 0.
		if (!GameStateController.Get.currentCharacter.characterActions.anyBadFateActionToRemove() || amount == 0) {
			return next;
		}

		// -1 becomes the current bad fate count.
		if (amount == -1) {
			amount = GameStateController.Get.currentCharacter.characterActions.getBadFateNumber();
		}

		next = new DelegateCommand(delegate {
			HUDController.Get.renderEmpty();
			HandController.Get.isPlaceInProgress = false;
		}, next);
		next = new RemoveBadFateActionInternalCommand(amount, next);
		next = new DelegateCommand(delegate {
			ActivityController.Get.SubmitAndBrodcast("Activity-Fate-Foul", "ActivityRemovedFoulFateFromCharacterSheet", false, amount);
		}, next);
		if (!isAction && GameStateController.Get.currentCharacter.isInteractiveMode()) {
			next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgReceived(HandPlaceType.RemoveBadFate, amount), next);
		}
		next = new DelegateCommand(delegate {
			HandController.Get.isPlaceInProgress = true;
		}, next);
		return next;
	}

	public static Command create(Hashtable json, Command success, Command fail) {
		Hashtable parms = (Hashtable)json["params"];

		// The amount defaults to one, and aditional_amount adds to it, e.g. 2 + 1 = 3.
		int amount = 1;
		bool limit = false;
		if (parms["amount"] != null) {
			amount = (int)parms["amount"];
		}
		if (parms["aditional_amount"] != null) {
			amount = amount + (int)parms["aditional_amount"];
		}
		if (parms["bad_fate_free_region_clamp"] != null) {
			limit = (bool)parms["bad_fate_free_region_clamp"];
		}
		if ((parms["all"] != null) && (bool)parms["all"]) {
			amount = -1;
		}
		// The clamp runs after all, and Math.Min keeps -1, so all stays all.
		if (limit) {
			amount = Math.Min(amount, Region.GetRegionsWithFlag(false).Count());
		}
		return new RemoveBadFateActionCommand(amount, false, success, parms["variable_amount"] == null ? null : parms);
	}
}
