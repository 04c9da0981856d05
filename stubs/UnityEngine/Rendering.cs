// Stand-in for the Unity engine (rendering): renderers keep their materials and settings, GL/Graphics draws are recorded only.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] slots = new Material[0];

        public bool enabled { get; set; } = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set
            {
                var copy = slots.Length > 0 ? (Material[])slots.Clone() : new Material[1];
                copy[0] = value;
                slots = copy;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])slots.Clone(); }
            set { slots = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // Unity hands out a per-renderer copy the first time .material is read; the array is replaced, never edited, so clones stay separate.
        public Material material
        {
            get
            {
                if (slots.Length == 0 || slots[0] == null)
                {
                    sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
                }
                var copy = (Material[])slots.Clone();
                copy[0] = Own(copy[0]);
                slots = copy;
                return slots[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                var copy = (Material[])slots.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    if (copy[i] != null) copy[i] = Own(copy[i]);
                }
                slots = copy;
                return (Material[])copy.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Own(Material m)
        {
            if (m.instanceOwner == this) return m;
            string n = m.name;
            var inst = new Material(m) { name = n.EndsWith(" (Instance)") ? n : n + " (Instance)" };
            inst.instanceOwner = this;
            return inst;
        }

        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

        public Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                if (mesh == null && this is SkinnedMeshRenderer) mesh = ((SkinnedMeshRenderer)this).sharedMesh;
                if (mesh == null) return new Bounds(transform.position, Vector3.one);
                Bounds local = mesh.bounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 c = local.center, e = local.extents;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    Vector3 p = m.MultiplyPoint3x4(c + corner);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public bool useWorldSpace = true;
        public bool loop;

        public int positionCount
        {
            get { return points.Length; }
            set
            {
                var copy = new Vector3[Math.Max(value, 0)];
                Array.Copy(points, copy, Math.Min(points.Length, copy.Length));
                points = copy;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            var copy = (Vector3[])points.Clone();
            copy[index] = position;
            points = copy;
        }

        public Vector3 GetPosition(int index) { return points[index]; }

        public void SetPositions(Vector3[] positions)
        {
            var copy = (Vector3[])points.Clone();
            Array.Copy(positions, copy, Math.Min(positions.Length, copy.Length));
            points = copy;
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, points.Length);
            Array.Copy(points, positions, n);
            return n;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh { name = "Mesh" };
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public static class GL
    {
        public const int LINES = 1;
        public const int LINE_STRIP = 2;
        public const int TRIANGLES = 4;
        public const int TRIANGLE_STRIP = 5;
        public const int QUADS = 7;

        public static void Begin(int mode) { Graphics.Add("GL.Begin " + mode); }
        public static void End() { Graphics.Add("GL.End"); }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord2(float x, float y) { }
        public static void Color(Color c) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            Graphics.Add("GL.Clear " + Graphics.Name(RenderTexture.active) + " " + Graphics.C(backgroundColor));
        }

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            Graphics.Add("GL.LoadPixelMatrix " + Graphics.F(left) + " " + Graphics.F(right) + " " + Graphics.F(bottom) + " " + Graphics.F(top));
        }
    }

    public static class Graphics
    {
        public static readonly List<string> Draws = new List<string>();

        internal static void Add(string draw)
        {
            if (Draws.Count >= 20000) Draws.RemoveRange(0, 10000);
            Draws.Add(draw);
        }

        internal static string Name(Object o) { return o == null ? "null" : o.name; }

        internal static string F(float f) { return f.ToString("0.###", CultureInfo.InvariantCulture); }
        internal static string C(Color c) { return F(c.r) + "," + F(c.g) + "," + F(c.b) + "," + F(c.a); }
        static string R(Rect r) { return F(r.x) + "," + F(r.y) + "," + F(r.width) + "," + F(r.height); }

        public static void Blit(Texture source, RenderTexture dest)
        {
            Add("Blit " + Name(source) + " -> " + Name(dest));
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Add("Blit " + Name(source) + " -> " + Name(dest) + " with " + Name(mat));
        }

        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            Add("DrawTexture " + Name(texture) + " at " + R(screenRect) + " -> " + Name(RenderTexture.active));
        }

        public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
        {
            Add("DrawTexture " + Name(texture) + " at " + R(screenRect) + " with " + Name(mat) + " -> " + Name(RenderTexture.active));
        }

        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder,
            int topBorder, int bottomBorder, Color color, Material mat = null, int pass = -1)
        {
            Add("DrawTexture " + Name(texture) + " at " + R(screenRect) + " from " + R(sourceRect) + " color " + C(color) + " -> " + Name(RenderTexture.active));
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
