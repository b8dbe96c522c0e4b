/*
 * Passes each camera frame through the base material built from the assigned shader, with no extra
 * parameters.
 */
namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    [AddComponentMenu("Image Effects/Color Adjustments/Sepia Tone"), ExecuteInEditMode]
    public class SepiaTone : ImageEffectBase
    {
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination, base.material);
        }
    }
}
