/// <summary>
/// Sets or clears the BadFate bit on one of the current character's action slots, keeping its other
/// bits, then refreshes the hand.
/// </summary>
[SerializeAll]
public class BadFateExecuteRemoteMessage : BasicRemoteMessage {

    public bool placed;
    public UIAction.ActionTag actionTag;

    public BadFateExecuteRemoteMessage() {
    }

    public BadFateExecuteRemoteMessage(bool placed, UIAction.ActionTag actionTag) {
        this.placed = placed;
        this.actionTag = actionTag;
    }

    public override void Execute() {
        CharacterActions actions = GameStateController.Get.currentCharacter.characterActions;
        ActionSlot slot = actions.GetActionSlotByTag(actionTag);
        // Example: a Wound slot (1) with placed gives 5; clearing it again gives 1.
        actions.SetActionSlotByTag(actionTag, placed ? slot | ActionSlot.BadFate : slot & ~ActionSlot.BadFate);
        HandController.Get.ResetActions();
    }
}
