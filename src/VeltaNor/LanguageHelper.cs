/*
 * Turns the device's language and locale into the code that picks the localisation file and fonts.
 * A switch over Application.systemLanguage gives a base code, and PreciseLocale's language and
 * region then override it for Brazilian Portuguese, Spanish outside Spain, and Malay. The checks
 * run in a fixed order, and the first one that holds returns.
 */
using UnityEngine;

namespace VeltaNor
{
    // Data taken from http://www.lingoes.net/en/translator/langcode.htm
    public class LanguageHelper
    {
        /// <summary>
        /// Maps Unity's system language to the upper-case code used for the localisation file name
        /// (lower-cased there) and for font matching. Unlisted languages and Unknown fall back to
        /// "EN". File names must use these exact strings: Hebrew gives "IW", so its file is
        /// veltanor_iw.json.
        /// </summary>
        public static string Get2LetterISOCodeFromSystemLanguage()
        {
            SystemLanguage sysLanguage = Application.systemLanguage;
            string code = "EN";

            // Only the language is known at this point; region variants are chosen after the
            // switch. Several values differ from current ISO 639-1 language codes, for example BY,
            // CZ, IN and SH, so files and font entries must match these strings, not the ISO ones.
            switch (sysLanguage)
            {
                case SystemLanguage.Afrikaans:
                    code = "AF";
                    break;
                case SystemLanguage.Arabic:
                    code = "AR";
                    break;
                case SystemLanguage.Basque:
                    code = "EU";
                    break;
                case SystemLanguage.Belarusian:
                    code = "BY";
                    break;
                case SystemLanguage.Bulgarian:
                    code = "BG";
                    break;
                case SystemLanguage.Catalan:
                    code = "CA";
                    break;
                case SystemLanguage.Chinese:
                    code = "ZH";
                    break;
                // The mixed case does not reach file names or font matching, which both lower-case
                // the code, for example veltanor_zh-hant.json.
                case SystemLanguage.ChineseTraditional:
                    code = "ZH-Hant";
                    break;
                case SystemLanguage.ChineseSimplified:
                    code = "ZH-Hans";
                    break;
                case SystemLanguage.Czech:
                    code = "CZ";
                    break;
                case SystemLanguage.Danish:
                    code = "DA";
                    break;
                case SystemLanguage.Dutch:
                    code = "NL";
                    break;
                case SystemLanguage.English:
                    code = "EN";
                    break;
                case SystemLanguage.Estonian:
                    code = "ET";
                    break;
                case SystemLanguage.Faroese:
                    code = "FO";
                    break;
                case SystemLanguage.Finnish:
                    code = "FI";
                    break;
                case SystemLanguage.French:
                    code = "FR";
                    break;
                case SystemLanguage.German:
                    code = "DE";
                    break;
                case SystemLanguage.Greek:
                    code = "EL";
                    break;
                case SystemLanguage.Hebrew:
                    code = "IW";
                    break;
                case SystemLanguage.Hungarian:
                    code = "HU";
                    break;
                case SystemLanguage.Icelandic:
                    code = "IS";
                    break;
                case SystemLanguage.Indonesian:
                    code = "IN";
                    break;
                case SystemLanguage.Italian:
                    code = "IT";
                    break;
                case SystemLanguage.Japanese:
                    code = "JA";
                    break;
                case SystemLanguage.Korean:
                    code = "KO";
                    break;
                case SystemLanguage.Latvian:
                    code = "LV";
                    break;
                case SystemLanguage.Lithuanian:
                    code = "LT";
                    break;
                case SystemLanguage.Norwegian:
                    code = "NB";
                    break;
                case SystemLanguage.Polish:
                    code = "PL";
                    break;
                case SystemLanguage.Portuguese:
                    code = "PT";
                    break;
                case SystemLanguage.Romanian:
                    code = "RO";
                    break;
                case SystemLanguage.Russian:
                    code = "RU";
                    break;
                case SystemLanguage.SerboCroatian:
                    code = "SH";
                    break;
                case SystemLanguage.Slovak:
                    code = "SK";
                    break;
                case SystemLanguage.Slovenian:
                    code = "SL";
                    break;
                case SystemLanguage.Spanish:
                    code = "ES";
                    break;
                case SystemLanguage.Swedish:
                    code = "SV";
                    break;
                case SystemLanguage.Thai:
                    code = "TH";
                    break;
                case SystemLanguage.Turkish:
                    code = "TR";
                    break;
                case SystemLanguage.Ukrainian:
                    code = "UK";
                    break;
                case SystemLanguage.Unknown:
                    code = "EN";
                    break;
                case SystemLanguage.Vietnamese:
                    code = "VI";
                    break;
            }

            // Logs the base code together with the locale language and region that the checks
            // below compare against.
            Debug.Log("Get2LetterISOCodeFromSystemLanguage()...System Language = " + code + ", PreciseLocale.GetLanguage() = " + PreciseLocale.GetLanguage() + ", PreciseLocale.GetRegion() = " + PreciseLocale.GetRegion());

            // Comparisons are exact and case-sensitive: only the region "BR" turns Portuguese into
            // PT-BR, and Portugal or any other region keeps PT.
            if (code == "PT" && PreciseLocale.GetRegion() == "BR")
                return "PT-BR";

            // Any region other than "ES", including an empty or unrecognised one, gives ES-419, so
            // only Spain keeps plain ES. This check runs before the Malay one, so Spanish with
            // region MY still gives ES-419.
            if (code == "ES" && PreciseLocale.GetRegion() != "ES")
                return "ES-419"; // Latin America

            // This check ignores the system language: an English or Portuguese device with region
            // MY, or any device whose locale language is "ms", returns MS. The switch has no Malay
            // case.
            if (PreciseLocale.GetLanguage() == "ms" || PreciseLocale.GetRegion() == "MY")
            {
                return "MS"; // Malay
            }

            // Every other case returns the switch's base code unchanged; for example, German in
            // region AT gives DE.
            return code;
        }
    }
}
