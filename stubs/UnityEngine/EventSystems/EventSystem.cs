// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, event data, handler interfaces, EventTrigger): working replacement, written for this headless build.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class EventSystem : UIBehaviour
    {
        public int pixelDragThreshold = 10;

        // A touch on go, as Unity's input module sends it: pointer down to the first object from go upwards
        // that handles it, then pointer up to that object, then click if the click handler is that same object.
        // Also gives Input a touch (and mouse button 0) on the next frame. Returns whether any handler was found.
        public static bool SimulateTap(GameObject go)
        {
            Input.SimulateTouch();
            GameObject press = Press(go);
            Release(go, press);
            return press != null;
        }

        // A press held on go (the start's hold): the touch stays down and pointer up and click come only at SimulateRelease.
        public static GameObject SimulatePress(GameObject go)
        {
            Input.HoldTouch();
            return Press(go);
        }

        public static void SimulateRelease(GameObject go, GameObject press)
        {
            Input.ReleaseTouch();
            Release(go, press);
        }

        static GameObject Press(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return null;
            return Execute<IPointerDownHandler>(go, h => h.OnPointerDown(new PointerEventData(null)), true) ?? Handler<IPointerClickHandler>(go);
        }

        static void Release(GameObject go, GameObject press)
        {
            if (press == null) return;
            var data = new PointerEventData(null);
            Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data), false);
            if (Handler<IPointerClickHandler>(go) == press) Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data), false);
        }

        static List<T> On<T>(GameObject g) where T : class
        {
            var list = new List<T>();
            if (g == null || !g.activeInHierarchy) return list;
            foreach (var c in g.GetComponents<Component>())
                if (c is T t && (!(c is Behaviour b) || b.enabled)) list.Add(t);
            return list;
        }

        static GameObject Handler<T>(GameObject g) where T : class
        {
            for (Transform t = g.transform; t != null; t = t.parent) if (On<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        // As Unity's ExecuteEvents, a handler's exception is logged and the others still run.
        static GameObject Execute<T>(GameObject g, System.Action<T> send, bool bubble) where T : class
        {
            GameObject target = bubble ? Handler<T>(g) : g;
            if (target != null)
                foreach (var h in On<T>(target))
                    try { send(h); } catch (System.Exception e) { Debug.LogException(e); }
            return target;
        }
    }

    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected,
        Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        // readonly: a clone keeps its own list (runtime entries are not copied, as with Unity's runtime listeners).
        public readonly List<Entry> triggers = new List<Entry>();

        void Send(EventTriggerType id, BaseEventData data)
        {
            foreach (var e in triggers.ToArray()) if (e.eventID == id && e.callback != null) e.callback.Invoke(data);
        }

        public virtual void OnPointerDown(PointerEventData eventData) { Send(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Send(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Send(EventTriggerType.PointerClick, eventData); }
    }
}
