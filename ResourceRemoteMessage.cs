/// <summary>
/// Carries a Resource object and calls its applay on the receiving machine.
/// </summary>
[SerializeAll]
public class ResourceRemoteMessage : BasicRemoteMessage {

    public Resource resource;

    public ResourceRemoteMessage() {
    }

    public ResourceRemoteMessage(Resource resource) {
        this.resource = resource;
    }

    public override void Execute() {
        resource.applay();
    }
}
