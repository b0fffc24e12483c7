/// <summary>
/// With condition true it passes when an action is current, with false when none is; submited then
/// also requires the action to be submitted, or else notSubmited requires it not to be.
/// </summary>
[SerializeAll]
class OnAnyActionCondition : CurrentCharacterCondition
{
	private bool condition;
	private bool submited;
    private bool notSubmited;

    public OnAnyActionCondition() { }

    public OnAnyActionCondition(bool condition, bool submited = false, bool notSubmited=false)
	{
		this.condition = condition;
		this.submited = submited;
        this.notSubmited = notSubmited;
    }

	public override bool evaluate()
	{
		bool result = !((HandController.Get.currentAction == null) == condition);
		if (submited)
		{
			result = result && HandController.Get.isActionSubmit;
		}
        else if (notSubmited)
        {
            result = result && !HandController.Get.isActionSubmit;
        }
		return result;
	}
}
