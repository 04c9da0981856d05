/*
 * Loads key-value strings for the device's language from a JSON file under StreamingAssets and
 * pushes them into the registered LocalisedText boxes. Awake hands itself to each box and starts
 * the load. The file is read in a coroutine, and only after it finishes does UpdateLocalText set
 * fonts and refresh every box. Until then the table is empty and every lookup returns the
 * placeholder text.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace VeltaNor
{
    /// <summary>
    /// The shape JsonUtility expects: a top-level items array of key and value pairs.
    /// </summary>
    [System.Serializable]
    public class LocalisationData
    {
        public LocalisationItem[] items;
    }

    [System.Serializable]
    public class LocalisationItem
    {
        public string key;
        public string value;
    }

    public class LocalisationManager : MonoBehaviour
    {
        private Dictionary<string, string> localisedText;
        private bool isReady = false;
        private string missingTextString = "localised text not found";

        public string countryCode;
        public FontManager fontManager;
        public LocalisedText[] localisedTextBoxes;

        void Awake()
        {
            for (int i = 0; i < localisedTextBoxes.Length; i++)
            {
                localisedTextBoxes[i].localisationManager = this;
            }

            LoadLocalisedText();
        }

        [ContextMenu("LoadLocalisedText")]
        public void LoadLocalisedText()
        {
            countryCode = LanguageHelper.Get2LetterISOCodeFromSystemLanguage();

            // For example, the code "PT-BR" gives "veltanor_pt-br.json" inside the
            // gdpr_localisation folder.
            string fileName = "veltanor_" + countryCode.ToLower() + ".json";

            localisedText = new Dictionary<string, string>();
            string filePath = Path.Combine(Application.streamingAssetsPath, "gdpr_localisation/" + fileName);

            // The coroutine is started by name, so renaming ReadJSON without changing this string
            // stops the load from running.
            StartCoroutine("ReadJSON", filePath);
        }

        IEnumerator ReadJSON(string filePath)
        {
            string jsonData = string.Empty;

            // Paths with a scheme, as StreamingAssets has on some platforms, need a web request;
            // plain paths are read from disk.
            if (filePath.Contains("://"))
            {
                WWW www = new WWW(filePath);
                yield return www;
                jsonData = www.text;
            }
            else
            {
                // A missing local file leaves jsonData empty and reaches the error log below.
                jsonData = File.Exists(filePath) ? File.ReadAllText(filePath) : string.Empty;
            }

            if (jsonData != string.Empty)
            {
                LocalisationData data = JsonUtility.FromJson<LocalisationData>(jsonData);

                for (int i = 0; i < data.items.Length; i++)
                {
                    // Add throws on a repeated key, which ends the coroutine before
                    // UpdateLocalText runs, so each key must appear only once in the file.
                    localisedText.Add(data.items[i].key, data.items[i].value);
                }
            }
            else
            {
                Debug.LogError("Cannot find localisation file!");
            }

            // This runs even when the file is missing, so the boxes then show the placeholder
            // string.
            UpdateLocalText();
        }

        public string GetLocalisedValue(string key)
        {
            string result = missingTextString;
            if (localisedText.ContainsKey(key))
            {
                result = localisedText[key];
            }

            return result;
        }

        public void UpdateLocalText()
        {
            fontManager.SetFont();

            for (int i = 0; i < localisedTextBoxes.Length; i++)
            {
                // Only the code "ar" marks boxes as Arabic, the same rule FontManager uses for
                // alignment.
                if (countryCode.ToLower() == "ar")
                {
                    localisedTextBoxes[i].isArabic = true;
                }
                else
                {
                    localisedTextBoxes[i].isArabic = false;
                }

                localisedTextBoxes[i].GetText();
            }
        }
    }
}
