/// <summary>
/// Relays one chat line with its sender and arguments to the receiving machine's chat controller.
/// </summary>
[SerializeAll]
public class ChatRemoteMessage : BasicRemoteMessage {

    public string sender;
    public string message;
    public object[] args;

    public ChatRemoteMessage() {
    }

    public ChatRemoteMessage(string sender, string message, object[] args) {
        this.sender = sender;
        this.message = message;
        this.args = args;
    }

    public override void Execute() {
        ChatController.Get.OnReceivedChat(sender, message, args);
    }
}
