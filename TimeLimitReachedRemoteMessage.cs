/// <summary>
/// Remote message whose execution runs the time-limit-reached handling with isRemote set to true.
/// </summary>
[SerializeAll]
public class TimeLimitReachedRemoteMessage : BasicRemoteMessage {

    public TimeLimitReachedRemoteMessage() {
    }

    public override void Execute() {
        GameStateController.Get.ExecuteTimeLimitReached(isRemote: true);
    }
}
