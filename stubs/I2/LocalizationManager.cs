// Replacement for I2 Localization (I2.Loc): languages and term translations read from ProjectSettings/I2Languages.tsv.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static readonly List<string> languageNames = new List<string>();
        private static readonly List<string> languageCodes = new List<string>();
        private static readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>();
        private static bool loaded;
        private const string LanguageKey = "I2 Language";

        public delegate void OnLocalizeCallback();
        public static event OnLocalizeCallback OnLocalizeEvent;

        private static void Load()
        {
            if (loaded)
            {
                return;
            }
            loaded = true;
            // Unlike I2, which takes its languages and terms from LanguageSource assets, this stub
            // reads them once from this tab-separated file. Each row's first cell is the term and
            // the other cells follow the header's language order; the two characters backslash and
            // n become a line break, and a repeated term keeps its last row.
            string path = Path.Combine(EngineHost.DataPath, "ProjectSettings", "I2Languages.tsv");
            if (!File.Exists(path))
            {
                // With no file there are no languages and no terms, so CurrentLanguage gives
                // "English", CurrentLanguageCode gives "en" and GetTranslation gives null for
                // every term.
                Debug.LogWarning("I2 Localization: no language file at " + path);
                return;
            }
            string[] lines = File.ReadAllLines(path);
            if (lines.Length == 0)
            {
                return;
            }
            string[] header = lines[0].Split('\t');
            for (int i = 1; i < header.Length; i++)
            {
                // A header cell reads "English [en]": language name, then its code in brackets.
                string cell = header[i].Trim();
                int open = cell.LastIndexOf('[');
                int close = cell.LastIndexOf(']');
                bool hasCode = open >= 0 && close > open;
                languageNames.Add(hasCode ? cell.Substring(0, open).Trim() : cell);
                languageCodes.Add(hasCode ? cell.Substring(open + 1, close - open - 1).Trim() : string.Empty);
            }
            for (int l = 1; l < lines.Length; l++)
            {
                if (lines[l].Trim().Length == 0)
                {
                    continue;
                }
                string[] cells = lines[l].Split('\t');
                string[] values = new string[languageNames.Count];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = i + 1 < cells.Length ? cells[i + 1].Replace("\\n", "\n") : string.Empty;
                }
                terms[cells[0].Trim()] = values;
            }
        }

        public static string CurrentLanguage
        {
            get
            {
                Load();
                // Like I2 at start-up: the language chosen in an earlier run, else the device language when it is
                // supported, else the first language.
                int saved = languageNames.IndexOf(PlayerPrefs.GetString(LanguageKey, string.Empty));
                if (saved >= 0)
                {
                    return languageNames[saved];
                }
                string system = Application.systemLanguage.ToString();
                return HasLanguage(system) ? system : (HasLanguage("English") || languageNames.Count == 0 ? "English" : languageNames[0]);
            }
            set
            {
                Load();
                int index = languageNames.FindIndex(n => string.Equals(n, value, StringComparison.OrdinalIgnoreCase));
                if (index >= 0 && CurrentLanguage != languageNames[index])
                {
                    PlayerPrefs.SetString(LanguageKey, languageNames[index]);
                    OnLocalizeEvent?.Invoke();
                }
            }
        }

        public static string CurrentLanguageCode
        {
            get
            {
                int index = languageNames.IndexOf(CurrentLanguage);
                return index >= 0 ? languageCodes[index] : "en";
            }
        }

        public static bool HasLanguage(string Language)
        {
            Load();
            return Language != null && languageNames.Exists(n => string.Equals(n, Language, StringComparison.OrdinalIgnoreCase));
        }

        public static string GetLanguageFromCode(string Code, bool matchIfOnlyCodesDiffer = true)
        {
            Load();
            if (string.IsNullOrEmpty(Code))
            {
                return null;
            }
            int index = languageCodes.FindIndex(c => string.Equals(c, Code, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && matchIfOnlyCodesDiffer)
            {
                // "en-US" and "en" name the same language when only the region part differs.
                string baseCode = Code.Split('-', '_')[0];
                index = languageCodes.FindIndex(c => string.Equals(c.Split('-', '_')[0], baseCode, StringComparison.OrdinalIgnoreCase));
            }
            return index >= 0 ? languageNames[index] : null;
        }

        public static string GetTranslation(string Term, bool FixForRTL = true)
        {
            Load();
            if (Term == null || !terms.TryGetValue(Term, out string[] values))
            {
                return null;
            }
            int index = languageNames.IndexOf(CurrentLanguage);
            string text = index >= 0 ? values[index] : string.Empty;
            if (string.IsNullOrEmpty(text))
            {
                text = Array.Find(values, v => !string.IsNullOrEmpty(v)) ?? string.Empty;
            }
            else if (FixForRTL && IsRTL(CurrentLanguageCode))
            {
                text = ArabicSupport.ArabicFixer.Fix(text);
            }
            return text;
        }

        private static bool IsRTL(string code)
        {
            string c = code.Split('-')[0].ToLowerInvariant();
            return c == "ar" || c == "fa" || c == "he" || c == "ur";
        }
    }
}
