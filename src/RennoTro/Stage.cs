/*
 * Base for a named screen or popup that StageMgr shows and hides. Awake registers it under
 * stageName, or its GameObject name without "(Clone)", and leaves it inactive. Start, which Unity
 * runs only once the object is first activated, binds "sp_" child properties by reflection, then
 * runs setVariable and init and sets isCompleteInit. StageMgr starts CallOnStageActivated or
 * CallOnPopupOpened, which wait for that flag before calling the overridable hooks. StageMgr also
 * calls loop every frame while this is the front stage or popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

using TangentFramework;

namespace RennoTro
{
    public class Stage : ElementMgr
    {
        public string stageName;
        /// <summary>
        /// Read or written nowhere in the shown code; popup callbacks reach OnPopupOpened as a
        /// parameter instead.
        /// </summary>
        public Action<string> PopupCallback;
        /// <summary>
        /// StageMgr reads this through IsEndPopupOpen. It is false while CallOnStageActivated waits
        /// or while StageMgr.openPopup runs.
        /// </summary>
        public bool isEndOpenPopup = true;

        bool isCompleteInit;

        void Awake()
        {
            if (MonoSingleton<StageMgr>.instance != null)
            {
                // A blank serialized name falls back to the object name: "StageShop(Clone)"
                // registers as "StageShop".
                if (stageName != string.Empty)
                {
                    MonoSingleton<StageMgr>.instance.RegStage(stageName, this);
                }
                else
                {
                    stageName = gameObject.name;
                    stageName = stageName.Replace("(Clone)", string.Empty);
                    MonoSingleton<StageMgr>.instance.RegStage(stageName, this);
                }
            }
            // RegStage activates the stage, and this turns it back off, so it stays hidden until
            // StageMgr shows it. Only then does Start bind and init it.
            setActive(false);
        }

        #region Lifecycle
        void Start()
        {
            setProperty();
            setVariable();
            init();
            isCompleteInit = true;
        }
        #endregion

        #region Lifecycle_Setting
        protected virtual void setProperty()
        {
            Type thisType = GetType();
            // Inactive children are included, so parts hidden by default can still be bound.
            Transform[] childerns = transform.GetComponentsInChildren<Transform>(true);

            // 추가적인 element 삽입할 시에 여기에 추가   
            foreach (var info in thisType.GetProperties())
            {
                if (info.Name.Contains("sp_"))
                {
                    PropertyInfo property_tmp = thisType.GetProperty(info.Name);
                    string findStr = info.Name.Substring(3, 3);

                    try
                    {
                        // The child's name must equal the whole property name, and the first match
                        // wins.
                        Transform childTemp = childerns.FirstOrDefault(_child => _child.name == info.Name);
                        //NOTE :: if (child) == if ((bool)child == true) 를 말하는것이다
                        if (childTemp)
                        {
                            switch (findStr)
                            {
                                case "obj":
                                    property_tmp.SetValue(this, childTemp.gameObject, null);
                                    break;
                                case "img":
                                    property_tmp.SetValue(this, childTemp.GetComponent<Image>(), null);
                                    break;
                                case "btn":
                                    property_tmp.SetValue(this, childTemp.GetComponent<Button>(), null);
                                    break;
                                case "txt":
                                    property_tmp.SetValue(this, childTemp.GetComponent<Text>(), null);
                                    break;
                                case "sld":
                                    property_tmp.SetValue(this, childTemp.GetComponent<Slider>(), null);
                                    break;
                                case "tgl":
                                    property_tmp.SetValue(this, childTemp.GetComponent<Toggle>(), null);
                                    break;
                                case "scl":
                                    property_tmp.SetValue(this, childTemp.GetComponent<ScrollRect>(), null);
                                    break;
                                // This tag is case-sensitive with an uppercase D, so a matching
                                // property looks like sp_DrdOptions.
                                case "Drd":
                                    property_tmp.SetValue(this, childTemp.GetComponent<Dropdown>(), null);
                                    break;
                            }
                        }
                        else
                        {
                            CLog.LogError(string.Format("setProperty / {0} is null", info.Name));
                        }
                    }
                    catch (UnityException e)
                    {
                        CLog.LogError(string.Format("setProperty / info.Name = {0} / e = {1}", info.Name, e.Message));
                    }

                }
            }
        }

        /// <summary>
        /// 컴포넌트 변수값 초기화 함수입니다.
        /// </summary>
        protected virtual void setVariable()
        {
        }

        void OnDestroy()
        {
            if (MonoSingleton<StageMgr>.instance != null)
            {
                // Either branch unregisters the value held in stageName, since they differ only in
                // which equal string is passed. A clone registered as "StageShop" logs and then
                // unregisters "StageShop".
                if (stageName != gameObject.name)
                {
                    CLog.Log("stageName is not equal to gameObject.name");
                    MonoSingleton<StageMgr>.instance.UnRegStage(stageName);
                }
                else
                {
                    MonoSingleton<StageMgr>.instance.UnRegStage(gameObject.name);
                }
            }
        }
        #endregion

        #region Scene_logic

        public void setActive(bool bActive)
        {
            gameObject.SetActive(bActive);
        }

        #endregion

        #region Hash
        public Hashtable Hash(params object[] args)
        {
            // Same pairing as ListItem.Hash: an odd count returns null, and a duplicate key makes
            // Add throw.
            Hashtable hashTemp = new Hashtable(args.Length / 2);
            if (args.Length % 2 != 0)
            {
                CLog.LogError("Stage Error: Hash requires an even number of arguments!");
                return null;
            }
            else
            {
                for (int i = 0; i < args.Length - 1; i += 2)
                {
                    hashTemp.Add(args[i], args[i + 1]);
                }

                return hashTemp;
            }
        }
        #endregion

        #region Lifecycle_Everysec
        public virtual void init()
        {
        }

        public IEnumerator CallOnStageActivated()
        {
            // Cleared before the first yield, so StageMgr.IsEndPopupOpen reports false from the
            // moment StageMgr starts this until the hook has run.
            isEndOpenPopup = false;

            // Waits at least one frame and then until Start has finished, because Start only runs
            // after StageMgr has activated the object.
            do
            {
                yield return null;
            }
            while (!isCompleteInit);

            OnStageActivated();
            isEndOpenPopup = true;
        }

        /// <summary>
        /// Stage가 OpenPopup로 인하여 리셋이 되었을때 현재 페이지 정보를 전달함.
        /// </summary>
        public IEnumerator CallOnPopupOpened(Hashtable hash, Action<string> callback)
        {
            // Unlike CallOnStageActivated this leaves isEndOpenPopup alone; StageMgr.openPopup
            // sets it around the call.
            do
            {
                yield return null;
            }
            while (!isCompleteInit);
            OnPopupOpened(hash, callback);
        }


        public virtual void OnStageActivated()
        {
            // do nothing
        }

        public virtual void OnPopupOpened(Hashtable hash, Action<string> callback)
        {
            // do nothing
        }


        /// <summary>
        /// elementList comes from ElementMgr, and each of its Elements gets one loop call per frame
        /// while this stage is in front.
        /// </summary>
        public virtual void loop()
        {
            foreach (Element el in elementList.Values)
            {
                el.loop();
            }
        }
        #endregion

    }
}
