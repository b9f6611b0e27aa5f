/*
 * Describes one personal building type from XML. The constructor reads the building-wide
 * attributes, and then OnEditorExportXml is called once per level row to fill lvInfoArr with
 * LvInfo entries. GetLvInfo, GetResType and the min and max helpers all read that array. The min
 * and max helpers take the first and last entries, so the rows are expected in ascending level
 * order. SetIsSameImg must run after the level rows are loaded, because it compares their
 * UITexture values.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DPersonalBuildInfo : DInfoBase
    {
        /// <summary>
        /// Per-level data of a building, parsed from one level row. The consumption attributes go
        /// through ParseListII into item lists, and the rest are read as integers or strings.
        /// </summary>
        public class LvInfo : DInfoBase
        {
            public LvInfo(XMLNode table)
            {
                Level = API.StringHelper.IntParse(table.GetValue("@Level"));
                MaxDur = API.StringHelper.IntParse(table.GetValue("@MaxDur"));
                UpgradeResourceConsume = ParseListII<II_ItemInfo>(table.GetValue("@UpgradeResourceConsume"));
                UpgradeCapitalConsume = ParseListII<II_ItemInfo>(table.GetValue("@UpgradeCapitalConsume"));
                ItemConsume = ParseListII<SI_ItemInfo>(table.GetValue("@ItemConsume"));
                UpgradeTime = API.StringHelper.IntParse(table.GetValue("@UpgradeTime"));
                MaxDur = API.StringHelper.IntParse(table.GetValue("@MaxDur"));
                EffectBuff = API.StringHelper.IntParse(table.GetValue("@EffectBuff"));
                LevelDesc = table.GetValue("@LevelDesc");
                Model = table.GetValue("@Model");
                UITexture = table.GetValue("@UITexture");
                BuildingEffectPrefab = table.GetValue("@BuildingEffectPrefab");
                NeedCastleLevel = API.StringHelper.IntParse(table.GetValue("@NeedCastleLevel"));
                NeedCastleLevelConfusion = API.StringHelper.IntParse(table.GetValue("@NeedCastleLevelConfusion"));
                ResType = API.StringHelper.IntParse(table.GetValue("@ResType"));
                ResInc = API.StringHelper.IntParse(table.GetValue("@ResInc"));
                RewardID = API.StringHelper.IntParse(table.GetValue("@RewardID"));
            }
            public int Level { get; private set; }
            public int MaxDur { get; private set; }
            public List<II_ItemInfo> UpgradeResourceConsume { get; private set; }
            public List<II_ItemInfo> UpgradeCapitalConsume { get; private set; }
            public List<SI_ItemInfo> ItemConsume { get; private set; }
            public int UpgradeTime { get; private set; }
            public int EffectBuff { get; private set; }
            public int NeedCastleLevel { get; private set; }
            public int NeedCastleLevelConfusion { get; private set; }
            public string LevelDesc { get; private set; }
            public string Model { get; private set; }
            public string UITexture { get; private set; }
            public string BuildingEffectPrefab { get; private set; }
            /// <summary>
            /// 消耗资源的类型
            /// </summary>
            public int ResType { get; private set; }
            public int ResInc { get; private set; }
            public int RewardID { get; private set; }
        }

        /// <summary>
        /// BuildingType is cast directly from an integer attribute, so the values follow
        /// declaration order. PBT_PUBLIC is 0 and PBT_OCCUPY_FOREVER is 12. PBT_DECORATION_WALL is
        /// pinned to 14, so no member has the value 13. PBT_DECORATION_TREE and PBT_MAX follow as
        /// 15 and 16.
        /// </summary>
        public enum PersonalBuildingType
        {
            PBT_PUBLIC,
            PBT_RES,
            PBT_SPECIAL_RES,
            PBT_GARDEN,
            PBT_RELIGION,
            PBT_WARNING,
            PBT_ARMY_FARM,
            PBT_ISLAND_GARDEN, 
            PBT_STATUS,
            PBT_WILD_ONE,
            PBT_WILD_TWO,
            PBT_TRADE,
            PBT_OCCUPY_FOREVER,//永久性占领万民殿
            PBT_DECORATION_WALL = 14,//DLC0.0.0.2: 添加城墙装饰
            PBT_DECORATION_TREE,
            PBT_MAX,
        }

        //建筑界面上，功能Toggle的类型
        public enum PersonalToggleType
        {
            /// <summary>
            /// The ToggleType property is a plain int, not this enum. The members here take the
            /// values 0 (None) through 4 (ZiYuan) in order.
            /// </summary>
            None,   // 不显示
            Junshi, // 军事
            ReWen,  // 人文
            DiaoXiang,  // 雕像
            ZiYuan,
        }

        /// <summary>
        /// 建筑图片与建筑表现是否不随建筑等级影响， 比如ID:4 的建筑
        /// </summary>
        public bool SameImg { get; private set; }

        public int CityType { get; private set; }

        public string Name { get; private set; }

        public int CanLevelUp { get; private set; }
        /// <summary>
        /// 建筑大小可随建筑等级变化
        /// </summary>
        public List<int> BuildGridLevel { get; private set; }
        /// <summary>
        /// 建筑大小改变时，网格类型也改变
        /// </summary>
        public int BuildGridType { get; private set; }

        /// <summary>
        /// Set by casting the raw integer, so an attribute value outside the enum is still stored
        /// as it is.
        /// </summary>
        public PersonalBuildingType BuildingType { get; private set; }

        public int CanTans { get; private set; }

        public int MaxBuildArmy { get; private set; }

        public int UnlockLevel { get; private set; }

        public int NewLandLvLimitPlus { get; private set; }
        public int CivLandLvLimitPlus { get; private set; }
        public string BuildingDesc { get; private set; }
        public int CanChangeName { get; private set; }
        public int DontShowInTheList { get; private set; }
        public int ToggleType { get; private set; }
        public int ShowRegionName { get; private set; }
        public List<int> GridInfo { get; private set; }

        /// <summary>
        /// One entry per level row. It is null until the first OnEditorExportXml call allocates it,
        /// and every level lookup in this class reads it.
        /// </summary>
        public LvInfo[] lvInfoArr { get; private set; }

        /// <param name="lv"></param>
        /// <returns></returns>
        public DPersonalBuildInfo.LvInfo GetLvInfo(int lv)
        {
            if (lvInfoArr != null)
            {
                for (int i = 0; i < lvInfoArr.Length; i++)
                {
                    if (lvInfoArr[i].Level == lv)
                    {
                        return lvInfoArr[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Falls back to the first row's ResType when the requested level has no row, and returns 0
        /// only when no rows exist. For example, with rows for levels 1 to 5, a request for level 9
        /// gives row 0's ResType.
        /// </summary>
        public int GetResType(int buildLv)
        {
            DPersonalBuildInfo.LvInfo info = GetLvInfo(buildLv);
            if (info != null)
            {
                return info.ResType;
            }

            if (lvInfoArr != null && lvInfoArr.Length > 0)
            {
                return lvInfoArr[0].ResType;
            }

            return 0;
        }

        /// <summary>
        /// Reads the Level of the last row, which is the highest level only if the rows were stored
        /// in ascending order. Returns 0 when nothing is loaded.
        /// </summary>
        public int GetBuildMaxLv()
        {
            if (lvInfoArr == null)
            {
                return 0;
            }

            return lvInfoArr[lvInfoArr.Length - 1].Level;
        }

        /// <summary>
        /// Reads the Level of the first row and returns 0 when nothing is loaded. It is the
        /// counterpart of GetBuildMaxLv.
        /// </summary>
        public int GetBuildMinLv()
        {
            if (lvInfoArr == null)
            {
                return 0;
            }

            return lvInfoArr[0].Level;
        }
        
        /// <summary>
        /// Compares each neighbouring pair of UITexture values, and a single difference sets
        /// SameImg to false. A null array, a single row, or all-equal textures set it to true. For
        /// textures A, A, B, the second pair differs, so the result is false.
        /// </summary>
        public void SetIsSameImg()
        {
            if (null == lvInfoArr)
            {
                this.SameImg = true;
                return;
            }
            
            for (int i = 0; i < lvInfoArr.Length - 1; ++i)
            {
                if (lvInfoArr[i].UITexture != lvInfoArr[i + 1].UITexture)
                {
                    this.SameImg = false;
                    return;
                }
            }
                
            this.SameImg = true;
        }

        /// <summary>
        /// Returns the first row instead of searching by level, which matches GetBuildMinLv.
        /// </summary>
        public LvInfo GetMinLvInfo()
        {
            if (lvInfoArr == null)
            {
                return null;
            }

            return lvInfoArr[0];
        }

        #region Editor Methods

        /// <summary>
        /// Reads only the building-wide attributes. lvInfoArr stays null until level rows are added
        /// through OnEditorExportXml.
        /// </summary>
        public DPersonalBuildInfo(XMLNode table)
        {
            CityType = API.StringHelper.IntParse(table.GetValue("@CityType"));
            Name = table.GetValue("@Name");
            CanLevelUp = API.StringHelper.IntParse(table.GetValue("@CanLevelUp"));
            BuildingType = (PersonalBuildingType)API.StringHelper.IntParse(table.GetValue("@BuildingType"));
            // BuildGridLevel stays null when the attribute is null or empty. Otherwise each
            // comma-separated piece is parsed, so "1,2,3" becomes [1, 2, 3].
            string tempBuildGridLevel = table.GetValue("@BuildGridLevel");
            if (!string.IsNullOrEmpty(tempBuildGridLevel))
            {
                string[] value = tempBuildGridLevel.Split(',');
                if (value != null)
                {
                    BuildGridLevel = new List<int>();
                    for (int i = 0; i < value.Length; ++i)
                    {
                        BuildGridLevel.Add(API.StringHelper.IntParse(value[i]));
                    }
                }
            }
            BuildGridType = API.StringHelper.IntParse(table.GetValue("@BuildGridType"));
            CanTans = API.StringHelper.IntParse(table.GetValue("@CanTans"));
            MaxBuildArmy = API.StringHelper.IntParse(table.GetValue("@MaxBuildArmy"));
            UnlockLevel = API.StringHelper.IntParse(table.GetValue("@UnlockLevel"));
            NewLandLvLimitPlus = API.StringHelper.IntParse(table.GetValue("@NewLandLvLimitPlus"));
            CivLandLvLimitPlus = API.StringHelper.IntParse(table.GetValue("@CivLandLvLimitPlus"));
            BuildingDesc = table.GetValue("@BuildingDesc");
            CanChangeName = API.StringHelper.IntParse(table.GetValue("@CanChangeName"));
            DontShowInTheList = API.StringHelper.IntParse(table.GetValue("@DontShowInTheList"));
            ToggleType = API.StringHelper.IntParse(table.GetValue("@ToggleType"));
            ShowRegionName = API.StringHelper.IntParse(table.GetValue("@ShowRegionName"));
            GridInfo = ParseInt32List(table.GetValue("@GridInfo"));
        }

        /// <summary>
        /// Stores one level row at index iRow. The first call sizes the array to iMaxRows and later
        /// calls reuse that array, so iRow must stay below the first iMaxRows. Rows should also
        /// arrive in ascending level order so the min and max helpers work.
        /// </summary>
        public void OnEditorExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (lvInfoArr == null)
            {
                lvInfoArr = new LvInfo[iMaxRows];
            }
            lvInfoArr[iRow] = new LvInfo(table);
        }

        #endregion
    }
}
