/// <summary>
/// Abstract three-button panel whose sprite names are filled in by a subclass Init. Button roles
/// and cancel handling match the plain select panel.
/// </summary>
public abstract class NotificationActionSelectCustom : NotificationAction
{
	public UIEventListener button1;

	public UIEventListener button2;

	public UIEventListener button3;

	protected string spriteName1;

	protected string spriteName2;

	protected string spriteName3;

	private void SetSpriteName(UIButton button, string name)
	{
		button.normalSprite = name;
	}

	public override void BindCallback(DialogCallbackCommand callback, NotificationSystem.Message message)
	{
		HandController.Get.onCancelAction = new HandController.VoidGoDelegate(callback.OnEscape);
		message.onHide = delegate(UnityEngine.GameObject go)
		{
			HandController.Get.onCancelAction = null;
			callback.OnHide(go);
		};
		callback.BindOnSubmit(button1);
		callback.BindOnCancel(button2);
		callback.BindOnOther(button3);
	}

	protected override void RenderElements()
	{
		// Sprites are assigned before visibility is decided; a name that Init did not fill in is
		// still null and is assigned as null.
		SetSpriteName(button1.GetComponent<UIButton>(), spriteName1);
		SetSpriteName(button2.GetComponent<UIButton>(), spriteName2);
		SetSpriteName(button3.GetComponent<UIButton>(), spriteName3);
		RenderElement(button1);
		RenderElement(button2);
		RenderElement(button3);
		Reposition();
	}
}
