// Stand-in for the EasyTouch gesture package (not the real package): one swipe's data.
using UnityEngine;

public class Gesture
{
    public EasyTouch.SwipeDirection swipe;
    public float swipeLength;

    public Vector3 GetTouchToWorldPoint(float z) { return new Vector3(0, 0, z); }

    /// <summary>Degrees: right 0, up 90, left 180, down -90.</summary>
    public float GetSwipeOrDragAngle()
    {
        switch (swipe)
        {
            case EasyTouch.SwipeDirection.Up: return 90;
            case EasyTouch.SwipeDirection.Left: return 180;
            case EasyTouch.SwipeDirection.Down: return -90;
            default: return 0;
        }
    }
}
