// Swipe recognizer of the dice table (switched on and off by DiceController): a swipe sends OnSwipe(SwipeGesture).
public class FastSwipeRecognizer : SwipeRecognizer
{
}
