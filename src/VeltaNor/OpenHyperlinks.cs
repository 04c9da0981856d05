/*
 * Opens a localised link when this TextMeshPro text is clicked. The click is passed to
 * PopUpManager with key, which it resolves to a URL and shows in its web view.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using TMPro;

namespace VeltaNor
{
    public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
    {
        public string key;
        public PopUpManager popUpManager;
        private RectTransform rectTransform;
        private TextMeshProUGUI pTextMeshPro;
        private Canvas pCanvas;
        private Camera pCamera;

        /// <summary>
        /// Needs a Canvas above this object. The camera is left null for a screen-space overlay
        /// canvas, which draws without one.
        /// </summary>
        protected virtual void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            pTextMeshPro = GetComponent<TextMeshProUGUI>();
            pCanvas = GetComponentInParent<Canvas>();
            if (pCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                pCamera = null;
            }
            else
            {
                pCamera = pCanvas.worldCamera;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks outside this rect are ignored. OpenURL looks up the localised value of key.
            if (RectTransformUtility.RectangleContainsScreenPoint(rectTransform, eventData.position))
            {
                popUpManager.OpenURL(key);
            }
        }
    }
}
