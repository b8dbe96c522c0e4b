/*
 * Base for camera image effects: Start disables the component when image effects or its shader are
 * unsupported, and the material is built from the shader on first use.
 */
namespace UnityStandardAssets.ImageEffects
{
    using System;
    using UnityEngine;

    [AddComponentMenu(""), RequireComponent(typeof (Camera))]
    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;
        private Material m_Material;

        protected virtual void OnDisable()
        {
            if (this.m_Material)
            {
                UnityEngine.Object.DestroyImmediate(this.m_Material);
            }
        }

        protected virtual void Start()
        {
            if (!SystemInfo.supportsImageEffects)
            {
                base.enabled = false;
            }
            else if (!this.shader || !this.shader.isSupported)
            {
                base.enabled = false;
            }
        }

        protected Material material
        {
            get
            {
                if (this.m_Material == null)
                {
                    this.m_Material = new Material(this.shader);
                    // Hidden and not saved, so nothing else releases it; OnDisable destroys it,
                    // and the next access builds a new one.
                    this.m_Material.hideFlags = HideFlags.HideAndDontSave;
                }
                return this.m_Material;
            }
        }
    }
}
