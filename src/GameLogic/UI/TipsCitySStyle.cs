/*
 * Builds the tooltip for S-type ancient-country cities. Create stores the build (slot 0), terrain
 * type (slot 2) and region id (slot 4), and adds a heading row when the build has a name.
 * SetAdscription, called later with a TileDetailInfo, depends on those fields. It appends, in
 * order, an ownership description, an optional new-player protection line, then alliance,
 * avoid-war and defender rows, then climate, terrain and pre-lose rows, and finally the occupy
 * buff and a rank list, with separator rows between the groups.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using static LayerSetting;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 古国
    /// </summary>
    public class TipsCitySStyle : RedeployTipsStyle
    {
        private WorldBuildInfo build;
        private TypeEnum mType;
        private int nRegionId = 0;
        /// <summary>
        /// The constructor.
        /// </summary>
        public TipsCitySStyle(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_S;
        }

        /// <summary>
        /// Create this style.
        /// </summary>
        public override void Create(VarStore varStore)
        {
            base.Create(varStore);

            // All three fields are assigned before the null check, so mType and nRegionId hold the
            // store values even when slot 0 is empty.
            build = varStore.GetObject(0) as WorldBuildInfo;
            mType = (TypeEnum)varStore.GetInt(2);
            nRegionId = varStore.GetInt(4);
            if (build == null)
            {
                LogHelper.LogError("WorldBuildInfo is NULL at TipsCitySStyle.Create()");
                return;
            }

            // An unnamed build gets no heading row; otherwise the province name is the row text
            // and the build name goes in the third field.
            if (!string.IsNullOrEmpty(build.Name))
            {
                string strProvince = GetCityRegionName(nRegionId);
                strValue.Add(new TipsInfo(strProvince, TipsInfoType.BuildTip, build.Name));
            }
        }

        public override void SetAdscription(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null)
            {
                return;
            }

            // The province comes from the area id at the build's coordinates. GetLandType fills
            // EnumList with that province's land types and returns its ancient-country entry,
            // which stays null when the XML serializer is missing.
            int area = WorldMapManager.Instance.GetAreaId(build.ServerX, build.ServerY);
            int region = WorldMapManager.Instance.GetRegionProvinceId(area);
            List<LandType> EnumList = new List<LandType>();
            AncientCountrySerializer ancSer = API.Serial.GetXmlSerializer<AncientCountrySerializer>();
            AncientCountryInfo ancInfo = null;
            if (ancSer != null)
            {
                ancInfo = ancSer.GetLandType(region, ref EnumList);
            }
            // Owner details are masked only in a region flagged by InvisiblePosInfo, and only when
            // the owner is not the current player.
            bool isMask = InvisiblePosInfo(nRegionId) && tileDetailInfo.strOwnerName != API.Role.Name;
            string str = string.Empty;
            // The first matching case picks the description: an alliance holder gives Desc10 with
            // the alliance name or the mask text; the ancient module being off gives Desc12; a
            // Neutral land type also gives Desc12; and an entry with ancient ids gives Desc13 with
            // the first id's name. When none of these match, str stays empty.
            if (!string.IsNullOrEmpty(build.AllianceName))
            {
                str = API.Text.GetUIString("Redeploy_Tip_ResourceDesc10", isMask ? API.Text.GetUIString("UI_QuestionMask") : build.AllianceName);
            }
            else if (!API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_ANCIENT))
            {
                //古国打开时显示新加国家，古国关闭时屏蔽
                str = API.Text.GetUIString("Redeploy_Tip_ResourceDesc12");
            }
            else if (EnumList.Contains(LandType.Neutral))
            {
                str = API.Text.GetUIString("Redeploy_Tip_ResourceDesc12");
            }
            else if (ancInfo != null && ancInfo.AncientID != null && ancInfo.AncientID.Count > 0)
            {
                // The name key is "AncientCountry_" followed by the id, so id 7 gives the key
                // "AncientCountry_7".
                str = API.Text.GetUIString("Redeploy_Tip_ResourceDesc13", API.Text.GetUIString(API.StringHelper.StringBuilder("AncientCountry_", ancInfo.AncientID[0])));
            }
            if (tileDetailInfo.bCanAttack)
            {
                strValue.Add(new TipsInfo(str, TipsInfoType.ResDesc, string.Empty));
            }
            else
            {
                // For a city that cannot be attacked, the Reason1 text is appended to the same
                // description row.
                str = API.StringHelper.StringBuilder(str, API.Text.GetUIString("Redeploy_Tip_Reason1"));
                strValue.Add(new TipsInfo(str, TipsInfoType.ResDesc, string.Empty));
            }

            //新人保护要塞打印
            if (ancInfo != null && API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWPLAYERPROTECT) &&
                (EnumList.Contains(LandType.NewPlayer))
                && ancInfo.AncientID != null && ancInfo.AncientID.Count > 0)
            {
                // The protection line needs an ancient entry with ids, the new-player protection
                // module switched on, and a NewPlayer land type; by default it names the last id
                // in the list.
                string ancientName = API.Text.GetUIString(API.StringHelper.StringBuilder("AncientCountry_",
                    ancInfo.AncientID[ancInfo.AncientID.Count - 1]));
                // Each of the player's novice regions that also appears in the country's id list
                // overrides the name, so the last match wins; ids [3, 5, 8] with novice regions
                // [5, 8] give the name for 8.
                List<int> noviceRegionList = API.Role.NoviceRegion;
                if (noviceRegionList != null && noviceRegionList.Count > 0)
                {
                    for (int i = 0; i < noviceRegionList.Count; i++)
                    {
                        if (ancInfo.AncientID.Contains(noviceRegionList[i]))
                        {
                            ancientName = API.Text.GetUIString(API.StringHelper.StringBuilder("AncientCountry_", noviceRegionList[i]));
                        }
                    }
                }
                // The same country name fills both placeholders of the system string.
                str = API.Text.GetSysString("sys_AttackProtectedCity", ancientName, ancientName);
                //字体颜色
                if (!ancInfo.AncientID.Contains(API.Role.AncientID))//玩家不在此国家
                {
                    // Players outside the country get the text wrapped by the StaticsFontColorRed2
                    // UI string, and members get a fixed rich-text color tag instead.
                    str = API.Text.GetUIString("StaticsFontColorRed2", str);
                }
                else
                {
                    str = API.StringHelper.StringBuilder("<color=#FFC103FF>", str, "</color>");
                }
                strValue.Add(new TipsInfo(str, TipsInfoType.ResDesc, string.Empty));
            }

            if (!string.IsNullOrEmpty(build.AllianceName))
            {
                // This alliance row uses the build's alliance name and does not need an alliance
                // name in the tile details.
                strValue.Add(new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Alliance, isMask ? API.Text.GetUIString("UI_QuestionMask") : build.AllianceName));
            }

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));

            if (tileDetailInfo.lAvoidWarTime > 0)
            {
                // The avoid-war row needs both a positive end time and a positive remainder,
                // computed as end time minus the server timestamp.
                long time = tileDetailInfo.lAvoidWarTime - API.GameTime.GetServerTimestamp;
                if (time > 0)
                {
                    strValue.Add(new TipsInfo(time.ToString(), TipsInfoType.AvoidWar, string.Empty));
                }
            }

            if (tileDetailInfo.nDefendersCount > 0)
            {
                // A protected S city shows the fixed UIUnLockRegion017 text instead of counts,
                // while a special S city that is not protected shows no defender row at all.
                if (build.bProtectSCity)
                {
                    str = API.Text.GetUIString("UIUnLockRegion017");
                    strValue.Add(new TipsInfo(str, TipsInfoType.Defenders, string.Empty));
                }
                else if (!build.bSpecialSCity)
                {
                    if (tileDetailInfo.bAddDefend)
                    {
                        // The level label comes from UIUnLockRegion016 when bAddDefend is set and
                        // from UIUnLockRegion007 otherwise, followed by "x" and the defender
                        // count.
                        str = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                        strValue.Add(new TipsInfo(str, TipsInfoType.Defenders, string.Empty));
                    }
                    else
                    {
                        str = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                        strValue.Add(new TipsInfo(str, TipsInfoType.Defenders, string.Empty));
                    }
                }
            }

            if (tileDetailInfo.nDefendersTime > 0)
            {
                long time = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;
                if (time > 0)
                {
                    // While the refresh countdown is running, the guard leave count follows under
                    // the same rules; for a protected city that row carries the Defenders tag and
                    // the fixed text.
                    strValue.Add(new TipsInfo(time.ToString(), TipsInfoType.DefendersRefresh, string.Empty));

                    if (build.bProtectSCity)
                    {
                        str = API.Text.GetUIString("UIUnLockRegion017");
                        strValue.Add(new TipsInfo(str, TipsInfoType.Defenders, string.Empty));
                    }
                    else if (!build.bSpecialSCity)
                    {
                        if (tileDetailInfo.bAddDefend)
                        {
                            str = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                            strValue.Add(new TipsInfo(str, TipsInfoType.GuardLeaveCount, string.Empty));
                        }
                        else
                        {
                            str = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                            strValue.Add(new TipsInfo(str, TipsInfoType.GuardLeaveCount, string.Empty));
                        }
                    }
                }
            }
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));
            //气候说明
            WorldAreaSerializer serializer = API.Serial.GetSerializer<WorldAreaSerializer>();
            Area infoArea = WorldMapManager.Instance.GetArea((int)build.ServerX, (int)build.ServerY);
            int climate = (int)infoArea.climate;

            ClimateBuffSerializer climateBuffSerializer = API.Serial.GetSerializer<ClimateBuffSerializer>();
            ClimateBuffInfo infoClimate = climateBuffSerializer.GetClimateBuff(climate);
            if (infoClimate == null)
            {
                LogHelper.LogError("ClimateBuffInfo is NULL at TipsCityCStyle.Create()");
                // A missing climate entry returns at once, so the terrain, pre-lose, occupy buff
                // and rank rows are all left out.
                return;
            }

            // The climate row text is the localized climate buff name followed by the localized
            // terrain type name.
            string climateText = API.StringHelper.StringBuilder(API.Text.GetUIString(infoClimate.BuffName), API.Text.GetUIString(mType.ToString()));
            strValue.Add(new TipsInfo(climateText, TipsInfoType.Climate, string.Empty));

            BufferInfo bufferInfoClimate = API.Buff.GetBufferInfo(infoClimate.BuffID);
            if (bufferInfoClimate != null)
            {
                strValue.Add(new TipsInfo(API.Text.GetBuffString(bufferInfoClimate.BuffDes), TipsInfoType.ClimateDesc, string.Empty));
            }

            TerrainBuffSerializer terrainBuffSerializer = API.Serial.GetSerializer<TerrainBuffSerializer>();
            TerrainBuffInfo infoTerrain = terrainBuffSerializer.GetTerrainBuffInfo((int)infoArea.layer);
            // Terrain buff rows need a non-empty BuffID and carry the ClimateDesc tag, like the
            // climate buff row.
            if (infoTerrain != null && !string.IsNullOrEmpty(infoTerrain.BuffID))
            {
                bufferInfoClimate = API.Buff.GetBufferInfo(infoTerrain.BuffID);
                if (bufferInfoClimate != null)
                {
                    strValue.Add(new TipsInfo(API.Text.GetBuffString(bufferInfoClimate.BuffDes), TipsInfoType.ClimateDesc, string.Empty));
                }
            }

            PreLoseSerializer preLoseSerializer = API.Serial.GetSerializer<PreLoseSerializer>();
            if (preLoseSerializer != null)
            {
                // The pre-lose text is looked up by the integer value of the terrain type.
                PreLoseInfo preInfo = preLoseSerializer.GetPreLoseInfoById((int)mType);
                if (preInfo != null)
                {
                    strValue.Add(new TipsInfo(API.Text.GetBuffString(preInfo.PreLoseDes), TipsInfoType.ClimateDesc, string.Empty));
                }
            }

            //战力排行
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));
            // An empty AllianceOccupy row comes before the occupy buff text, which is added only
            // when AddBuffDes returns text.
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.AllianceOccupy, string.Empty));
            string strDes = AddBuffDes(build, serializer);
            if (!string.IsNullOrEmpty(strDes))
            {
                strValue.Add(new TipsInfo(strDes, TipsInfoType.Occupy, string.Empty));
            }
            // The rank list is shown under the UI_AttackFamousCityRank title, using the tile
            // details.
            ShowHeadRank(tileDetailInfo, API.Text.GetUIString("UI_AttackFamousCityRank"));
        }

        /// <summary>
        /// Looks up the area at the build's coordinates and returns the BuffDesTitle text, a
        /// newline and the occupy buff description, or an empty string when the area, serializer or
        /// buff is missing.
        /// </summary>
        private string AddBuffDes(WorldBuildInfo build, WorldAreaSerializer ser)
        {
            int id = WorldMapManager.Instance.GetAreaId(build.ServerX, build.ServerY);
            WorldAreaInfo info = ser.GetWorldAreaInfo(id);

            if (info == null)
            {
                LogHelper.LogError("WorldAreaInfo is NULL at TipsCitySStyle.Create()");
                return string.Empty;
            }
            BufferSerializer serializer = API.Serial.GetSerializer<BufferSerializer>();
            if (serializer != null)
            {
                BufferInfo bInfo = serializer.GetBufferInfo(info.OccupyBuffID);
                if (bInfo != null)
                {
                    string bufferTitle = API.Text.GetUIString("BuffDesTitle");
                    string desc = API.Text.GetBuffString(bInfo.BuffDes);
                    return API.StringHelper.StringBuilder(bufferTitle, "\n", desc);
                }
            }
            return string.Empty;
        }
    }
}
