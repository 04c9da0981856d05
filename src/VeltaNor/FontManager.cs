/*
 * Chooses a header font and a body font for the current country code and applies them to two sets
 * of text boxes, setting alignment by reading direction as well. SetFont scans every
 * AssociatedFont entry and each of its codes, compared in lower case against
 * LocalisationManager.countryCode; an entry also applies when one of its codes is "default". Each
 * match overwrites the current font of its group, so the last matching entry in array order wins,
 * and a "default" entry placed after a country entry replaces it. With no match, the fonts keep
 * their previous values.
 */
using UnityEngine;
using TMPro;
using ArabicSupport;

namespace VeltaNor
{
    /// <summary>
    /// One font asset, the group it serves, and the country codes or "default" it answers to;
    /// groups other than HEADER and BODY are never applied.
    /// </summary>
    [System.Serializable]
    public class AssociatedFont
    {
        public TMP_FontAsset fontAsset;
        public FontGroup fontGroup;
        public string[] countryCodes;
    }

    public class FontManager : MonoBehaviour
    {
        public LocalisationManager localisationManager;
        public TMP_FontAsset currentHeaderFont;
        public TMP_FontAsset currentBodyFont;
        public AssociatedFont[] fontsByCountry;
        public TextMeshProUGUI[] headTextBoxes;
        public TextMeshProUGUI[] bodyTextBoxes;

        public void SetFont()
        {
            for (int i = 0; i < fontsByCountry.Length; i++)
            {
                AssociatedFont font = fontsByCountry[i];
                for (int j = 0; j < font.countryCodes.Length; j++)
                {
                    string code = font.countryCodes[j];
                    code = code.ToLower();

                    if (code == localisationManager.countryCode.ToLower())
                    {
                        if (font.fontGroup == FontGroup.HEADER)
                        {
                            currentHeaderFont = font.fontAsset;
                        }
                        else if (font.fontGroup == FontGroup.BODY)
                        {
                            currentBodyFont = font.fontAsset;
                        }
                    }
                    else if (code == "default")
                    {
                        if (font.fontGroup == FontGroup.HEADER)
                        {
                            currentHeaderFont = font.fontAsset;
                        }
                        else if (font.fontGroup == FontGroup.BODY)
                        {
                            currentBodyFont = font.fontAsset;
                        }
                    }
                }
            }

            // Every text box here must carry a LocalisedText component; its isButton flag keeps
            // button labels at their existing alignment.
            for (int i = 0; i < headTextBoxes.Length; i++)
            {
                if (currentHeaderFont != null)
                {
                    headTextBoxes[i].font = currentHeaderFont;
                }

                // Only the code "ar" aligns non-button text top-right; every other code, "IW"
                // included, gives top-left.
                if (localisationManager.countryCode.ToLower() == "ar")
                {
                    if (!headTextBoxes[i].GetComponent<LocalisedText>().isButton)
                    {
                        headTextBoxes[i].alignment = TextAlignmentOptions.TopRight;
                    }
                }
                else
                {
                    if (!headTextBoxes[i].GetComponent<LocalisedText>().isButton)
                    {
                        headTextBoxes[i].alignment = TextAlignmentOptions.TopLeft;
                    }
                }
            }

            for (int i = 0; i < bodyTextBoxes.Length; i++)
            {
                if (currentBodyFont != null)
                {
                    bodyTextBoxes[i].font = currentBodyFont;
                }

                if (localisationManager.countryCode.ToLower() == "ar")
                {
                    if (!bodyTextBoxes[i].GetComponent<LocalisedText>().isButton)
                    {
                        bodyTextBoxes[i].alignment = TextAlignmentOptions.TopRight;
                    }
                }
                else
                {
                    if (!bodyTextBoxes[i].GetComponent<LocalisedText>().isButton)
                    {
                        bodyTextBoxes[i].alignment = TextAlignmentOptions.TopLeft;
                    }
                }
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
