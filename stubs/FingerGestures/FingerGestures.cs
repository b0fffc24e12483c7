// Stand-in for FingerGestures: gesture data and recognizers (Behaviours) that send OnTap/OnSwipe/OnDrag to their object when asked.
using UnityEngine;

public class FingerGestures
{
    [System.Flags]
    public enum SwipeDirection
    {
        Right = 1, Left = 2, Up = 4, Down = 8,
        UpperLeftDiagonal = 16, UpperRightDiagonal = 32, LowerRightDiagonal = 64, LowerLeftDiagonal = 128
    }

    // The direction of a move, in eight sectors of 45 degrees.
    public static SwipeDirection GetSwipeDirection(Vector2 move)
    {
        float a = Mathf.Atan2(move.y, move.x) * Mathf.Rad2Deg;
        int s = Mathf.RoundToInt((a + 360) % 360 / 45) % 8;
        return new[] { SwipeDirection.Right, SwipeDirection.UpperRightDiagonal, SwipeDirection.Up, SwipeDirection.UpperLeftDiagonal,
            SwipeDirection.Left, SwipeDirection.LowerLeftDiagonal, SwipeDirection.Down, SwipeDirection.LowerRightDiagonal }[s];
    }
}

public enum GestureRecognitionState { Ready, Started, InProgress, Failed, Ended, Recognized = Ended }

public class Gesture
{
    public Vector2 Position { get; set; }
    public GestureRecognitionState State { get; set; }
}

public class TapGesture : Gesture { }

public class SwipeGesture : Gesture
{
    public Vector2 Move { get; set; }
    public FingerGestures.SwipeDirection Direction { get; set; }
}

public class DragGesture : Gesture
{
    public Vector2 DeltaMove { get; set; }
}

public abstract class GestureRecognizer : MonoBehaviour
{
    protected void Raise(string message, Gesture g)
    {
        if (isActiveAndEnabled) SendMessage(message, g, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>
/// This stub reads no input and raises OnTap only when Tap is called or NGUI's OnClick reaches the
/// object, whereas FingerGestures recognizers track touches themselves.
/// </summary>
public class TapRecognizer : GestureRecognizer
{
    public void Tap(Vector2 position) { Raise("OnTap", new TapGesture { Position = position, State = GestureRecognitionState.Recognized }); }

    // A console click on the object (NGUI's OnClick) is a tap.
    void OnClick() { Tap(Input.mousePosition); }
}

public class SwipeRecognizer : GestureRecognizer
{
    public void Swipe(Vector2 start, Vector2 move)
    {
        Raise("OnSwipe", new SwipeGesture { Position = start, Move = move, Direction = FingerGestures.GetSwipeDirection(move), State = GestureRecognitionState.Recognized });
    }
}

public class DragRecognizer : GestureRecognizer
{
    // One drag: Started, then the move, then Ended.
    public void Drag(Vector2 start, Vector2 move)
    {
        // This stub sends all three steps in one call, unlike FingerGestures, which reports them
        // across frames as the finger moves.
        Raise("OnDrag", new DragGesture { Position = start, State = GestureRecognitionState.Started });
        Raise("OnDrag", new DragGesture { Position = start + move, DeltaMove = move, State = GestureRecognitionState.InProgress });
        Raise("OnDrag", new DragGesture { Position = start + move, State = GestureRecognitionState.Ended });
    }
}
