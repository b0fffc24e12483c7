/// <summary>
/// Serialized remote message whose execution hands isInactive to the HUD inactivity handler, with
/// brodcast set to false.
/// </summary>
[SerializeAll]
public class TimeLimitInactiveChangeRemoteMessage : BasicRemoteMessage {

    public bool isInactive;

    public TimeLimitInactiveChangeRemoteMessage() {
    }

    public TimeLimitInactiveChangeRemoteMessage(bool isInactive) {
        this.isInactive = isInactive;
    }

    public override void Execute() {
        HUDController.Get.inactivity.OnInactiveChange(isInactive, brodcast: false);
    }
}
