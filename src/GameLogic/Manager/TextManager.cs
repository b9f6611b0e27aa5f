/*
 * Loads localized text tables and a filter word list from language assets, and turns string keys
 * into display text. Init queues eight load methods on a ConfigLoader. Each load method starts an
 * async load and passes its completion callback in a VarStore. The matching load callback parses
 * the asset into its table, unloads the asset and calls that completion callback. Tables are keyed
 * by the hash of the key string, and most lookups return the key itself when nothing matches.
 * ConvertDesc replaces three-number brace placeholders with prop values taken from city prop pack
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.LoadUtils;
using System.Text.RegularExpressions;
using Match = System.Text.RegularExpressions.Match;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;

namespace Civilization.GameLogic.Manager
{
    public class TextManager
    {
        #region Local static Members

        /// <summary>
        /// Set only by GameConfigLoadCallBack. GetGameConfigString and ClearAllData use it
        /// directly, so the game config must finish loading before either is called.
        /// </summary>
        private GameConfigSerializer mGameConfigSerializer;
        #endregion

        #region Local Members

        /// <summary>
        /// Every table is keyed by string.GetHashCode() of the key text, not by the text itself.
        /// Two keys with the same hash count as one key, and ReadString drops the later one as a
        /// duplicate.
        /// </summary>
        private Dictionary<int, string> mNameStringDict = new Dictionary<int, string>();    //名字
        private Dictionary<int, string> mRegionStringDict = new Dictionary<int, string>(); //领地名字
        private Dictionary<int, string> mUIStringDict = new Dictionary<int, string>();  //界面
        private Dictionary<int, string> mSystemStringDict = new Dictionary<int, string>(); //系统信息
        private Dictionary<int, string> mItemNameStringDict = new Dictionary<int, string>(); //物品名称
        private Dictionary<int, string> mDialogStringDict = new Dictionary<int, string>(); //剧情
        // 任务 稿件
        private Dictionary<int, string> TaskStringDict = new Dictionary<int, string>();
        //Buff表
        private Dictionary<int, string> mBuffStringDict = new Dictionary<int, string>();  //Buff
        private List<string> mFilterWords = new List<string>();
        /// <summary>
        /// Table files are split into lines only on CRLF. A file that uses bare LF ends up as a
        /// single line.
        /// </summary>
        string[] line = { "\r\n" };
        string[] equals = { "=" };
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// 构造函数
        /// </summary>
        public TextManager()
        {

        }

        #endregion

        #region 依赖IIoc的服务
        /// <summary>
        /// Queues each table's load method on the loader. Each method receives a completion
        /// callback and calls it once its asset has been handled.
        /// </summary>
        public void Init(ConfigLoader config)
        {

            config.AddCall(new ConfigLoader.OnLoadConfigAction(this.SystemStringConfigCall));
            config.AddCall(new ConfigLoader.OnLoadConfigAction(this.UIStringConfigCall));
            config.AddCall(new ConfigLoader.OnLoadConfigAction(this.GameConfigCall));
            config.AddCall(new ConfigLoader.OnLoadConfigAction(this.NameStringConfigCall));
            config.AddCall(new ConfigLoader.OnLoadConfigAction(this.BuffStringConfigCall));
            config.AddCall(new ConfigLoader.OnLoadConfigAction(this.TaskStringConfigCall));
            config.AddCall(new ConfigLoader.OnLoadConfigAction(this.RegionStringConfigCall));
            config.AddCall(new ConfigLoader.OnLoadConfigAction(this.FilterConfigCall));
        }
        #endregion

        #region Load Metod

        /// <summary>
        /// Every text load method follows the same pattern. The completion callback goes into a
        /// fresh VarStore, and the load callback reads it back from delegate slot 0. The asset path
        /// is LanguagePath plus the table's file name.
        /// </summary>
        private void TaskStringConfigCall(OnActionCallback call)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddDelegate(call);
            Helper.Asset.LoadAssetAsync(ResourceDefine.LanguagePath + "TaskString", TaskStringConfigLoadCallBack, varStore);
        }

        private void NameStringConfigCall(OnActionCallback call)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddDelegate(call);
            Helper.Asset.LoadAssetAsync(ResourceDefine.LanguagePath + "NameString", NameStringConfigLoadCallBack, varStore);
        }

        private void BuffStringConfigCall(OnActionCallback call)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddDelegate(call);
            Helper.Asset.LoadAssetAsync(ResourceDefine.LanguagePath + "BuffString", BuffStringConfigLoadCallBack, varStore);
        }

        private void UIStringConfigCall(OnActionCallback call)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddDelegate(call);
            Helper.Asset.LoadAssetAsync(ResourceDefine.LanguagePath + "UiString", UIStringConfigLoadCallBack, varStore);
        }

        private void RegionStringConfigCall(OnActionCallback call)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddDelegate(call);
            Helper.Asset.LoadAssetAsync(ResourceDefine.LanguagePath + "RegionString", RegionStringConfigLoadCallBack, varStore);
        }

        private void SystemStringConfigCall(OnActionCallback call)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddDelegate(call);
            Helper.Asset.LoadAssetAsync(ResourceDefine.LanguagePath + "SystemString", SystemConfigLoadCallBack, varStore);
        }

        private void PropStringConfigCall(OnActionCallback call)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddDelegate(new OnActionCallback(call));
            Helper.Asset.LoadAssetAsync(ResourceDefine.LanguagePath + "ItemNameString", PropStringConfigLoadCallBack, varStore);
        }

        private void DialogueConfigCall(OnActionCallback call)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddDelegate(call);
            Helper.Asset.LoadAssetAsync(ResourceDefine.LanguagePath + "DialogString", DialogueConfigLoadCallBack, varStore);
        }

        private void GameConfigCall(OnActionCallback call)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddDelegate(call);
            // The game config comes through the serializer service instead of a text asset, so its
            // callback has a different signature.
            API.Serial.GetSerializerAsync<GameConfigSerializer>(GameConfigLoadCallBack, varStore);
        }

        #endregion

        #region LoadCallBack
        //名字text配置读取回调
        private void NameStringConfigLoadCallBack(Object oAsset, string strSerializerName, VarStore varStore)
        {
            // The table is cleared before parsing, so a reload replaces the earlier contents
            // instead of merging with them.
            mNameStringDict.Clear();

            OnActionCallback actionCall = varStore.GetDelegate(0) as OnActionCallback;
            //Read Text From TextAsset
            TextAsset lColorfulTextAsset = oAsset as TextAsset;
            if (lColorfulTextAsset != null)
            {
                ReadString(lColorfulTextAsset.text, ref mNameStringDict);
                // The asset is unloaded only after its text has been copied into the dictionary.
                Helper.Asset.UnLoadAsset(lColorfulTextAsset);
            }
            else
            {
                LogHelper.LogWarning("Config error , not found NameString!");
            }

            // The completion callback runs whether or not the asset was found. When the asset is
            // missing, the table is left empty.
            if (actionCall != null)
            {
                actionCall();
            }
        }

        //任务稿件text配置读取回调
        private void TaskStringConfigLoadCallBack(Object oAsset, string strSerializerName, VarStore varStore)
        {
            TaskStringDict.Clear();

            OnActionCallback actionCall = varStore.GetDelegate(0) as OnActionCallback;
            //Read Text From TextAsset
            TextAsset lColorfulTextAsset = oAsset as TextAsset;
            if (lColorfulTextAsset != null)
            {
                ReadString(lColorfulTextAsset.text, ref TaskStringDict);
                Helper.Asset.UnLoadAsset(lColorfulTextAsset);
            }
            else
            {
                LogHelper.LogWarning("Config error , not found TaskString!");
            }

            if (actionCall != null)
            {
                actionCall();
            }
        }

        //sp领地名字text配置读取回调
        private void RegionStringConfigLoadCallBack(Object oAsset, string strSerializerName, VarStore varStore)
        {
            mRegionStringDict.Clear();

            OnActionCallback actionCall = varStore.GetDelegate(0) as OnActionCallback;
            //Read Text From TextAsset
            TextAsset lColorfulTextAsset = oAsset as TextAsset;
            if (lColorfulTextAsset != null)
            {
                ReadString(lColorfulTextAsset.text, ref mRegionStringDict);
                Helper.Asset.UnLoadAsset(lColorfulTextAsset);
            }
            else
            {
                LogHelper.LogWarning("Config error , not found RegionString!");
            }

            if (actionCall != null)
            {
                actionCall();
            }
        }

        //Buff 名字text配置读取回调
        private void BuffStringConfigLoadCallBack(Object oAsset, string strSerializerName, VarStore varStore)
        {
            mBuffStringDict.Clear();

            OnActionCallback actionCall = varStore.GetDelegate(0) as OnActionCallback;
            //Read Text From TextAsset
            TextAsset lColorfulTextAsset = oAsset as TextAsset;
            if (lColorfulTextAsset != null)
            {
                ReadString(lColorfulTextAsset.text, ref mBuffStringDict);
                Helper.Asset.UnLoadAsset(lColorfulTextAsset);
            }
            else
            {
                LogHelper.LogWarning("Config error , not found UiString!");
            }

            if (actionCall != null)
            {
                actionCall();
            }
        }

        //游戏界面text配置读取回调
        private void UIStringConfigLoadCallBack(Object oAsset, string strSerializerName, VarStore varStore)
        {
            mUIStringDict.Clear();

            OnActionCallback actionCall = varStore.GetDelegate(0) as OnActionCallback;
            //Read Text From TextAsset
            TextAsset lColorfulTextAsset = oAsset as TextAsset;
            if (lColorfulTextAsset != null)
            {
                ReadString(lColorfulTextAsset.text, ref mUIStringDict);
                Helper.Asset.UnLoadAsset(lColorfulTextAsset);
            }
            else
            {
                LogHelper.LogWarning("Config error , not found UiString!");
            }

            if (actionCall != null)
            {
                actionCall();
            }
        }

        //系统text文件加载回调
        private void SystemConfigLoadCallBack(Object oAsset, string strSerializerName, VarStore varStore)
        {
            mSystemStringDict.Clear();

            OnActionCallback actionCall = varStore.GetDelegate(0) as OnActionCallback;
            //Read Text From TextAsset
            TextAsset lColorfulTextAsset = oAsset as TextAsset;
            if (lColorfulTextAsset != null)
            {
                ReadString(lColorfulTextAsset.text, ref mSystemStringDict);
                Helper.Asset.UnLoadAsset(lColorfulTextAsset);
            }
            else
            {
                LogHelper.LogWarning("Config error , not found SystemString!");
            }

            if (actionCall != null)
            {
                actionCall();
            }
        }

        //物品text文件加载回调
        private void PropStringConfigLoadCallBack(Object oAsset, string strSerializerName, VarStore varStore)
        {
            mItemNameStringDict.Clear();

            OnActionCallback actionCall = varStore.GetDelegate(0) as OnActionCallback;
            //Read Text From TextAsset
            TextAsset lColorfulTextAsset = oAsset as TextAsset;
            if (lColorfulTextAsset != null)
            {
                ReadString(lColorfulTextAsset.text, ref mItemNameStringDict);
                Helper.Asset.UnLoadAsset(lColorfulTextAsset);
            }
            else
            {
                LogHelper.LogWarning("Config error , not found PropString!");
            }

            if (actionCall != null)
            {
                actionCall();
            }
        }

        //剧情text文件加载回调
        private void DialogueConfigLoadCallBack(Object oAsset, string strSerializerName, VarStore varStore)
        {
            mDialogStringDict.Clear();

            OnActionCallback actionCall = varStore.GetDelegate(0) as OnActionCallback;
            //Read Text From TextAsset
            TextAsset lColorfulTextAsset = oAsset as TextAsset;
            if (lColorfulTextAsset != null)
            {
                ReadString(lColorfulTextAsset.text, ref mDialogStringDict);
                Helper.Asset.UnLoadAsset(lColorfulTextAsset);
            }
            else
            {
                LogHelper.LogWarning("Config error , not found DialogString!");
            }

            if (actionCall != null)
            {
                actionCall();
            }
        }

        //游戏配置信息读取
        private void GameConfigLoadCallBack(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            OnActionCallback call = varStore.GetDelegate(0) as OnActionCallback;
            GameConfigSerializer gameConfigSerializer = serializer as GameConfigSerializer;
            // If the result is not a GameConfigSerializer, any previously loaded serializer is
            // kept.
            if (gameConfigSerializer != null)
            {
                mGameConfigSerializer = gameConfigSerializer;
            }
            if (call != null)
            {
                call();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 读取表信息
        /// </summary>
        public void ReadString(string strText, ref Dictionary<int, string> DictMap)
        {
            // Parses "key=value" lines into the dictionary. Only the first "=" separates key from
            // value, so "Title=a=b" stores "a=b" under the hash of "Title". Lines without a "=",
            // or with an empty key or empty value such as "=x" or "k=", are skipped. Keys and
            // values are not trimmed.
            if (string.IsNullOrEmpty(strText))
            {
                return;
            }
            //按行读取
            string[] Text = strText.Split(line, System.StringSplitOptions.RemoveEmptyEntries);

            //按=读取key、value
            string[] strArray = null;
            for (int i = 0; i < Text.Length; i++)
            {
                strArray = Text[i].Split(equals, 2, System.StringSplitOptions.RemoveEmptyEntries);//此处必须是2 万一填写表的时候有=
                if (strArray.Length == 2)
                {
                    // The first entry for a key wins. This check also covers entries already in
                    // the dictionary from earlier calls, so later duplicates are logged and
                    // ignored.
                    if (DictMap.ContainsKey(strArray[0].GetHashCode()))
                    {
                        LogHelper.Log("the key is echo in local file!!! please check the key = ", strArray[0]);
                        continue;
                    }
                    // The marker "[n]" in the table file becomes a real newline when the file is
                    // loaded.
                    strArray[1] = strArray[1].Replace("[n]", "\n");
                    DictMap[strArray[0].GetHashCode()] = strArray[1];
                }
            }

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// 得到人名信息
        /// </summary>
        public string GetNameString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            // Each '#'-separated part is looked up on its own and the results are joined, but a
            // missing part keeps its raw text. With "A" mapped to "Lord" and "B" missing, "A#B"
            // gives "LordB". The shared GetString would instead drop "B" and return just "Lord".
            if (key.Contains("#"))
            {
                string[] keys = key.Split('#');
                if (keys != null && keys.Length > 0)
                {
                    string result = string.Empty;
                    for (int i = 0; i < keys.Length; i++)
                    {
                        result = API.StringHelper.StringBuilder(result, GetString(ref mNameStringDict, keys[i]));
                    }
                    return result;
                }
            }

            return GetString(ref mNameStringDict, key);
        }

        /// <summary>
        /// 得到领地信息
        /// </summary>
        public string GetRegionString(string key)
        {
            return GetString(ref mRegionStringDict, key);
        }

        /// <summary>
        /// 得到领地超区名称信息
        /// </summary>
        public string GetRegionName(int RegionID)
        {
            // Integer division maps a region ID to its super-region. For example 12345 gives 12,
            // and the key is built from "SuperRegion" and 12.
            int superRegionID = RegionID / 1000;
            string strRegionKey = API.StringHelper.StringBuilder("SuperRegion", superRegionID);

            return GetString(ref mRegionStringDict, strRegionKey);
        }

        /// <summary>
        /// 得到领地超区名称信息
        /// </summary>
        public string GetRegionNameByID(int RegionID)
        {
            // Unlike GetRegionName, the ID is used as the super-region number directly, with no
            // division.
            string strRegionKey = API.StringHelper.StringBuilder("SuperRegion", RegionID);

            return GetString(ref mRegionStringDict, strRegionKey);
        }

        /// <summary>
        /// 得到界面信息
        /// </summary>
        public string GetUIString(string key, params object[] args)
        {
            return GetString(ref mUIStringDict, key, args);
        }

        /// <summary>
        /// 得到界面信息
        /// </summary>
        public string GetUIString(string key)
        {
            return GetString(ref mUIStringDict, key);
        }

        /// <summary>
        /// 得到Buff表信息
        /// </summary>
        public string GetBuffString(string key)
        {
            return GetString(ref mBuffStringDict, key);
        }

        /// <summary>
        /// 得到Buff表信息
        /// </summary>
        public string GetBuffString(string key, params object[] args)
        {

            return GetString(ref mBuffStringDict, key, args);
        }

        /// <summary>
        /// 获取任务稿件信息
        /// </summary>
        /// <param name="key">Key.</param>
        public string GetTaskString(string key, params object[] args)
        {
            return GetString(ref TaskStringDict, key, args);
        }

        /// <summary>
        /// 得到通用信息，在所有text中查找key
        /// </summary>
        public string GetStringPlus(string key)
        {
            // Searches several tables in a fixed order and returns the first match without
            // formatting; see GetString(string).
            return GetString(key);
        }


        public string GetStringPlus(string key, params object[] args)
        {
            // The formatted form only searches the system table and then the UI table.
            return GetString(key, args);
        }

        /// <summary>
        /// 获取任务稿件信息
        /// </summary>
        /// <param name="key">Key.</param>
        public string GetTaskString(string key)
        {
            return GetString(ref TaskStringDict, key);
        }

        /// <summary>
        /// 得到系统信息格式化
        /// </summary>
        public string GetSysString(string key, params object[] args)
        {
            return GetString(ref mSystemStringDict, key, args);
        }

        /// <summary>
        /// 得到系统信息
        /// </summary>
        public string GetSysString(string key)
        {
            return GetString(ref mSystemStringDict, key);
        }

        /// <summary>
        /// Splits the key on '#', ignoring empty parts. Each found part is passed through
        /// ConvertDesc and appended. Missing parts are dropped, and if nothing is found the
        /// original key is returned. With "a" mapped to "X" and "b" missing, "a#b" gives "X"; with
        /// neither found it gives "a#b".
        /// </summary>
        private string GetString(ref Dictionary<int, string> dictionary, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }

            string result = string.Empty;
            string desc = string.Empty;
            string[] keys = API.StringHelper.Split(key, '#', System.StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < keys.Length; i++)
            {
                if (dictionary.TryGetValue(keys[i].GetHashCode(), out desc))
                {
                    desc = ConvertDesc(desc);
                    result = API.StringHelper.StringBuilder(result, desc);
                }
            }
            if (string.IsNullOrEmpty(result))
            {
                return key;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Looks up the whole key without splitting on '#'. A key that is not found is returned as
        /// is, and its args are ignored.
        /// </summary>
        private string GetString(ref Dictionary<int, string> dictionary, string key, params object[] args)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }

            string desc;
            if (dictionary.TryGetValue(key.GetHashCode(), out desc))
            {
                // With no args the stored text is returned as is, without ConvertDesc.
                if (args == null || args.Length == 0)
                {
                    return desc;
                }

                // When the text contains "{i:>", argument i is replaced by its own lookup across
                // the tables. The replacement is written back into the caller's args array.
                for (int i = 0; i < args.Length; i++)
                {
                    if (desc.Contains(API.StringHelper.StringBuilder("{" + i + ":>")))
                    {
                        args[i] = GetString(args[i] + string.Empty);
                    }
                }
                desc = ConvertDesc(desc);
                try
                {
                    // A format error, such as a placeholder index beyond args.Length, is logged
                    // and gives an empty string instead of throwing.
                    return string.Format(desc, args);
                }
                catch (System.Exception e)
                {
                    LogHelper.LogError(key, "-->", args.Length, "--->", e.ToString());
                    return string.Empty;
                }

            }
            return key;
        }
        public string ConvertDesc(string content)
        {
            // Matches placeholders made of three comma-separated integers, such as "{12,2,0}".
            // Single-index format placeholders like "{0}" do not match and are left for
            // string.Format.
            Regex expression = new Regex(@"\{(\d+),(\d+),(\d+)\}");
            string strResult = expression.Replace(content, CapText);

            return strResult;
        }

        public string CapText(Match m)
        {
            string result = string.Empty;
            // For this pattern Groups.Count is 4, with group 0 being the whole match. The first
            // number is a pack ID and the second a 1-based index into that pack's PropList; the
            // third is not read. So "{12,2,0}" becomes PropVaule of PropList[1] in pack 12.
            if (3 < m.Groups.Count)
            {
                int cityPackID = API.StringHelper.IntParse(m.Groups[1].Value, 0);
                int cityindex = API.StringHelper.IntParse(m.Groups[2].Value, 0);

                DCityPropPackInfo dCityPropPackInfo = DSerMgr.Ins.GetCityPropPackInfo(cityPackID);

                // An index of 0 or one past the list end leaves result empty, so the placeholder
                // is replaced by an empty string.
                if (0 < cityindex && cityindex <= dCityPropPackInfo.PropList.Count)
                {
                    PropInfo propInfo = dCityPropPackInfo.PropList[cityindex - 1];
                    if (propInfo != null)
                    {
                        result = propInfo.PropVaule.ToString();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks seven tables in this order: name, UI, system, item name, region, task, buff. The
        /// first hit is returned raw, with no '#' splitting and no ConvertDesc. If nothing matches,
        /// the key itself is returned.
        /// </summary>
        private string GetString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            string desc;
            if (mNameStringDict.TryGetValue(key.GetHashCode(), out desc))
            {
                return desc;
            }
            if (mUIStringDict.TryGetValue(key.GetHashCode(), out desc))
            {
                return desc;
            }
            if (mSystemStringDict.TryGetValue(key.GetHashCode(), out desc))
            {
                return desc;
            }
            if (mItemNameStringDict.TryGetValue(key.GetHashCode(), out desc))
            {
                return desc;
            }
            if (mRegionStringDict.TryGetValue(key.GetHashCode(), out desc))
            {
                return desc;
            }
            if (TaskStringDict.TryGetValue(key.GetHashCode(), out desc))
            {
                return desc;
            }
            if (mBuffStringDict.TryGetValue(key.GetHashCode(), out desc))
            {
                return desc;
            }
            return key;
        }

        private string GetString(string key, params object[] args)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            string desc;

            // A key found in the system table is formatted by GetSysString, which looks it up
            // again. The UI table is tried next, and if neither has the key it is returned
            // unformatted.
            if (mSystemStringDict.TryGetValue(key.GetHashCode(), out desc))//系统信息配置表
            {
                return GetSysString(key, args);
            }

            if (mUIStringDict.TryGetValue(key.GetHashCode(), out desc))//UI配置表
            {
                return GetUIString(key, args);
            }
            return key;
        }

        public string GetGameConfigString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            // Throws if the game config never loaded, because mGameConfigSerializer is still null.
            return mGameConfigSerializer.GetGameConfigById(key);
        }

        /// <summary>
        /// Empties the listed tables and the filter list, then destroys the serializer while
        /// keeping the reference to it.
        /// </summary>
        public void ClearAllData()
        {
            mNameStringDict.Clear();
            mBuffStringDict.Clear();
            mUIStringDict.Clear();
            mSystemStringDict.Clear();
            mItemNameStringDict.Clear();
            mDialogStringDict.Clear();
            mFilterWords.Clear();
            mGameConfigSerializer.Destroy();
        }
        #endregion

        #region propertice
        public List<string> FilterList
        {
            // Returns the live list, not a copy, so holders see it cleared and refilled when the
            // filter file reloads.
            get { return mFilterWords; }
        }
        #endregion

        #region 屏蔽词加载

        private void FilterConfigCall(OnActionCallback call)
        {
            // The filter file path depends on LaunchInfo.bInternet: FilterEuropePath when set,
            // FilterAsiaPath otherwise.
            if (LaunchInfo.bInternet)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddDelegate(call);
                Helper.Asset.LoadAssetAsync(ResourceDefine.FilterEuropePath, FilterConfigLoadCallBack, varStore);
            }
            else
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddDelegate(call);
                Helper.Asset.LoadAssetAsync(ResourceDefine.FilterAsiaPath, FilterConfigLoadCallBack, varStore);
            }
        }
        // 屏蔽词加载回调
        private void FilterConfigLoadCallBack(Object oAsset, string strSerializerName, VarStore varStore)
        {
            mFilterWords.Clear();
            OnActionCallback actionCall = varStore.GetDelegate(0) as OnActionCallback;
            //Read Text From TextAsset
            TextAsset lColorfulTextAsset = oAsset as TextAsset;
            if (lColorfulTextAsset != null)
            {
                ReadStringToList(lColorfulTextAsset.text, ref mFilterWords);
                Helper.Asset.UnLoadAsset(lColorfulTextAsset);
            }
            else
            {
                LogHelper.LogWarning("Config error , not found Filter!");
            }

            if (actionCall != null)
            {
                actionCall();
            }
        }

        /// <summary>
        /// Appends each non-empty CRLF-separated line as a word, untrimmed and with duplicates
        /// kept. It does not clear the list, so FilterConfigLoadCallBack clears it first.
        /// </summary>
        public void ReadStringToList(string strText, ref List<string> strList)
        {
            if (string.IsNullOrEmpty(strText))
            {
                return;
            }
            //按行读取
            string[] strValue = strText.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < strValue.Length; i++)
            {
                strList.Add(strValue[i]);
            }
            return;
        }


        #endregion
    }
}
