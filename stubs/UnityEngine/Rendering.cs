// Stand-in for the Unity engine's renderers and art: nothing is drawn; the values set are kept to be read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        // The placeholder art's size: as wide as the ranking screen's art lays out on a 1280 x 720 screen, one list row high.
        public int width { get; set; } = 1024;
        public int height { get; set; } = 128;
    }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        // Nothing is drawn or read back: the ranking and loading screens' one-pixel backgrounds are not kept.
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
        // Only the game over board's screenshot reads the screen, and nothing starts it.
        public void ReadPixels(Rect source, int destX, int destY) { throw new NotSupportedException(); }
        public byte[] EncodeToPNG() { throw new NotSupportedException(); }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; set; } = new Texture2D();
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(1, 1, 0)); } }
    }
    public class Font : Object { }
    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Material() { }
        public Material(Material source)
        {
            colors = new Dictionary<string, Color>(source.colors);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }
        public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
        public Vector2 GetTextureOffset(string propertyName) { return offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size / 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Contains(Vector3 p) { return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y; }
        public bool Intersects(Bounds b) { return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y; }
    }

    public class Renderer : Component
    {
        Material _material;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
        /// <summary>Bounds come from the transform: a unit square scaled by it.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, new Vector3(1, 1, 0))); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
        /// <summary>With a TextMesh on the object the bounds are the text's: its lines' length and count.</summary>
        public override Bounds bounds
        {
            get
            {
                TextMesh text = GetComponent<TextMesh>();
                return text == null ? base.bounds : text.Bounds();
            }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public float characterSize { get; set; } = 1f;
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public Font font { get; set; }

        /// <summary>A line is a tenth of the font size (13 when unset) times characterSize high; a character is half a line wide.</summary>
        internal Bounds Bounds()
        {
            string[] lines = (text ?? "").Split('\n');
            float line = characterSize * (fontSize > 0 ? fontSize : 13) * 0.1f;
            Vector3 s = transform.lossyScale;
            float w = lines.Max(l => l.Length) * line * 0.5f * Math.Abs(s.x), h = lines.Length * line * Math.Abs(s.y);
            int a = (int)anchor;
            // Anchor columns: left, centre, right; rows: upper, middle, lower.
            float cx = (0.5f - (a % 3) * 0.5f) * w, cy = ((a / 3) * 0.5f - 0.5f) * h;
            return new Bounds(transform.position + new Vector3(cx, cy, 0), new Vector3(w, h, 0));
        }
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        /// <summary>Read and written as copies, as Unity does.</summary>
        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;
        /// <summary>The placeholder is a unit quad: bottom-left, top-left, bottom-right, top-right.</summary>
        public Mesh mesh
        {
            get { return _mesh ?? (_mesh = new Mesh { vertices = new[] { new Vector3(-0.5f, -0.5f), new Vector3(-0.5f, 0.5f), new Vector3(0.5f, -0.5f), new Vector3(0.5f, 0.5f) } }); }
            set { _mesh = value; }
        }
    }
}
