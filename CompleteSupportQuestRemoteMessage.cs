[SerializeAll]
public class CompleteSupportQuestRemoteMessage : BasicRemoteMessage {

    public string questId;

    public CompleteSupportQuestRemoteMessage() {
    }

    public CompleteSupportQuestRemoteMessage(SupportQuest supportQuest) {
        questId = supportQuest.getParentCard().id;
    }

    /// <summary>
    /// The supporter's and the owner's victory points are not broadcast by the sender, so they are
    /// added here, in the sender's order.
    /// </summary>
    public override void Execute() {
        SupportQuest supportQuest = (SupportQuest)AutoSave.FindTask(questId, -2);
        Quest quest = (Quest)supportQuest.getParentCard();
        GameStateController.Get.currentCharacter.UnBindSupport(supportQuest);
        supportQuest.state = TaskPanert.State.DONE;
        supportQuest.IsActive = false;
        quest.broadcastChange();
        new VictoryPointsResource(supportQuest.supporterVictoryPoints).applay();
        new VictoryPointsResource(supportQuest.victoryPoints, quest.parentDeck.getView().owner).applay();
    }
}
