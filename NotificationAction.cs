/*
 * Base class for notification action panels. Render activates the panel and calls the subclass's
 * RenderElements. The helpers show a button only when it has a click handler and re-center the
 * container found in Awake.
 */
using UnityEngine;

public abstract class NotificationAction : MonoBehaviour
{
	private UICenterableContainer centerableContainer;

	private void Awake()
	{
		centerableContainer = GetComponent<UICenterableContainer>();
	}

	protected void RenderElement(UIEventListener listenr)
	{
		NGUITools.SetActive(listenr.gameObject, listenr.onClick != null);
	}

	protected void Reposition()
	{
		centerableContainer.Reposition();
	}

	public void Render()
	{
		NGUITools.SetActive(base.gameObject, true);
		RenderElements();
	}

	public abstract void BindCallback(DialogCallbackCommand callback, NotificationSystem.Message message);

	protected abstract void RenderElements();
}
