/// <summary>
/// Counters kept for a single game, with one value declared.
/// </summary>
public enum SingleGameCounter
{
    VP
}
