/*
 * Copies a character's avatar name and frame sprite onto this avatar, resizing the frame to the
 * sprite's native size.
 */
using UnityEngine;

public class UIAvatar : MonoBehaviour
{
    public UILabel avatarName;
    public UISprite avatarFrame;

    public void Reset(Character character)
    {
        avatarName.text = character.avatarName;
        avatarFrame.spriteName = character.backgroundSprite;
        avatarFrame.MakePixelPerfect();
    }
}
