// Plain engine stand-in (not the engine's own code): the UI components and pointer events that the
// scripts in src/ use, written from those callers. Nothing is laid out or drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";

        public Text() { color = new Color(0.196f, 0.196f, 0.196f); }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool fillClockwise = true;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        /// <summary>
        /// No pointer handling: onClick fires only when invoked, whereas Unity's Button invokes it
        /// on a click while interactable.
        /// </summary>
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        private bool on = true;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        private float current, min, max = 1f;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get { return min; } set { min = value; Set(current); } }
        public float maxValue { get { return max; } set { max = value; Set(current); } }
        public float value { get { return current; } set { Set(value); } }

        private void Set(float input)
        {
            float clamped = Mathf.Clamp(input, min, max);
            if (clamped == current) return;
            current = clamped;
            onValueChanged.Invoke(clamped);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // An overlay canvas: screen points and world points are the same.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // Rect and camera are ignored and this always returns true with z 0; Unity intersects
            // the screen ray with the rect's plane and returns false on a miss.
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, 0f);
            return true;
        }
    }
}
