/*
 * Shows a fixed tooltip with the configured title, body, position, bottom alignment and width on
 * hover, and hides it when the hover ends.
 */
using UnityEngine;

public class UIStaticTooltipTrigger : MonoBehaviour
{
    // Exposed properties
    public string title;
    public string body;
    public Vector3 postion;
    public bool wide;
    public bool allignetToBottom;

    // Tooltip events handlers
    void OnTooltip(bool show)
    {
        if (show)
        {
            UIFixedTooltip.Show(title, body, postion, allignetToBottom, wide);
        }
        else
        {
            UIFixedTooltip.Hide();
        }
    }
}
