/// <summary>
/// Carries one player's setup choice, the character, quest goal and time limit under a player id,
/// between machines; executing it hands all four values to the setup screen's receive handler.
/// </summary>
[SerializeAll]
public class BrodcastSetupPlayerSelectionRemoteMessage : BasicRemoteMessage {

    public string playerId;
    public Character.Type characterType;
    public int questGoal;
    public float timeLimit;

    public BrodcastSetupPlayerSelectionRemoteMessage() {
    }

    public BrodcastSetupPlayerSelectionRemoteMessage(string playerId, Character.Type characterType, int questGoal, float timeLimit) {
        this.playerId = playerId;
        this.characterType = characterType;
        this.questGoal = questGoal;
        this.timeLimit = timeLimit;
    }

    public override void Execute() {
        SetupMain.Get.OnReceivedSetupPlayerSelection(playerId, characterType, questGoal, timeLimit);
    }
}
