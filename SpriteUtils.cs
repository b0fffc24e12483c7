/// <summary>
/// Sprite names of the four hero avatars, as constant strings.
/// </summary>
public static class SpriteUtils
{
    public const string avatarGeralt = "Avatar-Geralt";
    public const string avatarTriss = "Avatar-Triss";
    public const string avatarDandelion = "Avatar-Dandelion";
    public const string avatarYarpen = "Avatar-Yarpen";
}
