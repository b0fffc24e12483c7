/*
 * Offers a choice between character-specific branches. An interactive player sees a notification
 * with up to three options when more than one character is listed, while an AI character's choice
 * comes from its pickCharacter.
 */
using System.Collections.Generic;
using static NotificationSystem;

class SelectCharacterCommand : ModedCommand {

    string titleKey;
    List<Character> characters;
    Command first;
    Command secound;
    Command third;

    public SelectCharacterCommand(List<Character> characters, Command first = null, Command secound = null, Command third = null, string titleKey = null) {
        this.characters = characters;
        this.first = first;
        this.secound = secound;
        this.third = third;
        this.titleKey = titleKey;
    }

    public override Command executeInteractive() {

        if (characters.Count > 1) {
            return new NotificationCommand(MessageFactory.createMsgChooseCharacter(characters, titleKey), first, secound, third);
        }
        else {
            // With one or no listed characters the first branch runs without asking.
            return first;
        }
    }
    
    public override Command executePassive() {
        CharacterAI AIController = GameStateController.Get.currentCharacter.getAI();
        return AIController.pickCharacter(first, secound, third);
    }
}
