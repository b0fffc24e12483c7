/// <summary>
/// Remote message that turns the wound on the current character's action slot with the given tag
/// into poison, then resets the hand's actions.
/// </summary>
[SerializeAll]
public class WoundPoisonExecuteRemoteMessage : BasicRemoteMessage {

    public UIAction.ActionTag actionTag;

    public WoundPoisonExecuteRemoteMessage() {
    }

    public WoundPoisonExecuteRemoteMessage(UIAction.ActionTag actionTag) {
        this.actionTag = actionTag;
    }

    public override void Execute() {
        CharacterActions actions = GameStateController.Get.currentCharacter.characterActions;
        // All other bits are kept, and a slot without Wound still gets Poison.
        actions.SetActionSlotByTag(actionTag, (actions.GetActionSlotByTag(actionTag) & ~ActionSlot.Wound) | ActionSlot.Poison);
        HandController.Get.ResetActions();
    }
}
