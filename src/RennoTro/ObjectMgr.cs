// Holds the prefabs of the object bundle (loaded through DataMgr) by name.
using System.Collections.Generic;
using UnityEngine;

namespace RennoTro
{
    public class ObjectMgr : MonoSingleton<ObjectMgr>
    {
        /// <summary>
        /// Keyed by prefab name. The first prefab loaded under a name keeps it, so a later bundle
        /// with the same name neither replaces it nor throws.
        /// </summary>
        Dictionary<string, GameObject> dicObject = new Dictionary<string, GameObject>();

        public void LoadAllObject(string assetName)
        {
            AssetBundleData data = DataMgr.instance.GetData(assetName);
            // A missing or unloaded bundle only logs a warning, and dicObject is left as it was.
            if (data == null || data.assetBundle == null)
            {
                CLog.LogWarning("ObjectMgr.cs LoadAllObject / Assetbundle is not Loaded : " + assetName);
                return;
            }
            data.LoadAll();
            foreach (GameObject obj in data.GetAssetbundleData<GameObject>())
                if (!dicObject.ContainsKey(obj.name))
                    dicObject.Add(obj.name, obj);
        }

        public GameObject GetObject(string name)
        {
            GameObject obj;
            // The null check comes first because Dictionary.TryGetValue throws on a null key.
            // Unknown names log a warning and return null, so callers must check the result.
            if (name != null && dicObject.TryGetValue(name, out obj))
                return obj;
            CLog.LogWarning("ObjectMgr.cs GetObject / not found : " + name);
            return null;
        }
    }
}
