using UnityEngine;

// Swipe recognizer of the dice table, switched on and off by DiceController. The console has no swipe,
// so it delivers no OnSwipe; dice are thrown by tap or shake.
public class FastSwipeRecognizer : MonoBehaviour
{
}
