/*
 * Stores a new PreventWound on the current character, replacing any earlier one, which
 * PlaceWoundCommand later consults to cancel or reduce incoming wounds. It only records state and
 * passes straight to next.
 */
using System.Collections;


internal class PreventPlaceWoundCommand : Command {

    bool all;
    int woundAmount;
    int severeWoundAmount;

    public PreventPlaceWoundCommand(Command next, bool all = false, int woundAmount = 0, int severeWoundAmount = 0) {
        this.next = next;
        this.all = all;
        this.woundAmount = woundAmount;
        this.severeWoundAmount = severeWoundAmount;
    }

    public static Command create(Hashtable json, Command success, Command fail) {
        bool all = false;
        int woundAmount = 0;
        int severeWoundAmount = 0;

        Hashtable parms = (Hashtable)json["params"];
        // Missing keys leave all false and both amounts at 0.
        if (parms["all"] != null) {
            all = (bool)parms["all"];
        }

        if (parms["wound_amount"] != null) {
            woundAmount = (int)parms["wound_amount"];
        }

		if (parms["severe_wound_amount"] != null) {
			severeWoundAmount = (int)parms["severe_wound_amount"];
		}

		return new PreventPlaceWoundCommand(success, all, woundAmount, severeWoundAmount);
	}


    public override Command execute() {
        // Every instance built here is created with isPrevent passed as true.
        GameStateController.Get.currentCharacter.preventWound = new PreventWound(true, woundAmount, severeWoundAmount, all);
        return this.next;
    }
}
