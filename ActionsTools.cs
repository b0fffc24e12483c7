/// <summary>
/// Resolves an action tag to either the hand's UI action switch or a character's action slot, and
/// writes slots back to the game-state current character.
/// </summary>
internal class ActionsTools {

    /// <summary>
    /// Get UIAction from HandController
    /// </summary>
    public static UIAction GetUIActionByTag(UIAction.ActionTag actionTag) {
        // Each tag maps to one switch field on the hand controller singleton; a tag not listed
        // falls through to null.
        switch (actionTag) {
            case UIAction.ActionTag.FastMove:
                return HandController.Get.fastMoveActionSwitch;
            case UIAction.ActionTag.FirstWound:
                return HandController.Get.firstWoundSlotActionSwitch;
            case UIAction.ActionTag.SecondWound:
                return HandController.Get.secondWoundSlotActionSwitch;
            case UIAction.ActionTag.Heal:
                return HandController.Get.healActionSwitch;
            case UIAction.ActionTag.Move:
                return HandController.Get.moveActionSwitch;
            case UIAction.ActionTag.Development:
                return HandController.Get.developmentActionSwitch;
            case UIAction.ActionTag.Investigation:
                return HandController.Get.investigationActionSwitch;
            case UIAction.ActionTag.Special:
                return HandController.Get.specialActionSwitch;
        }
        return null;
    }

    /// <summary>
    /// Get ActionSlot from currentCharacter
    /// </summary>
    public static ActionSlot GetActionSlotByTag(UIAction.ActionTag actionTag, Character character = null) {
        // With no character given, the game-state current character is used, which may differ from
        // the character shown in the hand.
        if (character == null) {
            character = GameStateController.Get.currentCharacter;
        }        
        var actions = character.characterActions;
        return actions.GetActionSlotByTag(actionTag);
    }

    /// <summary>
    /// Unlike the getter there is no character parameter: writes always go to the game-state
    /// current character, followed by setPassiveFlag unless the caller opts out.
    /// </summary>
    public static void SetActionSlotByTag(UIAction.ActionTag actionTag, ActionSlot slot, bool setPassiveFlag = true) {
        var actions = GameStateController.Get.currentCharacter.characterActions;
        actions.SetActionSlotByTag(actionTag, slot);
        if (setPassiveFlag) {
            actions.setPassiveFlag();
        }
    }
}
