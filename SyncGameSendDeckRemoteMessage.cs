using System.Collections.Generic;

/// <summary>
/// Sent by the master: the order of every deck, so all machines draw the same cards.
/// </summary>
[SerializeAll]
public class SyncGameSendDeckRemoteMessage : BasicRemoteMessage {

    public List<AutoSave.DeckSave> decks;

    public SyncGameSendDeckRemoteMessage() {
        decks = AutoSave.SaveDecks();
    }

    public override void Execute() {
        AutoSave.LoadDecks(decks);
        if (RemoteController.Get.syncStateComand != null) {
            RemoteController.Get.syncStateComand.OnDeckReceived();
        }
    }
}
