/// <summary>
/// Marks a side quest done on the receiving machine. The quest is stored as its card id plus the
/// task index, and Execute finds the task again. It then unbinds it from the current character,
/// sets it done and inactive, and has its quest broadcast the change.
/// </summary>
[SerializeAll]
public class CompleteSideQuestRemoteMessage : BasicRemoteMessage {

    public string questId;
    public int index;

    public CompleteSideQuestRemoteMessage() {
    }

    public CompleteSideQuestRemoteMessage(SideQuest sideQuest) {
        questId = sideQuest.getParentCard().id;
        index = AutoSave.TaskIndex(sideQuest);
    }

    /// <summary>
    /// The sender awards the victory points without a broadcast, so they are added here.
    /// </summary>
    public override void Execute() {
        SideQuest sideQuest = (SideQuest)AutoSave.FindTask(questId, index);
        GameStateController.Get.currentCharacter.cardDispatcher.UnBind(sideQuest);
        sideQuest.state = TaskPanert.State.DONE;
        sideQuest.IsActive = false;
        ((Quest)sideQuest.getParentCard()).broadcastChange();
        new VictoryPointsResource(sideQuest.victoryPoints).applay();
    }
}
