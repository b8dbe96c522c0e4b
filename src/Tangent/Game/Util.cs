// Small game helpers: chance rolls and whether the pointer is on a world position.
using UnityEngine;

namespace Tangent.Game
{
    public static class Util
    {
        // percent in 0..100
        public static bool CheckProbability(float percent)
        {
            return Random.Range(0f, 100f) < percent;
        }

        public static bool CheckMouseOn(Vector3 worldPosition, float radius)
        {
            Camera cam = Camera.main;
            if (cam == null)
                return false;
            Vector3 screen = cam.WorldToScreenPoint(worldPosition);
            Vector3 mouse = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screen.z));
            return Vector3.Distance(mouse, worldPosition) <= radius;
        }
    }
}
