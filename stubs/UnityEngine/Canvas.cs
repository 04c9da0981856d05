// Stand-in for the Unity engine (UnityEngine UI module): Canvas placement, CanvasGroup and CanvasRenderer tint.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2,
    }

    // A root screen-space canvas is sized to the screen (divided by scaleFactor). An overlay canvas sits at
    // the screen centre with one canvas unit = scaleFactor pixels, so its world corners are pixel coordinates;
    // a camera canvas sits planeDistance in front of its camera, scaled to fill the view.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        Camera m_WorldCamera;
        /// <summary>
        /// This stays 1 because the stub offers no scaleFactor setter, so root canvases always
        /// measure exactly the screen in pixels, whereas Unity lets the scale factor be set, as
        /// CanvasScaler does.
        /// </summary>
        float m_ScaleFactor = 1f;
        float m_PlaneDistance = 100f;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set
            {
                m_RenderMode = value;
                Drive();
            }
        }

        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set
            {
                m_WorldCamera = value;
                Drive();
            }
        }

        public float planeDistance
        {
            get { return m_PlaneDistance; }
            set
            {
                m_PlaneDistance = value;
                Drive();
            }
        }

        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }

        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal static Canvas RootOf(Transform t)
        {
            Canvas root = null;
            for (; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.enabled)
                {
                    root = c;
                }
            }
            return root;
        }

        // The camera that screen points go through for this canvas (null for overlay).
        internal Camera EventCamera
        {
            get
            {
                if (m_RenderMode == RenderMode.ScreenSpaceOverlay || (m_RenderMode == RenderMode.ScreenSpaceCamera && m_WorldCamera == null))
                {
                    return null;
                }
                return m_WorldCamera != null ? m_WorldCamera : Camera.main;
            }
        }

        void Awake()
        {
            Drive();
        }

        void OnEnable()
        {
            Drive();
        }

        void Update()
        {
            Drive();
        }

        internal void Drive()
        {
            if (m_RenderMode == RenderMode.WorldSpace || !isRootCanvas || !(transform is RectTransform rt))
            {
                return;
            }
            float s = m_ScaleFactor;
            var size = new Vector2(Screen.width / s, Screen.height / s);
            var half = new Vector2(0.5f, 0.5f);
            if (rt.pivot != half)
            {
                rt.pivot = half;
            }
            if (rt.sizeDelta != size)
            {
                rt.sizeDelta = size;
            }
            Vector3 position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            Quaternion rotation = Quaternion.identity;
            float k = s;
            if (m_RenderMode == RenderMode.ScreenSpaceCamera && m_WorldCamera != null)
            {
                Camera cam = m_WorldCamera;
                position = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, m_PlaneDistance));
                Vector3 top = cam.ViewportToWorldPoint(new Vector3(0.5f, 1f, m_PlaneDistance));
                Vector3 bottom = cam.ViewportToWorldPoint(new Vector3(0.5f, 0f, m_PlaneDistance));
                k = size.y > 0f ? (top - bottom).magnitude / size.y : 1f;
                rotation = cam.transform.rotation;
            }
            if (rt.position != position)
            {
                rt.position = position;
            }
            if (rt.rotation != rotation)
            {
                rt.rotation = rotation;
            }
            var scale = new Vector3(k, k, k);
            if (rt.localScale != scale)
            {
                rt.localScale = scale;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        /// <summary>
        /// This stub gives these three flags no public accessors, so they keep their defaults
        /// (interactable, blocking raycasts, not ignoring parents); Unity exposes interactable,
        /// blocksRaycasts and ignoreParentGroups as settable properties.
        /// </summary>
        bool m_Interactable = true;
        bool m_BlocksRaycasts = true;
        bool m_IgnoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        void OnEnable()
        {
            Notify();
        }

        void OnDisable()
        {
            Notify();
        }

        void Notify()
        {
            foreach (UI.Selectable s in GetComponentsInChildren<UI.Selectable>(true))
            {
                s.OnCanvasGroupChanged();
            }
        }

        // Walks up from t through enabled groups until one ignores its parents; forRaycast checks blocksRaycasts
        // (and stops at a canvas with its own sorting, as Unity does), otherwise interactable.
        internal static bool Allows(Transform t, bool forRaycast)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled)
                    {
                        continue;
                    }
                    if (forRaycast ? !g.m_BlocksRaycasts : !g.m_Interactable)
                    {
                        return false;
                    }
                    stop |= g.m_IgnoreParentGroups;
                }
                if (stop)
                {
                    return true;
                }
                if (forRaycast)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled && c.overrideSorting)
                    {
                        return true;
                    }
                }
            }
            return true;
        }
    }

    // Holds the tint that Graphic.CrossFadeColor animates, kept apart from Graphic.color as in Unity.
    public class CanvasRenderer
    {
        /// <summary>
        /// Unlike Unity's CanvasRenderer, which is a Component, this one is a plain object that
        /// holds only the tint.
        /// </summary>
        Color m_Color = Color.white;

        public Color GetColor()
        {
            return m_Color;
        }

        public void SetColor(Color color)
        {
            m_Color = color;
        }
    }
}
