// Stand-in for the Unity engine (asset types): materials, shaders, textures, sprites, fonts and meshes keep their state in memory; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name, even an unknown or null one, gets a shader created and cached here; Unity
        /// returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name ?? "", out Shader s) || s == null)
            {
                s = new Shader { name = name };
                found[name ?? ""] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        internal Renderer instanceOwner;

        public Shader shader;

        Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "Material";
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.ints) ints[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.vectors) vectors[kv.Key] = kv.Value;
            foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value;
            foreach (var kv in source.scales) scales[kv.Key] = kv.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : default(Color); }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
    }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format;
        public int applyCount;

        Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
            format = textureFormat;
        }

        public override int width { get { return base.width; } set { Resize(value, base.height); } }
        public override int height { get { return base.height; } set { Resize(base.width, value); } }

        void Resize(int w, int h)
        {
            base.width = Math.Max(w, 0);
            base.height = Math.Max(h, 0);
            pixels = new Color[base.width * base.height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.white;
            }
        }

        int Index(int x, int y)
        {
            if (base.width == 0 || base.height == 0) return -1;
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Math.Clamp(x, 0, base.width - 1);
                y = Math.Clamp(y, 0, base.height - 1);
            }
            else
            {
                x = ((x % base.width) + base.width) % base.width;
                y = ((y % base.height) + base.height) % base.height;
            }
            return y * base.width + x;
        }

        public Color GetPixel(int x, int y)
        {
            int i = Index(x, y);
            return i < 0 ? default(Color) : pixels[i];
        }

        public void SetPixel(int x, int y, Color color)
        {
            int i = Index(x, y);
            if (i >= 0) pixels[i] = color;
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        /// <summary>
        /// Only counts calls in this stub; Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { applyCount++; }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture activeTexture;
        public int depth;

        RenderTexture() : this(1, 1, 0)
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            name = "RenderTexture " + width + "x" + height;
        }

        public static RenderTexture active
        {
            get { return activeTexture; }
            set { activeTexture = value; }
        }

        public void MarkRestoreExpected() { }
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        Bounds? explicitBounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { verts = value != null ? (Vector3[])value.Clone() : new Vector3[0]; explicitBounds = null; }
        }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                var list = new List<int[]>(subMeshes);
                while (list.Count < value) list.Add(new int[0]);
                if (value >= 0 && list.Count > value) list.RemoveRange(value, list.Count - value);
                subMeshes = list;
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count)
                throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds.");
            return (int[])subMeshes[submesh].Clone();
        }

        public Bounds bounds
        {
            get
            {
                if (explicitBounds.HasValue) return explicitBounds.Value;
                // An empty mesh reports a unit-size box at the origin here, where Unity gives
                // zero-size bounds.
                if (verts.Length == 0) return new Bounds(Vector3.zero, Vector3.one);
                Vector3 min = verts[0], max = verts[0];
                foreach (var v in verts)
                {
                    min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                    max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
            set { explicitBounds = value; }
        }
    }
}
