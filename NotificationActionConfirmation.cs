/*
 * Confirm and cancel panel. BindCallback wires the two buttons to the submit and cancel callbacks,
 * routes the message's hide to the callback and copies both label texts from the message.
 */
using UnityEngine;

public class NotificationActionConfirmation : NotificationAction
{
	public UIEventListener confirmButton;

	public UIEventListener cancelButton;

	public UILabel confirmLabel;

	public UILabel cancelLabel;

	public override void BindCallback(DialogCallbackCommand callback, NotificationSystem.Message message)
	{
		callback.BindOnSubmit(confirmButton);
		callback.BindOnCancel(cancelButton);
		message.onHide = new UIEventListener.VoidDelegate(callback.OnHide);
		confirmLabel.text = message.confirm;
		cancelLabel.text = message.cancel;
	}

	protected override void RenderElements()
	{
		RenderElement(confirmButton);
		RenderElement(cancelButton);
		Reposition();
	}
}
