/// <summary>
/// Passes a vote acknowledgement to the running sync-state command; when no such command is
/// running, the message does nothing.
/// </summary>
[SerializeAll]
public class SyncGameAckRemoteMessage : BasicRemoteMessage {

    public SyncGameAckRemoteMessage() {
    }

    public override void Execute() {
        if (RemoteController.Get.syncStateComand != null) {
            RemoteController.Get.syncStateComand.OnVoteAck();
        }
    }
}
