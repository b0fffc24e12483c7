/*
 * Dice result choice. The message is built from the given dice sides and title key, and an AI
 * character chooses through pickResult instead of the generic pick.
 */
using System.Collections.Generic;
using static NotificationSystem;

class SelectResultCommand : SelectCommand {
    public SelectResultCommand(
        List<GenericDiceSide> result, 
        Command first=null, 
        Command secound=null,
        Command third=null,string titleKey=null): base(MessageFactory.createMsgChooseResult(result, titleKey), first, secound, third) {
    }
   
    public override Command executePassive() {
        CharacterAI AIController = GameStateController.Get.currentCharacter.getAI();
        return AIController.pickResult(first, secound, third);
    }
}
