/*
 * Sets the font of a Text on the same object when its localized text changes. The Arabic font is
 * used only when the current language is exactly "Arabic", and the default font for every other
 * language.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

public class ArabicFontSwitcher : MonoBehaviour
{
    public Font defaultFont;
    public Font arabicFont;

    public void OnLocalisedTextChanged()
    {
        Debug.Log("language: " + LocalizationManager.CurrentLanguage + ", name: " + this.gameObject.name);
        Text txt = GetComponent<Text>();
        // Objects without a Text component are left unchanged, and only the log line runs.
        if(txt != null)
        {
            if(LocalizationManager.CurrentLanguage == "Arabic")
            {
                txt.font = arabicFont;
            }
            else
            {
                txt.font = defaultFont;
            }
        }
    }
}
