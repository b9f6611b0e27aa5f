/*
 * Holds the client-side state of one building on the world map, and extends the tile base with
 * owner, alliance, protection, construction and study data. SetData first resets the fields
 * through SetDataEmpty. It then stores the identifying values and chooses the display name from
 * the city type, taking a fallback name from the personal-building XML config when none is given.
 * MapBuildType and the is-checks classify the building by comparing CityType against configured
 * range constants. The two protection checks compare AvoidWarTime with the server timestamp, and
 * the nested enums give the numeric meaning of the state fields.
 */
using UnityEngine;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Scene.World
{
    public class WorldBuildInfo : TileBase
    {
        /// <summary>
        /// 危险度状态
        /// </summary>
        public ushort nSubType { get; set; }

        /// <summary>
        /// WorldCityLogic reads this flag to add or remove the fire effect. It is reset to false on
        /// every SetData.
        /// </summary>
        public bool bShowLowDurationEffect { get; set; }

        public AvoidWarState AvoidState { get; set; }

        public eCitySort CitySort { get; set; }

        public BuildingState buildingState { get; set; }

        /// <summary>
        /// Exposes buildingState as an int through the base type: Null gives -1, Building 0, Normal
        /// 1 and Upgrading 2.
        /// </summary>
        public override int GetState()
        {
            return (int)buildingState;
        }

        /// <summary>
        /// Server timestamp at which protection ends. A value at or before the current server time
        /// means the building is not protected.
        /// </summary>
        public long AvoidWarTime { get;  set; }

        public long UpgradeTime { get; set; }

        public long AvoidWarCoolTime { get;  set; }

        public long AllianceMarshall { get;  set; }

        public long AllianceMarshallCoolTime { get;  set; }

        public string AllianceName { get;  set; }

        public string AllianceShort { get;  set; }

        public string PlayerUID { get; set; }

        public string PlayerName { get; set; }

        public string FrameID { get; set; }

        public string PortraitID { get; set; }

        public int Durability { get;  set; }

        public int Level { get; set; }

        public int Style { get; set; }

        public int BuildCurValue { get; set; }

        public int BuildTotalValue { get; set; }

        /// <summary>
        /// The getter always returns false and the setter discards its value, so no building
        /// reports itself as a special S city.
        /// </summary>
        public bool bSpecialSCity { get { return false; } set { } }		// 是否是特殊S城

        public bool bProtectSCity { get; set; }		// 是否是保护状态S城

        public DeclareTypeEnum DeclareType { get; set; }

        public long lOccupyBeginTime { get; set; }

        public long lOccupyEndTime { get; set; }

        public long lAbandonTime { get; set; }

        public long lDeclareRestTime { get; set; }

        public long lBuildFinishTime { get; set; }

        public int nMaxBuildArmyCount { get; set; }

        public int nCurBuildArmyCount { get; set; }

        public long lStudyFinishTime { get; set; }

        public int nMaxStudyArmyCount { get; set; }

        public int nCurStudyArmyCount { get; set; }

        /// <summary>
        /// Despite the n prefix this is a float. For singularity buildings it receives the study
        /// percent.
        /// </summary>
        public float nCurBuildPercent { get; set; }

        /// <summary>
        /// Maps CityType onto the map build category. Alliance types, personal types and any type
        /// above the personal maximum are cast by their numeric value, while island and big
        /// treasure use dedicated members.
        /// </summary>
        public MapBuildType MapBuildType
        {
            get
            {
                MapBuildType type = MapBuildType.MapCity;
                // The alliance range is tested first, so a type in that range is cast directly
                // even if it also falls in a later range.
                if (
                    CityType >= CityType.CONF_CITY_TYPE_MIN
                    &&
                    CityType <= CityType.CONF_CITY_TYPE_ALLIANCE_MAX
                )
                {
                    type = (MapBuildType)CityType;
                }
                else if (
                    CityType >= CityType.CONF_CITY_TYPE_PERSONAL_MIN
                    &&
                    CityType <= CityType.CONF_CITY_TYPE_PERSONAL_Max
                )
                {
                    type = (MapBuildType)CityType;
                }
                else if (CityType == CityType.CONF_CITY_TYPE_ISLAND)
                {
                    type = MapBuildType.IslandCity;
                }
                else if (CityType == CityType.CONF_CITY_TYPE_BIG_TREASURE)
                {
                    type = MapBuildType.BigTreasure;
                }
                else if (CityType > CityType.CONF_CITY_TYPE_PERSONAL_Max)
                {
                    // Types above the personal maximum also keep their numeric value through the
                    // cast.
                    type = (MapBuildType)CityType;
                }
                else
                {
                    // Every type not matched by the tests above falls back to MapCity.
                    type = MapBuildType.MapCity;
                }
                return type;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="coord"></param>
        /// <param name="type"></param>
        /// <param name="nativeBuildName"></param>
        /// <param name="alliance"></param>
        /// <param name="allianceShort"></param>
        /// <param name="level"></param>
        /// <param name="playerUID"></param>
        public WorldBuildInfo(uint coord, CityType type, string nativeBuildName, string alliance, string allianceShort, int level, string playerUID)
        {
            // All initialization goes through SetData, so constructing an instance and reusing one
            // share the same path.
            SetData(coord, type, nativeBuildName, alliance, allianceShort, level, playerUID);
        }

        /// <summary>
        /// 设置内容
        /// </summary>
        /// <param name="coord"></param>
        /// <param name="type"></param>
        /// <param name="nativeBuildName"></param>
        /// <param name="alliance"></param>
        /// <param name="allianceShort"></param>
        /// <param name="level"></param>
        /// <param name="playerUID"></param>
        public void SetData(uint coord, CityType type, string nativeBuildName, string alliance, string allianceShort, int level, string playerUID)
        {
            // Clears the fields the arguments do not cover, so values from an earlier building do
            // not carry over when an instance is reused. Fields it does not touch, such as
            // nSubType, FrameID, PortraitID and the occupy times, keep their previous values.
            SetDataEmpty();
            //这里用个小技巧,由于策划对于个人建筑策划数值可能会更新缺少本地文本翻译的修改
            if (string.IsNullOrEmpty(nativeBuildName))
            {
                // An empty native name is replaced by the Name of the personal-building config
                // whose key is the numeric city type. If the serializer or the entry is missing,
                // the name stays empty.
                DPersonalBuildInfoSer xmlDPersonalBuildInfo = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);
                if (xmlDPersonalBuildInfo != null)
                {
                    DPersonalBuildInfo info = xmlDPersonalBuildInfo.GetBuildConfig((int)type);
                    if (info != null)
                    {
                        nativeBuildName = info.Name;
                    }
                }
            }
            Coord = coord;
            CityType = type;
            NativeName = nativeBuildName;
            AllianceName = alliance;
            AllianceShort = allianceShort;
            Level = level;
            PlayerUID = playerUID;

            // Default display name; some of the branches below override it for specific types.
            Name = API.ChatDataTool.ProcessBuildName(nativeBuildName);
            // The branches are tested in order, so a type that meets several conditions takes only
            // the first one. For instance, CONF_CITY_TYPE_S satisfies the C_0 to S range test,
            // which comes before the last branch that also names it.
            if (type == CityType.CONF_CITY_TYPE_BARRACKS)
            {
                Name = API.ChatDataTool.ProcessBuildName(nativeBuildName);
            }
            else if (CityType == CityType.CONF_CITY_TYPE_BRIDGE)
            {
                // Bridges and ports ignore the supplied name and use a fixed UI text key.
                NativeName = "BRIDGE_NAME";
                Name = API.Text.GetUIString(NativeName);
            }
            else if (CityType == CityType.CONF_CITY_TYPE_PORT)
            {
                NativeName = "PORT_NAME";
                Name = API.Text.GetUIString(NativeName);
            }
            else if (CityType == CityType.CONF_CITY_TYPE_A || CityType == CityType.CONF_CITY_TYPE_B || CityType == CityType.CONF_CITY_TYPE_C_4)
            {
                // For these three types the fixed GuildBuilding_5 key is used when the name is
                // empty or its localized text equals the UIRedeploy8 string.
                if (string.IsNullOrEmpty(NativeName) || API.Text.GetStringPlus(NativeName) == API.Text.GetUIString("UIRedeploy8"))
                {
                    NativeName = "GuildBuilding_5";
                    Name = API.Text.GetUIString(NativeName);
                }
            }
            else if (CityType >= CityType.CONF_CITY_TYPE_C_0 && CityType <= CityType.CONF_CITY_TYPE_S || CityType == CityType.CONF_CITY_TYPE_ISLAND)
            {
                // A city in this range with no owner UID shows the UIRedeploy17 text instead of
                // the supplied name.
                if (string.IsNullOrEmpty(playerUID))
                {
                    NativeName = "UIRedeploy17";
                    Name = API.Text.GetUIString(NativeName);
                }
                else
                {
                    NativeName = nativeBuildName;
                    Name = API.ChatDataTool.ProcessBuildName(NativeName);
                }
            }
            else if (type >= CityType.CONF_CITY_TYPE_MIN && type <= CityType.CONF_CITY_TYPE_PERSONAL_Max
                || type >= CityType.CONF_CITY_TYPE_PERSONAL_MIN && type <= CityType.CONF_CITY_TYPE_PERSONAL_Max)
            {
                // These types keep the processed supplied name.
                Name = API.ChatDataTool.ProcessBuildName(nativeBuildName);
            }
            else if (string.IsNullOrEmpty(playerUID)
                || type == CityType.CONF_CITY_TYPE_S || type == CityType.CONF_CITY_TYPE_WONDER_1 || type == CityType.CONF_CITY_TYPE_WONDER_2
                || type == CityType.CONF_CITY_TYPE_WONDER_3 || type == CityType.CONF_CITY_TYPE_WONDER_4)
            {
                Name = API.ChatDataTool.ProcessBuildName(nativeBuildName);
            }
        }

        /// <summary>
        /// 清空内容
        /// </summary>
        public void SetDataEmpty()
        {
            bShowLowDurationEffect = false;
            AvoidState = AvoidWarState.AVOID_WAR_NULL;
            CitySort = eCitySort.None;
            buildingState = BuildingState.Null;
            AvoidWarTime = 0;
            UpgradeTime = 0;
            AvoidWarCoolTime = 0;
            AllianceMarshall = 0;
            AllianceMarshallCoolTime = 0;
            AllianceName = string.Empty;
            AllianceShort = string.Empty;
            PlayerUID = string.Empty;
            PlayerName = string.Empty;
            Durability = 0;
            Level = 0;
            // Style resets to -1 rather than 0. TryCreateCity passes this value on for non-island
            // cities.
            Style = -1;
            BuildCurValue = 0;
            BuildTotalValue = 0;
            bProtectSCity = false;
            DeclareType = DeclareTypeEnum.None;
            lAbandonTime = 0;
            lDeclareRestTime = 0;
            lBuildFinishTime = 0;
            nMaxBuildArmyCount = 0;
            nCurBuildArmyCount = 0;
            lStudyFinishTime = 0;
            nMaxStudyArmyCount = 0;
            nCurStudyArmyCount = 0;
            nCurBuildPercent = 0f;
        }

        /// <summary>
        ///  是否是要塞
        /// </summary>
        /// <returns></returns>
        public bool isAllianceFort()
        {
            // Inclusive range from CONF_CITY_TYPE_MIN to CONF_CITY_TYPE_ALLIANCE_MAX, which is the
            // same test as the first branch of MapBuildType.
            if (CityType >= CityType.CONF_CITY_TYPE_MIN && CityType <= CityType.CONF_CITY_TYPE_ALLIANCE_MAX)
            { 
                return true;
            }
            return false;
        }

        public bool isPersonalBuild()
        {
            // The upper bound is exclusive, so PERSONAL_Max is not counted here, although
            // MapBuildType does include it in its personal range.
            return CityType >= CityType.CONF_CITY_TYPE_PERSONAL_MIN && CityType < CityType.CONF_CITY_TYPE_PERSONAL_Max;
        }

        public bool isWonder()
        {
            // Inclusive range from WONDER_1 to WONDER_10.
            if (CityType >= CityType.CONF_CITY_TYPE_WONDER_1 && CityType <= CityType.CONF_CITY_TYPE_WONDER_10)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only while protection is active, meaning AvoidWarTime is later than the
        /// server time, and the state is anything other than NULL or AUTO. For example, at server
        /// time 1000 with AvoidWarTime 1500 and state MANUAL it returns true. With AvoidWarTime 900
        /// it returns false whatever the state.
        /// </summary>
        public bool CantThroughWhenProtect()
        {
            long curTime = API.GameTime.GetServerTimestamp;
            if (AvoidWarTime > curTime)//如果建筑有保护时间
            {
                if (AvoidState == AvoidWarState.AVOID_WAR_NULL || AvoidState == AvoidWarState.AVOID_WAR_AUTO)
                {//如果建筑有保护状态-AvoidWarState.AVOID_WAR_NULL为自动保护状态
                    return false;
                }
            }
            else //没保护
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when protection has expired and the state is NULL, AUTO or GUIDE.
        /// Active protection, or a MANUAL or GUILD state, gives false. For example, server time
        /// 1000, AvoidWarTime 1000 and state GUIDE give true, because the comparison is
        /// at-or-before.
        /// </summary>
        public bool CanManualOpenProtect()
        {
            long curTime = API.GameTime.GetServerTimestamp;
            if (AvoidWarTime <= curTime) //保护过期
            {
                if (AvoidState == AvoidWarState.AVOID_WAR_NULL || AvoidState == AvoidWarState.AVOID_WAR_AUTO
                    || AvoidState == AvoidWarState.AVOID_WAR_GUIDE)
                {//AvoidWarState.AVOID_WAR_NULL为自动保护状态,AvoidWarState.AVOID_WAR_GUIDE新手保护, AvoidWarState.AVOID_WAR_AUTO主动转化
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 状态
        /// </summary>
        public enum AvoidWarState : int
        {
            AVOID_WAR_NULL = 0,						//自动保护
            AVOID_WAR_AUTO = 1,						//主动转化
            AVOID_WAR_MANUAL = 2,					//手动设置,需要消耗物品
            AVOID_WAR_GUIDE = 3,                    //新手保护状态, 晶体121使用
            AVOID_WAR_GUILD = 4,                    //联盟保护
        };

        public enum BuildingState : int
        {
            /// <summary>
            /// Null is -1, so GetState reports a reset building apart from Building, which is 0.
            /// </summary>
            Null = -1,                              //*没有
            Building = 0,				            //■建造中
            Normal = 1,                             //*开启状态
            Upgrading = 2,                          //■升级中
        };

        public enum DeclareTypeEnum
        {
            None = 0,
            IsDeclaring = 1,
            IsCancellingDeclaring = 2,
        }

        public enum eCitySort
        {
            None = 0,
            MainCity = 1,                           //主城
            SubCity = 2,                            //分城
            FuShuCity = 3,                          //附属城
            PersonalBuild = 4,
        }
    }
}
