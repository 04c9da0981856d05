/*
 * Moves a rect vertically relative to a container's pixel-adjusted rect, keeping its x.
 */
using UnityEngine;

namespace VeltaNor
{
    public class VerticalJustification : MonoBehaviour
    {
        public Canvas canvas;
        public RectTransform rectTransform;
        public RectTransform container;
        
        public void UpdateJustification()
        {
            Rect rc = RectTransformUtility.PixelAdjustRect(container, canvas);
            // For example, a container rect y of -300 and a rect y of -200 give -300 + 100 = -200.
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, rc.y - rectTransform.rect.y / 2.0f);
        }
    }
}
