/*
 * Shows a character's localized name and portrait sprite in a setup slot and moves it to a
 * per-character offset. Reset shows the empty-slot sprite with a blank key and leaves the position
 * unchanged.
 */
using UnityEngine;

public class UISetupAvatar : MonoBehaviour
{
    public UILabel avatarName;
    public UISprite avatarFace;

    private Vector3 geraltOffset = new Vector3(-50, -180);
    private Vector3 trissOffset = new Vector3(-55, -180);
    private Vector3 dandelionOffset = new Vector3(-30, -180);
    private Vector3 yarpenOffset = new Vector3(0, -180);


    private Vector3 GetOffset(Character.Type characterType)
    {
        switch (characterType)
        {
            case Character.Type.GERALT:
                return geraltOffset;
            case Character.Type.TRISS:
                return trissOffset;
            case Character.Type.DANDELION:
                return dandelionOffset;
            // Any type other than the three listed, Yarpen included, uses Yarpen's offset.
            default:
                return yarpenOffset;
        }
    }

    public void Reset()
    {
        Render(string.Empty, "Character-Slot-Empty");
    }

    public void Set(Character.Type characterType)
    {
        Render(characterType.ToString().UppercaseFirst());
        transform.localPosition = GetOffset(characterType);
    }

    private void Render(string name)
    {
        // The name from Set builds both the localization key and the sprite name, so a name of
        // Geralt gives AvatarNameGeralt and Avatar-Geralt.
        Render("AvatarName" + name, "Avatar-" + name);
    }

    private void Render(string avatrName, string spriteName)
    {
        avatarName.text = DynamicLocalization.instance.Get(avatrName);
        avatarFace.spriteName = spriteName;
        avatarFace.MakePixelPerfect();
    }
}
