// Stand-in for UnityEngine's rendering parts (Unity engine): Renderer, SpriteRenderer,
// MeshRenderer, MeshFilter, Mesh, Material, Sprite and TextMesh as plain state, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
        /// <summary>
        /// A plain field, so editing its elements changes the mesh itself; Unity's uv getter hands
        /// back a copy.
        /// </summary>
        public Vector2[] uv = new Vector2[0];
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> _Offsets = new Dictionary<string, Vector2>();

        public Color color = Color.white;

        public void SetTextureOffset(string name, Vector2 value) => _Offsets[name] = value;

        public Vector2 GetTextureOffset(string name) =>
            _Offsets.TryGetValue(name, out var value) ? value : Vector2.zero;
    }

    public class Renderer : Component
    {
        private Material _Material;

        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        /// <summary>This renderer's own material, made on first use.</summary>
        public Material material
        {
            // First use makes a new white material, whereas Unity copies the renderer's shared
            // material.
            get => _Material ?? (_Material = new Material());
            set => _Material = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public Vector2 size = Vector2.one;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        private Mesh _Mesh;

        public Mesh mesh
        {
            get => _Mesh ?? (_Mesh = new Mesh());
            set => _Mesh = value;
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }
}
