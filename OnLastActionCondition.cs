/*
 * Passes when the hand's last action carries the given tag, built either from a tag name parsed at
 * construction or from the tag itself.
 */
using Character = Character;

[SerializeAll]
class OnLastActionCondition : CurrentCharacterCondition
{
	private UIAction.ActionTag condition;

    public OnLastActionCondition() { }

    public OnLastActionCondition(string condition)
	{
	    this.condition = (EnumUtils.Parse<UIAction.ActionTag>(condition)).Value;
	}

    public OnLastActionCondition(UIAction.ActionTag condition)
	{
		this.condition = condition;
	}

	public override bool evaluate()
	{
		// With no last action the result is false.
		bool result = HandController.Get.lastAction != null
													? condition == HandController.Get.lastAction.actionTag
													: false;
		return result;
	}
}
