/*
 * Uses team cards from the current character's XPYarpenTeam deck through a USE-mode selection. As
 * an action, it first shows a notification and submits the special action. create builds a
 * non-action variant whose amount comes from JSON params and defaults to 1.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

internal class YarpenSpecialCommand : ModedCommand {

    private int amount;
    private bool isAction;

    public YarpenSpecialCommand(Command next = null, int amount = 2, bool isAction = true) {
        this.next = next;
        this.amount = amount;
        this.isAction = isAction;
    }

    public override Command executeInteractive() {
        if (isAction) {
            return new NotificationCommand(NotificationSystem.MessageFactory.createMsgActionYarpenSpecial(), new ActionSubmitCommand(HandController.Get.specialActionSwitch, executePassive()));
        } else {
            return executePassive();
        }
    }

    public override Command executePassive() {
        // Caps the pick at cards that are active or not triggerable; for example, amount 2 with
        // one such card selects 1.
        int activeTotems = GameStateController.Get.currentCharacter.GetDeck(Card.Type.XPYarpenTeam).GetModel().FindAll(obj => {
            return !obj.triggerable || obj.IsActive;
        }).Count();
        return new SelectInventoryCardCommand(Mathf.Min(amount, activeTotems), next, SelectInventoryCardCommand.Mode.USE, Card.Type.XPYarpenTeam);
    }

    public static Command create(Hashtable json, Command success, Command fail) {
        Hashtable parameters = (Hashtable)json["params"];
        int amount = 1;
        if (parameters != null && parameters["amount"] != null) {
            amount = (int)parameters["amount"];
        }
        return new YarpenSpecialCommand(success, amount, false);
    }
}
