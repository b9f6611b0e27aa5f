using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.Launch.Utils
{
    /// <summary>
    /// Reads the client's settings file (Resources/Local/Config/Settings.xml) into LaunchInfo,
    /// Language and Config, and loads the notice board. Every attribute of the Launch and Config
    /// elements sets the field of the same name; Language gives the language version, Languages
    /// the selectable languages and UpdateTexts the texts of the update screen.
    /// </summary>
    public class ConfigUpdater : MonoBehaviour
    {
        public const string SettingsPath = "Local/Config/Settings";
        public const string NoticePath = "Local/Config/Notice";

        /// <summary>
        /// Done by the launch layer before the game's helpers are made. A language the player
        /// chose earlier wins over the one in the file.
        /// </summary>
        public static void LoadLaunchSettings()
        {
            TextAsset asset = Resources.Load<TextAsset>(SettingsPath);
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                LogHelper.LogError("ConfigUpdater: no settings file at ", SettingsPath);
                return;
            }
            XMLNode root = new XMLParser().Parse(asset.text);
            SetFields(typeof(LaunchInfo), root.GetNode("Settings>0>Launch>0"));
            SetFields(typeof(Config), root.GetNode("Settings>0>Config>0"));

            Language.Language.LanguageType language;
            if (Enum.TryParse(root.GetValue("Settings>0>Language>0>@Version"), out language))
            {
                Language.Language.LanguageVersion = language;
            }
            int chosen = PlayerPrefs.GetInt(Language.Language.PrefsKey, 0);
            if (Enum.IsDefined(typeof(Language.Language.LanguageType), chosen) && chosen != (int)Language.Language.LanguageType.CanNotFind)
            {
                Language.Language.LanguageVersion = (Language.Language.LanguageType)chosen;
            }

            Config.LanguageInfo.Clear();
            foreach (XMLNode node in Nodes(root, "Settings>0>Languages>0>Language"))
            {
                int type;
                if (int.TryParse(node.GetValue("@Type"), out type))
                {
                    Config.LanguageInfo[type] = node.GetValue("@Name");
                }
            }
            LaunchInfo.UpdateTexts.Clear();
            foreach (XMLNode node in Nodes(root, "Settings>0>UpdateTexts>0>Text"))
            {
                LaunchInfo.UpdateTexts[node.GetValue("@Key")] = node.GetValue("@Value") ?? string.Empty;
            }
        }

        /// <summary>
        /// The updater's step: loads the notice board, then calls back whether or not it loaded.
        /// </summary>
        public void LoadUpadaterConfigFile(Action callback)
        {
            LoadNoticeFile((file, status, data, varStore) =>
            {
                if (status == WebLoadStatus.WLS_SUCCESS)
                {
                    Config.SetServerNotice(data);
                }
                else
                {
                    LogHelper.LogWarning("ConfigUpdater: notice board not loaded from ", file, " ", status);
                }
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Fetches the notice board from Config.NoticeUrl, or reads the one shipped with the client
        /// when no address is set.
        /// </summary>
        public static void LoadNoticeFile(WebStreamLoader.OnStreamCallBack callback)
        {
            if (!string.IsNullOrEmpty(Config.NoticeUrl))
            {
                WebStreamLoader loader = FindObjectOfType<WebStreamLoader>();
                if (loader == null)
                {
                    loader = new GameObject("WebStreamLoader").AddComponent<WebStreamLoader>();
                }
                loader.ReadStream(Config.NoticeUrl, callback, null);
                return;
            }
            TextAsset asset = Resources.Load<TextAsset>(NoticePath);
            if (callback != null)
            {
                if (asset != null)
                {
                    callback(NoticePath, WebLoadStatus.WLS_SUCCESS, asset.text, null);
                }
                else
                {
                    callback(NoticePath, WebLoadStatus.WLS_ERROR, string.Empty, null);
                }
            }
        }

        private static IEnumerable<XMLNode> Nodes(XMLNode root, string path)
        {
            XMLNodeList list = root.GetNodeList(path);
            if (list != null)
            {
                foreach (XMLNode node in list)
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Sets each public static field of type named by an attribute of node; bools take "1" or
        /// "true". An attribute naming no field is reported.
        /// </summary>
        private static void SetFields(Type type, XMLNode node)
        {
            if (node == null)
            {
                return;
            }
            foreach (System.Collections.DictionaryEntry entry in node)
            {
                string key = (string)entry.Key;
                if (key[0] != '@')
                {
                    continue;
                }
                string value = (string)entry.Value;
                FieldInfo field = type.GetField(key.Substring(1), BindingFlags.Public | BindingFlags.Static);
                if (field == null)
                {
                    LogHelper.LogWarning("ConfigUpdater: ", type.Name, " has no setting ", key.Substring(1));
                    continue;
                }
                if (field.FieldType == typeof(bool))
                {
                    field.SetValue(null, LaunchUtils.BoolParse(value, false));
                }
                else if (field.FieldType == typeof(int))
                {
                    field.SetValue(null, int.Parse(value, CultureInfo.InvariantCulture));
                }
                else if (field.FieldType.IsEnum)
                {
                    field.SetValue(null, Enum.Parse(field.FieldType, value));
                }
                else
                {
                    field.SetValue(null, value);
                }
            }
        }
    }
}
