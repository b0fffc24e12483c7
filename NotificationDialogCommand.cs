/// <summary>
/// Shows a single-branch action message built from its MessageBody and continues with submit once
/// the message is answered; unlike the confirmation dialog, it has no cancel branch or AI path.
/// create reads the message from the json "params" table.
/// </summary>
class NotificationDialogCommand : Command
	{
	readonly Command submit;
	readonly NotificationSystem.MessageBody msg;

	public NotificationDialogCommand(Command submit, NotificationSystem.MessageBody msg)
		{
		this.submit = submit;
		this.msg = msg;
		}

	public override Command execute()
		{
		return new NotificationCommand(NotificationSystem.MessageFactory.createActionMsg(false, msg), submit);
		}

	public static Command create(System.Collections.Hashtable json, Command success, Command fail)
		{
		return new NotificationDialogCommand(success, NotificationSystem.MessageBody.create((System.Collections.Hashtable)json["params"]));
		}
	}
