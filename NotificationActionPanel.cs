/*
 * Owns all the notification action panels. Render hides every panel, shows the separator line and
 * picks the anchor container according to whether the message has content, then lets the message's
 * RenderAction activate its own panel.
 */
using UnityEngine;

public class NotificationActionPanel : MonoBehaviour
{
	public NotificationAction submitPanel;

	public NotificationAction leadsPanel;

	public NotificationAction enemyPanel;

	public NotificationAction resultPanel;

	public NotificationAction charactersPanel;

	public NotificationAction investigationPanel;

	public NotificationAction confirmationPanel;

	public NotificationAction dicePanel;

	public NotificationAction drawPanel;

	public GameObject line;

	public UIWidget contentAnchorWidgetContainer;

	public UIWidget noContentAnchorWidgetContainer;

	public UIAnchor actionAnchor;

	public void Render(NotificationSystem.MessageAction message)
	{
		// All nine panels are turned off first, so only the one that RenderAction activates
		// remains visible.
		NGUITools.SetActive(submitPanel.gameObject, false);
		NGUITools.SetActive(leadsPanel.gameObject, false);
		NGUITools.SetActive(enemyPanel.gameObject, false);
		NGUITools.SetActive(resultPanel.gameObject, false);
		NGUITools.SetActive(charactersPanel.gameObject, false);
		NGUITools.SetActive(investigationPanel.gameObject, false);
		NGUITools.SetActive(confirmationPanel.gameObject, false);
		NGUITools.SetActive(dicePanel.gameObject, false);
		NGUITools.SetActive(drawPanel.gameObject, false);
		bool hasContent = !string.IsNullOrEmpty(message.content);
		NGUITools.SetActive(line, hasContent);
		// Null or empty content hides the line and anchors the actions to the no-content
		// container.
		actionAnchor.container = ((!hasContent) ? noContentAnchorWidgetContainer : contentAnchorWidgetContainer).gameObject;
		message.RenderAction();
	}
}
