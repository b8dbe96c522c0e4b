/*
 * Bridges one Unity UI widget to an ElementMgr found among its parents. On Awake it registers with
 * that manager, which subscribes its handlers to the public delegates, and then hooks the Button,
 * Toggle, Slider, EventTrigger and Dropdown found on the same object. Each Unity event lands in a
 * private handler that forwards the widget's own GameObject plus the event value to whatever
 * delegates are set. listenersWired records whether that setup has run, and AddElement relies on
 * it to either run the setup late or only register again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RennoTro
{
    public class Element : MonoBehaviour
    {
        /// <summary>
        /// Every delegate passes the sender's GameObject first, so one manager handler can tell its
        /// widgets apart.
        /// </summary>
        public delegate void VoidDelegate(GameObject go);
        public VoidDelegate onBtnClick;
        public delegate void BoolDelegate(GameObject go, bool state);
        public BoolDelegate onToogleValueChanged;
        public delegate void FloatDelegate(GameObject go, float delta);
        public FloatDelegate onSliderValueChanged;
        public delegate void BaseEventDataDelegate(GameObject go, BaseEventData data);
        public BaseEventDataDelegate onDeselect;
        public BaseEventDataDelegate onSelect;
        public delegate void PointerEventDataDelegate(GameObject go, PointerEventData data);
        public PointerEventDataDelegate onDrop;
        public PointerEventDataDelegate onPointerClick;
        public delegate void IntDelegate(GameObject go, int value);
        public IntDelegate onDropdownValueChanged;
        public PointerEventDataDelegate onPointerUp;
        public PointerEventDataDelegate onPointerDown;
        /// <summary>
        /// True once Awake found a manager and went on to hook the widget's events.
        /// </summary>
        private bool listenersWired;
        private void OnBtnClick()
        {
            if (onBtnClick != null)
                onBtnClick(gameObject);
        }

        private void OnToogleValueChanged(bool state)
        {
            if (onToogleValueChanged != null)
                onToogleValueChanged(gameObject, state);
        }

        private void OnSliderValueChanged(float delta)
        {
            if (onSliderValueChanged != null)
                onSliderValueChanged(gameObject, delta);
        }

        private void OnSelect(BaseEventData data)
        {
            if (onSelect != null)
                onSelect(gameObject, data);
        }

        private void OnDeselect(BaseEventData data)
        {
            if (onDeselect != null)
                onDeselect(gameObject, data);
        }

        /// <summary>
        /// The cast with as yields null when the event data is not pointer data, so handlers of
        /// onDrop, onPointerClick, onPointerUp and onPointerDown may receive null.
        /// </summary>
        private void OnDrop(BaseEventData data)
        {
            if (onDrop != null)
            {
                PointerEventData pointerEventData = data as PointerEventData;
                onDrop(gameObject, pointerEventData);
            }
        }

        private void OnPointerClick(BaseEventData data)
        {
            if (onPointerClick != null)
            {
                PointerEventData pointerEventData = data as PointerEventData;
                onPointerClick(gameObject, pointerEventData);

            }
        }

        private void OnDropdownValueChanged(int value)
        {
            if (onDropdownValueChanged != null)
                onDropdownValueChanged(gameObject, value);
        }

        private void OnPointerUp(BaseEventData data)
        {
            if (onPointerUp != null)
            {
                PointerEventData pointerEventData = data as PointerEventData;
                onPointerUp(gameObject, pointerEventData);
            }
        }

        private void OnPointerDown(BaseEventData data)
        {
            if (onPointerDown != null)
            {
                PointerEventData pointerEventData = data as PointerEventData;
                onPointerDown(gameObject, pointerEventData);
            }
        }

        /// <summary>
        /// Registration comes before listener wiring. Without an ElementMgr among the parents
        /// nothing is wired until AddElement finds one, and until then this widget raises none of these callbacks.
        /// </summary>
        private void Awake()
        {
            ElementMgr elementMgr = this.GetComponentInParent<ElementMgr>();
            if (elementMgr == null)
            {
                CLog.LogError(gameObject.name + " elementMgr is null");
                return;
            }
            // The manager ignores an instance ID it already holds, so a second registration does
            // not subscribe its handlers twice.
            elementMgr.AddElement(gameObject.GetInstanceID(), this);
            // Set right after registration and before any listener is added; AddElement reads it
            // to decide whether this setup still has to run.
            listenersWired = true;

            Button btn = this.GetComponent<Button>();
            if (btn != null)
            {
                btn.onClick.AddListener(OnBtnClick);
            }

            Toggle toggle = this.GetComponent<Toggle>();
            if (toggle != null)
            {
                toggle.onValueChanged.AddListener(OnToogleValueChanged);
            }

            Slider slider = this.GetComponent<Slider>();
            if (slider != null)
            {
                slider.onValueChanged.AddListener(OnSliderValueChanged);
            }

            EventTrigger et = this.GetComponent<EventTrigger>();
            // Six new trigger entries are appended to whatever the EventTrigger already holds:
            // Select, Deselect, Drop, PointerClick, PointerUp and PointerDown.
            if (et)
            {
                AddEventTrigger(et, OnSelect, EventTriggerType.Select);
                AddEventTrigger(et, OnDeselect, EventTriggerType.Deselect);
                AddEventTrigger(et, OnDrop, EventTriggerType.Drop);
                AddEventTrigger(et, OnPointerClick, EventTriggerType.PointerClick);
                AddEventTrigger(et, OnPointerUp, EventTriggerType.PointerUp);
                AddEventTrigger(et, OnPointerDown, EventTriggerType.PointerDown);
            }

            Dropdown dd = this.GetComponent<Dropdown>();
            if (dd)
            {
                dd.onValueChanged.AddListener(OnDropdownValueChanged);
            }

        }

        //AddElement
        public void AddElement()
        {
            // Looks for the manager again. It then either runs the full Awake setup if that never
            // completed, or only registers with the manager, which ignores an ID it already has.
            ElementMgr elementMgr = this.GetComponentInParent<ElementMgr>();
            if (elementMgr == null)
            {
                CLog.LogWarning("elementMgr is null");
                return;
            }
            if (!listenersWired)
            {
                Awake();
                return;
            }
            elementMgr.AddElement(gameObject.GetInstanceID(), this);
        }

        //InChild
        public T getChildComponent<T>(GameObject go) where T : Component
        {
            // A null go starts the search at this widget's own object.
            if (go == null)
            {
                go = this.gameObject;
            }

            T comp = go.GetComponent<T>();
            if (comp != null)
                return comp;

            // Searches depth first in child order and returns the first match. A component on the
            // object itself beats any on its children, and an earlier child's subtree is fully
            // searched before the next child.
            for (int i = 0; i < go.transform.childCount; ++i)
            {
                comp = getChildComponent<T>(go.transform.GetChild(i).gameObject);
                if (comp != null)
                    return comp;
            }
            return null;
        }

        //Virtual
        public virtual void loop()
        {

        }

        /// <summary>
        /// Wraps action in a new TriggerEvent entry for triggerType; the cast passes the data
        /// through unchanged. The entry is added alongside any existing entries rather than
        /// replacing them.
        /// </summary>
        void AddEventTrigger(EventTrigger eventTrigger, UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
        {
            EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
            trigger.AddListener((eventData) => action((BaseEventData)eventData));
            EventTrigger.Entry entry = new EventTrigger.Entry
            {
                callback = trigger,
                eventID = triggerType
            };
            eventTrigger.triggers.Add(entry);
        }

    }
}
