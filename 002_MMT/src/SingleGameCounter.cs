public enum SingleGameCounter
{
    VP
}
