/*
 * Defines a group of table row classes, each built from one XMLNode. Every constructor looks up
 * '@'-prefixed attributes and parses numbers with API.StringHelper or API.Tools. Lists are split
 * on ',', either directly or through DInfoBase helpers, and the results are exposed through
 * read-only properties. DBattleEffectInfo decodes optional three-part alpha and color specs, and
 * DBigTreaInfo gathers sub-reward rows through repeated OnEditorExportXml calls.
 * DBigTreasureDateInfo turns a date range into a check against server time. SubRewards is the only
 * property assigned after construction.
 */
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// One row of fourteen attributes: eleven ints, a skill list and two nickname IDs that stay as
    /// strings.
    /// </summary>
    public class Dbase_configInfo : DInfoBase
    {
        private int mId;
        private int mType;
        private int mLevel;
        private int mStamina;
        private int mPolicy;
        private List<int> mSkills;
        private int mSkillLevel;
        private int mBindingId;
        private int mDrop;
        private int mSpecialDrop;
        private int mTotalValue;
        private int mTotalPeople;
        private string mNickNameID;
        private string mBigNickNameID;

        public Dbase_configInfo(XMLNode table)
        {
            mId = API.StringHelper.IntParse(table.GetValue("@Id"));
            mType = API.StringHelper.IntParse(table.GetValue("@Type"));
            mLevel = API.StringHelper.IntParse(table.GetValue("@Level"));
            mStamina = API.StringHelper.IntParse(table.GetValue("@Stamina"));
            mPolicy = API.StringHelper.IntParse(table.GetValue("@Policy"));
            // The base class's ParseInt32List splits @Skills on ',' and keeps the order of the
            // attribute. SkillLevel below is one int for the whole row, not a per-skill list.
            mSkills = ParseInt32List(table.GetValue("@Skills"), ',');
            mSkillLevel = API.StringHelper.IntParse(table.GetValue("@SkillLevel"));
            mBindingId = API.StringHelper.IntParse(table.GetValue("@BindingId"));
            mDrop = API.StringHelper.IntParse(table.GetValue("@Drop"));
            mSpecialDrop = API.StringHelper.IntParse(table.GetValue("@SpecialDrop"));
            mTotalValue = API.StringHelper.IntParse(table.GetValue("@TotalValue"));
            mTotalPeople = API.StringHelper.IntParse(table.GetValue("@TotalPeople"));
            // Both nickname IDs are kept as text, and no numeric parse is applied to them.
            mNickNameID = table.GetValue("@NickNameID");
            mBigNickNameID = table.GetValue("@BigNickNameID");
        }

        public int Id
        {
            get { return mId; }
        }

        public int Type
        {
            get { return mType; }
        }

        public int Level
        {
            get { return mLevel; }
        }

        public int Stamina
        {
            get { return mStamina; }
        }

        public int Policy
        {
            get { return mPolicy; }
        }

        public List<int> Skills
        {
            get { return mSkills; }
        }

        public int SkillLevel
        {
            get { return mSkillLevel; }
        }

        public int BindingId
        {
            get { return mBindingId; }
        }

        public int Drop
        {
            get { return mDrop; }
        }

        public int SpecialDrop
        {
            get { return mSpecialDrop; }
        }

        public int TotalValue
        {
            get { return mTotalValue; }
        }

        public int TotalPeople
        {
            get { return mTotalPeople; }
        }

        public string NickNameID
        {
            get { return mNickNameID; }
        }

        public string BigNickNameID
        {
            get { return mBigNickNameID; }
        }
    }


    #region 战斗

    /// <summary>
    /// Holds the MaxRank for one EraID, both parsed as ints.
    /// </summary>
    public class DBattleArenaStageInfo : DInfoBase
    {
        private int mEraID;
        private int mMaxRank;

        public DBattleArenaStageInfo(XMLNode table)
        {
            mEraID = API.StringHelper.IntParse(table.GetValue("@EraID"));
            mMaxRank = API.StringHelper.IntParse(table.GetValue("@MaxRank"));
        }

        public int EraID
        {
            get { return mEraID; }
        }

        public int MaxRank
        {
            get { return mMaxRank; }
        }
    }


    /// <summary>
    /// Describes one battle effect and does not derive from DInfoBase. It parses through API.Tools
    /// and Lanuch.Utils.LaunchUtils instead of API.StringHelper. Alpha and Color are flags that
    /// tell whether the matching style, duration and value fields were filled.
    /// </summary>
    public class DBattleEffectInfo
    {
        public DBattleEffectInfo(XMLNode table)
        {
            ID = table.GetValue("@ID");
            SourceID = table.GetValue("@SourceID");
            Animation = table.GetValue("@Animation");
            Cycle = API.Tools.IntParse(table.GetValue("@Cycle"));
            Name = table.GetValue("@Name");
            DestroyTime = API.Tools.FloatParse(table.GetValue("@DestroyTime"));
            // The table value is divided by 1000f, so 250 in the table gives a DelayTime of 0.25.
            DelayTime = API.Tools.FloatParse(table.GetValue("@DelayTime"))/1000f;
            ActionSpeed = API.Tools.FloatParse(table.GetValue("@Speed"));
            TurnDir = API.Tools.IntParse(table.GetValue("@TurnDir"));
            Priority = API.Tools.IntParse(table.GetValue("@Priority"));
            // @Alpha holds style, duration and value in that order: "1,0.5,0.3" gives AlphaStyle
            // 1, AlphaDuration 0.5 and AlphaValue 0.3. A non-empty value with any other part count
            // leaves Alpha at its default false and the three fields at 0.
            var alphaStr = table.GetValue("@Alpha");
            if (!string.IsNullOrEmpty(alphaStr))
            {
                var alphas = Lanuch.Utils.LaunchUtils.Split(alphaStr, ',');
                if (alphas.Length == 3)
                {
                    Alpha = true;
                    AlphaStyle = API.Tools.IntParse(alphas[0]);
                    AlphaDuration = API.Tools.FloatParse(alphas[1]);
                    AlphaValue = API.Tools.FloatParse(alphas[2]);
                }
            }
            else
            {
                Alpha = false;
            }
            // @Color uses the same three-part layout, but its third part goes to
            // LaunchUtils.ColorParse. Because the whole string is split on ',' first, that color
            // text cannot contain a comma, or the part count stops being 3 and ColorValue keeps
            // its default.
            var colorStr = table.GetValue("@Color");
            if (!string.IsNullOrEmpty(colorStr))
            {
                var colors = Lanuch.Utils.LaunchUtils.Split(colorStr, ',');
                if (colors.Length == 3)
                {
                    Color = true;
                    ColorStyle = API.Tools.IntParse(colors[0]);
                    ColorDuration = API.Tools.FloatParse(colors[1]);
                    ColorValue = Lanuch.Utils.LaunchUtils.ColorParse(colors[2]);
                }
            }
            else
            {
                Color = false;
            }
            // This key has a leading '@', like every other lookup in this file. Whatever
            // GetValue returns for it decides between the parsed color and white.
            var fromColor = table.GetValue("@FromColor");
            if (!string.IsNullOrEmpty(fromColor))
            {
                FromColor = Lanuch.Utils.LaunchUtils.ColorParse(fromColor);
            }
            else
            {
                // The type is written in full because, inside this class, the simple name Color
                // refers to the bool property and not to UnityEngine.Color.
                FromColor = UnityEngine.Color.white;
            }
        }

        public string ID { get; private set; }

        public string SourceID { get; private set; }

        public string Animation { get; private set; }

        public int Cycle { get; private set; }

        public string Name { get; private set; }

        public float DestroyTime { get; private set; }

        public float DelayTime { get; private set; }

        public float ActionSpeed { get; private set; }

        public bool Alpha { get; private set; }

        public int AlphaStyle { get; private set; }

        public float AlphaValue { get; private set; }

        public float AlphaDuration { get; private set; }

        public bool Color { get; private set; }

        public int ColorStyle { get; private set; }

        public UnityEngine.Color ColorValue { get; private set; }

        public float ColorDuration { get; private set; }

        public UnityEngine.Color FromColor { get; private set; }

        public int TurnDir { get; private set; }

        public int Priority { get; private set; }
    }


    public class DBattleTerrainTypeInfo
    {
        public DBattleTerrainTypeInfo(XMLNode table)
        {
            Type = API.StringHelper.IntParse(table.GetValue("@Type"));
            ShowType = API.StringHelper.IntParse(table.GetValue("@ShowType"));
            // Uses StringHelper.ParseVector3, a different helper from the Vector3Parse used by
            // DBuildProgressBarConfInfo.
            UpPos = API.StringHelper.ParseVector3(table.GetValue("@UpPos"));
            BackPos = API.StringHelper.ParseVector3(table.GetValue("@BackPos"));
            EffectRunEffect = table.GetValue("@EffectRunEffect");
            Background = table.GetValue("@Background");
            Upground = table.GetValue("@Upground");
            Background45 = table.GetValue("@Background45");
            Upground45 = table.GetValue("@Upground45");
        }

        public int Type { get; private set; }

        public int ShowType { get; private set; }

        public UnityEngine.Vector3 UpPos { get; private set; }

        public UnityEngine.Vector3 BackPos { get; private set; }

        public string EffectRunEffect { get; private set; }

        public string Background { get; private set; }

        public string Upground { get; private set; }

        public string Background45 { get; private set; }

        public string Upground45 { get; private set; }
    }

    #endregion


    #region 宝藏屋
    /// <summary>
    /// Treasure refresh row. The constructor fills every property except SubRewards, which stays
    /// null until OnEditorExportXml is called.
    /// </summary>
    public class DBigTreaInfo : DInfoBase
    {
        public DBigTreaInfo(XMLNode table)
        {
            Type = API.StringHelper.IntParse(table.GetValue("@Type"));
            Date = API.StringHelper.IntParse(table.GetValue("@Date"));
            RegionsCount = API.StringHelper.IntParse(table.GetValue("@RegionsCount"));
            // @RegionsID is split on ',' and each piece parsed, so "3,8,12" gives [3, 8, 12].
            // RegionsCount comes from its own attribute and is not compared with RegionsID.Length.
            // A null attribute makes Split throw, and an empty one gives a one-element array.
            var regIds = table.GetValue("@RegionsID");
            var ids = regIds.Split(',');
            RegionsID = new int[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                RegionsID[i] = API.StringHelper.IntParse(ids[i]);
            }
            RefreshEra = API.StringHelper.IntParse(table.GetValue("@RefreshEra"));
            TreasureType = API.StringHelper.IntParse(table.GetValue("@TreasureType"));
            MaxCount = API.StringHelper.IntParse(table.GetValue("@MaxCount"));
        }

        public int Type { get; private set; }

        public int Date { get; private set; }

        public int RegionsCount { get; private set; }

        public int[] RegionsID { get; private set; }

        public int RefreshEra { get; private set; }

        public int TreasureType { get; private set; }

        public int MaxCount { get; private set; }

        public SubRewardInfo[] SubRewards { get; private set; }

        /// <summary>
        /// The first call allocates SubRewards with iMaxRows slots, and every call stores its row
        /// at iRow. Later calls ignore iMaxRows, so iRow must stay below the first call's iMaxRows
        /// or the assignment throws IndexOutOfRangeException. Slots never passed stay null, and
        /// repeating an iRow replaces the earlier entry.
        /// </summary>
        public void OnEditorExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (null == SubRewards)
            {
                SubRewards = new SubRewardInfo[iMaxRows];
            }

            SubRewards[iRow] = new SubRewardInfo(table);
        }

        /// <summary>
        /// One sub-reward entry built from its own XMLNode.
        /// </summary>
        public class SubRewardInfo
        {
            public SubRewardInfo(XMLNode table)
            {
                ID = API.StringHelper.IntParse(table.GetValue("@ID"));
                Time = table.GetValue("@Time");
                Count = API.StringHelper.IntParse(table.GetValue("@Count"));
                Weight = API.StringHelper.IntParse(table.GetValue("@Weight "));
                // Parsed like RegionsID: split on ',', one int per piece, order kept, with the
                // same null and empty behavior.
                var treaIds = table.GetValue("@TreasureIDs");
                var ids = treaIds.Split(',');
                TreasureIDs = new int[ids.Length];
                for (int i = 0; i < ids.Length; i++)
                {
                    TreasureIDs[i] = API.StringHelper.IntParse(ids[i]);
                }
            }

            public SubRewardInfo(int c, int w)
            {
            }


            public int ID { get; private set; }

            public string Time { get; private set; }

            public int Count { get; private set; }

            public int Weight { get; private set; }

            public int[] TreasureIDs { get; private set; }
        }
    }

    /// <summary>
    /// Festival date window. Date keeps the raw text, while nDateFrom and nDateTo are three-int
    /// arrays filled only when that text matches the expected layout.
    /// </summary>
    public class DBigTreasureDateInfo : DInfoBase
    {
        public DBigTreasureDateInfo(XMLNode table)
        {
            Date = table.GetValue("@Date");
            if (!string.IsNullOrEmpty(Date))
            {
                // The expected layout is "Y,M,D-Y,M,D": one '-' separating start from end, each
                // side with three ','-separated parts. Any other shape, including an empty Date,
                // leaves both arrays null, so TodayIsFestival returns false.
                string[] s = Date.Split('-');
                if (s != null && s.Length == 2)
                {
                    string[] a = s[0].Split(',');
                    string[] b = s[1].Split(',');
                    if (a != null && a.Length == 3 && b != null && b.Length == 3)
                    {
                        nDateFrom = new[] {API.Tools.IntParse(a[0]), API.Tools.IntParse(a[1]), API.Tools.IntParse(a[2])};
                        nDateTo = new[] {API.Tools.IntParse(b[0]), API.Tools.IntParse(b[1]), API.Tools.IntParse(b[2])};
                    }
                }
            }
        }

        public string Date { get; private set; }

        public int[] nDateFrom { get; private set; }

        public int[] nDateTo { get; private set; }

        public bool TodayIsFestival
        {
            get
            {
                // Covers the case where the constructor left the arrays null or short.
                if (null == nDateFrom || null == nDateTo || nDateFrom.Length < 3 || nDateTo.Length < 3)
                {
                    return false;
                }
                // Takes the current day from server time through API.GameTime rather than the
                // device clock.
                System.DateTime cur = API.GameTime.ConvertSecsToServerDataTime(API.GameTime.GetServerTimestamp);
                // Packs each date as year*10000 + month*100 + day, so a single integer comparison
                // orders by year, then month, then day. For example, month 3 and day 7 contribute
                // 307. This ordering holds only while month and day stay below 100.
                int today = cur.Year * 10000 + cur.Month * 100 + cur.Day;
                int dateFrom = nDateFrom[0] * 10000 + nDateFrom[1] * 100 + nDateFrom[2];
                int dateTo = nDateTo[0] * 10000 + nDateTo[1] * 100 + nDateTo[2];
                // Both bounds are inclusive, so the start and end days each count as festival
                // days.
                if (today >= dateFrom && today <= dateTo)
                {
                    return true;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// One treasure row of ten int attributes, each parsed once in the constructor.
    /// </summary>
    public class DBigTreasureInfo : DInfoBase
    {
        public DBigTreasureInfo(XMLNode table)
        {
            ID = API.StringHelper.IntParse(table.GetValue("@ID"));
            DropID = API.StringHelper.IntParse(table.GetValue("@DropID"));
            AwardCount = API.StringHelper.IntParse(table.GetValue("@AwardCount"));
            Level = API.StringHelper.IntParse(table.GetValue("@Level"));
            TreasureType = API.StringHelper.IntParse(table.GetValue("@TreasureType"));
            CDType = API.StringHelper.IntParse(table.GetValue("@CDType"));
            PosType = API.StringHelper.IntParse(table.GetValue("@PosType"));
            Def = API.StringHelper.IntParse(table.GetValue("@Def"));
            UnitScore = API.StringHelper.IntParse(table.GetValue("@UnitScore"));
            GuildScore = API.StringHelper.IntParse(table.GetValue("@GuildScore"));
        }

        public int ID { get; private set; }

        public int DropID { get; private set; }

        public int AwardCount { get; private set; }

        public int Level { get; private set; }

        public int TreasureType { get; private set; }

        public int CDType { get; private set; }

        public int PosType { get; private set; }

        public int Def { get; private set; }

        public int UnitScore { get; private set; }

        public int GuildScore { get; private set; }

        /// <summary>
        /// Ignores this row's own fields and builds the result from the fixed prefix and the
        /// treasureType argument through API.StringHelper.StringBuilder. The caller chooses which
        /// type to describe, even one different from this row's TreasureType.
        /// </summary>
        public string Desc(int treasureType)
        {
            return API.StringHelper.StringBuilder("BigTreasureDesc_", treasureType);
        }
    }

    /// <summary>
    /// Display settings per treasure type. Unlike the other treasure rows, it does not derive from
    /// DInfoBase.
    /// </summary>
    public class DBigTreasureTypeInfo
    {
        public DBigTreasureTypeInfo(XMLNode table)
        {
            Type = API.StringHelper.IntParse(table.GetValue("@Type"));
            ShowDur = API.StringHelper.IntParse(table.GetValue("@ShowDur"));
            ShowInAct = API.StringHelper.IntParse(table.GetValue("@ShowInAct"));
            Name = table.GetValue("@Name");
            TypeName = table.GetValue("@TypeName");
            Icon = table.GetValue("@Icon");
            Desc = table.GetValue("@Desc");
        }

        public int Type { get; private set; }

        public int ShowDur { get; private set; }

        public int ShowInAct { get; private set; }

        public string Name { get; private set; }

        public string TypeName { get; private set; }

        public string Icon { get; private set; }

        public string Desc { get; private set; }
    }
    #endregion


    #region 蓝钻/黄钻
    /// <summary>
    /// Gift configuration: three award IDs kept as strings and two level-gift lists built by
    /// ParseListII from ','-separated attributes.
    /// </summary>
    public class DBlueJewelModuleInfo : DInfoBase
    {
        private string mNewHandAwardId;
        private string mNewHandAwardIdForQQ;
        private string mEverydayIdForQQ;
        private List<IS_ItemInfo> mPlayerLevelGift;
        private List<II_ItemInfo> mPlayerLevelGiftForQQ;

        public DBlueJewelModuleInfo(XMLNode table)
        {
            mNewHandAwardId = table.GetValue("@NewHandAwardId");
            mNewHandAwardIdForQQ = table.GetValue("@NewHandAwardIdForQQ");
            mEverydayIdForQQ = table.GetValue("@EverydayIdForQQ");
            // The two level-gift lists use different element types, IS_ItemInfo for
            // PlayerLevelGift and II_ItemInfo for the ForQQ variant. Code written for one list
            // cannot take the other unchanged.
            mPlayerLevelGift = ParseListII<IS_ItemInfo>(table.GetValue("@PlayerLevelGift"), ',');
            mPlayerLevelGiftForQQ = ParseListII<II_ItemInfo>(table.GetValue("@PlayerLevelGiftForQQ"), ',');
        }

        public string NewHandAwardId
        {
            get { return mNewHandAwardId; }
        }

        public string NewHandAwardIdForQQ
        {
            get { return mNewHandAwardIdForQQ; }
        }

        public string EverydayIdForQQ
        {
            get { return mEverydayIdForQQ; }
        }

        public List<IS_ItemInfo> PlayerLevelGift
        {
            get { return mPlayerLevelGift; }
        }

        public List<II_ItemInfo> PlayerLevelGiftForQQ
        {
            get { return mPlayerLevelGiftForQQ; }
        }
    }


    /// <summary>
    /// Gift IDs for one BJLevel. NormalId, LuxuryId, YearCardId and Config stay raw strings, while
    /// the level and the two Reload values are parsed as ints.
    /// </summary>
    public class BJGiftInfo : DInfoBase
    {
        private int mBJLevel;
        private string mNormalId;
        private string mLuxuryId;
        private string mYearCardId;
        private string mConfig;
        private int mReloadProp;
        private int mReloadRec;

        public BJGiftInfo(XMLNode table)
        {
            mBJLevel = API.StringHelper.IntParse(table.GetValue("@BJLevel"));
            mNormalId = table.GetValue("@NormalId");
            mLuxuryId = table.GetValue("@LuxuryId");
            mYearCardId = table.GetValue("@YearCardId");
            mConfig = table.GetValue("@Config");
            mReloadProp = API.StringHelper.IntParse(table.GetValue("@ReloadProp"));
            mReloadRec = API.StringHelper.IntParse(table.GetValue("@ReloadRec"));
        }

        public int BJLevel
        {
            get { return mBJLevel; }
        }

        public string NormalId
        {
            get { return mNormalId; }
        }

        public string LuxuryId
        {
            get { return mLuxuryId; }
        }

        public string YearCardId
        {
            get { return mYearCardId; }
        }

        public string Config
        {
            get { return mConfig; }
        }

        public int ReloadProp
        {
            get { return mReloadProp; }
        }

        public int ReloadRec
        {
            get { return mReloadRec; }
        }
    }
    #endregion


    #region 城市升级奖励

    /// <summary>
    /// Links a BuildType and a level span from StartLevel to EndLevel with a DropID. The
    /// constructor does not check that StartLevel is at most EndLevel.
    /// </summary>
    public class DBuildLevelRewardInfo : DInfoBase
    {
        private int mBuildType;
        private int mStartLevel;
        private int mEndLevel;
        private int mDropID;

        public DBuildLevelRewardInfo(XMLNode table)
        {
            mBuildType = API.StringHelper.IntParse(table.GetValue("@BuildType"));
            mStartLevel = API.StringHelper.IntParse(table.GetValue("@StartLevel"));
            mEndLevel = API.StringHelper.IntParse(table.GetValue("@EndLevel"));
            mDropID = API.StringHelper.IntParse(table.GetValue("@DropID"));
        }

        public int BuildType
        {
            get { return mBuildType; }
        }

        public int StartLevel
        {
            get { return mStartLevel; }
        }

        public int EndLevel
        {
            get { return mEndLevel; }
        }

        public int DropID
        {
            get { return mDropID; }
        }
    }
    #endregion


    #region 建设度战况信息

    /// <summary>
    /// Progress bar display row. Pos is parsed with StringHelper.Vector3Parse and Color with
    /// StringHelper.ColorParse, whereas DBattleEffectInfo parses its colors with
    /// LaunchUtils.ColorParse.
    /// </summary>
    public class DBuildProgressBarConfInfo : DInfoBase
    {
        private int mID;
        private string mName;
        private UnityEngine.Vector3 mPos;
        private string mDes;
        private string mIcon;
        private string mPrefabPath;
        private UnityEngine.Color mColor;

        public DBuildProgressBarConfInfo(XMLNode table)
        {
            mID = API.StringHelper.IntParse(table.GetValue("@ID"));
            mName = table.GetValue("@Name");
            mPos = API.StringHelper.Vector3Parse(table.GetValue("@Pos"));
            mDes = table.GetValue("@Des");
            mIcon = table.GetValue("@Icon");
            mPrefabPath = table.GetValue("@PrefabPath");
            mColor = API.StringHelper.ColorParse(table.GetValue("@Color"));
        }

        public int ID
        {
            get { return mID; }
        }

        public string Name
        {
            get { return mName; }
        }

        public UnityEngine.Vector3 Pos
        {
            get { return mPos; }
        }

        public string Des
        {
            get { return mDes; }
        }

        public string Icon
        {
            get { return mIcon; }
        }

        public string PrefabPath
        {
            get { return mPrefabPath; }
        }

        public UnityEngine.Color Color
        {
            get { return mColor; }
        }
    }
    #endregion
}
