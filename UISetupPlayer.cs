/*
 * Shows a player's turn number and name, and switches both labels between their starting color and
 * an active color.
 */
using UnityEngine;

public class UISetupPlayer : MonoBehaviour
{
    public UILabel nameLable;
    public UILabel orderLabel;

    private Color defaultColor;
    public Color activeColor = Color.white;

    public void Render(int order, string name)
    {
        // The label's color is captured here, so Render must run before SetActiveColor(false) can
        // restore it.
        defaultColor = nameLable.color;
        nameLable.text = name;
        orderLabel.text = string.Format("{0}", order);
    }

    public void SetActiveColor(bool value)
    {
        if (value)
        {
            nameLable.color = activeColor;
            orderLabel.color = activeColor;
        }
        else
        {
            nameLable.color = defaultColor;
            orderLabel.color = defaultColor;
        }
    }
}
