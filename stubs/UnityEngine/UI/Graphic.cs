// Stand-in for Unity's uGUI package: Graphic (colour, raycast target, cross-fade tint), Image and Text.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] CanvasRenderer m_CanvasRenderer;

        // Cross-fade of the canvas renderer tint (Unity runs it as a coroutine; here Update steps it).
        [NonSerialized] bool m_Fading;
        [NonSerialized] Color m_FadeFrom;
        [NonSerialized] Color m_FadeTo;
        [NonSerialized] float m_FadeDuration;
        [NonSerialized] float m_FadeElapsed;
        [NonSerialized] bool m_FadeUnscaled;
        [NonSerialized] bool m_FadeRGB;
        [NonSerialized] bool m_FadeAlpha;
        [NonSerialized] int m_FadeFrame;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (!(transform is RectTransform rt))
                {
                    rt = gameObject.AddComponent<RectTransform>();
                }
                return rt;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                // The renderer is a private object created on first use, not the GameObject's
                // CanvasRenderer component that Unity's Graphic fetches.
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = new CanvasRenderer();
                }
                return m_CanvasRenderer;
            }
        }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            // The point and camera are ignored here, so only being active and the CanvasGroup
            // check decide the result. Unity also passes the point to raycast filters on the
            // object and its parents.
            return isActiveAndEnabled && CanvasGroup.Allows(transform, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha)
            {
                return;
            }
            Color current = canvasRenderer.GetColor();
            m_Fading = false;
            if (current.Equals(targetColor))
            {
                return;
            }
            m_FadeFrom = current;
            m_FadeTo = targetColor;
            m_FadeDuration = duration;
            m_FadeElapsed = 0f;
            m_FadeUnscaled = ignoreTimeScale;
            m_FadeRGB = useRGB;
            m_FadeAlpha = useAlpha;
            m_FadeFrame = Time.frameCount;
            m_Fading = true;
            if (!gameObject.activeInHierarchy || duration <= 0f)
            {
                ApplyFade(1f);
                return;
            }
            StepFade();
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        void StepFade()
        {
            m_FadeElapsed += m_FadeUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            ApplyFade(Mathf.Clamp01(m_FadeElapsed / m_FadeDuration));
        }

        void ApplyFade(float t)
        {
            Color c = Color.Lerp(m_FadeFrom, m_FadeTo, t);
            if (!m_FadeRGB)
            {
                c.r = m_FadeFrom.r;
                c.g = m_FadeFrom.g;
                c.b = m_FadeFrom.b;
            }
            if (!m_FadeAlpha)
            {
                c.a = m_FadeFrom.a;
            }
            canvasRenderer.SetColor(c);
            if (t >= 1f)
            {
                m_Fading = false;
            }
        }

        protected virtual void Update()
        {
            if (m_Fading && m_FadeFrame != Time.frameCount)
            {
                StepFade();
            }
        }

        protected override void OnDisable()
        {
            m_Fading = false;
            base.OnDisable();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font { get; set; }
    }
}
