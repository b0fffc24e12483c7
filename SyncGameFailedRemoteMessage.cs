/// <summary>
/// Tells the running sync-state command that syncing failed and passes on rollAgain; when no sync
/// command is running, the message is ignored.
/// </summary>
[SerializeAll]
public class SyncGameFailedRemoteMessage : BasicRemoteMessage {

    public bool rollAgain;

    public SyncGameFailedRemoteMessage() {
    }

    public SyncGameFailedRemoteMessage(bool rollAgain) {
        this.rollAgain = rollAgain;
    }

    public override void Execute() {
        if (RemoteController.Get.syncStateComand != null) {
            RemoteController.Get.syncStateComand.OnFailed(rollAgain);
        }
    }
}
