/*
 * Three-dice panel: die_1 submits, die_2 cancels and die_3 picks the other option. While the panel
 * is bound, the hand's cancel action calls OnEscape.
 */
using UnityEngine;

public class NotificationActionDice : NotificationAction
{
	public UIEventListener die_1;

	public UIEventListener die_2;

	public UIEventListener die_3;

	public override void BindCallback(DialogCallbackCommand callback, NotificationSystem.Message message)
	{
		HandController.Get.onCancelAction = new HandController.VoidGoDelegate(callback.OnEscape);
		message.onHide = delegate(GameObject go)
		{
			// Clearing the cancel action on hide keeps it from calling a callback whose message is
			// gone.
			HandController.Get.onCancelAction = null;
			callback.OnHide(go);
		};
		callback.BindOnSubmit(die_1);
		callback.BindOnCancel(die_2);
		callback.BindOnOther(die_3);
	}

	protected override void RenderElements()
	{
		RenderElement(die_1);
		RenderElement(die_2);
		RenderElement(die_3);
		Reposition();
	}
}
