/*
 * Fills a tooltip with an icon sprite name and body text.
 */
using UnityEngine;

public class UITooltipInfo : MonoBehaviour
{
    public UISprite icon;
    public UILabel body;

    public void Init(string spriteName, string text)
    {
        icon.spriteName = spriteName;
        body.text = text;
    }
}
