/*
 * Accumulates frames into a render texture kept across frames. Each frame the source is drawn
 * through the material, with BlurRadius and SunPosition as shader inputs, into that texture, which
 * is then copied to the destination.
 */
namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    [RequireComponent(typeof (Camera)), ExecuteInEditMode, AddComponentMenu("Image Effects/Blur/Motion Blur (Color Accumulation)")]
    public class RadialBlur : ImageEffectBase
    {
        public Vector4 BlurRadius;
        private RenderTexture accumTexture;
        public Vector4 SunPosition;

        protected override void OnDisable()
        {
            base.OnDisable();
            DestroyImmediate(this.accumTexture);
        }

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // Created, or recreated when the size changes, and seeded with the current frame so
            // the first blend has valid contents.
            if ((this.accumTexture == null) || (this.accumTexture.width != source.width) || (this.accumTexture.height != source.height))
            {
                DestroyImmediate(this.accumTexture);
                this.accumTexture = new RenderTexture(source.width, source.height, 0);
                this.accumTexture.hideFlags = HideFlags.HideAndDontSave;
                Graphics.Blit(source, this.accumTexture);
            }
            base.material.SetTexture("_MainTex", this.accumTexture);
            base.material.SetVector("_BlurRadius4", this.BlurRadius);
            base.material.SetVector("_SunPosition", this.SunPosition);
            // Tells Unity that drawing over this texture's earlier contents is expected, so it
            // does not warn about the missing clear.
            this.accumTexture.MarkRestoreExpected();
            Graphics.Blit(source, this.accumTexture, base.material);
            Graphics.Blit(this.accumTexture, destination);
        }

        protected override void Start()
        {
            if (!SystemInfo.supportsRenderTextures)
            {
                base.enabled = false;
            }
            else
            {
                base.Start();
            }
        }
    }
}
