// Stands in for the Standard Assets image effects that src/UnityStandardAssets does not hold (BloomOptimized, the
// ImageEffects.RenderDistortion helper): plain stand-ins; values are held, nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
        public float threshold = 0.25f;
        public float intensity = 0.75f;
    }

    public static class ImageEffects
    {
        public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
        {
        }
    }
}
