/*
 * Single-button panel with a submit label from the message. The hand's cancel action calls
 * OnCancel, but Escape from key navigation submits instead.
 */
using UnityEngine;

public class NotificationActionSubmit : NotificationAction
{
	public UIEventListener submitButton;

	public UILabel submitLabel;

	private DialogCallbackCommand _callback;

	public override void BindCallback(DialogCallbackCommand callback, NotificationSystem.Message message)
	{
		_callback = callback;
		// Every bind adds a subscription that only onHide removes, so binding again before a hide
		// stacks handlers.
		KeyNavigationController.OnNotificationNavigationEvent += OnNavigationEvent;
		HandController.Get.onCancelAction = new HandController.VoidGoDelegate(callback.OnCancel);
		message.onHide = delegate(GameObject go)
		{
			KeyNavigationController.OnNotificationNavigationEvent -= OnNavigationEvent;
			HandController.Get.onCancelAction = null;
			callback.OnHide(go);
		};
		callback.BindOnSubmit(submitButton);
		submitLabel.text = message.submit;
	}

	protected override void RenderElements()
	{
		RenderElement(submitButton);
		Reposition();
	}

	private bool OnNavigationEvent(KeyCode keyCode)
	{
		if (keyCode == KeyCode.Escape && _callback != null)
		{
			_callback.OnSubmit(null);
			// Returning true marks Escape as handled.
			return true;
		}
		return false;
	}
}
