[SerializeAll]
public class WoundExecuteRemoteMessage : BasicRemoteMessage {

    public ActionSlot wound;
    public UIAction.ActionTag actionTag;

    public WoundExecuteRemoteMessage() {
    }

    public WoundExecuteRemoteMessage(ActionSlot wound, UIAction.ActionTag actionTag) {
        this.wound = wound;
        this.actionTag = actionTag;
    }

    /// <summary>
    /// Some senders pass the whole slot after the change, so only its wound bits are used.
    /// </summary>
    public override void Execute() {
        CharacterActions actions = GameStateController.Get.currentCharacter.characterActions;
        actions.SetActionSlotByTag(actionTag, actions.GetActionSlotByTag(actionTag) | (wound & ActionSlot.WoundAndPoison));
        HandController.Get.ResetActions();
    }
}
