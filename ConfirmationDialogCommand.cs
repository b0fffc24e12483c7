/// <summary>
/// Asks a yes/no question and continues with submit or cancel. In interactive mode it returns a
/// notification carrying both branches; in passive mode the current character's AI picks the branch
/// from the same message. create takes the message from the json "params" table and maps success
/// and fail to submit and cancel.
/// </summary>
class ConfirmationDialogCommand : ModedCommand
	{
	readonly Command submit;
	readonly Command cancel;
	readonly NotificationSystem.MessageBody msg;

	public ConfirmationDialogCommand(Command submit, Command cancel, NotificationSystem.MessageBody msg)
		{
		this.submit = submit;
		this.cancel = cancel;
		this.msg = msg;
		}


	public override Command executeInteractive()
		{
		return new NotificationCommand(NotificationSystem.MessageFactory.createActionMsg(true, msg), submit, cancel);
		}

	public override Command executePassive()
		{
		var ai = GameStateController.Get.currentCharacter.getAI();
		return ai.makeDecision(msg, submit, cancel);
		}

	public static Command create(System.Collections.Hashtable json, Command success, Command fail)
		{
		return new ConfirmationDialogCommand(success, fail, NotificationSystem.MessageBody.create((System.Collections.Hashtable)json["params"]));
		}
	}
