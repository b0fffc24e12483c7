/*
 * Three-way lead choice: magic submits, diplomacy cancels and combat picks the other option. The
 * hand's cancel action calls OnEscape until the message hides, then it is cleared.
 */
using UnityEngine;

public class NotificationActionLeadType : NotificationAction
{
	public UIEventListener diplomacyButton;

	public UIEventListener combatButton;

	public UIEventListener magicButton;

	public override void BindCallback(DialogCallbackCommand callback, NotificationSystem.Message message)
	{
		HandController.Get.onCancelAction = new HandController.VoidGoDelegate(callback.OnEscape);
		message.onHide = delegate(GameObject go)
		{
			HandController.Get.onCancelAction = null;
			callback.OnHide(go);
		};
		callback.BindOnSubmit(magicButton);
		callback.BindOnCancel(diplomacyButton);
		callback.BindOnOther(combatButton);
	}

	protected override void RenderElements()
	{
		RenderElement(magicButton);
		RenderElement(diplomacyButton);
		RenderElement(combatButton);
		Reposition();
	}
}
