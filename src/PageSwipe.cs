/*
 * Maps EasyTouch swipe gestures to page turns and menu visibility while ControlCenter is in its
 * Book state. Handlers are added on enable and removed on disable and on destroy, so a disabled
 * object stops reacting.
 */
using UnityEngine;

public class PageSwipe : MonoBehaviour
{
    #region Subscribe/ Unsubscribe Event

    void OnEnable()
    {
        EasyTouch.On_SwipeStart += On_SwipeStart;
        EasyTouch.On_Swipe += On_Swipe;
        EasyTouch.On_SwipeEnd += On_SwipeEnd;
    }

    void OnDisable()
    {
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        UnsubscribeEvent();

    }

    void UnsubscribeEvent()
    {
        // Removing a handler that is not attached does nothing, so running this on both disable
        // and destroy is harmless.
        EasyTouch.On_SwipeStart -= On_SwipeStart;
        EasyTouch.On_Swipe -= On_Swipe;
        EasyTouch.On_SwipeEnd -= On_SwipeEnd;
    }

    #endregion

    #region On_Swipe Event
    private void On_SwipeStart(Gesture gesture)
    {

    }

    private void On_Swipe(Gesture gesture)
    {
        Vector3 position = gesture.GetTouchToWorldPoint(5f);
    }

    private void On_SwipeEnd(Gesture gesture)
    {
        float swipeAngle = gesture.GetSwipeOrDragAngle();

        if (ControlCenter.Instance.CurrentState == ControlCenter.ControlCenterState.Book)
        {
            // Swipes are ignored if no BookManager exists in the scene.
            if (BookManager.Instance == null)
            {
                return;
            }

            // Horizontal swipes must be longer than 200 to turn a page, with left going forward
            // and right going back; vertical swipes longer than 50 show the menu on down and hide
            // it on up.
            switch (gesture.swipe)
            {
                case EasyTouch.SwipeDirection.Left:
                    {
                        if (gesture.swipeLength > 200)
                        {
                            BookManager.Instance.TurnNextPage();
                        }

                        break;
                    }
                case EasyTouch.SwipeDirection.Right:
                    {
                        if (gesture.swipeLength > 200)
                        {
                            BookManager.Instance.TurnPreviousPage();
                        }

                        break;
                    }
                case EasyTouch.SwipeDirection.Down:
                    {
                        if (gesture.swipeLength > 50)
                        {
                            OverlayManager.Instance.ShowMenu();
                        }
                        break;
                    }
                case EasyTouch.SwipeDirection.Up:
                    {
                        if (gesture.swipeLength > 50)
                        {
                            OverlayManager.Instance.HideMenu();
                        }
                        break;
                    }
                default:
                    {

                        break;
                    }
            }
        }
    }

    #endregion
}
