/// <summary>
/// Base for network messages, which act on receipt through Execute.
/// </summary>
[SerializeAll]
public abstract class BasicRemoteMessage {

    public abstract void Execute();
}
