/// <summary>
/// Sends one character's standings as a CharacterSave and applies them on receipt, leaving mode,
/// order and position alone; the hand refreshes only for the current character.
/// </summary>
[SerializeAll]
public class CharacterStateSyncRemoteMessage : BasicRemoteMessage {

    public AutoSave.CharacterSave state;

    public CharacterStateSyncRemoteMessage() {
    }

    public CharacterStateSyncRemoteMessage(Character character) {
        state = new AutoSave.CharacterSave(character);
    }

    public override void Execute() {
        Character ch = GameStateController.Get.GetCharacterByType(state.type);
        state.Apply(ch);
        if (ch == GameStateController.Get.currentCharacter) {
            HandController.Get.ResetActions();
        }
    }
}
