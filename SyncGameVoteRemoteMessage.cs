/// <summary>
/// Delivers one player's vote, a float keyed by player id, to the running sync-state command; when
/// no such command is running, the message is dropped.
/// </summary>
[SerializeAll]
public class SyncGameVoteRemoteMessage : BasicRemoteMessage {

    public string playerId;
    public float vote;

    public SyncGameVoteRemoteMessage() {
    }

    public SyncGameVoteRemoteMessage(string playerId, float vote) {
        this.playerId = playerId;
        this.vote = vote;
    }

    public override void Execute() {
        if (RemoteController.Get.syncStateComand != null) {
            RemoteController.Get.syncStateComand.OnVote(playerId, vote);
        }
    }
}
