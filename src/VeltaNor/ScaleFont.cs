/*
 * Sets a text's font size each frame, in edit mode too, between minFontSize and maxFontSize
 * according to the shared normalised aspect ratio. Lerp clamps the ratio, so min 20 and max 40
 * give 30 at 0.5; for the Thai code the upper bound doubles, giving 50. Without a localisation
 * manager the Thai rule is skipped. The object needs LocalisedText and TextMeshProUGUI components.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VeltaNor
{
    [ExecuteInEditMode]
    public class ScaleFont : MonoBehaviour
    {
        public int minFontSize;
        public int maxFontSize;

        private TextMeshProUGUI textToScale;
        private LocalisationManager localisationManager;
        public float normRatio;

        // Start is called before the first frame update
        void Start()
        {
            localisationManager = gameObject.GetComponent<LocalisedText>().localisationManager;
            textToScale = GetComponent<TextMeshProUGUI>();
        }

        // Update is called once per frame
        void Update()
        {
            normRatio = AspectRatioCalculator.normalisedAspectRatio;
            if (localisationManager != null)
            {
                if (localisationManager.countryCode.ToLower() == "th")
                {
                    textToScale.fontSize = Mathf.RoundToInt(Mathf.Lerp(minFontSize, maxFontSize * 2, AspectRatioCalculator.normalisedAspectRatio));
                }
                else
                {
                    textToScale.fontSize = Mathf.RoundToInt(Mathf.Lerp(minFontSize, maxFontSize, AspectRatioCalculator.normalisedAspectRatio));
                }
            }
            else
            {
                textToScale.fontSize = Mathf.RoundToInt(Mathf.Lerp(minFontSize, maxFontSize, AspectRatioCalculator.normalisedAspectRatio));
            }
        }
    }
}
