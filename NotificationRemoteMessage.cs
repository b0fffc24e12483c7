/*
 * A serializable message that carries a notification name; executing it maps the name to a
 * notification factory method and submits the result as a command.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

[SerializeAll]
public class NotificationRemoteMessage : BasicRemoteMessage {

    public string name;
    public object[] msqArgs;

    public NotificationRemoteMessage() {
    }

    public NotificationRemoteMessage(string name, params object[] msqArgs) {
        this.name = name;
        this.msqArgs = msqArgs;
    }

    public override void Execute() {
        NotificationRemoteMessageFactory.PublisMessage(this);
    }
}

public static class NotificationRemoteMessageFactory {

    public static void PublisMessage(NotificationRemoteMessage message) {
        CommandDispatcher.Get.SubmitCommand(new NotificationCommand(create(message)));
    }

    private static NotificationSystem.Message create(NotificationRemoteMessage message) {
        // Names are matched exactly; any other name logs an error and returns null, which is still
        // wrapped in a NotificationCommand and submitted.
        if (message.name == "createMsgGameGoleAchived") {
            return NotificationSystem.MessageFactory.createMsgGameGoleAchived();
        } else if (message.name == "createMsgMainQuestComplet") {
            return NotificationSystem.MessageFactory.createMsgMainQuestComplet();
        } else {
            Debug.LogError("Unknown metod: " + message.name);
            return null;
        }
    }
}
