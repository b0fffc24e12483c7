/*
 * Builds the command chain that heals the current character's wounds. It records the wound counts,
 * queues one or two HealInternalCommand steps that do the removal, reports how many wounds were
 * actually removed, and fires ActionPlace triggers. The chain is built back to front, so a command
 * wrapped later runs earlier. create turns a JSON params table into an instance, with -1 meaning
 * all.
 */
using System.Collections;


internal class HealCommand : Command {

	int amountRegularWounds;
	int amountSevereWounds;
	bool and;
	bool allowFlip;
	bool isAction;

	public HealCommand(int amountRegularWounds, int amountSevereWounds, bool isAction = false, Command next = null, bool and = false, bool allowFlip = false) {
		this.next = next;
		this.amountRegularWounds = amountRegularWounds;
		this.amountSevereWounds = amountSevereWounds;
		this.isAction = isAction;
		this.and = and;
		this.allowFlip = allowFlip;
	}

	public override Command execute() {
		// With nothing to heal, the chain goes straight to next and never sets the hand's
		// in-progress flag.
		if (!GameStateController.Get.currentCharacter.characterActions.anyActionToHeal()) {
			return next;
		}

		// Counts are taken here, before any removal, so the report below can derive removed
		// amounts as a difference; e.g. 3 regular before and 1 after reports 2.
		int regularWoundNumberBeforeRemove = GameStateController.Get.currentCharacter.characterActions.getRegularWoundNumber(true);
		int severeWoundNumberBeforeRemove = GameStateController.Get.currentCharacter.characterActions.getSevereWoundNumber(true);

		// This is built first, so it runs last: the in-progress flag is cleared only after the
		// triggers have been dispatched.
		next = new DelegateCommand(delegate {
			HandController.Get.isPlaceInProgress = false;
		}, next);
		next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.ActionPlace, next);
		// Runs right after the heal steps. A zero difference reports nothing, and achievement
		// counters only grow in interactive mode.
		next = new DelegateCommand(delegate {
			HUDController.Get.renderEmpty();
			int removedRegularWounds = regularWoundNumberBeforeRemove - GameStateController.Get.currentCharacter.characterActions.getRegularWoundNumber(true);
			int removedSevereWounds = severeWoundNumberBeforeRemove - GameStateController.Get.currentCharacter.characterActions.getSevereWoundNumber(true);
			if (removedRegularWounds > 0) {
				ActivityController.Get.SubmitAndBrodcast("Activity-Action-Heal", "ActivityRemovedWound", false, removedRegularWounds);
				if (GameStateController.Get.currentCharacter.isInteractiveMode()) {
					AchievementManager.Get.AddValue(AllGamesCounter.RemovedWound, removedRegularWounds);
				}
			}
			if (removedSevereWounds > 0) {
				ActivityController.Get.SubmitAndBrodcast("Activity-Action-Heal", "ActivityRemovedSevereWound", false, removedSevereWounds);
				if (GameStateController.Get.currentCharacter.isInteractiveMode()) {
					AchievementManager.Get.AddValue(AllGamesCounter.RemovedSevereWound, removedSevereWounds);
				}
			}
		}, next);

		// With and set and both amounts nonzero, the heal is split into two steps, regular first
		// and then severe; otherwise one step receives both amounts.
		if (and && (amountRegularWounds != 0) && (amountSevereWounds != 0)) {
			next = new HealInternalCommand(0, amountSevereWounds, allowFlip, next);
			next = new HealInternalCommand(amountRegularWounds, 0, allowFlip, next);
		} else {
			next = new HealInternalCommand(amountRegularWounds, amountSevereWounds, allowFlip, next);
		}
		// isAction callers suppress the announcement; create always passes false here.
		if (!isAction && GameStateController.Get.currentCharacter.isInteractiveMode()) {
			next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgRemoveWounds(false, amountRegularWounds, amountSevereWounds, and, allowFlip), next);
		}
		// Wrapped last, so it runs first, marking a placement as in progress for the whole chain.
		next = new DelegateCommand(delegate {
			HandController.Get.isPlaceInProgress = true;
		}, next);
		return next;
	}

	public static Command create(Hashtable json, Command success, Command fail) {
		Hashtable parms = (Hashtable)json["params"];

		int amountRegularWounds = 0;
		int amountSevereWounds = 0;
		bool and = false;
		bool allowFlip = false;

		// all overrides every other key: both amounts become -1, and and and allowFlip stay false.
		if ((parms["all"] != null) && (bool)parms["all"]) {
			amountRegularWounds = -1;
			amountSevereWounds = -1;
		} else {
			if (parms["wound_amount"] != null) {
				// Any non-int value is read as -1, meaning all regular wounds; the severe key
				// below follows the same rule.
				if (parms["wound_amount"].GetType() == typeof(int)) {
					amountRegularWounds = (int)parms["wound_amount"];
				} else {
					amountRegularWounds = -1;
				}
			}
			if (parms["severe_wound_amount"] != null) {
				if (parms["severe_wound_amount"].GetType() == typeof(int)) {
					amountSevereWounds = (int)parms["severe_wound_amount"];
				} else {
					amountSevereWounds = -1;
				}
			}
			// and takes precedence; only when it is absent is it derived as the negation of or.
			if (parms["and"] != null) {
				and = (bool)parms["and"];
			} else if (parms["or"] != null) {
				and = !((bool)parms["or"]);
			}
			if (parms["allowFlip"] != null) {
				allowFlip = (bool)parms["allowFlip"];
			}
		}

		return new HealCommand(amountRegularWounds, amountSevereWounds, false, success, and, allowFlip);
	}
}
