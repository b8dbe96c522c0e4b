/*
 * Singleton that switches one current stage and a stack of popups, all of them Stage objects
 * registered by name through RegStage. SetCurStage and OpenPopup show the blind stage and start a
 * coroutine. The coroutine waits a frame, has BuildUI load and attach the prefab, looks the name
 * up in dicStage, activates the stage and starts its activation coroutine. Closing pops
 * stackPopup, deactivates that popup and points curStageOrPopup at the new top; when the stack
 * empties it can re-enter the current stage. overlapPopups lets an earlier instance of a popup be
 * reopened with its own hash after a later instance covering it closes. A bitmask of loading
 * layers keeps the indicator shown until every layer is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TangentFramework;

namespace RennoTro
{
    public class StageMgr : MonoSingleton<StageMgr>
    {
        [SerializeField] string curStageName = string.Empty;
        [SerializeField] string prevStageName = string.Empty;

        /// <summary>
        /// The stage or popup in front. Update calls its loop, and the open and close paths flip
        /// its isEndOpenPopup.
        /// </summary>
        [SerializeField] private Stage curStageOrPopup;
        private Dictionary<string, Stage> dicStage = new Dictionary<string, Stage>();
        /// <summary>
        /// Mirrors dicStage with the GameObjects. A name missing here means the prefab isn't loaded
        /// yet, and that decides whether the loading indicator is shown.
        /// </summary>
        public Dictionary<string, GameObject> DicStageObj = new Dictionary<string, GameObject>();

        /// <summary>
        /// The top entry is the newest popup. The same name can appear more than once, each time
        /// with its own Hashtable.
        /// </summary>
        [SerializeField] private Stack<popupInfo> stackPopup = new Stack<popupInfo>();

        [SerializeField] bool curopenpopupcheck;

        Coroutine open_co;

        #region SubUI
        private Dictionary<string, GameObject> dicSubUIObj = new Dictionary<string, GameObject>();
        #endregion

        #region override Mono

        void Start()
        {
            init();
        }

        public void init()
        {
        }

        void Update()
        {           
            if (curStageOrPopup != null)
            {
                curStageOrPopup.loop();
            }
        }

        #endregion

        #region StageProperty
        public string PrevStageName
        {
            get { return prevStageName; }
        }

        public string CurStageName
        {
            get { return curStageName; }
        }

        public string CurPopupName
        {
            get
            {
                // Peek throws on an empty Stack, hence the count check.
                if (stackPopup.Count > 0)
                {
                    return stackPopup.Peek().name;
                }

                return string.Empty;
            }
        }

        public string CurStageOrPopup
        {
            // Unity's bool conversion treats a destroyed stage as absent, giving "NA".
            get { return curStageOrPopup ? curStageOrPopup.name : "NA"; }
        }

        public bool CurOpenPopupCheck { get => curopenpopupcheck; set => curopenpopupcheck = value; }
        #endregion StageProperty

        #region Stage_RegisterFn
        /// <summary>
        /// A null stage or an already registered name only logs. Otherwise the stage is activated
        /// and added to both dictionaries, and Stage.Awake turns it off again right after.
        /// </summary>
        public void RegStage(string stageName, Stage pStage)
        {
            if (pStage == null)
            {
                CLog.LogError("Error ::pStage is null");
                return;
            }

            Stage stage = null;
            if (dicStage.TryGetValue(stageName, out stage))
            {
                CLog.LogError("Error ::" + stageName + " is already exist");
                return;
            }

            pStage.setActive(true);

            dicStage.Add(stageName, pStage);

            DicStageObj.Add(stageName, pStage.gameObject);
        }

        /// <summary>
        /// Unknown names are ignored in both dictionaries.
        /// </summary>
        public void UnRegStage(string stageName)
        {
            Stage stage = null;
            if (dicStage.TryGetValue(stageName, out stage))
            {
                dicStage.Remove(stageName);
            }

            GameObject gameObj = null;
            if (DicStageObj.TryGetValue(stageName, out gameObj))
            {
                DicStageObj.Remove(stageName);
            }
        }
        #endregion

        #region Stage_InnerFn
        GameObject getStageCamera(GameObject stage)
        {
            // Unity's bool test sends a null or destroyed object straight back; otherwise the
            // stage's parent object is returned.
            return stage ? stage.transform.parent.gameObject : stage;
        }

        IEnumerator openPopup(string stageName, Hashtable hash, Action<string> callback, bool _isNotAbleToClosePopupBeforeHandling)
        {
            // The current front stage is dereferenced at once, so a stage must already be current
            // before any popup opens.
            curStageOrPopup.isEndOpenPopup = false;

            // The indicator is shown only for prefabs not yet loaded, and never for names
            // containing "StageInGame".
            if (!instance.DicStageObj.ContainsKey(stageName) && !stageName.Contains("StageInGame"))
            {
                SetLoadingIndicator(true, LoadingIndicatorLayer.LoadUIFromAssetBundle);
            }

            // Yields one frame after the blind and indicator have been switched on, before the
            // load starts.
            yield return null;

            BuildUI.Instance.LoadAndAttachPrefab(stageName, stageName, false, UIBUilderInfo.GetCanvasNameOfStage(stageName));

            Stage nextStage = null;

            Stage lStage = null;
            // The lookup succeeds only if the loaded stage registered itself, as Stage.Awake does
            // through RegStage.
            if (dicStage.TryGetValue(stageName, out lStage))
            {
                nextStage = lStage;

                #region overlap팝업인 경우에 대한 처리
                bool needToAddTo_stackPopup = CheckOverlapPopup_AndReturn_NeedToAddTo_stackPopup(stageName, hash);
                if (needToAddTo_stackPopup)
                {
                    // Skipped when this open is a reopening of an overlapped instance already on
                    // the stack, so it isn't pushed twice.
                    stackPopup.Push(new popupInfo(stageName, hash, callback, _isNotAbleToClosePopupBeforeHandling));
                }
                #endregion

                // 스테이지는 가짜 스테이지이며 팝업 스테이지는 진짜로 켜줘야함
                curStageOrPopup = nextStage;
                {
                    curStageOrPopup.setActive(true);
                }

                // OnPopupOpened runs only after the popup's Start has finished, at least one frame
                // later.
                StartCoroutine(curStageOrPopup.CallOnPopupOpened(hash, callback));

                string gaNameOfStage = stageName;
                // For the treasure popup with a valid "Type" entry, the analytics name becomes
                // "StagePopupSelectTreasure_" plus that enum name.
                if (gaNameOfStage == "StagePopupSelectTreasure" && hash.ContainsKey("Type") && Utils.IsEnumParseName(typeof(StagePopupSelectTreasure.TreasureType), hash["Type"].ToString()))
                {
                    StagePopupSelectTreasure.TreasureType type = (StagePopupSelectTreasure.TreasureType)Enum.Parse(typeof(StagePopupSelectTreasure.TreasureType), hash["Type"].ToString());
                    gaNameOfStage = gaNameOfStage + "_" + type.ToString(); // ex) 보물상자 팝업일 경우에는 종류도 기록
                }

                // Stage changes are not sent to GAHelper while a tutorial is active.
                if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null)
                {
                    GAHelper.StageIsChanged(gaNameOfStage);
                }

                CLog.Log(stageName + " popup is opened");
            }
            else
            {
                // On a failed lookup the stack and curStageOrPopup stay as they were, and only the
                // flag, blind and indicator below are reset.
                CLog.LogError("Error :: dicStage don't have " + stageName);
            }

            // This sets the flag on whichever stage is in front now: the new popup on success, the
            // previous front otherwise.
            curStageOrPopup.isEndOpenPopup = true;

            setBlind(false);
            // The indicator is hidden one frame after the blind.
            yield return null;
            SetLoadingIndicator(false, LoadingIndicatorLayer.LoadUIFromAssetBundle);

            open_co = null;
        }

        /// <summary>
        /// Returns false when the popup has a recorded overlap entry with the same Hashtable
        /// reference. That entry is the last one, and removing it empties the list, so the key is
        /// dropped. Returns true otherwise. If the name is already on the stack, the topmost such
        /// entry is first recorded in overlapPopups. Trace: with A(h1) on the stack, OpenPopup(A,
        /// h2) records A(h1) and pushes A(h2). Closing A(h2) later reopens A(h1), and this call
        /// removes the record and returns false.
        /// </summary>
        private bool CheckOverlapPopup_AndReturn_NeedToAddTo_stackPopup(string stageName, Hashtable hash)
        {
            bool needToAddTo_stackPopup = true;
            // == on Hashtable compares references, so an equal-content table built anew does not
            // match.
            if (overlapPopups.ContainsKey(stageName) && overlapPopups[stageName].Find(item => item.hash == hash) != null)
            {
                if (overlapPopups[stageName].Count > 0)
                {
                    overlapPopups[stageName].RemoveAt(overlapPopups[stageName].Count - 1);
                }

                if (overlapPopups[stageName].Count <= 0)
                    overlapPopups.Remove(stageName);

                needToAddTo_stackPopup = false;
            }
            else if (Radical.FindIndex(stackPopup, item => item.name == stageName) != -1)
            {
                // Stack<T> enumerates from top to bottom, so the topmost entry with this name is
                // recorded.
                foreach (var item in stackPopup)
                {
                    if (item.name == stageName)
                    {
                        if (!overlapPopups.ContainsKey(stageName))
                        {
                            List<popupInfo> list = new List<popupInfo>();
                            list.Add(item);
                            overlapPopups.Add(stageName, list);
                        }
                        else if (overlapPopups[stageName].Find(item2 => item2.hash == hash) == null)
                        {
                            overlapPopups[stageName].Add(item);
                        }

                        break;
                    }
                }
            }

            return needToAddTo_stackPopup;
        }

        /// <summary>
        /// SetClosePopupName first points curStageOrPopup at the popup about to be popped, so the
        /// name check below finds it and hides it.
        /// </summary>
        void closeLastPopup(bool isOpenStageWhenLastPopupIsClosed)
        {
            if (stackPopup.Count > 0)
            {
                SetClosePopupName();
            }

            if (stackPopup.Count > 0)
            {
                string popupName = stackPopup.Pop().name;

                if (curStageOrPopup != null && curStageOrPopup.stageName == popupName)
                {
                    curStageOrPopup.setActive(false);
                    // Passes the closed popup's name to BuildUI.SetCanvasSortOder with true.
                    BuildUI.Instance.SetCanvasSortOder(curStageOrPopup.stageName, true);
                }
            }

            // Once the last popup is gone, the current stage is re-entered through the full
            // coroutine, so OnStageActivated runs again.
            if (stackPopup.Count == 0 && isOpenStageWhenLastPopupIsClosed)
            {
                SetCurStage(curStageName);
            }
        }

        /// <summary>
        /// Switches the base stage. It closes every popup without re-entering a stage, hides the
        /// previous stage, updates prev and cur names, and activates the new one. None of this
        /// happens if the name never registered.
        /// </summary>
        IEnumerator setCurStage(string stageName)
        {
            if (!instance.DicStageObj.ContainsKey(stageName))
            {
                SetLoadingIndicator(true, LoadingIndicatorLayer.LoadUIFromAssetBundle);
            }

            yield return null;

            BuildUI.Instance.LoadAndAttachPrefab(stageName, stageName, false, UIBUilderInfo.GetCanvasNameOfStage(stageName));

            Stage nextStage = null;

            Stage lStage = null;
            if (dicStage.TryGetValue(stageName, out lStage))
            {
                nextStage = lStage;

                // remove all popup
                if (stackPopup.Count > 0)
                {
                    // Passing false keeps CloseAllPopup from calling SetCurStage again. Its
                    // setBlind(false) hides the blind before this coroutine finishes.
                    CloseAllPopup(false);
                }

                // set previous name and previous off
                if (!string.IsNullOrEmpty(curStageName))
                {
                    // When re-entering the same stage name, the stage is hidden here and shown
                    // again below.
                    GameObject temp = GetStageObj(curStageName);
                    if (temp)
                    {
                        temp.SetActive(false);
                    }
                }

                //---! set current name
                prevStageName = curStageName;
                curStageName = stageName;

                // stage
                curStageOrPopup = nextStage;
                if (curStageOrPopup != null)
                {
                    curStageOrPopup.setActive(true);

                    StartCoroutine(curStageOrPopup.CallOnStageActivated());

                    if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null)
                    {
                        GAHelper.StageIsChanged(stageName);
                    }

                    CLog.Log(stageName + " is actvied");
                }
                else
                {
                    CLog.LogError(stageName + " is null");
                }
            }
            else
            {
                CLog.LogError(string.Format("Error :: Don't have {0} stage", stageName));
            }

            setBlind(false);
            yield return null;
            SetLoadingIndicator(false, LoadingIndicatorLayer.LoadUIFromAssetBundle);

            open_co = null;
        }

        void setBlind(bool _activate)
        {
            Stage stage = null;
            // Does nothing when no blind stage is registered under GameDefine.StageBlindName.
            if (dicStage.TryGetValue(GameDefine.StageBlindName, out stage))
            {
                stage.gameObject.SetActive(_activate);
            }
        }
        #endregion

        #region ThrowFn
        public void SetCurStage(string stageName)
        {
            setBlind(true);

            // The blind is shown synchronously, and the coroutine runs up to its first yield
            // before this returns.
            open_co = StartCoroutine(setCurStage(stageName));
        }

        public void OpenPopup(string stageName, Hashtable hash, Action<string> callback, bool _isNotAbleToClosePopupBeforeHandling = false)
        {
            setBlind(true);
            // Set before the coroutine starts and cleared by CloseCurPopup and CloseAllPopup.
            CurOpenPopupCheck = true;
            open_co = StartCoroutine(openPopup(stageName, hash, callback, _isNotAbleToClosePopupBeforeHandling));
        }

        /// <summary>
        /// The front stage must be non-null, since it is dereferenced below. If the stack then
        /// still holds popups, justWantToClosePopup only re-points to the new top and may reopen an
        /// overlapped instance. Passing false instead pops that entry and reopens it through
        /// OpenPopup, whose overlap check decides whether it is pushed again.
        /// </summary>
        public void CloseCurPopup(bool openStageWhenLastPopupIsClosed = true, bool justWantToClosePopup = true)
        {
            open_co = null;

            setBlind(true);
            CurOpenPopupCheck = false;

            closeLastPopup(openStageWhenLastPopupIsClosed);

            // If the stack just emptied and SetCurStage started, its coroutine has not yet changed
            // curStageOrPopup, so this still names the popup just closed.
            BuildUI.Instance.SetCanvasSortOder(curStageOrPopup.stageName, true);

            if (stackPopup.Count > 0)
            {
                if (justWantToClosePopup)
                {
                    SetClosePopupName();
                }
                else
                {
                    popupInfo pop = stackPopup.Pop();
                    OpenPopup(pop.name, pop.hash, pop.callback);
                }
            }

            curStageOrPopup.isEndOpenPopup = true;
            setBlind(false);
        }

        void SetClosePopupName()
        {
            // Callers check that the stack is non-empty first, since Peek throws on an empty
            // Stack.
            popupInfo willOpenPopup = stackPopup.Peek();

            Stage stage = null;
            if (dicStage.TryGetValue(willOpenPopup.name, out stage))
            {
                curStageOrPopup = stage;
            }

            OverLapPopUpOpen(willOpenPopup);
        }

        void OverLapPopUpOpen(popupInfo willOpenPopup)
        {
            //겹쳐있는 팝업이라면
            if (overlapPopups.ContainsKey(willOpenPopup.name) && overlapPopups[willOpenPopup.name].Find(item => item.hash == willOpenPopup.hash) != null)
            {
                OpenPopup(willOpenPopup.name, willOpenPopup.hash, willOpenPopup.callback);
            }
        }

        public void CloseAllPopup(bool isOpenStageWhenLastPopupIsClosed = true)
        {
            setBlind(true);
            CurOpenPopupCheck = false;
            // The do-while calls closeLastPopup at least once. With an empty stack and the flag
            // true, that one call still returns to the current stage. With popups, only the pop
            // that empties the stack triggers it.
            do
            {
                closeLastPopup(isOpenStageWhenLastPopupIsClosed);
            } while (stackPopup.Count > 0);

            open_co = null;
            setBlind(false);
        }

        public GameObject GetStageObj(string name)
        {
            GameObject obj = null;
            // A missing name leaves obj null, which is returned.
            if (DicStageObj.TryGetValue(name, out obj))
            {
            }

            return obj;
        }
        #endregion

        #region LoadingIndicator
        public enum LoadingIndicatorLayer
        {
            Normal,
            LoadUIFromAssetBundle,
            Server,
            UI,
        };

        /// <summary>
        /// Each LoadingIndicatorLayer owns one bit: Normal 1, LoadUIFromAssetBundle 2, Server 4, UI
        /// 8.
        /// </summary>
        int _loadingIndicatorLayerState = 0;

        void AddLoadingIndicatorLayer(LoadingIndicatorLayer l)
        {
            _loadingIndicatorLayerState |= 1 << (int)l;
        }

        void RemoveLoadingIndicatorLayer(LoadingIndicatorLayer l)
        {
            _loadingIndicatorLayerState &= ~(1 << (int)l);
        }


        /// <summary>
        /// Showing always activates the indicator. Hiding only deactivates it once no layer bit
        /// remains: with LoadUIFromAssetBundle and Server set (6), clearing LoadUIFromAssetBundle
        /// leaves 4 and the indicator stays. The bits change even when no indicator stage is
        /// registered.
        /// </summary>
        public void SetLoadingIndicator(bool _activate, LoadingIndicatorLayer l = LoadingIndicatorLayer.Normal)
        {
            if (_activate)
            {
                AddLoadingIndicatorLayer(l);
            }
            else
            {
                RemoveLoadingIndicatorLayer(l);
            }

            Stage stage = null;
            if (dicStage.TryGetValue(GameDefine.StageLoadingIndicatorName, out stage))
            {
                if (_activate)
                {
                    stage.gameObject.SetActive(_activate);
                }
                else if (_loadingIndicatorLayerState == 0)
                {
                    stage.gameObject.SetActive(_activate);
                }
            }
        }
        #endregion

        /// <summary>
        /// Per popup name, the earlier stack entries covered by a newer instance of the same popup,
        /// matched later by Hashtable reference.
        /// </summary>
        private Dictionary<string, List<popupInfo>> overlapPopups = new Dictionary<string, List<popupInfo>>();

        private class popupInfo
        {
            public string name;
            public Hashtable hash;
            public Action<string> callback;
            public bool isNotAbleToClosePopupBeforeHandling;

            public popupInfo(string _name, Hashtable _hash, Action<string> _callback, bool _isNotAbleToClosePopupBeforeHandling)
            {
                name = _name;
                hash = _hash;
                callback = _callback;
                isNotAbleToClosePopupBeforeHandling = _isNotAbleToClosePopupBeforeHandling;
            }
        }

        public void AddSubUIObj(string _name, GameObject _obj)
        {
            // Dictionary.Add throws if the name is already present.
            dicSubUIObj.Add(_name, _obj);
        }

        public GameObject GetSubUIObj(string _name)
        {
            GameObject obj;
            if (dicSubUIObj.TryGetValue(_name, out obj))
            {
                return obj;
            }

            return null;
        }

        #region IsEndPopupOpen
        /// <summary>
        /// With no front stage there is nothing to wait for, so this reports true.
        /// </summary>
        public bool IsEndPopupOpen()
        {
            if (curStageOrPopup != null)
            {
                return curStageOrPopup.isEndOpenPopup;
            }

            return true;
        }
        #endregion
    }
}
