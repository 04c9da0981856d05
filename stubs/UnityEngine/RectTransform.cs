// Stand-in for the Unity engine (UnityEngine core): RectTransform layout (anchors, pivot, size) and RectTransformUtility screen mapping.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set
            {
                if (value != m_AnchorMin)
                {
                    ApplyChange(() => m_AnchorMin = value);
                }
            }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set
            {
                if (value != m_AnchorMax)
                {
                    ApplyChange(() => m_AnchorMax = value);
                }
            }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set
            {
                if (value != m_Pivot)
                {
                    ApplyChange(() => m_Pivot = value);
                }
            }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set
            {
                if (value != m_SizeDelta)
                {
                    ApplyChange(() => m_SizeDelta = value);
                }
            }
        }

        // The pivot's offset from the anchor reference point; localPosition stays the stored truth, as in Unity.
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 r = AnchorReference();
                Vector3 p = localPosition;
                return new Vector2(p.x - r.x, p.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference();
                localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 s = Size();
                return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0f);
            fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
            fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

        internal Vector2 Size()
        {
            if (!(parent is RectTransform p))
            {
                return m_SizeDelta;
            }
            Vector2 ps = p.Size();
            return new Vector2(ps.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, ps.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
        }

        Vector2 AnchorReference()
        {
            if (!(parent is RectTransform p))
            {
                return Vector2.zero;
            }
            Rect pr = p.rect;
            return new Vector2(pr.x + pr.width * Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                pr.y + pr.height * Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
        }

        // Keeps every anchoredPosition in this subtree while a size, anchor or pivot changes, then tells the
        // objects whose rect size changed.
        internal void ApplyChange(Action change)
        {
            var list = new List<RectTransform>();
            Gather(this, list);
            var anchored = new Vector2[list.Count];
            var sizes = new Vector2[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                anchored[i] = list[i].anchoredPosition;
                sizes[i] = list[i].Size();
            }
            change();
            for (int i = 0; i < list.Count; i++)
            {
                list[i].anchoredPosition = anchored[i];
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Size() != sizes[i] && !list[i].destroyed)
                {
                    EngineHost.SendMessage(list[i].gameObject, "OnRectTransformDimensionsChange", null);
                }
            }
        }

        static void Gather(RectTransform rt, List<RectTransform> list)
        {
            list.Add(rt);
            for (int i = 0; i < rt.childCount; i++)
            {
                if (rt.GetChild(i) is RectTransform child)
                {
                    Gather(child, list);
                }
            }
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null || !ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local))
            {
                return false;
            }
            Rect r = rect.rect;
            return local.x >= r.x && local.x < r.x + r.width && local.y >= r.y && local.y < r.y + r.height;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world))
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        // Under a screen-space canvas the canvas rect covers the screen, so the screen point maps straight onto
        // the canvas plane (the camera argument is not needed); otherwise a ray from cam (or straight along z
        // when cam is null) meets the rect's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Canvas canvas = Canvas.RootOf(rect);
            Vector3 origin;
            Vector3 direction;
            // Screen Space - Camera canvases take this branch too, so a given cam's projection is
            // ignored for them, unlike Unity, which casts a ray from cam whenever one is passed
            // and does not consult the canvas.
            if (canvas != null && canvas.renderMode != RenderMode.WorldSpace && canvas.transform is RectTransform root)
            {
                Rect rr = root.rect;
                float w = Mathf.Max(1, Screen.width);
                float h = Mathf.Max(1, Screen.height);
                origin = root.TransformPoint(new Vector3(rr.x + screenPoint.x / w * rr.width, rr.y + screenPoint.y / h * rr.height, 0f));
                direction = root.rotation * Vector3.forward;
            }
            else if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                origin = ray.origin;
                direction = ray.direction;
            }
            else
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
                direction = Vector3.forward;
            }
            return IntersectRectPlane(rect, origin, direction, out worldPoint, out float distance);
        }

        internal static bool IntersectRectPlane(RectTransform rect, Vector3 origin, Vector3 direction, out Vector3 worldPoint, out float distance)
        {
            Vector3 normal = rect.rotation * Vector3.forward;
            float denom = Vector3.Dot(direction, normal);
            worldPoint = Vector3.zero;
            distance = 0f;
            if (Mathf.Abs(denom) < 1e-6f)
            {
                return false;
            }
            // A negative distance, meaning the plane lies behind the ray's origin, still counts as
            // a hit here, unlike Unity, which uses Plane.Raycast and returns false for it.
            distance = Vector3.Dot(rect.position - origin, normal) / denom;
            worldPoint = origin + direction * distance;
            return true;
        }

        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas)
        {
            // Returns the rect unchanged and ignores canvas, unlike Unity, which snaps the rect to
            // screen pixels when the canvas is pixel perfect.
            return rectTransform.rect;
        }
    }
}
