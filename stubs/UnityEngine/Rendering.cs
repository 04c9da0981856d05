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
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public bool useWorldSpace = true;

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

    public static class GL
    {
        public const int TRIANGLES = 4;

        public static void Begin(int mode) { Graphics.Add("GL.Begin " + mode); }
        public static void End() { Graphics.Add("GL.End"); }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            // Records the background color even when clearColor is false and ignores clearDepth,
            // unlike Unity, which clears only the buffers the flags name.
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

        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder,
            int topBorder, int bottomBorder, Color color, Material mat = null, int pass = -1)
        {
            // The borders, mat and pass are dropped from the record, and nothing is drawn, unlike
            // Unity, which uses the borders for nine-slice drawing with the given material pass.
            Add("DrawTexture " + Name(texture) + " at " + R(screenRect) + " from " + R(sourceRect) + " color " + C(color) + " -> " + Name(RenderTexture.active));
        }
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Empty body: nothing is drawn or recorded, unlike Unity, which draws the wire sphere
        /// among the Scene view gizmos.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
