/// <summary>
/// Replays a teleport received from another machine by queuing a TeleportCommand for the named
/// location, flagged as remote.
/// </summary>
[SerializeAll]
public class TeleportRemoteMessage : BasicRemoteMessage {

    public string locationName;

    public TeleportRemoteMessage() {
    }

    public TeleportRemoteMessage(string locationName) {
        this.locationName = locationName;
    }

    public override void Execute() {
        CommandDispatcher.Get.SubmitCommand(new TeleportCommand(locationName, isRemote: true));
    }
}
