/*
 * Two card-back buttons whose sprite names come from Init, which must run before Render. The
 * hand's cancel action calls OnCancel until the message hides.
 */
using UnityEngine;

public class NotificationActionDraw : NotificationAction
{
	public UIEventListener cardButton;

	public UIEventListener cardOtherButton;

	public UISprite cardReverse;

	public UISprite cardOtherReverse;

	private string spriteName;

	private string spriteOtherName;

	public void Init(string spriteName, string spriteOtherName)
	{
		this.spriteName = spriteName;
		this.spriteOtherName = spriteOtherName;
	}

	public override void BindCallback(DialogCallbackCommand callback, NotificationSystem.Message message)
	{
		callback.BindOnSubmit(cardButton);
		callback.BindOnOther(cardOtherButton);
		HandController.Get.onCancelAction = new HandController.VoidGoDelegate(callback.OnCancel);
		message.onHide = delegate(GameObject go)
		{
			HandController.Get.onCancelAction = null;
			callback.OnHide(go);
		};
	}

	protected override void RenderElements()
	{
		cardReverse.spriteName = spriteName;
		cardReverse.MakePixelPerfect();
		// The second card's sprite is set only when a name was given; otherwise it keeps whatever
		// sprite it already had.
		if (!string.IsNullOrEmpty(spriteOtherName))
		{
			cardOtherReverse.spriteName = spriteOtherName;
			cardOtherReverse.MakePixelPerfect();
		}
		// Each button stays visible only if BindCallback attached a click handler to it.
		RenderElement(cardButton);
		RenderElement(cardOtherButton);
		Reposition();
	}
}
