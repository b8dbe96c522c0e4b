/*
 * Receives events from all Element widgets below it. Each Element registers itself by GameObject
 * instance ID, and AddElement subscribes this manager's virtual handlers to that Element's
 * delegates before storing it. Subclasses override only the handlers they need. The base handlers
 * do nothing except the button click, which plays a UI sound and flags the lobby when a StageLobby
 * instance exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace RennoTro
{

    public class ElementMgr : MonoBehaviour
    {
        /// <summary>
        /// Keyed by GetInstanceID of the Element's GameObject, which is unique per live object.
        /// </summary>
        public Dictionary<int, Element> elementList = new Dictionary<int, Element>();

        public void AddElement(int nID, Element ele)
        {
            Element tValue = null;
            // Duplicates are rejected before any subscription, so an Element that registers again
            // does not get this manager's handlers attached twice.
            if (elementList.TryGetValue(nID, out tValue))
            {
                CLog.Log("Error Element::" + nID + " is already exist");
                return;
            }

            // The select and pointer handlers take BaseEventData yet still bind to the
            // PointerEventData delegates, because C# delegate conversion allows a parameter of a
            // base type.
            ele.onBtnClick += OnBtnClickEvent;
            ele.onToogleValueChanged += OnToggleValueChangedEvent;
            ele.onSliderValueChanged += OnSliderValueChangedEvent;
            ele.onSelect += OnSelect;
            ele.onDeselect += OnDeselect;
            ele.onDrop += OnDrop;
            ele.onPointerClick += OnPointerClick;
            ele.onDropdownValueChanged += OnDropdownValueChanged;
            ele.onPointerUp += OnPointerUp;
            ele.onPointerDown += OnPointerDown;

            elementList.Add(nID, ele);
        }

        /// <summary>
        /// Only removes the dictionary entry; the handlers subscribed in AddElement stay on the
        /// Element.
        /// </summary>
        public void DeleteElement(int nID)
        {
            Element tValue = null;
            if (elementList.TryGetValue(nID, out tValue))
            {
                elementList.Remove(nID);
            }
        }

        public Element GetElement(int nID)
        {
            Element tValue = null;
            if (elementList.TryGetValue(nID, out tValue))
            {
                return tValue;
            }
            return null;
        }

        /// <summary>
        /// Scans linearly by GameObject name. When several Elements share a name, whichever the
        /// dictionary enumerates first is returned; returns null when none matches.
        /// </summary>
        public Element GetElement(string name)
        {
            ICollection items = elementList.Keys;

            foreach (var item in items)
            {
                var itemkey = (int)item;
                Element ele;
                if (elementList.TryGetValue(itemkey, out ele))
                {
                    if (ele.gameObject.name == name)
                    {
                        return ele;
                    }
                }
            }
            return null;
        }

        public virtual void OnBtnClickEvent(GameObject go)
        {
            SoundMgr.PlaySound2D(ESOUND_TYPE.UI, "Button");

            if (null != StageLobby.instance)
            {
                StageLobby.instance.popupopenBtnClick = true;
            }

            if (!StageMgr.instance.IsEndPopupOpen())
            {
                return;
            }
        }

        public virtual void OnToggleValueChangedEvent(GameObject go, bool state)
        {
        }

        public virtual void OnSliderValueChangedEvent(GameObject go, float delta)
        {
        }

        public virtual void OnSelect(GameObject go, BaseEventData data)
        {
        }

        public virtual void OnDeselect(GameObject go, BaseEventData data)
        {
        }

        public virtual void OnDrop(GameObject go, BaseEventData data)
        {
        }

        public virtual void OnPointerClick(GameObject go, BaseEventData data)
        {
        }

        public virtual void OnDropdownValueChanged(GameObject go, int value)
        {
        }

        public virtual void OnPointerUp(GameObject go, BaseEventData data)
        {
        }

        public virtual void OnPointerDown(GameObject go, BaseEventData data)
        {
        }


        /// <summary>
        /// Asks TutorialMgr using the runtime subclass name rather than ElementMgr, plus the
        /// object's name, so the answer depends on which screen class handles the widget.
        /// </summary>
        public bool EnsureButtonIsBlockedByTutorial(GameObject obj)
        {
            return TutorialMgr.instance.EnsureButtonIsBlockedByTutorial(this.GetType().Name, obj.name);
        }
    }


}
