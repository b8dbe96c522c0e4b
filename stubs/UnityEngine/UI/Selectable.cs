// Stand-in for Unity's UnityEngine.UI.Selectable/Button/Toggle/Slider: working replacement (values held, events raised), written for this headless build.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;
        /// <summary>
        /// Empty in this stub, so no selection or pressed state is kept, unlike Unity.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// eventData's button is ignored here, so any button clicks. Unity's Button and Toggle
        /// react only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && interactable) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public readonly ToggleEvent onValueChanged = new ToggleEvent();
        bool on = true;
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public readonly SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f, maxValue = 1f;
        float v;
        public float value
        {
            get { return v; }
            set { float n = Mathf.Clamp(value, minValue, maxValue); if (n == v) return; v = n; onValueChanged.Invoke(v); }
        }
    }
}
