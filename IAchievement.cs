/// <summary>
/// The read side of an achievement: its ids, whether it is fulfilled, and its step progress.
/// </summary>
public interface IAchievement
{
    AchId id { get; }
    string remoteId { get; }
    bool IsFulfilled();
    int TotalSteps { get; }
    int CompletedSteps { get; }
    double Progress { get; }
}
