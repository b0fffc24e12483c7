/// <summary>
/// Serializable message carrying one activity item, which executing submits to the activity
/// controller.
/// </summary>
[SerializeAll]
public class ActivityRemoteMessage : BasicRemoteMessage {

    public ActivityItem item;

    public ActivityRemoteMessage() {
    }

    public ActivityRemoteMessage(ActivityItem item) {
        this.item = item;
    }

    public override void Execute() {
        ActivityController.Get.Submit(item);
    }
}
