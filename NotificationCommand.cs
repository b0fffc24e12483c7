/// <summary>
/// Shows a message and resumes the chain only after it is answered. With a null message it skips
/// straight to next. Otherwise it cancels HandController's pending invokes, hides the card view,
/// binds a DialogCallbackCommand holding next, cancel and other to the message, publishes the
/// message, and returns that dialog command to wait for the choice.
/// </summary>
class NotificationCommand : Command
	{
	readonly Command cancel;
	readonly Command other;
	readonly NotificationSystem.Message message;

	public NotificationCommand(NotificationSystem.Message message,
	                           Command next = null,
	                           Command cancel = null,
	                           Command other = null)
		{
		this.message = message;
		this.next = next;
		this.cancel = cancel;
		this.other = other;
		}

	public override Command execute()
		{
		if(message == null)
			return next;

		HandController.Get.CancelInvoke();
		var notificationSystem = HUDController.Get.notificationSystem;
		var dialogCommand = new DialogCallbackCommand(next, cancel, other);

		return new HideCardViewCommand(new DelegateCommand(()=>
			   {
				message.BindCallback(dialogCommand);
				notificationSystem.Publish(message, true);
				}, dialogCommand));
		}
	}
