// Stand-in for Unity's uGUI package (event system): EventSystem with graphic raycasts and a pointer input module.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    // Also does the standalone/touch input module's work in its Update: one pointer (touch 0 or the left mouse
    // button) gets enter/exit, down/up/click and drag events like Unity's module sends them.
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        GameObject m_CurrentSelected;
        bool m_SelectionGuard;
        PointerEventData m_Pointer;
        bool m_Pressed;
        bool m_HasLastPosition;
        Vector2 m_LastPosition;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = EngineHost.AllLive<EventSystem>().FirstOrDefault(e => e.enabled);
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        public int pixelDragThreshold { get; set; } = 10;

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Enabling always makes this the current event system here; Unity appends an enabled
            // event system to a list, and current stays the first one in that list.
            s_Current = this;
        }

        protected override void OnDisable()
        {
            if (m_Pointer != null)
            {
                Release(m_Pointer, null, true);
            }
            m_Pointer = null;
            m_HasLastPosition = false;
            if (s_Current == this)
            {
                s_Current = null;
            }
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested call made from inside a select or deselect handler is dropped silently
            // here; Unity logs an error for it before returning.
            if (m_SelectionGuard || selected == m_CurrentSelected)
            {
                return;
            }
            m_SelectionGuard = true;
            Execute<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(pointer));
            m_CurrentSelected = selected;
            Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
            m_SelectionGuard = false;
        }

        // Every active, enabled raycast-target Graphic on an active canvas whose rect holds the point, topmost
        // first: overlay canvases above the others, then higher sortingOrder, then later in the hierarchy.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            int rootId = 0;
            // Every enabled root canvas is hit-tested, with or without a raycaster component on
            // it; Unity raycasts only through enabled raycaster components, such as a
            // GraphicRaycaster on the canvas.
            foreach (Canvas canvas in EngineHost.AllLive<Canvas>())
            {
                if (!canvas.enabled || !canvas.isRootCanvas)
                {
                    continue;
                }
                int depth = 0;
                rootId++;
                Collect(canvas.transform, canvas, canvas, rootId, eventData.position, raycastResults, ref depth);
            }
            for (int i = 0; i < raycastResults.Count; i++)
            {
                RaycastResult r = raycastResults[i];
                r.index = i;
                raycastResults[i] = r;
            }
            raycastResults.Sort(Compare);
            for (int i = 0; i < raycastResults.Count; i++)
            {
                RaycastResult r = raycastResults[i];
                r.index = i;
                raycastResults[i] = r;
            }
        }

        static void Collect(Transform t, Canvas root, Canvas sortCanvas, int rootId, Vector2 point, List<RaycastResult> hits, ref int depth)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf)
            {
                return;
            }
            Canvas own = t.GetComponent<Canvas>();
            if (own != null && own != root && own.enabled && own.overrideSorting)
            {
                sortCanvas = own;
            }
            Camera cam = root.EventCamera;
            bool overlay = cam == null && root.renderMode != RenderMode.WorldSpace;
            foreach (Graphic g in go.GetComponents<Graphic>())
            {
                if (!g.enabled)
                {
                    continue;
                }
                depth++;
                if (!g.raycastTarget || !HitTest(g.rectTransform, point, root, cam, out Vector3 world, out float distance) || !g.Raycast(point, cam))
                {
                    continue;
                }
                hits.Add(new RaycastResult
                {
                    gameObject = go,
                    eventCamera = cam,
                    overlay = overlay,
                    rootId = rootId,
                    distance = overlay ? 0f : distance,
                    depth = depth,
                    sortingOrder = sortCanvas.sortingOrder,
                    screenPosition = point,
                    worldPosition = world,
                });
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Collect(t.GetChild(i), root, sortCanvas, rootId, point, hits, ref depth);
            }
        }

        static bool HitTest(RectTransform rt, Vector2 point, Canvas root, Camera cam, out Vector3 world, out float distance)
        {
            distance = 0f;
            world = Vector3.zero;
            if (root.renderMode == RenderMode.WorldSpace)
            {
                if (cam == null)
                {
                    return false;
                }
                Ray ray = cam.ScreenPointToRay(point);
                if (!RectTransformUtility.IntersectRectPlane(rt, ray.origin, ray.direction, out world, out distance) || distance < 0f)
                {
                    return false;
                }
            }
            else if (!RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, point, cam, out world))
            {
                return false;
            }
            else if (cam != null)
            {
                distance = Vector3.Distance(cam.transform.position, world);
            }
            Vector2 local = rt.InverseTransformPoint(world);
            Rect r = rt.rect;
            return local.x >= r.x && local.x < r.x + r.width && local.y >= r.y && local.y < r.y + r.height;
        }

        /// <summary>
        /// Sorting layers and camera depth play no part here; Unity's comparer checks camera depth
        /// when two hits come from different raycasters, and sorting layer before sortingOrder.
        /// </summary>
        static int Compare(RaycastResult a, RaycastResult b)
        {
            if (a.overlay != b.overlay)
            {
                return a.overlay ? -1 : 1;
            }
            if (a.sortingOrder != b.sortingOrder)
            {
                return b.sortingOrder.CompareTo(a.sortingOrder);
            }
            if (a.rootId == b.rootId && a.depth != b.depth)
            {
                return b.depth.CompareTo(a.depth);
            }
            if (a.distance != b.distance)
            {
                return a.distance.CompareTo(b.distance);
            }
            if (a.depth != b.depth)
            {
                return b.depth.CompareTo(a.depth);
            }
            return a.index.CompareTo(b.index);
        }

        void Update()
        {
            if (current != this)
            {
                return;
            }
            bool touch = Input.touchCount > 0;
            bool down;
            bool up;
            Vector2 position;
            if (touch)
            {
                Touch t = Input.GetTouch(0);
                position = t.position;
                down = t.phase == TouchPhase.Began;
                up = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
            }
            else
            {
                position = Input.mousePosition;
                down = Input.GetMouseButtonDown(0);
                up = Input.GetMouseButtonUp(0);
            }
            if (m_Pointer == null)
            {
                m_Pointer = new PointerEventData(this);
            }
            PointerEventData e = m_Pointer;
            e.Reset();
            e.button = PointerEventData.InputButton.Left;
            e.delta = m_HasLastPosition && !(touch && down) ? position - m_LastPosition : Vector2.zero;
            e.position = position;
            m_LastPosition = position;
            m_HasLastPosition = true;
            var hits = new List<RaycastResult>();
            RaycastAll(e, hits);
            e.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : default(RaycastResult);
            GameObject over = e.pointerCurrentRaycast.gameObject;

            if (down)
            {
                Press(e, over, touch);
            }
            bool released = up && m_Pressed;
            if (released)
            {
                Release(e, over, touch);
            }
            if (!released && (!touch || m_Pressed))
            {
                EnterExit(e, over);
            }
            if (m_Pressed && !released)
            {
                Drag(e);
            }
        }

        void Press(PointerEventData e, GameObject over, bool touch)
        {
            e.eligibleForClick = true;
            e.delta = Vector2.zero;
            e.dragging = false;
            e.useDragThreshold = true;
            e.pressPosition = e.position;
            e.pointerPressRaycast = e.pointerCurrentRaycast;
            if (GetEventHandler<ISelectHandler>(over) != m_CurrentSelected)
            {
                SetSelectedGameObject(null, e);
            }
            if (touch)
            {
                EnterExit(e, over);
            }
            GameObject pressed = GetEventHandler<IPointerDownHandler>(over);
            Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(e));
            if (pressed == null)
            {
                pressed = GetEventHandler<IPointerClickHandler>(over);
            }
            float time = Time.unscaledTime;
            e.clickCount = pressed == e.lastPress && time - e.clickTime < 0.3f ? e.clickCount + 1 : 1;
            e.clickTime = time;
            e.pointerPress = pressed;
            e.rawPointerPress = over;
            e.pointerDrag = GetEventHandler<IDragHandler>(over);
            Execute<IInitializePotentialDragHandler>(e.pointerDrag, h => h.OnInitializePotentialDrag(e));
            m_Pressed = true;
        }

        void Release(PointerEventData e, GameObject over, bool touch)
        {
            if (m_Pressed)
            {
                Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                GameObject clickHandler = GetEventHandler<IPointerClickHandler>(over);
                if (e.pointerPress != null && e.pointerPress == clickHandler && e.eligibleForClick)
                {
                    Execute<IPointerClickHandler>(e.pointerPress, h => h.OnPointerClick(e));
                }
                // No drop event is sent here; when a drag is released, Unity's module sends OnDrop
                // to the drop handler under the pointer.
                if (e.pointerDrag != null && e.dragging)
                {
                    Execute<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
                }
            }
            e.eligibleForClick = false;
            e.pointerPress = null;
            e.rawPointerPress = null;
            e.dragging = false;
            e.pointerDrag = null;
            m_Pressed = false;
            if (touch || over != e.pointerEnter)
            {
                EnterExit(e, null);
            }
            if (!touch)
            {
                EnterExit(e, over);
            }
        }

        void Drag(PointerEventData e)
        {
            // Unity also skips the drag step while the cursor is locked; this stub does not check
            // the cursor.
            if (e.pointerDrag == null || !e.IsPointerMoving())
            {
                return;
            }
            if (!e.dragging && (!e.useDragThreshold || (e.position - e.pressPosition).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold))
            {
                Execute<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
                e.dragging = true;
            }
            if (!e.dragging)
            {
                return;
            }
            if (e.pointerPress != e.pointerDrag)
            {
                Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                e.eligibleForClick = false;
                e.pointerPress = null;
                e.rawPointerPress = null;
            }
            Execute<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
        }

        // Enter goes to the new target and its parents, exit to the previously hovered objects that are no
        // longer among them.
        void EnterExit(PointerEventData e, GameObject target)
        {
            var chain = new List<GameObject>();
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }
            foreach (GameObject go in e.hovered.ToArray())
            {
                if (!chain.Contains(go))
                {
                    e.hovered.Remove(go);
                    Execute<IPointerExitHandler>(go, h => h.OnPointerExit(e));
                }
            }
            e.pointerEnter = target;
            foreach (GameObject go in chain)
            {
                if (!e.hovered.Contains(go))
                {
                    e.hovered.Add(go);
                    Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(e));
                }
            }
        }

        static bool Active(Component c)
        {
            return !(c is Behaviour b) || b.isActiveAndEnabled;
        }

        internal static bool Execute<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null)
            {
                return false;
            }
            bool any = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T handler && Active(c))
                {
                    any = true;
                    try
                    {
                        call(handler);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }
            return any;
        }

        internal static GameObject GetEventHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                foreach (Component c in t.GetComponents<Component>())
                {
                    if (c is T && Active(c))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }
    }
}
