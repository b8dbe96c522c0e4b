/*
 * Abstract battle geometry: subclasses define distance and team spawn points, and a shared search
 * picks the nearest living hostile object from BattleManager's object list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tangent.Game
{
    public abstract class BattleField : MonoBehaviour
    {
        public abstract float GetDistance(InGameObject a, InGameObject b);
        public abstract float GetSqrDistance(InGameObject a, InGameObject b);

        public abstract Vector3 GetSpawnPoint(int teamID); 

        public InGameObject FindNearestLivingEnemy(InGameObject o, TeamManager tm)
        {
            BattleManager bm = BattleManager.Instance;
            List<InGameObject> ialist = bm.GetAllInGameObjectList();

            InGameObject nearestIA = null;
            float nearestDistance = float.MaxValue;

            for (int i = 0; i < ialist.Count; i++)
            {
                InGameObject ia = ialist[i];
                if (ia == o) continue;
                if (ia.IsDead()) continue;
                if (!tm.IsHostile(ia, o)) continue;

                // Squared distances keep the same ordering as real distances, so comparing them
                // picks the same nearest object without square roots; null is returned if nothing
                // passes the filters.
                float sqrDist = GetSqrDistance(ia, o);

                if (sqrDist < nearestDistance)
                {
                    nearestDistance = sqrDist;
                    nearestIA = ia;
                }
            }

            return nearestIA;
        }
    }
}
