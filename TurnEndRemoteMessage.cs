/// <summary>
/// Remote message whose execution ends the current turn through GameStateController.
/// </summary>
[SerializeAll]
public class TurnEndRemoteMessage : BasicRemoteMessage {

    public TurnEndRemoteMessage() {
    }

    public override void Execute() {
        GameStateController.Get.endCurrentTurn();
    }
}
