/// <summary>
/// Replays a heal of one action slot for the current character on the receiving machine. With
/// allowFlip the slot goes through deceraseWound, otherwise through removeAllWound, and the hand's
/// actions are reset afterwards.
/// </summary>
[SerializeAll]
public class HealedExecuteRemoteMessage : BasicRemoteMessage {

    public UIAction.ActionTag actionTag;
    public bool allowFlip;

    public HealedExecuteRemoteMessage() {
    }

    public HealedExecuteRemoteMessage(UIAction.ActionTag actionTag, bool allowFlip) {
        this.actionTag = actionTag;
        this.allowFlip = allowFlip;
    }

    public override void Execute() {
        CharacterActions actions = GameStateController.Get.currentCharacter.characterActions;
        ActionSlot slot = actions.GetActionSlotByTag(actionTag);
        actions.SetActionSlotByTag(actionTag, allowFlip ? CharacterActions.deceraseWound(slot) : CharacterActions.removeAllWound(slot));
        HandController.Get.ResetActions();
    }
}
