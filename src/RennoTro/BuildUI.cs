/*
 * Builds the UI at run time through one shared instance. It creates or reuses canvases, loads UI
 * prefabs from asset bundles or, under the editor dev login, from DataMgr's editor prefabs, and
 * instantiates them under a named canvas. Loaded prefabs are cached by name in dicUIPrefabs and
 * canvases in dicCanvas, so later lookups through getPrefab and GetCanvas only see what an earlier
 * load or create call stored. LoadAndAttachPrefab ties the steps together: it fills the prefab
 * cache first, then AttachPrefab reads that cache and parents a fresh copy under the canvas found
 * by name.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace RennoTro
{
    public class BuildUI
    {

        /// <summary>
        /// Creates the instance on first access; all caches below live on it, so every caller sees
        /// the same stored prefabs and canvases.
        /// </summary>
        public static BuildUI Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new BuildUI();
                }
                return _Instance;
            }
        }


        private static BuildUI _Instance;

        /// <summary>
        /// Holds root objects of whole asset bundles keyed by bundle name. Outside the editor dev
        /// login, LoadPrefabFromAssetbundle with a child name loads each bundle root once and
        /// afterwards only searches it.
        /// </summary>
        Dictionary<string, GameObject> dicObjOfAssetBundle = new Dictionary<string, GameObject>();

        //<UI Name, UI Prefab>
        Dictionary<string, GameObject> dicUIPrefabs = new Dictionary<string, GameObject>();
        /// <summary>
        /// Holds Canvas components keyed by the name passed to CreateCanvas or
        /// AddCanvasElementTodicCanvas; the first entry for a name is kept and later ones are
        /// ignored.
        /// </summary>
        Dictionary<string, Canvas> dicCanvas = new Dictionary<string, Canvas>();

        /// <summary>
        /// Creates an empty, unparented object named rootname and adds one component per entry.
        /// Each entry must be a string holding a type name that System.Type.GetType can resolve; a
        /// name without assembly qualification is only looked up in the executing assembly and
        /// mscorlib.
        /// </summary>
        public GameObject createUIBuilder(string rootname, params object[] addComponent)
        {
            GameObject root = new GameObject();
            root.name = rootname;
            foreach (string item in addComponent)
            {
                System.Type componentType = System.Type.GetType(item);
                root.AddComponent(componentType); //Friendly Name Specified.
            }

            return root;
        }

        public void createTree(GameObject root, GameObject child)
        {
            child.SetParent(root);
        }

        /// <summary>
        /// Sets the layer on root and then recursively on every descendant, depth first; a null
        /// root ends the walk at once.
        /// </summary>
        public void changeLayer(GameObject root, int newLayer)
        {
            if (null == root) return;

            root.layer = newLayer;
            foreach (Transform child in root.transform)
            {
                if (null == child) continue;

                changeLayer(child.gameObject, newLayer);
            }
        }

        /// <summary>
        /// Reuses the scene object with this name if one is found, otherwise creates it. It then
        /// adds only the Canvas, CanvasScaler and GraphicRaycaster that object still lacks, so
        /// calling this twice for one name configures the same object again instead of stacking
        /// components.
        /// </summary>
        public GameObject CreateCanvas(string name, RenderMode renderMode, Camera maincamara, int sortOrder, CanvasScaler.ScaleMode scaleMode = CanvasScaler.ScaleMode.ConstantPixelSize, Vector2 referenceResolution = default(Vector2), CanvasScaler.ScreenMatchMode screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight, float matchWidthOrHeight = 0f)
        {
            GameObject gb;
            if (GameObject.Find(name))
            {
                gb = GameObject.Find(name);
            }
            else
            {
                gb = new GameObject();
                gb.name = name;
            }

            //Add Canvas
            Canvas canvas = gb.GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = gb.AddComponent<Canvas>();
            }
            //Add Canvas Scale
            CanvasScaler scaler = gb.GetComponent<CanvasScaler>();
            if (scaler == null)
            {
                scaler = gb.AddComponent<CanvasScaler>();
            }
            //Add GraphicRaycaster
            GraphicRaycaster gr = gb.GetComponent<GraphicRaycaster>();
            if (gr == null)
            {
                gr = gb.AddComponent<GraphicRaycaster>();
            }
            //Setting the RenderMode
            if (renderMode == RenderMode.ScreenSpaceCamera)
            {
                // The camera is only assigned for ScreenSpaceCamera; in other modes worldCamera
                // keeps whatever value the canvas already had.
                canvas.worldCamera = maincamara;
            }
            canvas.renderMode = renderMode;
            canvas.sortingOrder = sortOrder;
            //Setting the CanvasScale
            scaler.uiScaleMode = scaleMode;
            // referenceResolution and the match settings only take effect when scaleMode is
            // ScaleWithScreenSize; with the default matchWidthOrHeight of 0 the scaler matches
            // width alone.
            scaler.referenceResolution = referenceResolution;
            scaler.screenMatchMode = screenMatchMode;
            scaler.matchWidthOrHeight = matchWidthOrHeight;

            //Save Canvas
            if (!dicCanvas.ContainsKey(name))
            {
                // Registration is first-come: an existing entry under this name is left untouched.
                dicCanvas.Add(name, canvas);
            }

            return gb;
        }

        /// <summary>
        /// Returns null for names never registered through CreateCanvas or
        /// AddCanvasElementTodicCanvas.
        /// </summary>
        public Canvas GetCanvas(string name)
        {
            if (dicCanvas.ContainsKey(name))
            {
                return dicCanvas[name];
            }
            return null;
        }

        public void AddCanvasElementTodicCanvas(string name, Canvas canvas)
        {
            if (!dicCanvas.ContainsKey(name))
            {
                dicCanvas.Add(name, canvas);
            }
        }

        /// <summary>
        /// name is a stage name that UIBUilderInfo maps to a canvas name. Isdefault pushes that
        /// canvas to sorting order -999 so it draws behind canvases with higher orders. False
        /// restores the order UIBUilderInfo gives for the canvas's object name.
        /// </summary>
        public void SetCanvasSortOder(string name, bool Isdefault = true)
        {
            //name = "CanvasBottom" Class

            Canvas _Canvas = GetCanvas(UIBUilderInfo.GetCanvasNameOfStage(name));
            if (dicCanvas.ContainsKey(_Canvas.name))
            {
                if (Isdefault)
                {
                    dicCanvas[_Canvas.name].sortingOrder = -999;
                }
                else
                {
                    _Canvas.sortingOrder = UIBUilderInfo.GetCanvasSortOrderFromName(_Canvas.name);
                }
            }
        }

        /// <summary>
        /// Outside the editor dev login, loads every asset of the named bundle and caches each
        /// GameObject by its object name; when two assets share a name the first one cached is
        /// kept. It returns early with a warning if DataMgr has no data for the bundle.
        /// </summary>
        public void LoadAllUIPrefab(string assetName)
        {
            if (!UTIL.IsEditorDEVLOGIN()) //윈도우에디터 쪽에선 SetActive로 열리기 때문에 무시.
            {
                AssetBundleData data = DataMgr.instance.GetData(assetName);
                if (data == null)
                {
                    CLog.LogWarning("BuildUI.cs LoadAllUIPrefab / Assetbundle is not Loaded");
                    return;
                }

                data.LoadAll();

                List<GameObject> objs = data.GetAssetbundleData<GameObject>();

                foreach (GameObject tempObj in objs)
                {
                    if (!dicUIPrefabs.ContainsKey(tempObj.name))
                    {
                        dicUIPrefabs.Add(tempObj.name, tempObj);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only while StageMgr's DicStageObj has no entry for prefabName. The load must come
        /// first because AttachPrefab reads the prefab back from dicUIPrefabs under the same name.
        /// </summary>
        public void LoadAndAttachPrefab(string prefabName, string scriptComponentName, bool _isSubUI, string canvasName)
        {
            if (!StageMgr.instance.DicStageObj.ContainsKey(prefabName))
            {
                LoadPrefabFromListOrAB(prefabName, scriptComponentName, _isSubUI);
                AttachPrefab(canvasName, prefabName, _isSubUI);
            }
        }

        /// <summary>
        /// Checks the cache first, then falls back to GetEditorPrefab under the dev login, or
        /// otherwise to the bundle named by entry 2 of GameDefine.Name_OfPatchFile. Returns null if
        /// that bundle has no data or the asset is not in it.
        /// </summary>
        public GameObject LoadPrefabFromListOrAB(string pName, string component, bool _isSubUI = false)
        {
            GameObject loadObj = null;

            if (UTIL.IsEditorDEVLOGIN())
            {
                if (dicUIPrefabs.ContainsKey(pName))
                {
                    loadObj = dicUIPrefabs[pName];
                }
                else
                {
                    loadObj = DataMgr.instance.GetEditorPrefab(pName);
                    if (!dicUIPrefabs.ContainsKey(pName))
                    {
                        dicUIPrefabs.Add(pName, loadObj);
                    }
                }
            }
            else
            {
                if (dicUIPrefabs.ContainsKey(pName))
                {
                    loadObj = dicUIPrefabs[pName];
                }
                else
                {
                    AssetBundleData data = DataMgr.instance.GetData(GameDefine.Name_OfPatchFile[2]);
                    if (data == null)
                    {
                        CLog.LogWarning("BuildUI.cs LoadPrefabFromList / Assetbundle is not Loaded");
                        return null;
                    }

                    GameObject tempObj = data.assetBundle.LoadAsset(pName) as GameObject;
                    if (tempObj)
                    {
                        if (!dicUIPrefabs.ContainsKey(tempObj.name))
                        {
                            dicUIPrefabs.Add(tempObj.name, tempObj);
                        }
                        loadObj = tempObj;
                    }
                    else
                    {
                        CLog.LogWarning("BuildUI.cs LoadPrefabFromList / obj is null:" + pName);
                    }
                }

            }

            // The component is added to the cached prefab itself, not to a copy, so every later
            // instantiation already carries it and this check keeps it from being added twice.
            if (component != null && loadObj != null && loadObj.GetComponent(component) == null)
            {
                System.Type componentType = System.Type.GetType(component);
                loadObj.AddComponent(componentType);
            }

            return loadObj;

        }

        /// <summary>
        /// Loads the asset named name from the bundle name + ".unity3d", or the editor prefab, and
        /// caches it by object name. The component is only added on first caching, so a prefab
        /// already in dicUIPrefabs is left as it is.
        /// </summary>
        public void LoadPrefabFromAssetbundle(string name, string component)
        {
            GameObject loadObj = null;

            if (UTIL.IsEditorDEVLOGIN())
            {
                loadObj = DataMgr.instance.GetEditorPrefab(name);
            }
            else
            {
                string assetBundleName = name + ".unity3d";
                AssetBundleData data = DataMgr.instance.GetData(assetBundleName);
                if (data == null)
                {
                    CLog.Log("DATA is null");
                    return;
                }
                loadObj = data.assetBundle.LoadAsset(name, typeof(GameObject)) as GameObject;
            }

            if (!dicUIPrefabs.ContainsKey(loadObj.name))
            {
                if (component != null && loadObj.GetComponent(component) == null)
                {
                    System.Type componentType = System.Type.GetType(component);
                    loadObj.AddComponent(componentType);
                }

                dicUIPrefabs.Add(loadObj.name, loadObj);
            }
        }

        /// <summary>
        /// Works like the overload above but returns one object inside a bundle. The bundle's root
        /// object is cached by bundle name, and pName picks a child of that root, or the root
        /// itself when pName equals name. For example, name "Shop" and pName "Item" load
        /// Shop.unity3d once and return its child Item.
        /// </summary>
        public GameObject LoadPrefabFromAssetbundle(string name, string pName, string component)
        {
            GameObject allObj = null;
            GameObject loadObj = null;

            if (dicObjOfAssetBundle.ContainsKey(name))
            {
                allObj = dicObjOfAssetBundle[name];
            }
            else
            {
                if (UTIL.IsEditorDEVLOGIN())
                {
                    allObj = DataMgr.instance.GetEditorPrefab(name);
                }
                else
                {
                    string assetBundleName = name + ".unity3d";
                    AssetBundleData data = DataMgr.instance.GetData(assetBundleName);
                    if (data == null)
                    {
                        CLog.LogError(assetBundleName + " is null");
                        return null;
                    }
                    allObj = data.assetBundle.LoadAsset(name, typeof(GameObject)) as GameObject;

                    dicObjOfAssetBundle.Add(name, allObj);
                }
            }

            if (name != pName)
            {
                // pName is resolved relative to the bundle's root transform.
                loadObj = allObj.transform.FindChild(pName).gameObject;
            }
            else
            {
                loadObj = allObj;
            }

            if (!dicUIPrefabs.ContainsKey(loadObj.name))
            {
                if (component != null && loadObj.GetComponent(component) == null)
                {
                    System.Type componentType = System.Type.GetType(component);
                    loadObj.AddComponent(componentType);
                }
                dicUIPrefabs.Add(loadObj.name, loadObj);
            }

            return loadObj;
        }

        /// <summary>
        /// Instantiates a copy of the cached prefab at the origin and renames it to drop Unity's
        /// "(Clone)" suffix. It then places the copy under the canvas found by name and resets its
        /// RectTransform. Nothing happens when either the prefab or the canvas object is missing.
        /// </summary>
        private void AttachPrefab(string canvasName, string name, bool _isSubUI = false)
        {
            GameObject prefab = getPrefab(name);

            GameObject canvasObj = GameObject.Find(canvasName);

            if (prefab && canvasObj)
            {
                Vector3 pos = new Vector3(0, 0, 0);
                GameObject _ui = GameObject.Instantiate(prefab, pos, Quaternion.identity) as GameObject;
                _ui.name = prefab.name;
                _ui.SetParent(canvasObj);
                zero(_ui);

                // Sub UIs are registered with StageMgr, moved to the first sibling slot so they
                // draw beneath their siblings, and start hidden.
                if (_isSubUI) //SubUI인 경우.
                {
                    StageMgr.instance.AddSubUIObj(name, _ui);
                    _ui.transform.SetAsFirstSibling();
                    _ui.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Cache-only lookup: returns null unless a load method or AddToDicUIPrefabs stored this
        /// name first.
        /// </summary>
        public GameObject getPrefab(string name)
        {
            GameObject tValue;
            if (dicUIPrefabs.TryGetValue(name, out tValue))
            {
                return tValue;
            }
            return null;
        }

        /// <summary>
        /// With sizeDelta zero the rect is exactly the area between its anchors, so under
        /// full-stretch anchors the object fills its parent; position is reset to the anchors and
        /// scale to 1. Objects without a RectTransform are logged and left unchanged.
        /// </summary>
        public void zero(GameObject obj)
        {
            RectTransform rectTrans = obj.GetComponent<RectTransform>();
            if (rectTrans == null)
            {
                CLog.LogError("BuildUI.cs zero / " + obj.name + " (RectTransform) is null");
                return;
            }
            rectTrans.sizeDelta = new Vector2(0, 0);
            rectTrans.anchoredPosition3D = new Vector3(0, 0, 0);
            rectTrans.localScale = new Vector3(1, 1, 1);
        }


        /// <summary>
        /// Lets callers put their own object into the prefab cache; an existing key is kept.
        /// </summary>
        public void AddToDicUIPrefabs(string key, GameObject obj)
        {
            if (!dicUIPrefabs.ContainsKey(key))
            {
                dicUIPrefabs.Add(key, obj);
            }
        }

    }


}
