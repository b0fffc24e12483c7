/// <summary>
/// Charges gold before continuing. When the gold condition for the amount holds, the gold deduction
/// is prepended to the paid branch. It then either runs directly, for obligatory payments, or is
/// offered in a confirmation dialog whose cancel leads to fail. If the condition fails, it goes
/// straight to fail with no dialog. create reads a required "amount" int, an optional "obligatory"
/// flag that defaults to false, and a "message" table.
/// </summary>
class PayCommand : Command
	{
	readonly int amount;
	readonly Command fail;
	readonly NotificationSystem.MessageBody msg;
	readonly bool obligattory;

	public PayCommand(int amount, NotificationSystem.MessageBody msg, Command paid, Command fail, bool obligattory = false)
		{
		this.amount = amount;
		this.next = paid;
		this.fail = fail;
		this.msg = msg;
		this.obligattory = obligattory;
		}

	public override Command execute()
		{
		if(ResourceCondition.createGoldCondition(amount).evaluate())
			{
			next = new ResourceCommand(new GoldResource(-amount), next, true);

			if(obligattory)
				return next;
			else
				return new ConfirmationDialogCommand(next, fail, msg);
			}
		else
			return fail;
		}

	public static Command create(System.Collections.Hashtable json, Command success, Command fail)
		{
		System.Collections.Hashtable args = (System.Collections.Hashtable)json["params"];

		int amount = (int)args["amount"];

		bool obligattory = false;
		if(args["obligatory"] != null)
			obligattory = (bool)args["obligatory"];

		return new PayCommand(amount, NotificationSystem.MessageBody.create((System.Collections.Hashtable)args["message"]), success, fail, obligattory);
		}
	}
