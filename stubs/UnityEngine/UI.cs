// Stand-in for the Unity engine (not the real engine): rendering components, UI and pointer events.
// Nothing is drawn; the host prints what these components hold.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>Kept in bools, where the host reads them.</summary>
        public void SetBool(string name, bool value) { bools[name] = value; }
    }

    /// <summary>Screen points map to a rectangle through the anchored positions of it and its parents (pivots at the centre).</summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// Unlike Unity, this stub ignores the camera, rotation, scale and pivot and subtracts only
        /// the anchoredPosition of the rectangle and each parent. It gives true only when the point
        /// lies within the rectangle's size, where Unity gives true whenever the rectangle's plane
        /// is hit, inside it or not.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera camera, out Vector2 localPoint)
        {
            float x = screenPoint.x, y = screenPoint.y;
            for (var t = (Transform)rect; t != null; t = t.parent)
            {
                x -= ((RectTransform)t).anchoredPosition.x;
                y -= ((RectTransform)t).anchoredPosition.y;
            }
            localPoint = new Vector2(x, y);
            return Math.Abs(x) <= rect.sizeDelta.x / 2 && Math.Abs(y) <= rect.sizeDelta.y / 2;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        public Transition transition = Transition.ColorTint;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent
        {
            private readonly List<Action> _listeners = new List<Action>();
            public void AddListener(Action call) { _listeners.Add(call); }
            public void RemoveAllListeners() { _listeners.Clear(); }
            public void Invoke() { foreach (var call in _listeners.ToArray()) call(); }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Text : Behaviour
    {
        public string text = "";
        public int fontSize = 14;
        public bool supportRichText = true;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize, resizeTextMaxSize;
    }

    public class Image : Behaviour
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1;
        public bool fillClockwise = true;

        public void SetNativeSize()
        {
            if (sprite != null) ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class LayoutElement : Behaviour
    {
        public float minWidth, minHeight;
    }
}
