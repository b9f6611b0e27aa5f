/*
 * Provides the game client's UI helpers: rich-text emoji and link markup, localized names and
 * image paths taken from config serializers, and Unity hierarchy lookups. It also loads sprites,
 * textures and models, computes march times with terrain and climate speed changes, formats
 * durations and dates, captures screenshots and opens building dialogs. Asynchronous loads pack
 * their arguments into a VarStore, and the matching completion method reads them back in the same
 * order, so the packing side and the reading side must change together. Texture loads check
 * API.GlobalPool first and register the textures they obtain there. The instance holds little
 * state: the screenshot flag lets only one capture run at a time, and Grid_Len and MONTH_DAYS feed
 * the march-time and date code.
 */
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

using UnityEngine.UI.Extends;
using UnityEngine.UI;
using System.Security;

using Object = UnityEngine.Object;

namespace Civilization.GameLogic.Tools
{
    /// <summary>
    /// Apart from isCanShot, Grid_Len and MONTH_DAYS, every method reads game state through API,
    /// DSerMgr, Helper or WorldMapManager at call time. The same inputs can therefore give
    /// different results as that global state changes.
    /// </summary>
    public class UIUtilTools
    {
        /// <summary>
        /// These values are compared with RoleHeadInfo.HeadType. GetHeadIcons keeps heads of type
        /// HeadTypeSys. GetHeroIcons keeps heads of type HeadTypeHero, and SetPortrait sends
        /// HeadTypeHero heads through the per-icon atlas lookup.
        /// </summary>
        public const int HeadTypeSys = 0;
        public const int HeadTypeHero = 4;
        public const int HeadTypeGuide = 2;

        /// <summary>
        /// Scales each path segment's grid distance before it is divided by the terrain-adjusted
        /// speed in the GetMarchTimeBySpeedAndPaths overloads. For example, a segment of length 5
        /// at an adjusted speed of 304 takes 5 * 304 / 304 = 5.
        /// </summary>
        private int Grid_Len = 304;

        /// <summary>
        /// Shared between ScreenShot and the IEScreenShot coroutine. While it is false, further
        /// ScreenShot calls return at once, without capturing and without invoking their callback.
        /// </summary>
        private bool isCanShot = true;

        /// <summary>
        /// Holds the cumulative day count before each month of a common year: index 0 is 0 and
        /// index 12 is 365. For March, date_from_tm reads MONTH_DAYS[2] = 59 as the days before the
        /// month and MONTH_DAYS[3] - MONTH_DAYS[2] = 31 as the month length.
        /// </summary>
        private static int[] MONTH_DAYS = new int[] { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334, 365 };

        /// <summary>
        /// IEScreenShot invokes this with the full path of the written JPG and the same args array
        /// that was passed to ScreenShot.
        /// </summary>
        public delegate void OnScreenShotCallBack(string url, params object[] args);

        #region 格式化文本(b u color)
        /// <summary>
        /// Wraps str in an anchor tag with an unquoted href. For example, Url("x", "Go") yields
        /// "&lt;a href=x&gt;Go&lt;/a&gt;".
        /// </summary>
        public string Url(string url, string str)
        {
            return API.StringHelper.StringBuilder("<a href=", url, ">", str, "</a>");
        }
        #endregion

        #region 解析emoji
        /// <summary>
        /// Builds the quad tag that GetEmojiText substitutes for a bracketed emoji name, and whose
        /// "&lt;quad name=" prefix GetUnEmojiText strips.
        /// </summary>
        public string EmojiStr(string title, int size, float wide)
        {
            return API.StringHelper.StringBuilder("<quad name=", title, " size=",size, " width=", wide , " />");
        }

        /// <summary>
        /// Turns every "[name]" token into a quad tag with size 30 and width 1. Null or empty input
        /// returns an empty string.
        /// </summary>
        public string GetEmojiText(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }
            // The lazy pattern needs at least one character between the brackets, so "[]" stays as
            // text. Each match stops at the first closing bracket: "[[a]" matches as a whole and
            // yields the name "[a".
            MatchCollection mc = Regex.Matches(content, @"\[.+?\]");//表情符号
            if (mc.Count > 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {
                    string result = mc[i].ToString();
                    string match = result.Substring(1, result.Length - 2);
                    // String.Replace swaps every occurrence of the token at once. A repeated token
                    // such as "[smile]...[smile]" is therefore fully converted on its first match,
                    // and the later identical match finds nothing left to replace.
                    content = content.Replace(result,EmojiStr(match, 30 , 1));
                }
            }
            return content;
        }

        /// <summary>
        /// Strips every "&lt;sprite=...&gt;" tag and then every "&lt;quad name=...&gt;" tag. Each
        /// removal cuts from the tag start through the next '&gt;'. Content must not be null,
        /// because Contains is called on it directly.
        /// </summary>
        public string GetUnEmojiText(string content)
        {
            while (content.Contains("<sprite="))
            {
                int startIndex = content.IndexOf("<sprite="); //起始位置
                int endIndex = content.IndexOf(">", startIndex); //结束
                // Without a closing '>' the tag is never removed, and the while condition would
                // stay true forever, so the loop exits instead.
                if (startIndex < 0 || endIndex < 0 || startIndex > endIndex)
                {
                    break;
                }
                content = content.Remove(startIndex, endIndex - startIndex + 1); //清理表情字段
            }
            while (content.Contains("<quad name="))
            {
                int startIndex = content.IndexOf("<quad name="); //起始位置
                int endIndex = content.IndexOf(">", startIndex); //结束
                if (startIndex < 0 || endIndex < 0 || startIndex > endIndex)
                {
                    break;
                }
                content = content.Remove(startIndex, endIndex - startIndex + 1); //清理表情字段
            }
            return content;
        }
        #endregion

        /// <summary>
        /// Checks the branch-city marker first, then the extra-city marker, and replaces only the
        /// first one that is found with its localized name. A name that contains neither marker is
        /// returned unchanged.
        /// </summary>
        public string GetCityName(string name)
        {
            if (name.Contains(CityInfoService.strBRANCH_CITY))
            {
                return name.Replace(CityInfoService.strBRANCH_CITY, API.Text.GetNameString(CityInfoService.strBRANCH_CITY));
            }
            if (name.Contains(CityInfoService.strEXTRA_CITY))
            {
                return name.Replace(CityInfoService.strEXTRA_CITY, API.Text.GetNameString(CityInfoService.strEXTRA_CITY));
            }
            return name;
        }

        #region 开局战场条件限定
        //出生州范围
        public bool bStateOfBirth(int x, int y)
        {
            // Looks up the area under the world cell (x, y) and tests whether its parent province
            // lies in the player's birth super-region. The result is false, with an error logged,
            // when the map manager or the area is missing.
            if (null == WorldMapManager.Instance)
            {
                LogHelper.LogError("WorldMapManager.Instance is null");
                return false;
            }
            Area area = WorldMapManager.Instance.GetArea(x,y);
            if (null == area)
            {
                LogHelper.LogError("Area is null at x = " + x + ",y = " + y);
                return false;
            }
            return GetProvinceByBorn(area.parent);
        }

        public bool GetProvinceByBorn(int province)
        {
            // The super-region is the province id divided by 1000 with integer division. For
            // example, province 12034 gives 12, which matches only when BornSuperRegion is 12.
            int borSuper = API.Role.BornSuperRegion;
            int iProvince = province / 1000;
            if (iProvince == borSuper)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否我所在的远古城邦
        /// </summary>
        /// <param name="province"></param>
        /// <returns></returns>
        public bool GetAncientProvince(int province)
        {
            // Unlike GetProvinceByBorn, this compares the config's RegionID with the province id
            // directly, with no division. A missing serializer or missing entry gives false.
            AncientCountrySerializer xmlAncientCountry = API.Serial.GetXmlSerializer<AncientCountrySerializer>();
            if (null != xmlAncientCountry)
            {
                AncientCountryInfo info = xmlAncientCountry.GetAncientCountryInfo((int)API.Role.AncientType);
                if (info != null)
                {
                    if (info.RegionID == province)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //遗迹争夺战范围
        public bool bRuinsBattle(int x, int y)
        {
            // Tests whether the area at (x, y) has a parent region listed for the current
            // world-trend era. Missing services, configs or era entries all give false; only a
            // missing map manager or area logs a warning.
            if (null == WorldMapManager.Instance)
            {
                LogHelper.LogWarning("WorldMapManager is null at x = " + x + ",y = " + y);
                return false;
            }
            Area area = WorldMapManager.Instance.GetArea(x, y);
            if (area == null)
            {
                LogHelper.LogWarning("Area is null at x = " + x + ",y = " + y);
                return false;
            }
            WorldTrendDataService worldTrendDataSvr = API.DataService.Get<WorldTrendDataService>();
            if (null != worldTrendDataSvr)
            {
                int curAgeId = (int)worldTrendDataSvr.CurAgeId;
                DEraRegionSer xmlDEraRegion = API.Serial.GetXmlSerializer<DEraRegionSer>();
                if (null != xmlDEraRegion)
                {
                    DEraRegionInfo dateraRegionInfo = xmlDEraRegion.GetEraRegionInfoByEra(curAgeId);
                    if (null != dateraRegionInfo)
                    {
                        // DEraRegionInfo.Region 格式："252,251,253,249,250,254,255"
                        string[] regionStrs = API.StringHelper.Split(dateraRegionInfo.Region, ',', StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < regionStrs.Length; i++)
                        {
                            // Each comma-separated id is parsed and truncated to ushort before it
                            // is compared with area.parent. For example, "252,251" gives 252 and
                            // then 251, and the loop returns on the first match.
                            ushort regin = (ushort)API.StringHelper.IntParse(regionStrs[i]);
                            if (area.parent == regin)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        #endregion
        //游戏建筑类型名字本地化

        public string GetBuildName(CityType cityType)
        {
            // Maps a city type to a localized building label. Types that no case or range covers
            // return an empty string.
            string buildName = string.Empty;
            switch (cityType)
            {
                case CityType.CONF_CITY_TYPE_C_0://玩家基地
                case CityType.CONF_CITY_TYPE_C_1://玩家要塞
                case CityType.CONF_CITY_TYPE_C_2:
                case CityType.CONF_CITY_TYPE_C_3:
                case CityType.CONF_CITY_TYPE_ISLAND:
                    buildName = API.Text.GetUIString("UIRedeploy17");
                    break;

                case CityType.CONF_CITY_TYPE_C_4:
                case CityType.CONF_CITY_TYPE_A:
                case CityType.CONF_CITY_TYPE_B:
                    buildName = API.Text.GetRegionString("GarrisonCity");
                    break;

                case CityType.CONF_CITY_TYPE_S: //联盟战堡垒
                    buildName = API.Text.GetUIString("UIRedeploy16");
                    break;

                case CityType.CONF_CITY_TYPE_BRIDGE: //卡桥
                    buildName = API.Text.GetUIString("Redeploy_Bridge");
                    break;
                case CityType.CONF_CITY_TYPE_PORT: //卡码头
                    buildName = API.Text.GetUIString("Redeploy_Port");
                    break;
                default:
                    // These numeric ranges come after the named enum cases. Types 19 through 48
                    // all share one wonder label, and types 101 through 147 get a per-type label.
                    if ((int)cityType >= 19 && (int)cityType <= 48)
                    {
                        buildName = API.Text.GetUIString("Redeploy_Wonder");
                    }
                    else if ((int)cityType >= 101
                        && (int)cityType <= 147)
                    {
                        // The "build_" key, such as "build_105", is the fallback; the
                        // DAllianceBuildSer entry's Name replaces it whenever that config row
                        // exists.
                        buildName = API.Text.GetUIString(API.StringHelper.StringBuilder("build_", (int)cityType));
                        DAllianceBuildSer cityTypeSer = API.Serial.GetXmlSerializer<DAllianceBuildSer>();
                        if (cityTypeSer != null)
                        {
                            DAllianceBuildInfo dAllianceBuildInfo = cityTypeSer.GetByType((int)cityType);
                            if (dAllianceBuildInfo != null)
                            {
                                buildName = API.Text.GetUIString(dAllianceBuildInfo.Name);
                            }
                        }
                    }
                    break;
            }
            return buildName;
        }

        /// <summary>
        /// Produces the "[name]" form that GetEmojiText converts back into a quad tag. For example,
        /// "smile" becomes "[smile]".
        /// </summary>
        public string BuildEmoji(string str)
        {
            return API.StringHelper.StringBuilder("[", str, "]");
        }

        /// <summary>
        /// Returns how many full-width units remain out of maxCount, using the weighted length from
        /// GetStrLength halved with integer division. For example, "ab中" weighs 1+1+2 = 4, so
        /// maxCount 10 gives 8; a single "a" weighs 1, halves to 0 and leaves maxCount unchanged.
        /// </summary>
        public int CheckWordsIsFull(string content, int maxCount)
        {
            return maxCount - this.GetStrLength(content) / 2;
        }

        /// <summary>
        /// Counts the bytes the runtime's default encoding would produce, so the same text can give
        /// different counts on different platforms. Null or empty input gives 0.
        /// </summary>
        public int GetWordCount(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return 0;
            }
            int strLength = Encoding.Default.GetByteCount(content);
            return strLength;
        }

        /// <summary>
        /// Covers the CJK ideograph block from U+4E00 to U+9FA5. Characters outside it, including
        /// CJK punctuation and full-width forms, are treated as non-Chinese.
        /// </summary>
        public bool IsChinese(char c)
        {
            return c >= '一' && c <= '龥';
        }

        /// <summary>
        /// Weighs each ideograph as 2 and every other UTF-16 unit as 1. A character outside the
        /// Basic Multilingual Plane is a surrogate pair and counts 2. Null gives 0.
        /// </summary>
        public int GetStrLength(string str)
        {
            int num = 0;
            if (str != null)
            {
                char[] array = str.ToCharArray();
                for (int i = 0; i < array.Length; i++)
                {
                    if (this.IsChinese(array[i]))
                    {
                        num += 2;
                    }
                    else
                    {
                        num++;
                    }
                }
            }
            return num;
        }
        /// <summary>
        /// Checks go itself first and then walks up each ancestor, returning the nearest component
        /// of type T, or null when none exists or go is null. The null comparisons use Unity's
        /// overloaded equality, so destroyed components also count as missing.
        /// </summary>
        public T FindInParents<T>(GameObject go) where T : Component
        {
            if (go == null)
            {
                return (T)((object)null);
            }
            T component = go.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
            for (Transform transform = go.transform.parent; transform != null && component == null; transform = transform.parent)
            {
                component = transform.gameObject.GetComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// Searches under go with Transform.Find, so name may be a slash-separated path of
        /// descendants. Returns null when go or the child is missing, or when the child lacks a
        /// component of type T.
        /// </summary>
        public T GetChild<T>(string name, GameObject go) where T : Component
        {
            Type typeFromHandle = typeof(T);
            if (go == null)
            {
                return (T)((object)null);
            }
            Transform transform = go.transform.Find(name);
            if (transform == null)
            {
                transform = go.transform.Find(name);
                if (transform == null)
                {
                    return (T)((object)null);
                }
            }
            Component component = transform.gameObject.GetComponent(typeFromHandle);
            return component as T;
        }

        /// <summary>
        /// Same lookup as the overload above, but rooted at the UI camera's transform, so name is a
        /// path beneath the camera object. A missing camera gives null.
        /// </summary>
        public T GetChild<T>(string name) where T : Component
        {
            Type typeFromHandle = typeof(T);
            if (API.Camera.UICamera == null || API.Camera.UICamera.transform == null)
            {
                return (T)((object)null);
            }
            Transform transform = API.Camera.UICamera.transform.Find(name);
            if (transform == null)
            {
                return (T)((object)null);
            }
            Component component = transform.gameObject.GetComponent(typeFromHandle);
            if (component == null)
            {
                return (T)((object)null);
            }
            return component as T;
        }

        /// <summary>
        /// Finds the named object under the UI camera and returns the first component of type T on
        /// its direct children, in child order. Deeper descendants and the named object itself are
        /// not searched.
        /// </summary>
        public T GetInChild<T>(string name) where T : Component
        {
            Type typeFromHandle = typeof(T);
            if (API.Camera.UICamera == null || API.Camera.UICamera.transform == null)
            {
                return (T)((object)null);
            }
            Transform transform = API.Camera.UICamera.transform.Find(name);
            if (transform == null)
            {
                return (T)((object)null);
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                Component component = transform.GetChild(i).GetComponent(typeFromHandle);
                if (component != null)
                {
                    T t = component as T;
                    if (t != null)
                    {
                        return t;
                    }
                }
            }
            return (T)((object)null);
        }

        /// <summary>
        /// Returns the GameObject at the given path under the UI camera, or null when the camera or
        /// the path is missing.
        /// </summary>
        public GameObject GetChild(string name)
        {
            if (API.Camera.UICamera == null || API.Camera.UICamera.transform == null)
            {
                return null;
            }
            Transform transform = API.Camera.UICamera.transform.Find(name);
            if (transform == null)
            {
                return null;
            }
            return transform.gameObject;
        }

        /// <summary>
        /// Returns the GameObject at the given path under oControl, or null when oControl or the
        /// path is missing.
        /// </summary>
        public GameObject GetChild(string strName, GameObject oControl)
        {
            if (oControl == null)
            {
                return null;
            }
            Transform transform = oControl.transform.Find(strName);
            if (transform == null)
            {
                return null;
            }
            return transform.gameObject;
        }

        /// <summary>
        /// Null-tolerant wrapper around GetComponent: a null go gives null instead of an exception.
        /// </summary>
        public T GetComponent<T>(GameObject go) where T : Component
        {
            Type typeFromHandle = typeof(T);
            if (go == null)
            {
                return (T)((object)null);
            }
            Component component = go.GetComponent(typeFromHandle);
            return component as T;
        }


        /// <summary>
        /// 加载兵种名称
        /// </summary>
        /// <param name="image"></param>
        /// <param name="subType"></param>
        /// <param name="icon"></param>
        public void SetSoldierModleIcon(UnityEngine.UI.Extends.CImage image, string subType, string icon, bool nativeSize = true)
        {
            // Fills the "00" placeholder in the icon template with the sub-type, after dropping
            // the first character of a 5-character sub-type. For example, "12345" and "soldier_00"
            // give "soldier_2345". Replace swaps every "00" in the template, and subType and icon
            // must not be null.
            if (image == null)
            {
                return;
            }
            if (subType.Length == 5)
            {
                subType = subType.Remove(0, 1);
            }
            string path = icon.Replace("00", subType);
            image.ChangeSprite(path);
            if (nativeSize)
            {
                image.SetNativeSize();
            }
        }

        /// <summary>
        /// Uses the configured BattleModel of the sub-type as the sprite. If the sub-soldier config
        /// or the entry is missing, the image is left unchanged.
        /// </summary>
        public void SetSoldierModleIcon(UnityEngine.UI.Extends.CImage image, int subType, bool nativeSize = true)
        {
            if (image == null)
            {
                return;
            }
            if (DSerMgr.Ins.SubSoldierTypeInfoSer != null)
            {
                DSubSoldierTypeInfo info = DSerMgr.Ins.SubSoldierTypeInfoSer.GetSoldierDataByType(subType);
                if (info != null)
                {
                    image.ChangeSprite(info.BattleModel);
                    if (nativeSize)
                    {
                        image.SetNativeSize();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a boat model named "marchType_marchLv" under parentGo at half scale on the UI
        /// layer, playing the given animation facing down-right. The sortingLayerName argument goes
        /// only to the constructor; the final SetSortingLayerName call sets "High".
        /// </summary>
        public BoatController SetBoatModelIcon(GameObject parentGo, Vector3 localPos, int marchType, int marchLv, string animation, string sortingLayerName = "Normal")
        {
            string path = API.StringHelper.StringBuilder(marchType.ToString(), "_", marchLv.ToString());
            if (parentGo == null)
            {
                return null;
            }
            // The "type_level" child name acts as a duplicate guard: when parentGo already has
            // such a child, nothing is built and null is returned. Callers must handle null both
            // for this case and for a missing parent.
            if (parentGo.transform.Find(path) != null)
            {
                return null;
            }
            BoatController controller = new BoatController(parentGo, localPos, marchType, marchLv, sortingLayerName);
            controller.gameObject.transform.parent = parentGo.transform;
            controller.gameObject.transform.localPosition = localPos;
            controller.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
            controller.gameObject.transform.localScale = Vector3.one * 0.5f;
            controller.gameObject.name = path;
            API.Tools.SetLayer(controller.gameObject, "UI");

            controller.attackManager = new MarchAttackManager();
            controller.SetSpeed(1.6f);
            controller.Init();
            controller.Play(animation, GameDefine.Direction.Down_Right);
            controller.SetSortingLayerName("High");
            return controller;
        }
        /// <summary>
        /// Builds a melee-type army model under parentGo, facing down, at scale 100 on the UI
        /// layer, and activates it. The direction is assigned before Play so the first animation
        /// frame already uses it. The same "type_level" name guard makes this return null when a
        /// matching child exists.
        /// </summary>
        public MapArmyController SetMarchModleIcon(GameObject parentGo, bool self, int marchType, int marchLv, string animation, string sortingLayerName = "Normal", int sortingOrder = 100)
        {
            string path = API.StringHelper.StringBuilder(marchType.ToString(), "_", marchLv.ToString());
            if (parentGo == null)
            {
                return null;
            }
            if (parentGo.transform.Find(path) != null)
            {
                return null;
            }
            MapArmyController controller = new MapArmyController(self, marchType, marchLv, parentGo.transform, sortingLayerName, sortingOrder);
            controller.gameObject.transform.localPosition = Vector3.zero;
            controller.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
            controller.gameObject.transform.localScale = Vector3.one * 100;
            controller.gameObject.name = path;
            API.Tools.SetLayer(controller.gameObject, "UI");

            controller.attackType = MapArmyController.AttackType.Melee;
            controller.attackManager = new MarchAttackManager();
            controller.SetSpeed(1.6f);
            controller.Init();
            controller.direction = GameDefine.Direction.Down;
            controller.Play(animation);//直接播放
            controller.SetSortingLayerName("High");
            controller.SetActive(true);
            return controller;
        }

        /// <summary>
        /// Hides the parent's own CImage and loads the sub-type's blue battle model asynchronously
        /// under it. The parent counts as populated once it has any child, so later calls stop
        /// after hiding the image. The scale falls back to 10 when the configured UISoldierScale is
        /// not positive.
        /// </summary>
        public void SetSoldierModleIcon(GameObject parentGo, int subType, int deep)
        {
            if (parentGo == null)
            {
                return;
            }
            CImage cimage = parentGo.GetComponent<CImage>();
            if (null != cimage)
            {
                cimage.enabled = false;
            }
            if (parentGo.transform.childCount > 0)
            {
                return;
            }
            if (DSerMgr.Ins.SubSoldierTypeInfoSer != null)
            {
                DSubSoldierTypeInfo info = DSerMgr.Ins.SubSoldierTypeInfoSer.GetSoldierDataByType(subType);
                if (info != null)
                {
                    float scale = 10;
                    if (info.UISoldierScale > 0)
                    {
                        scale = info.UISoldierScale;
                    }
                    string path = API.StringHelper.StringBuilder(ResourceDefine.SoldierModel, info.BattleModel, "_Blue");
                    // OnLoadSoldierComplete reads these values back by index: path at 0, scale at
                    // 1, parent at 2, deep at 3, offset at 4. Changing the order or count here
                    // requires the same change there.
                    VarStore param = VarStore.CreateVarStore();
                    param.AddString(path);
                    param.AddFloat(scale);
                    param.AddObject(parentGo);
                    param.AddInt(deep);
                    param.AddVector3(info.SoldierInfoPanelUIOffset);
                    Helper.Asset.LoadAssetAsync(path, OnLoadSoldierComplete, param);
                }
            }
        }

        /// <summary>
        /// Instantiates the loaded model under the parent stored in the VarStore and starts its
        /// "Stand" animation. It does nothing when the asset is missing, the parent has been
        /// destroyed, or the loaded file name differs from the requested path.
        /// </summary>
        private void OnLoadSoldierComplete(Object oAsset, string strFileName, VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() < 2)
            {
                return;
            }
            string path = varStore.GetString(0);
            float scale = varStore.GetFloat(1);
            GameObject parentGo = varStore.GetObject(2) as GameObject;
            int deep = varStore.GetInt(3);
            Vector3 offset = varStore.GetVector3(4);
            if (oAsset != null && path == strFileName && parentGo != null)
            {
                GameObject go = oAsset as GameObject;
                float prototypeScale = 7;
                GameObject cloneObject = Helper.Asset.Instantiate(go) as GameObject;
                cloneObject.transform.SetParent(parentGo.transform);
                cloneObject.transform.localRotation = Quaternion.identity;
                cloneObject.transform.localPosition = offset;
                // The configured scale is multiplied by a fixed prototype factor of 7, so the
                // default scale of 10 gives a local scale of 70.
                cloneObject.transform.localScale = Vector3.one * scale * prototypeScale;
                MultidireData data = cloneObject.GetComponent<MultidireData>();
                ActorController atcor = new ActorController(data);
                atcor.Init();

                atcor.Play("Stand");
                SpriteRenderer sRender = cloneObject.GetComponent<SpriteRenderer>();
                // One above the requested depth, on the "Normal" layer, so the model draws over
                // whatever the caller placed at that depth.
                sRender.sortingOrder = deep + 1;
                sRender.sortingLayerName = "Normal";
                API.Tools.SetLayer(cloneObject, "UI");
                cloneObject.SetActive(true);
            }
        }
        /// <summary>
        /// Clones item under parent at unit scale, copies the template's local position, and
        /// activates the clone. It returns null if instantiation yields no GameObject, and item
        /// must not be null.
        /// </summary>
        public GameObject CreatStarItem(GameObject item, Transform parent)
        {
            GameObject CreatSonItem = Helper.Asset.Instantiate(item.gameObject) as GameObject;
            if (CreatSonItem == null)
            {
                return null;
            }
            CreatSonItem.transform.SetParent(parent);
            CreatSonItem.transform.localScale = Vector3.one;
            CreatSonItem.transform.localPosition = item.transform.localPosition;
            CreatSonItem.gameObject.SetActive(true);
            return CreatSonItem;
        }

        /// <summary>
        /// Resolves the general's strID through the string overload; a null general gives an empty
        /// string.
        /// </summary>
        public string GetHeroPath(General general)
        {
            if (general == null)
            {
                return string.Empty;
            }
            return this.GetHeroPath(general.strID);
        }

        /// <summary>
        /// Appends "_2048" to whatever GetHeroPath returns, including the "unlock" fallback, which
        /// becomes "unlock_2048".
        /// </summary>
        public string Get2048HeroPath(string generalId)
        {
            string heroPath = GetHeroPath(generalId);
            return API.StringHelper.StringBuilder(heroPath, "_2048");
        }

        /// <summary>
        /// Returns the hero's background image name, adjusted for the inner-city style by
        /// ConvertSoldierImgName. It returns "unlock" when the super-item config or the hero entry
        /// is missing.
        /// </summary>
        public string GetHeroPath(string generalId)
        {
            string result = "unlock";
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                DSuperItemInfo info = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(generalId);
                if (info != null)
                {
                    result = ConvertSoldierImgName(info.Color, info.ImgBg);
                }
            }
            return result;
        }

        /// <summary>
        /// Applies only to quality 3 images. When InnerCityStyle is 1, a name ending in "e"
        /// switches to the same name ending in "c". Every other quality, and every name not listed,
        /// is returned unchanged.
        /// </summary>
        public string ConvertSoldierImgName(int soldierClr, string name)
        {
            if (soldierClr == 3)//品质为3时，按内城风格更换皮肤
            {
                switch (name)
                {
                    case "SoldierUpgrade1001e":
                        if (API.Role.InnerCityStyle == 1)
                        {
                            name = "SoldierUpgrade1001c";
                        }
                        break;
                    case "SoldierUpgrade2001e":
                        if (API.Role.InnerCityStyle == 1)
                        {
                            name = "SoldierUpgrade2001c";
                        }
                        break;
                    case "SoldierUpgrade3001e":
                        if (API.Role.InnerCityStyle == 1)
                        {
                            name = "SoldierUpgrade3001c";
                        }
                        break;
                    case "SoldierUpgrade4001e":
                        if (API.Role.InnerCityStyle == 1)
                        {
                            name = "SoldierUpgrade4001c";
                        }
                        break;
                    case "SoldierUpgrade5001e":
                        if (API.Role.InnerCityStyle == 1)
                        {
                            name = "SoldierUpgrade5001c";
                        }
                        break;
                    case "SoldierUpgrade6001e":
                        if (API.Role.InnerCityStyle == 1)
                        {
                            name = "SoldierUpgrade6001c";
                        }
                        break;
                    // Base names get a style suffix: style 1 appends "c" and style 0 appends "e".
                    // For example, "SoldierUpgrade2001" becomes "SoldierUpgrade2001e" under style
                    // 0; any other style leaves it unchanged.
                    case "SoldierUpgrade1001":
                    case "SoldierUpgrade2001":
                    case "SoldierUpgrade3001":
                    case "SoldierUpgrade4001":
                    case "SoldierUpgrade5001":
                    case "SoldierUpgrade6001":
                        if (API.Role.InnerCityStyle == 1)
                        {
                            name = API.StringHelper.StringBuilder(name, "c");
                        }
                        else if (API.Role.InnerCityStyle == 0)
                        {
                            name = API.StringHelper.StringBuilder(name, "e");
                        }
                        break;
                }
            }
            return name;
        }

        /// <summary>
        /// Prefers the item's IconPic and falls back to ImgBg when IconPic is empty. It returns
        /// "unlock" when the config or the entry is missing.
        /// </summary>
        public string GetItemPath(string generalId)
        {
            string result = "unlock";
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                DSuperItemInfo info = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(generalId);
                if (info != null)
                {
                    if (string.IsNullOrEmpty(info.IconPic))
                    {
                        result = info.ImgBg;
                    }
                    else
                    {
                        result = info.IconPic;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads ImgBg from the item-picture config; a missing serializer or entry gives an empty
        /// string.
        /// </summary>
        public string GetItemBackground(string generalId)
        {
            DItemPicSer serializer = API.Serial.GetXmlSerializer<DItemPicSer>();
            if (serializer != null)
            {
                DItemPicInfo info = serializer.GetByID(generalId);
                if (info != null)
                {
                    return info.ImgBg;
                }
            }
            return string.Empty;
        }

        //预加载img 不记录这块预加载的结果  避免树扩大 加载全部资源到内存
        public void PrevLoadImg(string strPath, string fileName, string defFileName = "default", bool nativeSize = false, Action<bool, VarStore> CallBack = null)
        {
            // Preloads strPath + fileName and falls back to defFileName on failure, with no target
            // image. The VarStore uses the same six-slot layout as the file-name SetRawImage, with
            // a null image slot, so OnLoadReturn can serve both. Because that slot is null, the
            // fallback load in OnLoadReturn returns immediately. An empty fileName does nothing
            // and never calls CallBack.
            if (!string.IsNullOrEmpty(fileName))
            {
                VarStore info = VarStore.CreateVarStore();
                info.AddString(strPath);
                info.AddString(defFileName);
                info.AddObject((object)null);
                info.AddDelegate(CallBack);
                info.AddString(fileName);
                info.AddBool(nativeSize);
                PrevLoadImg(API.StringHelper.StringBuilder(strPath, fileName), OnLoadReturn, info, nativeSize);
            }
        }

        //预加载img 不记录这块预加载的结果  避免树扩大 加载全部资源到内存
        public void PrevLoadImg(string strPath, Action<bool, VarStore> CallBack = null, VarStore var = null, bool nativeSize = false)
        {
            // A cached background texture takes priority over the general image cache. On a hit,
            // CallBack runs synchronously with success; on a miss, it runs later from
            // OnPrevLoadImageCallBack.
            Texture texture = API.GlobalPool.GetBackGroud(strPath);
            if (null == texture)
            {
                texture = API.GlobalPool.GetImg(strPath);
            }
            if (texture != null)
            {
                if (CallBack != null)
                {
                    CallBack(true, var);
                }
            }
            else
            {
                VarStore info = VarStore.CreateVarStore();
                info.AddObject(CallBack);
                info.AddObject(var);
                info.AddBool(nativeSize);
                Helper.Asset.LoadAssetAsync(strPath, OnPrevLoadImageCallBack, info);
            }
        }

        /// <summary>
        /// Reads the callback, the caller's VarStore and the nativeSize flag in the order
        /// PrevLoadImg added them. A texture asset is used as is. For a prefab with a TextureAtlas,
        /// the texture of the "Card" sprite is used if present, otherwise that of the first named
        /// sprite. The result is reported as true or false.
        /// </summary>
        private void OnPrevLoadImageCallBack(Object oAsset, string strSerializerName, VarStore varStore)
        {
            Action<bool, VarStore> CallBack = varStore.GetObject() as Action<bool, VarStore>;
            VarStore var = varStore.GetObject() as VarStore;
            bool nativeSize = varStore.GetBool();
            Texture t = null;
            if (oAsset is Texture)
            {
                t = oAsset as Texture;
            }
            // The atlas is rebuilt with OnAfterDeserialize before its names are read. The chosen
            // sprite's texture is the whole atlas texture, not a cut-out of that sprite.
            if (oAsset is GameObject)
            {
                GameObject go = oAsset as GameObject;
                TextureAtlas textureAtlas = go.GetComponent<TextureAtlas>();
                if (textureAtlas != null)
                {
                    textureAtlas.OnAfterDeserialize();
                    string[] names = textureAtlas.GetNames();
                    //切换语言时  枚名字变化   未保持全语言名字一致
                    if (names.Length > 0)
                    {
                        string tmpName = names[0];
                        for (int i = 0; i < names.Length; i++)
                        {
                            if (names[i].Equals("Card"))
                            {
                                tmpName = "Card";
                                break;
                            }
                        }
                        t = textureAtlas.GetSprite(tmpName).texture;
                    }
                }
            }
            if (t != null)
            {
                // Preloaded textures are cached under the loaded name with no owning image.
                API.GlobalPool.SetImg(strSerializerName, t, null);
            }
            if (t != null)
            {
                if (CallBack != null)
                {
                    CallBack(true, var);
                }
            }
            else
            {
                if (CallBack != null)
                {
                    CallBack(false, var);
                }
            }
        }

        /// <summary>
        /// Shows the hero's ImgBg from the hero photo folder, falling back to the "default" file.
        /// Nothing happens when the super-item config or the hero entry is missing.
        /// </summary>
        public void SetHeroImage(RawImage rawImage, string generalId, bool nativeSize = false)
        {
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                DSuperItemInfo info = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(generalId);
                if (info != null)
                {
                    this.SetRawImage(rawImage, ResourceDefine.HeroPhotoPath, info.ImgBg, "default", nativeSize, null);
                }
            }
        }

        /// <summary>
        /// Loads HeroPhotoPath + fileName through the path overload with no callback, so a failed
        /// load leaves the image unchanged instead of falling back to a default file.
        /// </summary>
        public void SetHeroFrame(RawImage rawImage, string fileName, bool nativeSize = false)
        {
            string uri = API.StringHelper.StringBuilder(ResourceDefine.HeroPhotoPath, fileName);
            this.SetRawImage(rawImage, uri, (Action<bool, VarStore>)null, (VarStore)null, false);
        }

        /// <summary>
        /// Loads picId from the hero photo folder with the "default" fallback.
        /// </summary>
        public void SetHeroImage(RawImage rawImage, string strPath, string picId, bool nativeSize = false)
        {
            this.SetRawImage(rawImage, ResourceDefine.HeroPhotoPath, picId, "default", nativeSize, null);
        }

        /// <summary>
        /// Loads fileName from the hero skill icon folder with the "default" fallback.
        /// SetAJSkillImage below uses the same folder and settings.
        /// </summary>
        public void SetSkillImage(RawImage rawImage, string fileName, bool nativeSize = false)
        {
            this.SetRawImage(rawImage, ResourceDefine.HeroSkillIcon, fileName, "default", nativeSize, null);
        }
        public void SetAJSkillImage(RawImage rawImage, string fileName, bool nativeSize = false)
        {
            this.SetRawImage(rawImage, ResourceDefine.HeroSkillIcon, fileName, "default", nativeSize, null);
        }
        //设置img 不记录这块预加载的结果  避免树扩大 加载全部资源到内存
        public void SetRawImage(RawImage rawImage, string strPath, string fileName, string defFileName = "default", bool nativeSize = false, Action<bool, VarStore> CallBack = null)
        {
            // Entry point for file-based images: it loads strPath + fileName and falls back to
            // strPath + defFileName if that fails. The six VarStore slots (path, default name,
            // image, callback, file name, nativeSize) are read back positionally by OnLoadReturn.
            // A null image or an empty fileName does nothing, and CallBack is not called.
            if (null != rawImage && !string.IsNullOrEmpty(fileName))
            {
                VarStore info = VarStore.CreateVarStore();
                info.AddString(strPath);
                info.AddString(defFileName);
                info.AddObject(rawImage);
                info.AddDelegate(CallBack);
                info.AddString(fileName);
                info.AddBool(nativeSize);
                SetRawImage(rawImage, API.StringHelper.StringBuilder(strPath, fileName), OnLoadReturn, info, nativeSize);
            }
        }

        /// <summary>
        /// Completion handler for the file-name SetRawImage and PrevLoadImg. On failure it starts
        /// one fallback load of the default file, with no callback, so a missing default cannot
        /// chain further. On success it applies native size if requested.
        /// </summary>
        private void OnLoadReturn(bool isLoad, VarStore varStore)
        {
            // The read position is reset because the same VarStore is handed on to the user
            // callback and the handler must always read from the first slot. After these reads,
            // the position sits past the sixth value.
            varStore.Position = 0;
            string strPath = varStore.GetString();
            string defFileName = varStore.GetString();
            RawImage rawImage = varStore.GetObject() as RawImage;
            Action<bool, VarStore> CallBack = varStore.GetDelegate() as Action<bool, VarStore>;
            string fileName = varStore.GetString();
            bool nativeSize = varStore.GetBool();
            if (!isLoad)
            {
                // For example, with HeroPhotoPath and defFileName "default", a failed load retries
                // HeroPhotoPath + "default".
                SetRawImage(rawImage, API.StringHelper.StringBuilder(strPath, defFileName), (Action<bool, VarStore>)null, (VarStore)null, false);
            }
            else if (null != rawImage && nativeSize)
            {
                rawImage.SetNativeSize();
            }
            if (CallBack != null)
            {
                // The user callback receives the original six-slot VarStore, not a caller-supplied
                // one, and is called on both success and failure.
                CallBack(isLoad, varStore);
            }
        }

        /// <summary>
        /// Shows the texture at the full path strPath, using the pool cache when it can and
        /// otherwise loading asynchronously. A null image returns without calling CallBack. A cache
        /// hit calls CallBack synchronously with success.
        /// </summary>
        public void SetRawImage(RawImage rawImage, string strPath, Action<bool, VarStore> CallBack = null, VarStore var = null, bool nativeSize = false)
        {
            if (null == rawImage)
            {
                return;
            }

            //只已一个地址为key  不用打开需要转换为完整路径的bug
            Texture t = rawImage.texture;
            // Skips all work, including the callback, when the image's current texture already has
            // a name equal to the full path.
            if (null != t && null != t.name && t.name.Equals(strPath))
            {
                return;
            }

            t = API.GlobalPool.GetBackGroud(strPath);
            if (null == t)
            {
                t = API.GlobalPool.GetImg(strPath);
            }
            if (null != t)
            {
                if (rawImage.texture != t)
                {
                    rawImage.texture = t;
                }
                if (t != null)
                {
                    // Registers the image as a user of this path in the pool, both on cache hits
                    // here and after asynchronous loads.
                    API.GlobalPool.SetImg(strPath, t, rawImage);
                }
                if (CallBack != null)
                {
                    CallBack(true, var);
                }
            }
            else
            {
                // OnLoadRawImageCallBack reads these values sequentially in this order: image,
                // callback, caller VarStore, nativeSize.
                VarStore info = VarStore.CreateVarStore();
                info.AddObject(rawImage);
                info.AddObject(CallBack);
                info.AddObject(var);
                info.AddBool(nativeSize);
                Helper.Asset.LoadAssetAsync(strPath, OnLoadRawImageCallBack, info);
            }
        }

        /// <summary>
        /// Resolves the asset into a texture the same way as OnPrevLoadImageCallBack, caches it
        /// together with the target image, then assigns it and applies native size if requested.
        /// CallBack receives false when no texture was obtained or the image is gone.
        /// </summary>
        private void OnLoadRawImageCallBack(Object oAsset, string strSerializerName, VarStore varStore)
        {
            RawImage rawImage = varStore.GetObject() as RawImage;
            Action<bool, VarStore> CallBack = varStore.GetObject() as Action<bool, VarStore>;
            VarStore var = varStore.GetObject() as VarStore;
            bool nativeSize = varStore.GetBool();
            Texture t = null;
            if (oAsset is Texture)
            {
                t = oAsset as Texture;
            }
            if (oAsset is GameObject)
            {
                GameObject go = oAsset as GameObject;
                TextureAtlas textureAtlas = go.GetComponent<TextureAtlas>();
                if (textureAtlas != null)
                {
                    textureAtlas.OnAfterDeserialize();
                    string[] names = textureAtlas.GetNames();
                    //切换语言时  枚名字变化   未保持全语言名字一致
                    if (names.Length > 0)
                    {
                        string tmpName = names[0];
                        for (int i = 0; i < names.Length; i++)
                        {
                            if (names[i].Equals("Card"))
                            {
                                tmpName = "Card";
                                break;
                            }
                        }
                        t = textureAtlas.GetSprite(tmpName).texture;
                    }
                }
            }

            if (t != null)
            {
                API.GlobalPool.SetImg(strSerializerName, t, rawImage);
            }
            // A RawImage destroyed while the load was pending compares equal to null under Unity's
            // equality, so it is reported as a failure. The texture has still been cached above.
            if (t != null && rawImage != null)
            {
                if (rawImage.texture != t)
                {
                    rawImage.texture = t;
                }
                if (nativeSize)
                {
                    rawImage.SetNativeSize();
                }
                if (CallBack != null)
                {
                    CallBack(true, var);
                }
            }
            else
            {
                if (CallBack != null)
                {
                    CallBack(false, var);
                }
            }
        }

        /// <summary>
        /// GrowDesc holds "base,grow" pairs separated by ';'. Each pair adds two format arguments:
        /// the value at Level, then the growth per level. Every pair must have at least two comma
        /// fields.
        /// </summary>
        public string GetSkillLevelDesc(SkillInfo skillInfo, int Level)
        {
            string[] skillDescFormat = API.StringHelper.Split(skillInfo.GrowDesc, ';', StringSplitOptions.RemoveEmptyEntries);
            string desc = string.Empty;
            List<object> objList = new List<object>();
            for (int i = 0; i < skillDescFormat.Length; i++)
            {
                desc = skillDescFormat[i];
                string[] propertyDescArray = API.StringHelper.Split(desc, ',', StringSplitOptions.RemoveEmptyEntries);
                float growValue = API.StringHelper.FloatParse(propertyDescArray[1]);

                // For example, "10,2;5,0.5" at Level 3 gives the arguments 14, 2, 6 and 0.5, since
                // 10 + 2*2 = 14 and 5 + 2*0.5 = 6.
                objList.Add(API.StringHelper.FloatParse(propertyDescArray[0]) + (Level - 1) * growValue);
                objList.Add(growValue);
            }
            return API.Text.GetUIString(API.StringHelper.StringBuilder(skillInfo.Desc), objList.ToArray());
        }

        /// <summary>
        /// Formats incVal as currency text without the flag and inserts it into the per-hour
        /// increase string. ResCost below does the same with the per-hour cost key.
        /// </summary>
        public string ResInc(long incVal)
        {
            return API.Text.GetUIString("UIPreHourResInc", API.Tools.CurrencyToString(incVal, false));
        }

        public string ResCost(long addVal)
        {
            return API.Text.GetUIString("UIPreHourResCost", API.Tools.CurrencyToString(addVal, false));
        }

        /// <summary>
        /// Resolves frameId to its configured image name and delegates to the string overload. A
        /// missing serializer, entry or image does nothing.
        /// </summary>
        public void SetHeadFrame(CImage image, int frameId, float sizeDelta = 170f)
        {
            DHeadFrameSerializer serialzer = API.Serial.GetXmlSerializer<DHeadFrameSerializer>();
            if (serialzer == null)
            {
                return;
            }
            DHeadFrameInfo info = serialzer.Get(frameId);
            if (image != null && info != null)
            {
                this.SetHeadFrame(image, info.Img, sizeDelta);
            }
        }

        /// <summary>
        /// 通过armyUid获得heroPortrait
        /// </summary>
        /// <param name="image"></param>
        /// <param name="nameTxt"></param>
        /// <param name="armyUID"></param>
        public void SetHeroPortraitByArmyUID(CPhotoImage image, CText nameTxt, string armyUID)
        {
            // Follows army UID, then general UID, then General, and sets the portrait and name.
            // Nothing is set, not even the name, when the image is null or any lookup fails.
            ArmyInfoService armyInfoSvr = API.DataService.Get<ArmyInfoService>();
            GeneralInfoService generalInfoSvr = API.DataService.Get<GeneralInfoService>();
            ArmyInfo armyInfo = null;
            if (armyInfoSvr != null && image != null)
            {
                armyInfo = armyInfoSvr.GetArmyInfoByUID(armyUID);
                if (armyInfo != null && !string.IsNullOrEmpty(armyInfo.generalUID))
                {
                    General gen = generalInfoSvr.GetGeneralByUID(armyInfo.generalUID);
                    if (gen != null)
                    {
                        this.SetHeroPortrait(image, nameTxt, gen);
                    }
                }
            }
        }

        /// <summary>
        /// 设置英雄头像和名字
        /// </summary>
        /// <param name="image"></param>
        /// <param name="nameTxt"></param>
        /// <param name="gen"></param>
        public void SetHeroPortrait(CPhotoImage image, CText nameTxt, General gen)
        {
            // Sets the texture from the hero's image path and the name from the localized
            // "HeroSuit_" key plus the suit id. Either target may be null and is then skipped; a
            // null general does nothing.
            if (gen == null)
            {
                return;
            }
            if (image != null)
            {
                image.SetTexture(API.UITools.GetHeroPath(gen.strID), null);
            }
            if (nameTxt != null)
            {
                nameTxt.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", gen.nCharacterSuitID));
            }
        }

        /// <summary>
        /// A sizeDelta of 0 keeps the current rect size; any other value makes the rect a square of
        /// that side before the sprite is taken from the "Main" atlas.
        /// </summary>
        public void SetHeadFrame(CImage image, string frameImg, float sizeDelta = 170f)
        {
            if (image != null)
            {
                if (sizeDelta != 0)
                {
                    image.rectTransform.sizeDelta = new Vector2(sizeDelta, sizeDelta);
                }
                image.ChangeAtlasSprite("Main", frameImg);
            }
        }

        /// <summary>
        /// Builds the icon name from the type and level. For example, the luxury type at level 3
        /// gives "Haohua3", and any other type gives "Normal3".
        /// </summary>
        public string GetBlueDiamondIcon(BJType bjType, int level)
        {
            return API.StringHelper.StringBuilder(bjType == BJType.BJ_LUXURY ? "Haohua" : "Normal", level.ToString());
        }

        /// <summary>
        /// Uses a fixed frame sprite from the "PubRecruit" atlas.
        /// </summary>
        public void SetSoldierHeadFrame(CImage image)
        {
            if (image != null)
            {
                image.ChangeAtlasSprite("PubRecruit", "UI_PubRecruit_PlayerFrame");
            }
        }

        /// <summary>
        /// Chooses the icon name in three steps, and each later source overrides the earlier one:
        /// the head table, then the photo-item rule for this id, then the player's own head record
        /// while HeadDataSvr is running. If none matches, the name stays empty.
        /// </summary>
        public void SetPortrait(CImage image, int headId)
        {
            if (image != null)
            {

                RoleHeadInfoSerializer serializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
                RoleHeadInfo info = serializer.GetHead(headId);
                string iconName = string.Empty;
                if (null != info)
                {
                    iconName = info.IconName;
                }
				
                DPhotoItemRuleSer ruleSserializer = API.Serial.GetXmlSerializer<DPhotoItemRuleSer>();
                if (null != ruleSserializer)
                {
                    DPhotoItemRuleInfo ruleInfo = ruleSserializer.GetByPhotoID(headId.ToString());
                    if (ruleInfo != null)
                    {
                        iconName = ruleInfo.IconName;
                    }
                }

                // The loop stops at the first record with this head id, so only that record's icon
                // is used.
                if (API.DataService.StateRunning<HeadDataSvr>())
                {
                    List<HeadRecordData> headData = API.DataService.Get<HeadDataSvr>().HeadRecordData;
                    if (null != headData)
                    {
                        for (int i = 0; i < headData.Count; i++)
                        {
                            if (headData[i].headID == headId)
                            {
                                iconName = headData[i].headIcon;
                                break;
                            }
                        }
                    }
                }

                // Hero-type heads first look for an atlas named after the icon and use its
                // "Avatar" sprite. Without such an atlas, and for every other head type, the icon
                // comes from the "RoleIcon" atlas.
                if (null != info && info.HeadType == HeadTypeHero)
                {
                    image.ResetMaterials();
                    TextureAtlas atlas = AtlasManager.Instance.GetTextureAtlas(iconName);
                    if (atlas != null)
                    {
                        image.overrideSprite = atlas.GetSprite("Avatar");
                    }
                    else
                    {
                        image.ChangeAtlasSprite("RoleIcon", iconName);
                    }
                }
                else
                {
                    image.ChangeAtlasSprite("RoleIcon", iconName);
                }
            }
        }

        /// <summary>
        /// Returns the system heads (HeadTypeSys) in table order; the list is empty when the
        /// serializer is missing. GetHeroIcons below does the same for HeadTypeHero.
        /// </summary>
        public List<RoleHeadInfo> GetHeadIcons()
        {
            List<RoleHeadInfo> arrList = new List<RoleHeadInfo>();
            RoleHeadInfoSerializer serializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
            if (serializer != null)
            {
                RoleHeadInfo[] arr = serializer.GetArray();
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i].HeadType == HeadTypeSys)
                    {
                        arrList.Add(arr[i]);
                    }
                }
            }
            return arrList;
        }

        public List<RoleHeadInfo> GetHeroIcons()
        {
            List<RoleHeadInfo> arrList = new List<RoleHeadInfo>();
            RoleHeadInfoSerializer serializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
            if (serializer != null)
            {
                RoleHeadInfo[] arr = serializer.GetArray();
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i].HeadType == HeadTypeHero)
                    {
                        arrList.Add(arr[i]);
                    }
                }
            }
            return arrList;
        }

        /// <summary>
        /// Ranks 2 to 6 map to the nation titles 101 to 105. Ranks 0 and 1, and every value outside
        /// 0 to 6, get the plain alliance label.
        /// </summary>
        public string GetContryLevel(int nRankNobility)
        {
            string buffName = string.Empty;
            switch (nRankNobility)
            {
                case 0:
                case 1:
                    buffName = API.Text.GetUIString("UI_Main_Func_Alliance");
                    break;

                case 2:
                    buffName = API.Text.GetUIString("AllianceNation101");
                    break;

                case 3:
                    buffName = API.Text.GetUIString("AllianceNation102");
                    break;

                case 4:
                    buffName = API.Text.GetUIString("AllianceNation103");
                    break;

                case 5:
                    buffName = API.Text.GetUIString("AllianceNation104");
                    break;

                case 6:
                    buffName = API.Text.GetUIString("AllianceNation105");
                    break;

                default:
                    buffName = API.Text.GetUIString("UI_Main_Func_Alliance");
                    break;
            }
            return buffName;
        }
        /// <summary>
        /// Captures the whole screen at its current size. The work runs in a coroutine on
        /// API.UpdateFrame, so the callback arrives in a later frame and never inside this call.
        /// </summary>
        public void ScreenShot(OnScreenShotCallBack callBack, params object[] args)
        {
            if (isCanShot)
            {
                // The flag blocks a second capture until this one has written its file. It is
                // reset once the write ends, whether or not the write succeeded.
                isCanShot = false;
                Rect rect = new Rect(0, 0, Screen.width, Screen.height);
                API.UpdateFrame.StartCoroutine(IEScreenShot(rect, callBack, args));
            }
        }

        /// <summary>
        /// Reads the rendered frame into an RGB texture, encodes it as JPG within the configured
        /// size limit, writes it under the project root, and then reports the path.
        /// </summary>
        System.Collections.IEnumerator IEScreenShot(Rect rect, OnScreenShotCallBack callBack, params object[] args)
        {
            // ReadPixels must run after rendering has finished; earlier in the frame it would read
            // an incomplete back buffer.
            yield return new WaitForEndOfFrame();
            string rootPath = string.Empty;
            rootPath = API.StringHelper.StringBuilder(Application.dataPath, "/..");
            string shotPath = API.StringHelper.StringBuilder(rootPath, "/ScreenShot/");
            // The file name is fixed, so every capture overwrites the previous file in
            // dataPath/../ScreenShot/.
            string TextureName = "DragonRevoltScreenShot.jpg";
            string shotFullPath = API.StringHelper.StringBuilder(shotPath, TextureName);

            Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            tex.ReadPixels(rect, 0, 0);
            tex.Apply();
            // The limit is configured in megabytes. For example, a setting of "2" gives 2 * 1024 *
            // 1024 = 2097152 bytes.
            long maxJPGByte = API.StringHelper.IntParse(API.Text.GetGameConfigString("ShareShotMBMax")) * 1024L * 1024L;
            byte[] texture = tex.EncodeToJPG(100);
            // The quality steps down through 75, 50 and 25, stopping as soon as the encoded size
            // drops below the limit.
            if (texture.LongLength >= maxJPGByte)
            {
                texture = tex.EncodeToJPG(75);
            }
            if (texture.LongLength >= maxJPGByte)
            {
                texture = tex.EncodeToJPG(50);
            }
            if (texture.LongLength >= maxJPGByte)
            {
                texture = tex.EncodeToJPG(25);
            }
            // At quality 25 an oversized file is still written; only a warning is logged.
            if (texture.LongLength >= maxJPGByte)
            {
                LogHelper.LogWarning("texture.LongLength >= maxJPGByte" + texture.LongLength);
            }
            try
            {
                if (!Directory.Exists(shotPath))
                {
                    Directory.CreateDirectory(shotPath);
                }
                File.WriteAllBytes(shotFullPath, texture);
            }
            finally
            {
                isCanShot = true;
            }

            // Reached only when the directory creation and the write did not throw. An exception
            // passes through the finally block and skips the callback.
            if (callBack != null)
            {
                callBack(shotFullPath, args);
            }
        }

        /// <summary>
        /// 传入速度，路径，路径开始的时间  需要注意的是开始时间是全局的time.serverTime
        /// </summary>
        /// <param name="speed"></param>
        /// <param name="areaList"></param>
        public long GetMarchTimeBySpeedAndPaths(Vector2[] areaList, ref List<long> timeList, float speed, long beginTimeStamp)
        {
            // Returns the total travel time along the path and fills timeList with the arrival
            // time at each point, beginning with beginTimeStamp. A path of n points gives n
            // entries. A non-positive speed or a null path returns 0 and leaves timeList
            // untouched.
            if (speed <= 0 || areaList == null)
            {
                return 0;
            }
            if (timeList != null)
            {
                timeList.Clear();
            }
            else
            {
                timeList = new List<long>();
            }

            long totalTime = 0;
            // Each later entry is the previous entry plus that segment's time, so the list holds
            // absolute arrival stamps, not durations.
            timeList.Add(beginTimeStamp);
            long tempTime = 0;
            for (int i = 0; i < areaList.Length - 1; i++)
            {
                Vector2 v1 = areaList[i];
                float distance = Distance(v1, areaList[i + 1]);
                float sp = GetSpeed(speed, (int)v1.x, (int)v1.y);
                // The speed of a segment comes from the area at its starting point, and each
                // segment is truncated to a whole number before it is summed. For example, (0,0)
                // to (3,4) has distance 5, and at an adjusted speed of 304 it takes 5 * 304 / 304
                // = 5.
                tempTime = (long)(distance * Grid_Len / sp);
                timeList.Add(timeList[timeList.Count - 1] + tempTime);
                totalTime += tempTime;
            }
            return totalTime;
        }

        /// <summary>
        /// Same sum as above without the arrival list. This overload has no speed or null check, so
        /// a null path throws.
        /// </summary>
        public long GetMarchTimeBySpeedAndPaths(Vector2[] areaList, float speed)
        {
            long totalTime = 0;
            for (int i = 0; i < areaList.Length - 1; i++)
            {
                Vector3 v1 = areaList[i];
                float distance = Distance(v1, areaList[i + 1]);
                float sp = GetSpeed(speed, (int)v1.x, (int)v1.y);
                totalTime += (long)(distance * Grid_Len / sp);
            }
            return totalTime;
        }

        /// <summary>
        /// Integer-coordinate version; a non-positive speed returns 0, and the list must not be
        /// null.
        /// </summary>
        public long GetMarchTimeBySpeedAndPaths(List<IntVector2> areaList, float speed)
        {
            if (speed <= 0)
            {
                return 0;
            }

            long totalTime = 0;
            for (int i = 0; i < areaList.Count - 1; i++)
            {
                IntVector2 v1 = areaList[i];
                float distance = Distance(v1, areaList[i + 1]);
                float sp = GetSpeed(speed, v1.x, v1.y);
                totalTime += (long)(distance * Grid_Len / sp);
            }
            return totalTime;
        }

        /// <summary>
        /// Applies the modifiers of the area at (x, y). A missing area logs a warning and returns
        /// 0, whatever the input speed.
        /// </summary>
        public float GetSpeed(float speed, int x, int y)
        {
            Area tempArea = WorldMapManager.Instance.GetArea(x, y);
            if (tempArea == null)
            {
                LogHelper.LogWarning("Area is NULL at x = " + x + ",y = " + y);
                return 0;
            }
            return GetSpeed(speed, tempArea);
        }

        /// <summary>
        /// Sums the fractional speed modifiers from climate, terrain and water, then scales the
        /// input speed by 1 + sum. Config multipliers are in ten-thousandths, so 2000 becomes 0.2.
        /// A null area leaves the sum at 0 and returns the speed unchanged.
        /// </summary>
        public float GetSpeed(float speed, Area tempArea)
        {
            float add = 0;

            if (tempArea == null)
            {
                LogHelper.LogWarning("Area is NULL at GetSpeed()");
            }
            else
            {
                // The ignore list is re-read from config and parsed on every call. Areas whose
                // parent id appears in it get no climate modifier.
                List<int> arenaIDList = new List<int>();
                string[] arenaArr =
                    API.StringHelper.Split(API.Text.GetGameConfigString("RuinBattleSpeedIgnoreArena"), ',', StringSplitOptions.RemoveEmptyEntries);
                if (arenaArr != null)
                {
                    for (int i = 0; i < arenaArr.Length; ++i)
                    {
                        int arenaID = API.StringHelper.IntParse(arenaArr[i]);
                        arenaIDList.Add(arenaID);
                    }
                }

                // The "Climate.None" warning is also logged when the climate modifier is skipped
                // because the area's parent is on the ignore list.
                if (tempArea.climate != Climate.None && !arenaIDList.Contains(tempArea.parent))
                {
                    //气候参与地速计算
                    ClimateBuffInfo climateBuffInfo = API.Buff.GetClimateBuff((int)tempArea.climate);

                    if (climateBuffInfo == null)
                    {
                        LogHelper.LogWarning("ClimateBuffInfo is NULL at climate = " + tempArea.climate);
                    }
                    else
                    {
                        EffectTypeInfo effectTPInfo = API.Buff.GetEffectTypeInfo(API.StringHelper.IntParse(climateBuffInfo.BuffID));

                        if (effectTPInfo == null)
                        {
                            LogHelper.LogWarning("EffectTypeInfo is NULL at buffid = " + climateBuffInfo.BuffID);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(effectTPInfo.Packages))
                            {
                                CityPropPackInfo info = API.Buff.GetPackInfo(API.StringHelper.IntParse(effectTPInfo.Packages));
                                if (info != null)
                                {
                                    add = API.Buff.GetArmySpeedMul(info) / 10000f;
                                }
                            }
                        }
                    }
                }
                else
                {
                    LogHelper.LogWarning("ClimateBuffInfo is Climate.None");
                }

                //地形速度BUFF
                TerrainBuffInfo terRainBuffInfo = API.Buff.GetTerrainBuffInfo((int)tempArea.layer);
                // The terrain modifier adds to the climate modifier. A missing terrain entry or
                // empty BuffID contributes nothing, and only a missing effect entry is logged as
                // an error.
                if (terRainBuffInfo != null)
                {
                    if (!string.IsNullOrEmpty(terRainBuffInfo.BuffID))
                    {
                        EffectTypeInfo effectTRInfo = API.Buff.GetEffectTypeInfo(API.StringHelper.IntParse(terRainBuffInfo.BuffID));
                        if (effectTRInfo == null)
                        {
                            LogHelper.LogError("EffectTypeInfo is NULL at buffid = " + terRainBuffInfo.BuffID);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(effectTRInfo.Packages))
                            {
                                CityPropPackInfo info = API.Buff.GetPackInfo(API.StringHelper.IntParse(effectTRInfo.Packages));
                                if (info != null)
                                {
                                    add += API.Buff.GetArmySpeedMul(info) / 10000f;
                                }
                            }
                        }
                    }
                }
            }
            // The floor applies to climate plus terrain before the water bonus. For example, -0.3
            // and -0.4 sum to -0.7 and are raised to -0.6, and a later water bonus of 0.2 gives
            // -0.4.
            if (add < -0.6)
            {
                add = -0.6f;
            }

            // The water check prefers the terrain of the tile at the area's center and falls back
            // to the area's own layer when no tile is found. Lakes, rivers and seas add the role's
            // sea speed bonus.
            if (WorldMapManager.Instance.TileMap != null && tempArea != null)
            {
                int tileX = 0, tileY = 0;
                WorldMapManager.Instance.TileMap.GetDataCoordByTile(tempArea.center.x, tempArea.center.y, ref tileX, ref tileY);
                Vector2 tileIndex = new Vector2(tileX, tileY);
                Tile tileInfo = Tile.Get((int)tileIndex.x, (int)tileIndex.y);
                LayerSetting.TypeEnum terrainType = LayerSetting.TypeEnum.None;
                if (tileInfo != null)
                {
                    terrainType = tileInfo.GetTerrainType();
                }
                else
                {
                    if (null != tempArea)
                    {
                        terrainType = tempArea.layer;
                    }
                }
                //水域
                if (terrainType == LayerSetting.TypeEnum.Lake || terrainType == LayerSetting.TypeEnum.River || terrainType == LayerSetting.TypeEnum.Sea)
                {
                    add += API.Role.SeaSpeedAdd / 10000f;
                }
            }

            // For example, a sum of -0.4 turns a speed of 100 into 60.
            speed *= 1 + add; //有BUFF加速乘BUFF没BUFF乘原速

            return speed;
        }

        /// <summary>
        /// Euclidean distance in grid units, computed in floats. The Vector2 overload below does
        /// the same.
        /// </summary>
        float Distance(IntVector2 v1, IntVector2 v2)
        {
            float disX = v2.x - v1.x;
            float disY = v2.y - v1.y;
            return Mathf.Sqrt(disX * disX + disY * disY);
        }

        float Distance(Vector2 v1, Vector2 v2)
        {
            float disX = v2.x - v1.x;
            float disY = v2.y - v1.y;
            return Mathf.Sqrt(disX * disX + disY * disY);
        }

        /// <summary>
        /// 是否为联盟增益资源类型
        /// </summary>
        /// <param name="resBlock"></param>
        /// <returns></returns>
        public bool BeAllianceUnlockRes(ResourcesblockInfo resBlock)
        {
            // True when the block's resource type is in the resource-search list the config
            // returns for 4. It is false when the serializer is missing, and both the list and
            // resBlock must not be null.
            DResourceSearchSer dResUnLock = API.Serial.GetXmlSerializer<DResourceSearchSer>();
            if (null != dResUnLock)
            {
                List<DResourceSearchInfo> listResSource = dResUnLock.GetResInfoList(4);
                for (int i = 0; i < listResSource.Count; i++)
                {
                    DResourceSearchInfo info = listResSource[i];
                    if (null != info && info.ResType == resBlock.ResType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 是否为联盟获取资源类型
        /// </summary>
        /// <param name="resBlock"></param>
        /// <returns></returns>
        public bool BeAllianceGold(ResourcesblockInfo resBlock)
        {
            // Same test as BeAllianceUnlockRes against the list for 2.
            DResourceSearchSer dResUnLock = API.Serial.GetXmlSerializer<DResourceSearchSer>();
            if (null != dResUnLock)
            {
                List<DResourceSearchInfo> listResSource = dResUnLock.GetResInfoList(2);
                for (int i = 0; i < listResSource.Count; i++)
                {
                    DResourceSearchInfo info = listResSource[i];
                    if (null != info && info.ResType == resBlock.ResType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Treats iCount as seconds and picks the format by the largest non-zero unit. For example,
        /// 90061 gives days, hours, minutes and seconds of 1, 1, 1, 1, and 3725 gives the hour form
        /// with 1, 2, 5.
        /// </summary>
        public string GetTimeContent1(long iCount)
        {
            // Convert.ToInt32 throws OverflowException when iCount exceeds the Int32 range. This
            // holds for every GetTimeContent overload that takes seconds.
            TimeSpan _ts = new TimeSpan(0, 0, System.Convert.ToInt32(iCount));
            string str = "";
            if (_ts.Days > 0)
            {
                str = API.Text.GetUIString("TimeType0_ResourceBlock", _ts.Days, _ts.Hours, _ts.Minutes, _ts.Seconds);
            }
            else if (_ts.Hours > 0)
            {
                str = API.Text.GetUIString("TimeType1_ResourceBlock", _ts.Hours, _ts.Minutes, _ts.Seconds);
            }
            else if (_ts.Hours == 0 && _ts.Minutes > 0)
            {
                str = API.Text.GetUIString("TimeType2_ResourceBlock", _ts.Minutes, _ts.Seconds);
            }
            else if (_ts.Hours == 0 && _ts.Minutes == 0)
            {
                str = API.Text.GetUIString("TimeType3_ResourceBlock", _ts.Seconds);
            }
            return str;
        }

        /// <summary>
        /// Uses coarser units: days show days and hours, and hours show hours, with minutes only
        /// when they are non-zero. For example, 90000 gives the day form with 1, 1; 3600 gives
        /// TimeType8 with 1, 0; and 3660 gives TimeType6 with 1, 1.
        /// </summary>
        public string GetTimeContent2(long iCount)
        {
            TimeSpan _ts = new TimeSpan(0, 0, System.Convert.ToInt32(iCount));
            string str = "";
            if (_ts.Days > 0)
            {
                str = API.Text.GetUIString("TimeType4", _ts.Days, _ts.Hours);
            }
            else if (_ts.Hours > 0 && _ts.Minutes == 0)
            {
                str = API.Text.GetUIString("TimeType8", new object[] { _ts.Hours, _ts.Minutes});
            }
            else if (_ts.Hours > 0 && _ts.Minutes != 0)
            {
                str = API.Text.GetUIString("TimeType6", _ts.Hours, _ts.Minutes);
            }
            else if (_ts.Hours == 0 && _ts.Minutes > 0)
            {
                str = API.Text.GetUIString("TimeType7", new object[] { _ts.Minutes});
            }
            else if (_ts.Hours == 0 && _ts.Minutes == 0)
            {
                // Anything under a minute, including 0, is shown as one minute.
                str = API.Text.GetUIString("TimeType7" , 1);
            }
            return str;
        }

        /// <summary>
        /// Chooses the format by the number of ':'-separated fields: 3 fields give TimeType10, 2
        /// give TimeType2 and 4 give TimeType0. For example, "01:02:03" passes "01", "02" and "03".
        /// Any other count returns the input unchanged, and empty input returns an empty string.
        /// </summary>
        public string GetTimeContent3(string timeStr)
        {
            if (string.IsNullOrEmpty(timeStr))
            {
                return string.Empty;
            }
            string[] strArray = timeStr.Split(':');
            if (strArray.Length == 3)
            {
                return API.Text.GetUIString("TimeType10", strArray[0], strArray[1], strArray[2]);
            }
            else if (strArray.Length == 2)
            {
                return API.Text.GetUIString("TimeType2", strArray[0], strArray[1]);
            }
            else if (strArray.Length == 4)
            {
                return API.Text.GetUIString("TimeType0", strArray[0], strArray[1], strArray[2], strArray[3]);
            }
            return timeStr;
        }

        /// <summary>
        /// The day form drops seconds; for example, 90061 gives TimeType9 with 1, 1, 1. Zero
        /// seconds falls through to the seconds-only form with 0.
        /// </summary>
        public string GetTimeContent4(long iCount)
        {
            TimeSpan _ts = new TimeSpan(0, 0, System.Convert.ToInt32(iCount));
            string str = "";
            if (_ts.Days > 0)
            {
                str = API.Text.GetUIString("TimeType9", _ts.Days, _ts.Hours, _ts.Minutes);
            }
            else if (_ts.Hours > 0)
            {
                str = API.Text.GetUIString("TimeType1", _ts.Hours, _ts.Minutes, _ts.Seconds);
            }
            else if (_ts.Hours == 0 && _ts.Minutes > 0)
            {
                str = API.Text.GetUIString("TimeType2", _ts.Minutes, _ts.Seconds);
            }
            else
            {
                str = API.Text.GetUIString("TimeType3", _ts.Seconds);
            }
            return str;
        }
        /// <summary>
        /// Pads the hours, minutes and seconds to two digits but leaves days unpadded. Under one
        /// minute it still uses the minutes-and-seconds form; for example, 45 gives "00" and "45",
        /// and 3725 gives "01", "02", "05".
        /// </summary>
        public string GetTimeContent5(long iCount)
        {
            TimeSpan _ts = new TimeSpan(0, 0, System.Convert.ToInt32(iCount));
            string str = "";
            if (_ts.Days > 0)
            {
                str = API.Text.GetUIString("TimeType0_ResourceBlock", _ts.Days, _ts.Hours.ToString("00"), _ts.Minutes.ToString("00"), _ts.Seconds.ToString("00"));
            }
            else if (_ts.Hours > 0)
            {
                str = API.Text.GetUIString("TimeType1_ResourceBlock", _ts.Hours.ToString("00"), _ts.Minutes.ToString("00"), _ts.Seconds.ToString("00"));
            }
            else if (_ts.Hours == 0 && _ts.Minutes > 0)
            {
                str = API.Text.GetUIString("TimeType2_ResourceBlock", _ts.Minutes.ToString("00"), _ts.Seconds.ToString("00"));
            }
            else
            {
                str = API.Text.GetUIString("TimeType2_ResourceBlock", _ts.Minutes.ToString("00"), _ts.Seconds.ToString("00"));
            }
            return str;
        }
        /// <summary>
        /// Converts a calendar date and time to a day count with the time of day as a fraction.
        /// Out-of-range fields give 0.0. For example, 1900-01-01 00:00:00 gives 2.0, and the same
        /// day at 12:00 gives 2.5.
        /// </summary>
        public double date_from_tm(UInt32 wYear, UInt32 wMonth, UInt32 wDay, UInt32 wHour, UInt32 wMinute, UInt32 wSecond)
        {
            double ret = 0.0;
            if (wYear > 9999 || wMonth < 1 || wMonth > 12)
            {
                return ret;
            }
            // Gregorian rule: divisible by 4, and not by 100 unless also by 400. 1900 is therefore
            // common and 2000 is a leap year.
            bool isLeapYear = ((((wYear & 3) == 0) && (wYear % 100 != 0 || wYear % 400 == 0)));
            // Gives the month length from adjacent table entries. The extra day is added only when
            // the date itself is 29 February of a leap year, so that date passes the range check;
            // for example, 29 February 1900 gets a length of 28 and returns 0.0.
            int wDaysInMonth = MONTH_DAYS[wMonth] - MONTH_DAYS[wMonth - 1] + ((isLeapYear && wDay == 29 && wMonth == 2) ? 1 : 0);
            if (wDay < 1 || wDay > wDaysInMonth || wHour > 23 || wMinute > 59 || wSecond > 59)
            {
                return ret;
            }

            // get SERIAL
            long days = wYear * 365L + wYear / 4 - wYear / 100 + wYear / 400 + MONTH_DAYS[wMonth - 1] + wDay;
            // The year/4, /100 and /400 terms already count this year's leap day. January and
            // February dates come before it, so one day is removed.
            if (wMonth <= 2 && isLeapYear)
                --days;
            // For 1900-01-01 the serial sum is 693500 + 475 - 19 + 4 + 0 + 1 = 693961, which this
            // subtraction brings to 2.
            days -= 693959;
            double time = ((long)wHour * 3600L +    // hour
                (long)wMinute * 60L +
                (long)wSecond)
                / 86400d;
            // The fraction moves away from zero for negative day counts. For example, days = -1 at
            // 06:00 gives -1.25, not -0.75.
            ret = days + (days >= 0 ? time : -time);
            return ret;
        }

        /// <summary>
        /// The format string has no date specifiers, so the parsed value is the fixed moment
        /// 1970-01-01 08:00:00 plus the server timestamp in seconds. The fields of that wall-clock
        /// time are encoded, including the time of day.
        /// </summary>
        public double GetCurrentEncodeDate1()
        {
            DateTime shopTime = DateTime.Parse(DateTime.Now.ToString("1970-01-01 08:00:00")).AddSeconds(API.GameTime.GetServerTimestamp);
            return date_from_tm((uint)shopTime.Year, (uint)shopTime.Month, (uint)shopTime.Day, (uint)shopTime.Hour, (uint)shopTime.Minute, (uint)shopTime.Second);
        }

        /// <summary>
        /// Same wall-clock date as GetCurrentEncodeDate1, but encoded at midnight, so the result
        /// has no fractional part for non-negative day counts.
        /// </summary>
        public double GetCurrentEncodeDate2()
        {
            DateTime shopTime = DateTime.Parse(DateTime.Now.ToString("1970-01-01 08:00:00")).AddSeconds(API.GameTime.GetServerTimestamp);
            return date_from_tm((uint)shopTime.Year, (uint)shopTime.Month, (uint)shopTime.Day, 0, 0, 0);
        }

        /// <summary>
        /// 调整矩形外框大小
        /// </summary>
        /// <param name="image"></param>
        /// <param name="maxValue"></param>
        public void AdjustRectEnclosure(Image image, float maxValue)
        {
            // Scales the image so that its longer preferred side equals maxValue while keeping the
            // aspect ratio. For example, a preferred size of 200x100 with maxValue 50 becomes
            // 50x25, and a square image becomes maxValue by maxValue.
            if (null == image)
            {
                return;
            }
            if (image.preferredHeight < image.preferredWidth)
            {
                float rate = image.preferredHeight / image.preferredWidth;
                image.rectTransform.sizeDelta = new Vector2(maxValue,
                    maxValue * rate);
            }
            else
            {
                float rate = image.preferredWidth / image.preferredHeight;
                image.rectTransform.sizeDelta = new Vector2(maxValue * rate,
                    maxValue);
            }
        }

        /// <summary>
        /// Returns the main city's UID while the main city scene is running, and an empty string
        /// otherwise.
        /// </summary>
        private string GetCityUID()
        {
            if (API.SceneService.StateRunning<MainCitySceneService>())
            {
                MainCitySceneService service = API.SceneService.Get<MainCitySceneService>();
                return service.CityUID;
            }
            return string.Empty;
        }
        /// <summary>
        /// Plays the button sound and shows the configured dialog for this building action. When a
        /// level reward is due, the reward dialog is shown first and the action dialog is passed to
        /// InsertDialog. Returns false when neither dialog is configured.
        /// </summary>
        public bool OnShowDialogue(VarStore varstore, int innerBuildType, int buildLv, int buildID,
            DCDialogInnerBuildKVInfo.EnumFunType enumFunType)
        {
            switch (enumFunType)
            {
                case DCDialogInnerBuildKVInfo.EnumFunType.Construct:
                    //开始升级
                    API.Sound.PlayUIAudio("Inner_Build_Common");
                    break;
                default:
                    API.Sound.PlayUIAudio("ButtonClick");
                    break;
            }
            DBuildLevelRewardSer xmlBuildReward = API.Serial.GetXmlSerializer<DBuildLevelRewardSer>();
            DCDialogInnerBuildLvUpRewardKVSer xmlReward = API.Serial.GetXmlSerializer<DCDialogInnerBuildLvUpRewardKVSer>();
            DCDialogInnerBuildLvUpRewardKVInfo rewardInfo = null;
            InnerBuildUpgradeRewardDataSvr svrInnerBuildUpgradeReward = API.DataService.Get<InnerBuildUpgradeRewardDataSvr>();
            VarStore varRewardDialog = null;
            if (null != xmlBuildReward && null != xmlReward && null != svrInnerBuildUpgradeReward)
            {
                int lastObtainedLv = svrInnerBuildUpgradeReward.GetObtainedLv(innerBuildType);
                // A reward dialog is considered only when this level is above the last level whose
                // reward was obtained, and both configs agree that this building, action and level
                // carry a reward.
                if (lastObtainedLv < buildLv)
                {
                    bool buildLevelHasReward = xmlBuildReward.HasReward(innerBuildType, buildLv);
                    rewardInfo = xmlReward.GetByInnerBuildType(innerBuildType, enumFunType, buildLv);
                    if (null != rewardInfo && buildLevelHasReward)
                    {
                        // The reward request is sent 0.3 seconds after the dialog action fires.
                        // GetCityUID is evaluated then, not when the dialog is built, so it
                        // reflects the scene at send time.
                        OnActionCallback action = () =>
                        {
                            Helper.Timer.CreateNormalTimer("DelayAskInnerBuildUpdateReward", 0.3f, (VarStore var) =>
                            {
                                VarStore param = VarStore.CreateVarStore();
                                param.AddInt(5);
                                param.AddInt(innerBuildType);
                                param.AddInt(buildID);
                                param.AddString(GetCityUID());
                                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BUILDING, param);
                            }, null);
                        };
                        varRewardDialog = VarStore.CreateVarStore();
                        varRewardDialog.AddObject(new CDialogDataFromOuter(rewardInfo.ID, rewardInfo.Title, null, action));
                    }
                }
            }

            VarStore varUpgradeDialog = null;
            DCDialogInnerBuildKVSer xmlInnerBuildDlg = API.Serial.GetXmlSerializer<DCDialogInnerBuildKVSer>();
            if (null != xmlInnerBuildDlg)
            {
                DCDialogInnerBuildKVInfo innerBuildDlgInfo = xmlInnerBuildDlg.GetByInnerBuildType(innerBuildType, enumFunType);
                if (null != innerBuildDlgInfo)
                {
                    varUpgradeDialog = VarStore.CreateVarStore();
                    // The caller's values are copied one by one into a new VarStore, so later
                    // changes to varstore do not reach the dialog.
                    VarStore varParams = VarStore.CreateVarStore();
                    if (null != varstore)
                    {
                        for (int j = 0; j < varstore.GetCount(); ++j)
                        {
                            varParams.AddVar(varstore.GetVar(j));
                        }
                    }
                    varUpgradeDialog.AddObject(new CDialogDataFromOuter(innerBuildDlgInfo.DialogID, innerBuildDlgInfo.Title, varParams, null));
                }
            }

            // If the dialog panel is already running it is updated in place; otherwise it is
            // opened with the dialog data. The same rule applies to the action dialog in the
            // branch below.
            if (null != varRewardDialog)
            {
                if (API.UIService.StateRunning<CDialogPanelService>())
                {
                    //正在激活
                    CDialogPanelService service = API.UIService.Get<CDialogPanelService>();
                    service.UpdateUI(varRewardDialog);
                }
                else
                {
                    //未激活
                    API.UIService.Open<CDialogPanelService>(varRewardDialog);
                }
                API.UIService.Get<CDialogPanelService>().InsertDialog(varUpgradeDialog);
                return true;
            }
            else if (null != varUpgradeDialog)
            {
                if (API.UIService.StateRunning<CDialogPanelService>())
                {
                    API.UIService.Get<CDialogPanelService>().UpdateUI(varUpgradeDialog);
                }
                else
                {
                    API.UIService.Open<CDialogPanelService>(varUpgradeDialog);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts (type name, value) pairs into typed VarStore entries in list order.
        /// Unrecognised type names add nothing, so the values after them sit at earlier positions
        /// than their list index. A null list gives null, and an empty list gives an empty
        /// VarStore.
        /// </summary>
        public VarStore ParseParams(List<SS_ItemInfo> param)
        {
            if (null != param)
            {
                VarStore varStore = VarStore.CreateVarStore();
                for (int i = 0; i < param.Count; ++i)
                {
                    switch (param[i].ItemName)
                    {
                        case "bool":
                            varStore.AddBool(API.Tools.BoolParse(param[i].ItemVaule));
                            break;
                        case "byte":
                            varStore.AddByte(API.Tools.ByteParse(param[i].ItemVaule));
                            break;
                        case "int":
                            varStore.AddInt(API.Tools.IntParse(param[i].ItemVaule));
                            break;
                        case "int64":
                        case "long":
                            varStore.AddInt64(API.Tools.IntParse(param[i].ItemVaule));
                            break;
                        case "string":
                        case "wstring":
                            varStore.AddString(param[i].ItemVaule);
                            break;
                    }
                }
                return varStore;
            }
            return null;
        }



        /// <summary>
        /// Shows the drop sources of a hero or item id: a talent-tree preview for talent items and
        /// a card list for everything else. It first shows any time-left text as a system message.
        /// A missing config or source entry does nothing.
        /// </summary>
        public void OnShowDropUI(string strSourceID)
        {
            DFreeTalentItemSer dFreeTalentItem =API.Serial.GetXmlSerializer<DFreeTalentItemSer>();
            DRandTalentBookSer dRandTalentBook = API.Serial.GetXmlSerializer<DRandTalentBookSer>();
            if (dFreeTalentItem == null || dRandTalentBook == null)
            {
                return;
            }
            var sourceInfo = DSerMgr.Ins.HeroSer.GetHeroInfoByHeroId(strSourceID);
            if (sourceInfo == null)
            {
                return;
            }
            String timeLeft = string.Empty;
            List<MaterialCard> getPercentData = HeroManager.Instance.GetDropPercentData(strSourceID, false, ref timeLeft);
            if (!string.IsNullOrEmpty(timeLeft))
            {
                API.CommonUI.ShowSystemText(timeLeft, Civilization.Lanuch.SystemText.SystemType.Text, false);
            }
            
            // Item type 37, or any id listed as a random talent book, takes the talent preview
            // path. Its VarStore starts with the card count, followed by one cell per card that
            // has a free-talent config entry, carrying its learn level and drop weight.
            if (sourceInfo.ItemType == 37 || dRandTalentBook.GetRandBookInfo(strSourceID) != null)
            {
                if (dFreeTalentItem != null)
                {
                    DFreeTalentItemInfo temDFreeTalentItemInfo = null;
                    MaterialCard cMaterialCard = null;
                    VarStore data = VarStore.CreateVarStore();
                    data.AddInt(getPercentData.Count);
                    for (int i = 0; i < getPercentData.Count; i++)
                    {
                        cMaterialCard = getPercentData[i];
                        FreeTalentPointCellData cFreeTalentPointCellData = new FreeTalentPointCellData();
                        temDFreeTalentItemInfo = dFreeTalentItem.GetByID(cMaterialCard.strID);
                        if (temDFreeTalentItemInfo == null)
                        {
                            continue;
                        }
                        cFreeTalentPointCellData.dfreeItemInfo = temDFreeTalentItemInfo;
                        cFreeTalentPointCellData.needHeroLv = cFreeTalentPointCellData.dfreeItemInfo.LearnLevel;
                        cFreeTalentPointCellData.weightPercent = cMaterialCard.pubPercent;
                        data.AddObject(cFreeTalentPointCellData);
                    }
                    API.UIService.Open<TalentTreePreviewPanelService>(data);
                }
            }
            else
            {
                // The card panel reads two leading ints, 1 and 6, then the card count and the
                // cards in order.
                VarStore data = VarStore.CreateVarStore();
                data.AddInt(1);
                data.AddInt(6);
                data.AddInt(getPercentData.Count);
                for (int i = 0; i < getPercentData.Count; i++)
                {
                    data.AddObject(getPercentData[i]);
                }
                API.UIService.Open<HeroDropCardsPanelService>(data);
            }
        }

        /// <summary> 获取翻译key </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public  string GetTranslationKey(string content)
        {
            // Builds a key from 6 characters taken at even steps of length/6. For example, a
            // 13-character "abcdefghijklm" has step 2 and gives "acegik", and a 7-character string
            // gives its first 6 characters. Strings of 6 or fewer characters are returned whole,
            // and null or empty input gives an empty string.
            string key=string.Empty;
            if (!string.IsNullOrEmpty(content))
            {
                if (content.Length>6)
                {
                    int result = content.Length/6;
                    for (int i = 0; i < 6; i++)
                    {
                        key += content.Substring(i*result, 1);
                    }
                }
                else
                {
                    key = content;
                }
            }
            return key;
        }
    }
}
