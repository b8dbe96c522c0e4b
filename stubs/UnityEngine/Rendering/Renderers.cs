// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, Light, GUITexture and ParticleSystem: plain stand-in (values held, nothing drawn), written for this headless build.
namespace UnityEngine
{
    public class Renderer : Component
    {
        bool own;
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }
        // As in Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!own || sharedMaterial == null)
                {
                    var m = sharedMaterial;
                    sharedMaterial = m != null ? Instantiate(m) : new Material(null) { name = name };
                    own = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; own = true; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public void BakeMesh(Mesh mesh) { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        // As in Unity, reading mesh gives the filter a mesh of its own when it has none.
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public enum LightType { Point }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f, range = 10f;
    }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
    }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
    }
}
