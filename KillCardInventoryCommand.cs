/*
 * Moves the card on top of the played-task stack into the named character's inventory, then
 * dispatches CardKillInventry triggers once any closing animation finishes. Peers are told through
 * KillCardInventoryRemoteMessage, except for team cards. create reads the optional character name
 * from JSON params and tolerates missing params.
 */
using System.Collections;

internal class KillCardInventoryCommand : Command {

    private string characterName;

    public KillCardInventoryCommand(string characterName = null, Command next = null) {
        this.characterName = characterName;
        this.next = next;
    }

    public override Command execute() {
        Character ch =  GameStateController.Get.GetCharacter(characterName);
        Card card = GameStateController.Get.currentlyPlayedTask.CurrentCard();
        if (!card.isYarpenTeam()) {
            RemoteController.Get.BroadcastMessage(new KillCardInventoryRemoteMessage(card, ch));
        }

        DelegateCallbackCommand killCard = new DelegateCallbackCommand(()=> {
            // The card object is destroyed only when the hand itself is not interactive while the
            // current character is interactive and is the target.
            if (!HandController.Get.isInteractiveMode() && GameStateController.Get.currentCharacter != null && GameStateController.Get.currentCharacter.isInteractiveMode() &&
                    ch == GameStateController.Get.currentCharacter) {
                card.Destroy();
            }
        }, new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.CardKillInventry, next));

        // Binding happens before the view branch below, so the card already belongs to the target
        // while its view closes.
        ch.BindCard(card);

        // The kill waits for the card's close or hide animation only when the target is the
        // current character; other characters complete at once. Team cards have no inventory
        // pile to close into, so the card view is hidden.
        if (ch != GameStateController.Get.currentCharacter) {
            killCard.OnDone();
        } else if (card.isYarpenTeam()) {
            HandController.Get.inventory.Hide(killCard.OnDone);
        } else if (HandController.Get.isInteractiveMode() || GameStateController.Get.currentCharacter.isAIMode()) {
            // The card is flagged as bound to the inventory before its view is instantiated and
            // closed; the kill completes on the next hide.
            card.IsBindToInventory = true;
            CardViewController.Get.onHide += killCard.OnDone;
            card.Instatiate();
            card.view.KillAction(UICardBase.Action.Close);
        } else if (card.isViewBinded() && GameStateController.Get.currentCharacter.isInteractiveMode()) {
            CardViewController.Get.onHide += killCard.OnDone;
            card.view.KillAction(UICardBase.Action.Hide);
        } else {
            killCard.OnDone();
        }

        return killCard;
    }

    public static Command create(Hashtable json, Command success, Command fail) {
        Hashtable parameters = (Hashtable)json["params"];

        string character = null;
        if (parameters != null && parameters["character"] != null) {
            character = (string)parameters["character"];
        }

        KillCardInventoryCommand command = new KillCardInventoryCommand(character, success);

        return command;
    }

}
