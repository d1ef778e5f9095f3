/*
 * Converts a Unity SystemLanguage value into a short lowercase language code, and gives an empty
 * string for any language it does not map.
 */
using UnityEngine;

public class LanguageUtil
{
    /// <summary>
    /// This is a plain lookup with no state, so the result depends only on the enum value; for
    /// example, SystemLanguage.Japanese yields "ja".
    /// </summary>
    public static string ConvISO639Code(SystemLanguage lang)
    {
        //参考 https://www.sil.org/iso639-3/iso-639-3.tab
        switch (lang)
        {
            case SystemLanguage.Afrikaans: return "af";
            case SystemLanguage.Arabic: return "ar";
            case SystemLanguage.Basque: return "ba";
            case SystemLanguage.Belarusian: return "be";
            case SystemLanguage.Bulgarian: return "bg";
            case SystemLanguage.Catalan: return "ca";
            // Chinese, ChineseSimplified and ChineseTraditional all return "zh", so the result
            // cannot tell the script variants apart; a caller who needs that must check the enum
            // value itself.
            case SystemLanguage.Chinese: return "zh";
            case SystemLanguage.Czech: return "cs";
            case SystemLanguage.Danish: return "da";
            case SystemLanguage.Dutch: return "nl";
            case SystemLanguage.English: return "en";
            case SystemLanguage.Estonian: return "et";
            case SystemLanguage.Faroese: return "fo";
            case SystemLanguage.Finnish: return "fi";
            case SystemLanguage.French: return "fr";
            case SystemLanguage.German: return "de";
            case SystemLanguage.Greek: return "el";
            case SystemLanguage.Hebrew: return "he";
            case SystemLanguage.Hungarian: return "hu";
            case SystemLanguage.Icelandic: return "is";
            case SystemLanguage.Indonesian: return "id";
            case SystemLanguage.Italian: return "it";
            case SystemLanguage.Japanese: return "ja";
            case SystemLanguage.Korean: return "ko";
            case SystemLanguage.Latvian: return "lv";
            case SystemLanguage.Lithuanian: return "lt";
            case SystemLanguage.Norwegian: return "nb";
            case SystemLanguage.Polish: return "pl";
            case SystemLanguage.Portuguese: return "pt";
            case SystemLanguage.Romanian: return "ro";
            case SystemLanguage.Russian: return "ru";
            case SystemLanguage.SerboCroatian: return "sr";
            case SystemLanguage.Slovak: return "sk";
            case SystemLanguage.Slovenian: return "sl";
            case SystemLanguage.Spanish: return "es";
            case SystemLanguage.Swedish: return "sv";
            case SystemLanguage.Thai: return "th";
            case SystemLanguage.Turkish: return "tr";
            case SystemLanguage.Ukrainian: return "uk";
            case SystemLanguage.Vietnamese: return "vi";
            case SystemLanguage.ChineseSimplified: return "zh";
            case SystemLanguage.ChineseTraditional: return "zh";
            // Unknown and every enum value without its own case return an empty string rather than
            // a fallback language, so callers have to test for an empty result before using it as
            // a code.
            case SystemLanguage.Unknown: return string.Empty;
            default: return string.Empty;
        }
    }

}
