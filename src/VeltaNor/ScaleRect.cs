using UnityEngine;
using TMPro;

namespace VeltaNor
{
    [ExecuteInEditMode]
    public class ScaleRect : MonoBehaviour
    {
        public bool isButton;
        public Vector2 minSize;
        public Vector2 maxSize;

        private RectTransform rectToScale;

        // Start is called before the first frame update
        void Start()
        {
            rectToScale= GetComponent<RectTransform>();
        }

        // Update is called once per frame
        void Update()
        {
            // Non-button rects are pinned to their anchor every frame, which overrides any other
            // positioning.
            if (!isButton)
            {
                rectToScale.anchoredPosition = new Vector2(0, 0);
            }
            // Size follows normalisedAspectRatio, and Lerp keeps it within minSize..maxSize.
            rectToScale.sizeDelta = Vector2.Lerp(minSize, maxSize, AspectRatioCalculator.normalisedAspectRatio);
        }
    }
}
