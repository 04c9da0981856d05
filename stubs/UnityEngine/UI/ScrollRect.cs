// Stand-in for Unity's uGUI package: ScrollRect (drag, elasticity, inertia, normalized position, onValueChanged).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Bounds are kept in the viewport's local space. The normalized position along an axis is the view's offset
    // into the content over (content size - viewport size); dragging moves the content by the pointer delta.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2,
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        /// <summary>
        /// Unity exposes elasticity and decelerationRate as public properties and adds
        /// scrollSensitivity with mouse-wheel scrolling. This stub has none of these, so these two
        /// values are set only through serialized data.
        /// </summary>
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 m_PointerStartLocalCursor;
        Vector2 m_ContentStartPosition;
        /// <summary>
        /// Unity makes this readable and settable through a public velocity property. Here it can
        /// only be cleared from outside, through StopMovement.
        /// </summary>
        Vector2 m_Velocity;
        bool m_Dragging;
        bool m_HasRebuiltLayout;
        Vector2 m_ViewMin, m_ViewMax, m_ContentMin, m_ContentMax;
        Vector2 m_PrevPosition, m_PrevViewMin, m_PrevViewMax, m_PrevContentMin, m_PrevContentMax;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        void SetHorizontalNormalizedPosition(float value)
        {
            SetNormalizedPosition(value, 0);
        }

        void SetVerticalNormalizedPosition(float value)
        {
            SetNormalizedPosition(value, 1);
        }

        static float Axis(Vector2 v, int axis)
        {
            return axis == 0 ? v.x : v.y;
        }

        static Vector2 WithAxis(Vector2 v, int axis, float value)
        {
            if (axis == 0)
            {
                v.x = value;
            }
            else
            {
                v.y = value;
            }
            return v;
        }

        float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            float contentSize = Axis(m_ContentMax - m_ContentMin, axis);
            float viewSize = Axis(m_ViewMax - m_ViewMin, axis);
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
            {
                return Axis(m_ViewMin, axis) > Axis(m_ContentMin, axis) ? 1f : 0f;
            }
            return (Axis(m_ViewMin, axis) - Axis(m_ContentMin, axis)) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            EnsureLayoutHasRebuilt();
            UpdateBounds();
            float hiddenLength = Axis(m_ContentMax - m_ContentMin, axis) - Axis(m_ViewMax - m_ViewMin, axis);
            float contentMinPosition = Axis(m_ViewMin, axis) - value * hiddenLength;
            Vector3 local = m_Content.localPosition;
            float current = axis == 0 ? local.x : local.y;
            float target = current + contentMinPosition - Axis(m_ContentMin, axis);
            if (Mathf.Abs(current - target) > 0.01f)
            {
                if (axis == 0)
                {
                    local.x = target;
                }
                else
                {
                    local.y = target;
                }
                m_Content.localPosition = local;
                m_Velocity = WithAxis(m_Velocity, axis, 0f);
                UpdateBounds();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
            }
            m_HasRebuiltLayout = false;
        }

        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            }
            m_Dragging = false;
            m_HasRebuiltLayout = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            m_HasRebuiltLayout = false;
        }

        // Unity rebuilds the layout once before the first LateUpdate; that pass records the current state as
        // the previous one, so nothing is reported until the content moves.
        void EnsureLayoutHasRebuilt()
        {
            if (!m_HasRebuiltLayout && m_Content != null)
            {
                m_HasRebuiltLayout = true;
                UpdateBounds();
                UpdateScrollbars(Vector2.zero);
                UpdatePrevData();
            }
        }

        public virtual void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_Velocity = Vector2.zero;
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            UpdateBounds();
            m_PointerStartLocalCursor = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_Dragging = false;
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out Vector2 localCursor))
            {
                return;
            }
            UpdateBounds();
            Vector2 position = m_ContentStartPosition + (localCursor - m_PointerStartLocalCursor);
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                if (offset.x != 0f)
                {
                    position.x -= RubberDelta(offset.x, m_ViewMax.x - m_ViewMin.x);
                }
                if (offset.y != 0f)
                {
                    position.y -= RubberDelta(offset.y, m_ViewMax.y - m_ViewMin.y);
                }
            }
            SetContentAnchoredPosition(position);
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            Vector2 current = m_Content.anchoredPosition;
            if (!m_Horizontal)
            {
                position.x = current.x;
            }
            if (!m_Vertical)
            {
                position.y = current.y;
            }
            if (position != current)
            {
                m_Content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            EnsureLayoutHasRebuilt();
            UpdateBounds();
            float deltaTime = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (deltaTime > 0f)
            {
                if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
                {
                    Vector2 position = m_Content.anchoredPosition;
                    for (int axis = 0; axis < 2; axis++)
                    {
                        float speed = Axis(m_Velocity, axis);
                        float o = Axis(offset, axis);
                        float p = Axis(position, axis);
                        if (m_MovementType == MovementType.Elastic && o != 0f)
                        {
                            p = Mathf.SmoothDamp(p, p + o, ref speed, m_Elasticity, Mathf.Infinity, deltaTime);
                            if (Mathf.Abs(speed) < 1f)
                            {
                                speed = 0f;
                            }
                        }
                        else if (m_Inertia)
                        {
                            speed *= Mathf.Pow(m_DecelerationRate, deltaTime);
                            if (Mathf.Abs(speed) < 1f)
                            {
                                speed = 0f;
                            }
                            p += speed * deltaTime;
                        }
                        else
                        {
                            speed = 0f;
                        }
                        m_Velocity = WithAxis(m_Velocity, axis, speed);
                        position = WithAxis(position, axis, p);
                    }
                    if (m_MovementType == MovementType.Clamped)
                    {
                        offset = CalculateOffset(position - m_Content.anchoredPosition);
                        position += offset;
                    }
                    SetContentAnchoredPosition(position);
                }
                if (m_Dragging && m_Inertia)
                {
                    Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
                    m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, deltaTime * 10f);
                }
            }
            if (m_ViewMin != m_PrevViewMin || m_ViewMax != m_PrevViewMax || m_ContentMin != m_PrevContentMin
                || m_ContentMax != m_PrevContentMax || m_Content.anchoredPosition != m_PrevPosition)
            {
                UpdateScrollbars(offset);
                m_OnValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }
        }

        protected void UpdatePrevData()
        {
            m_PrevPosition = m_Content == null ? Vector2.zero : m_Content.anchoredPosition;
            m_PrevViewMin = m_ViewMin;
            m_PrevViewMax = m_ViewMax;
            m_PrevContentMin = m_ContentMin;
            m_PrevContentMax = m_ContentMax;
        }

        void UpdateScrollbars(Vector2 offset)
        {
            Vector2 contentSize = m_ContentMax - m_ContentMin;
            Vector2 viewSize = m_ViewMax - m_ViewMin;
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.size = contentSize.x > 0f ? Mathf.Clamp01((viewSize.x - Mathf.Abs(offset.x)) / contentSize.x) : 1f;
                m_HorizontalScrollbar.SetValueWithoutNotify(horizontalNormalizedPosition);
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.size = contentSize.y > 0f ? Mathf.Clamp01((viewSize.y - Mathf.Abs(offset.y)) / contentSize.y) : 1f;
                m_VerticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
            }
        }

        protected void UpdateBounds()
        {
            Rect vr = viewRect.rect;
            m_ViewMin = new Vector2(vr.x, vr.y);
            m_ViewMax = new Vector2(vr.x + vr.width, vr.y + vr.height);
            if (m_Content == null)
            {
                m_ContentMin = m_ContentMax = Vector2.zero;
                return;
            }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            RectTransform view = viewRect;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector3 corner in corners)
            {
                Vector3 p = view.InverseTransformPoint(corner);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            // Content smaller than the view is treated as view-sized, placed by the content's pivot.
            Vector2 size = max - min;
            Vector2 center = (min + max) * 0.5f;
            Vector2 viewSize = m_ViewMax - m_ViewMin;
            Vector2 pivot = m_Content.pivot;
            if (viewSize.x > size.x)
            {
                center.x -= (viewSize.x - size.x) * (pivot.x - 0.5f);
                size.x = viewSize.x;
            }
            if (viewSize.y > size.y)
            {
                center.y -= (viewSize.y - size.y) * (pivot.y - 0.5f);
                size.y = viewSize.y;
            }
            m_ContentMin = center - size * 0.5f;
            m_ContentMax = center + size * 0.5f;
        }

        Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted)
            {
                return offset;
            }
            Vector2 min = m_ContentMin + delta;
            Vector2 max = m_ContentMax + delta;
            if (m_Horizontal)
            {
                float minOffset = m_ViewMin.x - min.x;
                float maxOffset = m_ViewMax.x - max.x;
                if (minOffset < -0.001f)
                {
                    offset.x = minOffset;
                }
                else if (maxOffset > 0.001f)
                {
                    offset.x = maxOffset;
                }
            }
            if (m_Vertical)
            {
                float minOffset = m_ViewMin.y - min.y;
                float maxOffset = m_ViewMax.y - max.y;
                if (maxOffset > 0.001f)
                {
                    offset.y = maxOffset;
                }
                else if (minOffset < -0.001f)
                {
                    offset.y = minOffset;
                }
            }
            return offset;
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }
    }
}
