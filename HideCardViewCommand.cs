/*
 * Hides the card view before the next command runs: if the view is visible, it hides the inventory
 * and returns a callback tied to onHide; otherwise it returns next directly.
 */
using System.Collections;


internal class HideCardViewCommand : Command {

	public HideCardViewCommand(Command next) {
		this.next = next;
	}

	public override Command execute() {
		if (CardViewController.Get.isVisible) {
			var hideCallback = new DelegateCallbackCommand(delegate { }, next);
			CardViewController.Get.onHide += hideCallback.OnDone;
			HandController.Get.inventory.Hide(null);
			return hideCallback;
		}
		return next;
	}

	public static Command create(Hashtable json, Command success, Command fail) {
		return new HideCardViewCommand(success);
	}
}
