/// <summary>
/// Branches on a current-character condition: execute returns next when the condition holds and
/// fail otherwise, and fail may be null. create builds the condition set from the json "params"
/// table.
/// </summary>
class TestCommand : Command
	{
	readonly CurrentCharacterCondition condition;
	readonly Command fail;

	public TestCommand(CurrentCharacterCondition condition, Command succes, Command fail = null)
		{
		this.condition = condition;
		this.next = succes;
		this.fail = fail;
		}

	public override Command execute()
		{
		if(condition.evaluate())
			return next;
		else
			return fail;
		}

	public static Command create(System.Collections.Hashtable json, Command success, Command fail)
		{
		return new TestCommand(CurrentCharacterConditionSet.create((System.Collections.Hashtable)json["params"]), success, fail);
		}
	}
