// Tangent.Game.Pool: reuses despawned in-game objects by prefab name; subclasses say where prefabs come from.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Tangent.Game
{
    /// <summary>
    /// The static calls use the last Pool to run Awake. m_free holds idle instances per prefab
    /// name, and m_keys records the name of every instance the pool created.
    /// </summary>
    public class Pool : MonoBehaviour
    {
        static Pool s_instance;
        readonly Dictionary<string, Stack<GameObject>> m_free = new Dictionary<string, Stack<GameObject>>();
        readonly Dictionary<GameObject, string> m_keys = new Dictionary<GameObject, string>();

        void Awake()
        {
            s_instance = this;
        }

        /// <summary>
        /// Loads by name from Resources; subclasses can change where prefabs come from.
        /// </summary>
        protected virtual GameObject GetPrefab(string name)
        {
            return Resources.Load<GameObject>(name);
        }

        public static GameObject Instantiate(string name)
        {
            Pool p = s_instance;
            Stack<GameObject> free;
            GameObject go = null;
            if (p.m_free.TryGetValue(name, out free))
            {
                // An entry that was destroyed while idle compares equal to null and is skipped.
                while (free.Count > 0 && go == null)
                    go = free.Pop();
            }
            if (go == null)
            {
                GameObject prefab = p.GetPrefab(name);
                if (prefab == null)
                {
                    Debug.LogError("Pool: no prefab " + name);
                    return null;
                }
                // New instances are parented under the pool and recorded in m_keys, so DespawnNow
                // recycles them instead of destroying them.
                go = (GameObject)Object.Instantiate(prefab, p.transform);
                p.m_keys[go] = name;
            }
            go.SetActive(true);
            return go;
        }

        public static void Despawn(GameObject go, float delay = 0f)
        {
            if (go == null) return;
            // A coroutine needs an active pool object. Otherwise, or with no delay, the object is
            // despawned at once.
            if (delay > 0f && s_instance != null && s_instance.gameObject.activeInHierarchy)
                s_instance.StartCoroutine(s_instance.DespawnLater(go, delay));
            else
                DespawnNow(go);
        }

        IEnumerator DespawnLater(GameObject go, float delay)
        {
            yield return new WaitForSeconds(delay);
            DespawnNow(go);
        }

        static void DespawnNow(GameObject go)
        {
            Pool p = s_instance;
            string key;
            if (go == null || p == null || !p.m_keys.TryGetValue(go, out key))
            {
                // Objects the pool did not create are destroyed rather than stored.
                if (go != null) Object.Destroy(go);
                return;
            }
            // Returning for an inactive object keeps a second despawn of the same object from
            // pushing it onto the stack twice.
            if (!go.activeSelf) return;
            go.BroadcastMessage("OnDespawned");
            go.SetActive(false);
            go.transform.SetParent(p.transform);
            Stack<GameObject> free;
            if (!p.m_free.TryGetValue(key, out free)) p.m_free[key] = free = new Stack<GameObject>();
            free.Push(go);
        }
    }
}
