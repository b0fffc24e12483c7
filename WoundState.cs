/// <summary>
/// Three wound levels; NONE is zero, so it is the default value.
/// </summary>
public enum WoundState
{
    NONE = 0,
    REGULAR = 1,
    POISONED = 2
}
