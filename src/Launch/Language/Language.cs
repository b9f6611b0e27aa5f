using UnityEngine;

namespace Civilization.Launch.Language
{
    /// <summary>
    /// The language version of the client. The start sets it from the settings, and a choice the
    /// player made in the settings panel is kept on the device and wins over it.
    /// </summary>
    public class Language
    {
        public enum LanguageType
        {
            CanNotFind = 0,
            ChinaZh_Hans = 1,
            ChinaZh_Hant = 2,
            English = 3,
            Japan = 4,
            Arab = 5,
            Persian = 6,
        }

        public const string PrefsKey = "LanguageType";

        public static LanguageType LanguageVersion = LanguageType.ChinaZh_Hans;

        /// <summary>
        /// Switches to the language of the given number and keeps the choice; false for a number
        /// that is no language or the language already in use.
        /// </summary>
        public static bool SetLanguageType(int type)
        {
            if (!System.Enum.IsDefined(typeof(LanguageType), type) || type == (int)LanguageType.CanNotFind)
            {
                return false;
            }
            if ((int)LanguageVersion == type)
            {
                return false;
            }
            LanguageVersion = (LanguageType)type;
            PlayerPrefs.SetInt(PrefsKey, type);
            PlayerPrefs.Save();
            return true;
        }

        /// <summary>
        /// The name of the language's folder of content packs.
        /// </summary>
        public static string GetDownloadCountryName()
        {
            return LanguageVersion.ToString();
        }

        /// <summary>
        /// The code the translation service takes for a language.
        /// </summary>
        public static string GetTranslateShortName(LanguageType type)
        {
            switch (type)
            {
                case LanguageType.ChinaZh_Hant: return "zh-TW";
                case LanguageType.English: return "en";
                case LanguageType.Japan: return "ja";
                case LanguageType.Arab: return "ar";
                case LanguageType.Persian: return "fa";
                default: return "zh-CN";
            }
        }

        /// <summary>
        /// The two-letter code of a Steam client language name; English for a name not known.
        /// </summary>
        public static string GetSteamWebApiLanguageCode(string steamLanguage)
        {
            switch (steamLanguage)
            {
                case "schinese":
                case "tchinese":
                    return "zh";
                case "japanese": return "ja";
                case "arabic": return "ar";
                default: return "en";
            }
        }
    }
}
