/*
 * Produces the redeploy-panel tooltip rows for tiles handled with showType
 * CONF_CITY_TYPE_WONDER_4, matching TipsWonder3Style step for step. Create pulls the building,
 * layer type and region id out of VarStore slots 0, 2 and 4 and adds a title row. SetAdscription
 * later uses those stored fields and the TileDetailInfo to append ownership, timer, defender,
 * climate, terrain and occupation rows to strValue, with separators between groups. It closes with
 * ShowHeadRank. It dereferences build directly, so Create must have stored a non-null building
 * before it is called.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
namespace Civilization.GameLogic.UI
{
    public class TipsWonder4Style : RedeployTipsStyle
    {
        /// <summary>
        /// Holds whatever slot 0 contained if it is a WorldBuildInfo, otherwise null.
        /// </summary>
        WorldBuildInfo build;
        /// <summary>
        /// Read from slot 4 and used only in the InvisiblePosInfo check that decides whether to
        /// mask the alliance name.
        /// </summary>
        int nRegionId;
        /// <summary>
        /// Read from slot 2; its enum name becomes a text key in the climate row.
        /// </summary>
        LayerSetting.TypeEnum mType;
        public TipsWonder4Style(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_WONDER_4;
        }
        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            // A wrong type in slot 0 yields null through as, and that null is caught by the check
            // below.
            build = varStore.GetObject(0) as WorldBuildInfo;
            mType = (LayerSetting.TypeEnum)varStore.GetInt(2);
            nRegionId = varStore.GetInt(4);
            // Returning here skips the title row; mType and nRegionId are already assigned.
            if (build == null)
            {
                LogHelper.LogError("WorldBuildInfo is NULL at TipsCitySStyle.Create()");
                return;
            }
            if (!string.IsNullOrEmpty(build.Name))
            {
                // Combines the UIRedeploy43 label with the level text from UIUnLockRegion007; the
                // name is passed to TipsInfo separately.
                string strCount = API.StringHelper.StringBuilder(API.Text.GetUIString("UIRedeploy43"), API.Text.GetUIString("UIUnLockRegion007", build.Level));
                strValue.Add(new TipsInfo(strCount, TipsInfoType.BuildTip, build.Name));
            }
        }

        public override void SetAdscription(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null)
            {
                return;
            }

            // Masking applies only to another player's tile in a hidden region; the player's own
            // tiles always show the real alliance name.
            bool isQuestion = InvisiblePosInfo(nRegionId) && tileDetailInfo.strOwnerName != API.Role.Name;
            string strResources = string.Empty;
            // With an alliance, ResourceDesc5 gets the name or the mask; without one,
            // ResourceDesc7 is used unchanged.
            if (!string.IsNullOrEmpty(build.AllianceName))
            {
                strResources = API.Text.GetUIString("Redeploy_Tip_ResourceDesc5", isQuestion ? API.Text.GetUIString("UI_QuestionMask") : build.AllianceName);
            }
            else
            {
                strResources = API.Text.GetUIString("Redeploy_Tip_ResourceDesc7");
            }
            // When attack is not allowed, the Reason1 text is appended to the same ResDesc row, so
            // either way one row is added.
            if (tileDetailInfo.bCanAttack)
            {
                strValue.Add(new TipsInfo(strResources, TipsInfoType.ResDesc));
            }
            else
            {
                strResources = API.StringHelper.StringBuilder(strResources, API.Text.GetUIString("Redeploy_Tip_Reason1"));
                strValue.Add(new TipsInfo(strResources, TipsInfoType.ResDesc));
            }

            // Skipped entirely for buildings with no alliance name.
            if (!string.IsNullOrEmpty(build.AllianceName))
            {
                strValue.Add(new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Alliance, isQuestion ? API.Text.GetUIString("UI_QuestionMask") : build.AllianceName));
            }
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator));
            // The row shows end time minus server time only if the result is positive. For
            // example, an end of 500 at server time 450 shows "50".
            if (tileDetailInfo.lAvoidWarTime > 0)
            {
                long avoidWarLeftTime = tileDetailInfo.lAvoidWarTime - API.GameTime.GetServerTimestamp;
                if (avoidWarLeftTime > 0)
                {
                    strValue.Add(new TipsInfo(avoidWarLeftTime.ToString(), TipsInfoType.AvoidWar));
                }
            }

            if (tileDetailInfo.nDefendersCount > 0)
            {
                // The level format key depends on bAddDefend (UIUnLockRegion016 when set,
                // UIUnLockRegion007 otherwise), and "x" plus the defender count is appended.
                if (tileDetailInfo.bAddDefend)
                {
                    strResources = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(strResources, TipsInfoType.Defenders));
                }
                else
                {
                    strResources = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(strResources, TipsInfoType.Defenders));
                }
            }
            // While the refresh time is still ahead, a countdown row is added, then a guard leave
            // count row using the same level format rule as the defender row.
            if (tileDetailInfo.nDefendersTime > 0)
            {
                long defendersLeftTime = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;
                if (defendersLeftTime > 0)
                {
                    strValue.Add(new TipsInfo(defendersLeftTime.ToString(), TipsInfoType.DefendersRefresh));
                    if (tileDetailInfo.bAddDefend)
                    {
                        strResources = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(strResources, TipsInfoType.GuardLeaveCount));
                    }
                    else
                    {
                        strResources = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(strResources, TipsInfoType.GuardLeaveCount));
                    }
                }
            }
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator));

            //地格信息
            WorldAreaSerializer areaSer = API.Serial.GetSerializer<WorldAreaSerializer>();
            // The coordinates are cast to int for GetArea; the area's climate value then keys the
            // climate buff lookup, and its layer later keys the terrain lookup.
            Area area = WorldMapManager.Instance.GetArea((int)build.ServerX, (int)build.ServerY);
            int areaID = (int)area.climate;
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator));
            //气候
            ClimateBuffSerializer serializer = API.Serial.GetSerializer<ClimateBuffSerializer>();
            ClimateBuffInfo climateInfo = serializer.GetClimateBuff(areaID);
            // Without a climate entry the method returns before the terrain, occupation and
            // ranking rows.
            if (climateInfo == null)
            {
                LogHelper.LogError("ClimateBuffInfo is NULL at TipsCitySStyle.Create()");
                return;
            }
            // Joins the localized climate buff name with the text keyed by the layer type's enum
            // name.
            string climateInfoValue = API.StringHelper.StringBuilder(API.Text.GetUIString(climateInfo.BuffName), API.Text.GetUIString(mType.ToString()));
            strValue.Add(new TipsInfo(climateInfoValue, TipsInfoType.Climate));
            //气候描述
            BufferInfo climateBufferInfo = API.Buff.GetBufferInfo(climateInfo.BuffID);
            if (climateBufferInfo != null)
            {
                strValue.Add(new TipsInfo(API.Text.GetBuffString(climateBufferInfo.BuffDes), TipsInfoType.ClimateDesc));
            }
            //地形
            TerrainBuffSerializer terrainSer = API.Serial.GetSerializer<TerrainBuffSerializer>();
            // Terrain rows use the stored BuffDes text directly under the ClimateDesc type, with
            // no GetBuffString pass.
            TerrainBuffInfo terrainBuffInfo = terrainSer.GetTerrainBuffInfo((int)area.layer);
            if (terrainBuffInfo != null)
            {
                strValue.Add(new TipsInfo(terrainBuffInfo.BuffDes, TipsInfoType.ClimateDesc));
            }
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator));
            //攻陷属性
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.AllianceOccupy));
            string strBuff = AddBuffDes(build, areaSer);
            if (!string.IsNullOrEmpty(strBuff))
            {
                strValue.Add(new TipsInfo(strBuff, TipsInfoType.Occupy));
            }
            // Ranking rows come last and appear only when climate data was found.
            ShowHeadRank(tileDetailInfo, API.Text.GetUIString("UI_AttackWonderRank"));
        }

        /// <summary>
        /// Resolves the building's area id, then that area's OccupyBuffID in the buffer table, and
        /// returns the title, a newline and the description. It returns an empty string when the
        /// area, serializer or buff is absent.
        /// </summary>
        string AddBuffDes(WorldBuildInfo build, WorldAreaSerializer ser)
        {
            int areaID = WorldMapManager.Instance.GetAreaId(build.ServerX, build.ServerY);
            WorldAreaInfo info = ser.GetWorldAreaInfo(areaID);
            if (info == null)
            {
                // Only this missing link is logged; the other misses return empty silently.
                LogHelper.LogError("WorldAreaInfo is NULL at TipsCitySStyle.Create()");
                return string.Empty;
            }
            BufferSerializer serBuff = API.Serial.GetSerializer<BufferSerializer>();
            if (serBuff != null)
            {
                BufferInfo bInfo = serBuff.GetBufferInfo(info.OccupyBuffID);
                if (bInfo != null)
                {
                    string buffInfo = API.Text.GetUIString("BuffDesTitle");
                    string buffDes = API.Text.GetBuffString(bInfo.BuffDes);
                    return API.StringHelper.StringBuilder(buffInfo, "\n", buffDes);
                }
            }
            return string.Empty;
        }
    }
}
