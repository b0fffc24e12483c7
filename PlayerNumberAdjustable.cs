/*
 * Shows empty avatar placeholders for unused seats: with 2 players slots 1 and 2 are shown and
 * slot 3 hidden.
 */
using UnityEngine;

public class PlayerNumberAdjustable : MonoBehaviour {

    public GameObject avatareNoneSlot1;
    public GameObject avatareNoneSlot2;
    public GameObject avatareNoneSlot3;
    
    public void Adjust () {
        var numberOfPlayer = GameStateController.Get.numberOfPlayers;
        NGUITools.SetActive(avatareNoneSlot1, numberOfPlayer < 4);
        NGUITools.SetActive(avatareNoneSlot2, numberOfPlayer < 3);
        NGUITools.SetActive(avatareNoneSlot3, numberOfPlayer < 2);
    }
}
