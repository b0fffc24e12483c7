/// <summary>
/// The three quest kinds, numbered from 1, so the value 0 matches none of them.
/// </summary>
public enum QuestType
{
    MAGIC = 1,
    DIPLOMACY = 2,
    COMBAT = 3
}
