/*
 * Builds the tooltip for C-type resource points in two calls. Create stores the WorldBuildInfo
 * (slot 0), terrain type (slot 2) and region id (slot 4) in fields and adds a heading row plus a
 * separator. SetAdscription, called afterwards with a TileDetailInfo, reads those fields and
 * appends owner, alliance, avoid-war, defender, climate, terrain and pre-lose rows before calling
 * ShowGMInfo. Create must therefore run before SetAdscription for the same tile.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using static LayerSetting;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 资源点
    /// </summary>
    public class TipsCityCStyle : RedeployTipsStyle
    {
        /// <summary>
        /// Set by Create and read by SetAdscription for the player name, alliance name and map
        /// coordinates.
        /// </summary>
        private WorldBuildInfo build;
        private TypeEnum mType;
        /// <summary>
        /// Region id from slot 4; it picks the region name and decides whether owner details are
        /// masked.
        /// </summary>
        private int nRegionId = 0;

        /// <summary>
        /// The constructor.
        /// </summary>
        public TipsCityCStyle(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_C_0;
        }

        /// <summary>
        /// Create this style.
        /// </summary>
        public override void Create(VarStore varStore)
        {
            base.Create(varStore);

            build = varStore.GetObject(0) as WorldBuildInfo;
            // nRegionId is stored before the null check, so it is kept even when slot 0 holds no
            // WorldBuildInfo.
            nRegionId = varStore.GetInt(4);
            if (build == null)
            {
                LogHelper.LogError("WorldBuildInfo is NULL at TipsCityCStyle.Create()");
                return;
            }

            WorldAreaSerializer worldAreaSerializer = varStore.GetObject(1) as WorldAreaSerializer;
            if (worldAreaSerializer == null)
            {
                worldAreaSerializer = API.Serial.GetSerializer<WorldAreaSerializer>();
            }
            mType = (TypeEnum)varStore.GetInt(2);

            string name = string.Empty;
            // The heading label depends on the build's own type: CONF_CITY_TYPE_C_4 uses the
            // GarrisonCity region string, and every other type uses the UIRedeploy17 UI string.
            if (build.CityType == CityType.CONF_CITY_TYPE_C_4)
            {
                name = API.Text.GetRegionString("GarrisonCity");
            }
            else
            {
                name = API.Text.GetUIString("UIRedeploy17");
            }
            //国家
            string strCountryName = GetCityRegionName(nRegionId);
            // The region name is the row text, and the label goes in the third field.
            strValue.Add(new TipsInfo(strCountryName, TipsInfoType.BuildTip, name));

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));
        }

        public override void SetAdscription(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null)
            {
                return;
            }

            // Masking applies only when the region is flagged by InvisiblePosInfo and the owner is
            // not the current player, so players always see their own name.
            bool isMask = InvisiblePosInfo(nRegionId) && tileDetailInfo.strOwnerName != API.Role.Name;
            // Create adds two rows when it has a build, so this count makes the owner line depend
            // on that heading being present.
            if (strValue.Count > 1)
            {
                if (!string.IsNullOrEmpty(tileDetailInfo.strOwnerName))
                {
                    // When the build has a player name, Desc5 is formatted with the owner or the
                    // mask text; otherwise Desc7 replaces it and the owner name is not shown.
                    string str = isMask ? API.Text.GetUIString("UI_QuestionMask") : tileDetailInfo.strOwnerName;
                    //无名要塞/城市可攻打
                    if (!string.IsNullOrEmpty(build.PlayerName))
                    {
                        str = API.Text.GetUIString("Redeploy_Tip_ResourceDesc5", str);
                    }
                    else
                    {
                        str = API.Text.GetUIString("Redeploy_Tip_ResourceDesc7");
                    }

                    if (tileDetailInfo.bCanAttack)
                    {
                        strValue.Add(new TipsInfo(str, TipsInfoType.ResDesc, string.Empty));
                    }
                    else
                    {
                        // When the tile cannot be attacked, the Reason1 text is appended to the
                        // same row instead of being added as a separate row.
                        str = API.StringHelper.StringBuilder(str, API.Text.GetUIString("Redeploy_Tip_Reason1"));
                        strValue.Add(new TipsInfo(str, TipsInfoType.ResDesc, string.Empty));
                    }
                }
                else
                {
                    // An empty owner name gives the Desc7 text.
                    strValue.Add(new TipsInfo(API.Text.GetUIString("Redeploy_Tip_ResourceDesc7"), TipsInfoType.ResDesc, string.Empty));
                }
            }

            if (!isMask && !string.IsNullOrEmpty(build.AllianceName) && !string.IsNullOrEmpty(tileDetailInfo.strAllianceName))
            {
                strValue.Add(new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Alliance, isMask ? API.Text.GetUIString("UI_QuestionMask") : tileDetailInfo.strAllianceName));
            }

            // The remaining protection is the stored end time minus the server timestamp, for
            // example 1000 - 940 = 60; a result of zero or less adds no row.
            long time = tileDetailInfo.lAvoidWarTime - API.GameTime.GetServerTimestamp;
            if (time > 0)
            {
                strValue.Add(new TipsInfo(time.ToString(), TipsInfoType.AvoidWar, string.Empty));
            }

            if (tileDetailInfo.nDefendersCount > 0)
            {
                // bAddDefend picks the label key, UIUnLockRegion016 or UIUnLockRegion007, which is
                // formatted with the defender level and followed by "x" and the count, for example
                // the level label then "x5".
                if (tileDetailInfo.bAddDefend)
                {
                    string str = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(str, TipsInfoType.Defenders, string.Empty));
                }
                else
                {
                    string str = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(str, TipsInfoType.Defenders, string.Empty));
                }
            }

            if (tileDetailInfo.nDefendersTime > 0)
            {
                // time is reused here: when nDefendersTime is positive it now holds the refresh
                // remainder, and otherwise it still holds the avoid-war remainder.
                time = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;
                if (time > 0)
                {
                    // The refresh countdown row is followed by the guard leave count, which uses
                    // the same label rule as the defender row.
                    strValue.Add(new TipsInfo(time.ToString(), TipsInfoType.DefendersRefresh, string.Empty));

                    if (tileDetailInfo.bAddDefend)
                    {
                        string str = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(str, TipsInfoType.GuardLeaveCount, string.Empty));
                    }
                    else
                    {
                        string str = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(str, TipsInfoType.GuardLeaveCount, string.Empty));
                    }
                }
            }

            // The separator is added when the value left in time is positive or when the owner is
            // someone other than the current player.
            if (time > 0 || !tileDetailInfo.strOwnerName.Equals(API.Role.Name))
            {
                strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));
            }

            Area infoArea = WorldMapManager.Instance.GetArea((int)build.ServerX, (int)build.ServerY);
            int climate = (int)infoArea.climate;

            ClimateBuffSerializer climateBuffSerializer = API.Serial.GetSerializer<ClimateBuffSerializer>();
            ClimateBuffInfo infoClimate = climateBuffSerializer.GetClimateBuff(climate);
            // A missing climate entry ends the method here, so the terrain and pre-lose rows and
            // ShowGMInfo are skipped as well.
            if (infoClimate == null)
            {
                LogHelper.LogError("ClimateBuffInfo is NULL at TipsCityCStyle.Create()");
                return;
            }

            string climateText = API.StringHelper.StringBuilder(API.Text.GetUIString(infoClimate.BuffName), API.Text.GetUIString(mType.ToString()));
            strValue.Add(new TipsInfo(climateText, TipsInfoType.Climate, string.Empty));

            BufferInfo bufferInfoClimate = API.Buff.GetBufferInfo(infoClimate.BuffID);
            if (bufferInfoClimate != null)
            {
                strValue.Add(new TipsInfo(API.Text.GetBuffString(bufferInfoClimate.BuffDes), TipsInfoType.ClimateDesc, string.Empty));
            }

            TerrainBuffSerializer terrainBuffSerializer = API.Serial.GetSerializer<TerrainBuffSerializer>();
            TerrainBuffInfo infoTerrain = terrainBuffSerializer.GetTerrainBuffInfo((int)infoArea.layer);
            // Terrain rows are added only when the terrain entry names a BuffID, and they reuse
            // the ClimateDesc tag.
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
                // The pre-lose entry is looked up by the terrain type's integer value.
                PreLoseInfo preInfo = preLoseSerializer.GetPreLoseInfoById((int)mType);
                if (preInfo != null)
                {
                    strValue.Add(new TipsInfo(API.Text.GetBuffString(preInfo.PreLoseDes), TipsInfoType.ClimateDesc, string.Empty));
                }
            }

            ShowGMInfo();
        }
    }
}
