/*
 * Resizes the rect to fit its content up to a maximum size; nothing here calls UpdateScrollRect,
 * since Update is empty, so it takes effect only when called from elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VeltaNor
{
    [RequireComponent(typeof(ScrollRect))]
    public class AdaptiveScrollRect : MonoBehaviour
    {
        public bool autoMinSize;
        public Vector2 scrollMaxSize, scrollCurrentSize;
        public RectTransform scrollRect;
        public RectTransform contentRect;
        public Scrollbar scrollbar;
        public RectTransform scrollbarRect;

        public void UpdateScrollRect()
        {
            if (scrollbar == null)
            {
                scrollbar = GetComponentInChildren<Scrollbar>();
            }

            // Content that fits keeps the current width and takes the content height: with a max
            // of 400, content 250 tall gives 250 and content 600 tall gives 400.
            if (contentRect.sizeDelta.y <= scrollMaxSize.y)
            {
                scrollCurrentSize.x = scrollRect.sizeDelta.x;
                scrollCurrentSize.y = contentRect.sizeDelta.y;
            }
            else
            {
                if (autoMinSize)
                {
                    // With autoMinSize, the rect's present size becomes the new cap.
                    scrollMaxSize = scrollRect.sizeDelta;
                }
                scrollCurrentSize = scrollMaxSize;
            }
            scrollRect.sizeDelta = scrollCurrentSize;
        }

        void Update()
        {
        }
    }
}
