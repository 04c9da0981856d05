// Replacement for the PreciseLocale plug-in: device language and region from the current .NET culture.
using System.Globalization;

public static class PreciseLocale
{
    public static string GetLanguage()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The invariant culture (no locale set) reads as English.
        return string.IsNullOrEmpty(culture.Name) ? "en" : culture.TwoLetterISOLanguageName;
    }

    public static string GetRegion()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        if (string.IsNullOrEmpty(culture.Name))
        {
            return "US";
        }
        try
        {
            return new RegionInfo(culture.Name).TwoLetterISORegionName;
        }
        catch (System.ArgumentException)
        {
            return string.Empty;
        }
    }
}
