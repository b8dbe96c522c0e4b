// Stand-in for Unity's Texture, Texture2D, RenderTexture, Sprite, Font, Shader, Material and Mesh: plain stand-in (blank placeholders with a name), written for this headless build.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, these hold no pixel, glyph or vertex data. Textures keep only their size,
    /// Blit, CombineMeshes and static batching do nothing, and every Shader reports isSupported as
    /// true.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void MarkRestoreExpected() { }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { name = texture != null ? texture.name : "" };
        }
    }

    public class Font : Object
    {
    }

    public class Shader : Object
    {
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public void SetVector(string name, Vector4 value) { props[name] = value; }
        public void SetTextureScale(string name, Vector2 value) { props[name + "_ST.scale"] = value; }
        public void SetTextureOffset(string name, Vector2 value) { props[name + "_ST.offset"] = value; }
    }

    public class Mesh : Object
    {
        public int subMeshCount = 1;
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true) { }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
