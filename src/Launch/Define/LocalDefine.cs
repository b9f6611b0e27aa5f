/*
 * Resource paths under Local for UI prefabs, configs and textures, plus LogoPath, which picks the
 * logo texture from the launch mode and the language.
 */
using Civilization.Launch.Language;

namespace Civilization.Launch.Define
{
    public class LocalDefine
    {
        public const string GuidePanel = "Local/Prefabs/UI/GuideUIPanel";
        public const string MessageBox = "Local/Prefabs/UI/MessageBox";
        public const string ExplainPanel = "Local/Prefabs/UI/ExplainPanel";
        public const string Version = "Local/Config/Version";
        public const string Login = "Local/Config/Login";
        /// <summary>
        /// Config and Textures end with a slash because other names are appended to them, as
        /// LogoPath does.
        /// </summary>
        public const string Config = "Local/Config/";
        public const string Textures = "Local/Textures/";
        public const string TouchEffect = "Local/Prefabs/UI/ui_dianji";
        /// <summary>
        /// Without LaunchInfo.bInternet the result is always Logo_Hero3. Otherwise Traditional
        /// Chinese has its own logo, Simplified Chinese and Japan share Logo_China, Arab and
        /// Persian each have one, and every other language gets Logo_English.
        /// </summary>
        public static string LogoPath
        {
            get
            {
                if (LaunchInfo.bInternet)
                {
                    if (Language.Language.LanguageVersion == Language.Language.LanguageType.ChinaZh_Hant)
                    {
                        return Textures + "Logo_ChinaZh_Hant";
                    }
                    else if(Language.Language.LanguageVersion == Language.Language.LanguageType.ChinaZh_Hans || Language.Language.LanguageVersion == Language.Language.LanguageType.Japan)
                    {
                        return Textures + "Logo_China";
                    }
                    else if (Language.Language.LanguageVersion == Language.Language.LanguageType.Arab)
                    {
                        return Textures + "Logo_Arabic";
                    }
                    else if (Language.Language.LanguageVersion == Language.Language.LanguageType.Persian)
                    {
                        return Textures + "Logo_Farsi";
                    }
                    return Textures + "Logo_English";
                }
                return Textures + "Logo_Hero3";
            }
        }
    }
}
