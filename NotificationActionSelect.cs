/*
 * Generic three-button panel: button1 submits, button2 cancels and button3 picks the other option.
 * The hand's cancel action calls OnEscape until the message hides.
 */
using UnityEngine;

public class NotificationActionSelect : NotificationAction
{
	public UIEventListener button1;

	public UIEventListener button2;

	public UIEventListener button3;

	public override void BindCallback(DialogCallbackCommand callback, NotificationSystem.Message message)
	{
		HandController.Get.onCancelAction = new HandController.VoidGoDelegate(callback.OnEscape);
		message.onHide = delegate(GameObject go)
		{
			HandController.Get.onCancelAction = null;
			callback.OnHide(go);
		};
		callback.BindOnSubmit(button1);
		callback.BindOnCancel(button2);
		callback.BindOnOther(button3);
	}

	protected override void RenderElements()
	{
		RenderElement(button1);
		RenderElement(button2);
		RenderElement(button3);
		Reposition();
	}
}
