/*
 * Twirls each camera frame by handing the shared material, the angle (kept to 0–360 in the
 * inspector), the centre and the radius to ImageEffects.RenderDistortion.
 */
namespace UnityStandardAssets.ImageEffects
{
    using System;
    using UnityEngine;

    [AddComponentMenu("Image Effects/Displacement/Twirl"), ExecuteInEditMode]
    public class Twirl : ImageEffectBase
    {
        [Range(0f, 360f)]
        public float angle = 50f;
        public Vector2 center = new Vector2(0.5f, 0.5f);
        public Vector2 radius = new Vector2(0.3f, 0.3f);

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            ImageEffects.RenderDistortion(base.material, source, destination, this.angle, this.center, this.radius);
        }
    }
}
