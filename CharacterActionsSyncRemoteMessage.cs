/// <summary>
/// Replaces the receiving machine's action slots of one character with the sent set; the hand's
/// actions are refreshed only when that character is the current one.
/// </summary>
[SerializeAll]
public class CharacterActionsSyncRemoteMessage : BasicRemoteMessage {

    public Character.Type characterType;
    public CharacterActions actions;

    public CharacterActionsSyncRemoteMessage() {
    }

    public CharacterActionsSyncRemoteMessage(Character character) {
        characterType = character.characterType;
        actions = character.characterActions;
    }

    public override void Execute() {
        Character ch = GameStateController.Get.GetCharacterByType(characterType);
        ch.characterActions = actions;
        if (ch == GameStateController.Get.currentCharacter) {
            HandController.Get.ResetActions();
        }
    }
}
