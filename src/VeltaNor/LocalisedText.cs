/*
 * Fills this object's TextMeshPro text with the localised value for key, taken from the manager
 * that LocalisationManager assigns in its Awake. Arabic text is shaped and reversed before
 * display, and one underline tag pair is kept in place.
 */
using TMPro;
using UnityEngine;

namespace VeltaNor
{
    public class LocalisedText : MonoBehaviour
    {
        public string key;
        public LocalisationManager localisationManager;
        public bool isButton;
        public bool isArabic;

        public void GetText()
        {
            if (!isArabic)
            {
                TextMeshProUGUI textObject = GetComponent<TextMeshProUGUI>();

                textObject.isRightToLeftText = false;
                textObject.text = localisationManager.GetLocalisedValue(key);
            }
            else
            {
                TextMeshProUGUI textObject = GetComponent<TextMeshProUGUI>();
                textObject.isRightToLeftText = true;
                string arabic = localisationManager.GetLocalisedValue(key);
                Debug.Log("1" + arabic);

                // Example: "ab<u>cd</u>e" gives a start of 2 and an end of 7. Removing the tags
                // leaves "abcde", and reinserting at 2 and then at 7 restores "ab<u>cd</u>e",
                // since the first insert shifts the end by three. Only the first pair is handled,
                // and a closing tag must follow it.
                int startIndex = arabic.IndexOf("<u>");
                if (startIndex != -1)
                {
                    int endIndex = arabic.IndexOf("</u>", startIndex);

                    arabic = arabic.Remove(startIndex, 3);
                    arabic = arabic.Remove(endIndex - 3, 4);

                    // Shaped and reversed back to logical order before the tags go in, so the
                    // tags keep their own order and their places.
                    arabic = I2.Loc.I2Utils.ReverseText(ArabicSupport.ArabicFixer.Fix(arabic));

                    arabic = arabic.Insert(startIndex, "<u>");
                    arabic = arabic.Insert(endIndex, "</u>");

                    textObject.SetText(arabic);
                }
                else
                {
                    arabic = I2.Loc.I2Utils.ReverseText(ArabicSupport.ArabicFixer.Fix(arabic));

                    Debug.Log("2" + arabic);
                    textObject.SetText(arabic);
                    Debug.Log("3" + arabic);
                }
            }
        }
    }
}
