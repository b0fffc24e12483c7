/// <summary>
/// Carries an event command for one character across the network. The target travels as a character
/// type, with sender, id, task and description passed on unchanged. Execute looks the character up
/// on the receiving machine and adds an EventCommand to its queue.
/// </summary>
[SerializeAll]
public class DispatchRemoteMessage : BasicRemoteMessage {

    public Character.Type target;
    public string sender;
    public string id;
    public object task;
    public object description;

    public DispatchRemoteMessage() {
    }

    public DispatchRemoteMessage(Character target, string sender, string id, object task, object description) {
        this.target = target.characterType;
        this.sender = sender;
        this.id = id;
        this.task = task;
        this.description = description;
    }

    /// <summary>
    /// Only the machine that plays the target queues the event for it.
    /// </summary>
    public override void Execute() {
        Character ch = GameStateController.Get.GetCharacterByType(target);
        if (!ch.isRemoteMode()) {
            ch.enqueuedCommands.Add(new EventCommand(sender, id, task, description, null));
        }
    }
}
