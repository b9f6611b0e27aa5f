/*
 * Builds the tooltip rows that the redeploy panel shows for a tile whose style has showType
 * CONF_CITY_TYPE_WONDER_3. Create reads the building, layer type and region id from fixed VarStore
 * slots and adds a title row. SetAdscription then combines those fields with a TileDetailInfo and
 * appends rows in a fixed order to the inherited strValue list: ownership, truce timer, defenders,
 * climate, terrain and occupation buff, with separator rows between groups. It finishes by calling
 * ShowHeadRank. SetAdscription reads build without a null check, so Create must have stored a
 * non-null building first.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
namespace Civilization.GameLogic.UI
{
    public class TipsWonder3Style : RedeployTipsStyle
    {
        /// <summary>
        /// Set by Create from VarStore slot 0; null when that slot holds anything other than a
        /// WorldBuildInfo.
        /// </summary>
        WorldBuildInfo build;
        /// <summary>
        /// Region id from slot 4; only used to ask InvisiblePosInfo whether this region's positions
        /// are hidden.
        /// </summary>
        int nRegionId;
        /// <summary>
        /// Layer type from slot 2; its enum name is used as a text key in the climate row.
        /// </summary>
        LayerSetting.TypeEnum mType;
        public TipsWonder3Style(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_WONDER_3;
        }
        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            // The as cast yields null rather than throwing on a type mismatch, so the null check
            // below covers both a missing object and a wrong type.
            build = varStore.GetObject(0) as WorldBuildInfo;
            mType = (LayerSetting.TypeEnum)varStore.GetInt(2);
            nRegionId = varStore.GetInt(4);
            // On a null building no title row is added and the remaining fields keep the values
            // just read.
            if (build == null)
            {
                LogHelper.LogError("WorldBuildInfo is NULL at TipsCitySStyle.Create()");
                return;
            }
            if (!string.IsNullOrEmpty(build.Name))
            {
                // The title joins the UIRedeploy43 text with the building level formatted through
                // UIUnLockRegion007, and build.Name goes to TipsInfo as a separate argument.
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

            // True only when the region's positions are hidden and the tile belongs to someone
            // other than the current player. For example, a hidden tile owned by another player
            // shows the question-mask text in place of the alliance name, while the player's own
            // tile shows the real name.
            bool isQuestion = InvisiblePosInfo(nRegionId) && tileDetailInfo.strOwnerName != API.Role.Name;
            string strResources = string.Empty;
            // An empty or null alliance name selects ResourceDesc7; otherwise ResourceDesc5 is
            // filled with the alliance name or the mask.
            if (!string.IsNullOrEmpty(build.AllianceName))
            {
                strResources = API.Text.GetUIString("Redeploy_Tip_ResourceDesc5", isQuestion ? API.Text.GetUIString("UI_QuestionMask") : build.AllianceName);
            }
            else
            {
                strResources = API.Text.GetUIString("Redeploy_Tip_ResourceDesc7");
            }
            // Both branches add exactly one ResDesc row; an unattackable tile only gets the
            // Reason1 text appended to it.
            if (tileDetailInfo.bCanAttack)
            {
                strValue.Add(new TipsInfo(strResources, TipsInfoType.ResDesc));
            }
            else
            {
                strResources = API.StringHelper.StringBuilder(strResources, API.Text.GetUIString("Redeploy_Tip_Reason1"));
                strValue.Add(new TipsInfo(strResources, TipsInfoType.ResDesc));
            }

            // The alliance row, which carries the relation text from the tile, appears only when
            // the building has an alliance.
            if (!string.IsNullOrEmpty(build.AllianceName))
            {
                strValue.Add(new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Alliance, isQuestion ? API.Text.GetUIString("UI_QuestionMask") : build.AllianceName));
            }
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator));
            // Remaining time is the stored end time minus the server timestamp, in the same units.
            // With an end of 1000 and a server time of 900 the row reads "100"; at 1100 no row is
            // added.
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
                // bAddDefend chooses between the UIUnLockRegion016 and UIUnLockRegion007 level
                // formats, followed by "x" and the count. For example, level 5 with 3 defenders
                // gives the level text then "x3".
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
            // Adds rows only while the refresh time is still ahead of the server clock: the time
            // left, then the guard leave count using the same level format as the defender row.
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
            // The area is looked up by server coordinates truncated to int. Its climate value, not
            // an area id, is the key for the climate buff table, and its layer is the key for the
            // terrain table.
            Area area = WorldMapManager.Instance.GetArea((int)build.ServerX, (int)build.ServerY);
            int areaID = (int)area.climate;
            // Together with the separator above, this adds two separator rows in a row.
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator));
            //气候
            ClimateBuffSerializer serializer = API.Serial.GetSerializer<ClimateBuffSerializer>();
            ClimateBuffInfo climateInfo = serializer.GetClimateBuff(areaID);
            // A missing climate entry ends the method here, so the terrain, occupation and
            // head-rank rows are not added.
            if (climateInfo == null)
            {
                LogHelper.LogError("ClimateBuffInfo is NULL at TipsCitySStyle.Create()");
                return;
            }
            // The climate row is the localized buff name followed by the text looked up by mType's
            // enum name.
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
            // The terrain description is added as stored, not passed through GetBuffString, and it
            // uses the ClimateDesc row type.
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
            // The last step, reached only when climate data exists, adds the ranking section under
            // the UI_AttackWonderRank title.
            ShowHeadRank(tileDetailInfo, API.Text.GetUIString("UI_AttackWonderRank"));
        }

        /// <summary>
        /// Maps the building's coordinates to an area id with GetAreaId, looks up that area's
        /// config, and returns the BuffDesTitle text, a newline and the occupation buff's
        /// description. It returns an empty string when any link is missing, and the caller then
        /// adds no Occupy row.
        /// </summary>
        string AddBuffDes(WorldBuildInfo build, WorldAreaSerializer ser)
        {
            int areaID = WorldMapManager.Instance.GetAreaId(build.ServerX, build.ServerY);
            WorldAreaInfo info = ser.GetWorldAreaInfo(areaID);
            if (info == null)
            {
                // Only a missing area config is logged; a missing buffer serializer or buff entry
                // falls through to the empty result without a log.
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
