/*
 * Static registry of UIBuilder components by key, shared by every UIBuilderMgr and scene for the
 * life of the program. UIBuilder.Awake fills it, GetUIBuilder returns null for unknown keys, and
 * SetActive toggles a builder's enabled flag or warns when the key is missing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RennoTro
{
    public class UIBuilderMgr : MonoBehaviour
    {
        public static Dictionary<string, UIBuilder> DicUIBuilders = new Dictionary<string, UIBuilder>();

        #region UIBuilder
        public static void AddUIBuilder(string key, UIBuilder builder)
        {
            // The first live builder for a key wins, and later ones are ignored without a log while it lives.
            if (!DicUIBuilders.ContainsKey(key) || DicUIBuilders[key] == null)
            {
                DicUIBuilders[key] = builder;
            }
        }

        public static UIBuilder GetUIBuilder(string key)
        {
            // A destroyed builder keeps its entry, and that destroyed reference is returned until
            // a new registration replaces it.
            if (DicUIBuilders.ContainsKey(key))
            {
                return DicUIBuilders[key];
            }

            return null;
        }

        public static void SetActive(string key, bool active)
        {
            if (DicUIBuilders.ContainsKey(key))
            {
                // enabled only switches the component's Unity callbacks such as Update; its
                // GameObject stays active.
                DicUIBuilders[key].enabled = active;
            }
            else
            {
                CLog.LogWarning("UIBuilderMgr.SetActive / Can't find " + key);
            }
        }
        #endregion
    }
}
