// Stand-in for the EasyTouch gesture package (not the real package): the swipe events, fed by the
// host with a direction and a length.
public class EasyTouch
{
    public enum SwipeDirection
    {
        None,
        Left,
        Right,
        Up,
        Down
    }

    public delegate void SwipeHandler(Gesture gesture);

    public static event SwipeHandler On_SwipeStart;
    public static event SwipeHandler On_Swipe;
    public static event SwipeHandler On_SwipeEnd;

    /// <summary>One whole swipe: start, move and end.</summary>
    public static void Swipe(SwipeDirection direction, float length)
    {
        var gesture = new Gesture { swipe = direction, swipeLength = length };
        if (On_SwipeStart != null) On_SwipeStart(gesture);
        if (On_Swipe != null) On_Swipe(gesture);
        if (On_SwipeEnd != null) On_SwipeEnd(gesture);
    }
}
