/// <summary>
/// Rebuilds a move command on the receiving machine from the sender's radius and fast flag, marked
/// as remote.
/// </summary>
[SerializeAll]
public class MoveHighlightRemoteMessage : BasicRemoteMessage {

    public int radius;
    public bool fast;

    public MoveHighlightRemoteMessage() {
    }

    public MoveHighlightRemoteMessage(int radius, bool fast) {
        this.radius = radius;
        this.fast = fast;
    }

    public override void Execute() {
        MoveCommand.createCommand(radius, fast, isRemote: true);
    }
}
