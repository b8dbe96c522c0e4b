// Stands in for PathologicalGames PoolManager: working replacement of what src calls. Pools are found by name
// (a pool object is made on first use, as the scene would hold it) and register prefab pools.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (!pools.TryGetValue(poolName, out pool) || pool == null)
                {
                    pool = new GameObject(poolName).AddComponent<SpawnPool>();
                    pools[poolName] = pool;
                }
                return pool;
            }
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        readonly List<PrefabPool> prefabPools = new List<PrefabPool>();

        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (!prefabPools.Exists(p => p.prefab == prefabPool.prefab))
                prefabPools.Add(prefabPool);
        }
    }

    public class PrefabPool
    {
        public Transform prefab;

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }
    }
}
