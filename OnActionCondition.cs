/*
 * Matches the hand's current action against a tag parsed at construction, or against any Move or
 * FastMove when built with "AnyMove", optionally also requiring the action to be submitted or not
 * submitted.
 */
using Character = Character;

[SerializeAll]
class OnActionCondition : CurrentCharacterCondition
{
	private UIAction.ActionTag condition;
    private bool submited;
    private bool notSubmited;
    private bool anyMove;

    public OnActionCondition() { }

    public OnActionCondition(string condition, bool submited = false, bool notSubmited=false)
	{
        if (condition == "AnyMove")
        {
            anyMove = true;
        }
        else
        {
            this.condition = (EnumUtils.Parse<UIAction.ActionTag>(condition)).Value;
        }
		this.submited = submited;
        this.notSubmited = notSubmited;
    }

    private bool isAnyMove()
    {
        UIAction.ActionTag tag = HandController.Get.currentAction.actionTag;
        return tag == UIAction.ActionTag.Move || tag == UIAction.ActionTag.FastMove;
    }

	public override bool evaluate()
	{
        // No current action always fails, before the submit checks are applied.
        bool result = HandController.Get.currentAction != null? anyMove? isAnyMove() :condition == HandController.Get.currentAction.actionTag : false;
		// submited takes precedence, so notSubmited is ignored when both are set.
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
