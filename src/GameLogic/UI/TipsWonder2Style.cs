///
/// RedeploymentPanel's tips for style - wonder
///
using Civilization.GameLogic.Scene.World;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    // 世界奇迹二
    public class TipsWonder2Style : RedeployTipsStyle
    {
        /// <summary>
        /// Set in Create from VarStore slot 0. SetAdscription and AddBuffDes read its alliance name
        /// and server coordinates without a null check.
        /// </summary>
        WorldBuildInfo build = null;
        /// <summary>
        /// Region id from slot 4, used by InvisiblePosInfo to decide whether names are masked.
        /// </summary>
        int nRegionId;
        /// <summary>
        /// Layer type from slot 2. Its enum name is used as a UI text key in the climate row.
        /// </summary>
        LayerSetting.TypeEnum mType;

        public TipsWonder2Style(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_WONDER_2;
        }

        public override void Create(Civilization.Core.Var.VarStore varStore)
        {
            base.Create(varStore);
            // Slots are read before the null check, so mType and nRegionId keep their values even
            // when build is missing.
            build = varStore.GetObject(0) as WorldBuildInfo;
            mType = (LayerSetting.TypeEnum)varStore.GetInt(2);
            nRegionId = varStore.GetInt(4);

            if (build == null)
            {
                LogHelper.LogError("WorldBuildInfo is NULL at TipsCitySStyle.Create()");
                return;
            }
            // Only a named build gets the header row. Every row from SetAdscription is appended
            // after whatever Create added.
            if (string.IsNullOrEmpty(build.Name) == false)
            {
                string strType = API.Text.GetUIString("UIRedeploy43");
                string strCmp = API.StringHelper.StringBuilder(strType, API.Text.GetUIString("UIUnLockRegion007", build.Level));
                strValue.Add(new TipsInfo(strCmp, TipsInfoType.BuildTip, build.Name));
            }
        }

        /// <summary>
        /// Rows are appended in the same order as the first wonder style. This style differs in the
        /// climate description, the terrain row and the occupy text.
        /// </summary>
        public override void SetAdscription(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null)
                return;

            // Masking holds only in a hidden region whose tile owner is not the current player.
            bool isInvisible = InvisiblePosInfo(nRegionId);
            if (isInvisible == true && tileDetailInfo.strOwnerName != API.Role.Name)
                isInvisible = true;
            else
                isInvisible = false;

            string strTemp = string.Empty;
            // The owner row uses the build's alliance name, or "ResourceDesc7" when it has none.
            // The "Reason1" text is appended when the tile cannot be attacked.
            if (string.IsNullOrEmpty(build.AllianceName) == false)
                strTemp = API.Text.GetUIString("Redeploy_Tip_ResourceDesc5", isInvisible ? API.Text.GetUIString("UI_QuestionMask") : build.AllianceName);
            else
                strTemp = API.Text.GetUIString("Redeploy_Tip_ResourceDesc7");

            if (tileDetailInfo.bCanAttack)
                strValue.Add(new TipsInfo(strTemp, TipsInfoType.ResDesc));
            else
            {
                strTemp = API.StringHelper.StringBuilder(strTemp, API.Text.GetUIString("Redeploy_Tip_Reason1"));
                strValue.Add(new TipsInfo(strTemp, TipsInfoType.ResDesc));
            }

            // The alliance row is added only when the build has an alliance. It shows the tile's
            // relation text with the alliance name or the question mark.
            if (string.IsNullOrEmpty(build.AllianceName) == false)
                strValue.Add(new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Alliance, isInvisible ? API.Text.GetUIString("UI_QuestionMask") : build.AllianceName));

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));

            // Remaining protection is the end stamp minus server time. For example, 1200 - 200
            // gives "1000", and the row is added only for a positive result.
            if (tileDetailInfo.lAvoidWarTime > 0)
            {
                long lTemp = tileDetailInfo.lAvoidWarTime - API.GameTime.GetServerTimestamp;
                if (lTemp > 0)
                    strValue.Add(new TipsInfo(lTemp.ToString(), TipsInfoType.AvoidWar));
            }
            if (tileDetailInfo.nDefendersCount > 0)
            {
                // bAddDefend picks the level key, "UIUnLockRegion016" or "UIUnLockRegion007". The
                // count follows an "x".
                if (tileDetailInfo.bAddDefend == true)
                {
                    strTemp = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(strTemp, TipsInfoType.Defenders));
                }
                else
                {
                    strTemp = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(strTemp, TipsInfoType.Defenders));
                }
            }

            if (tileDetailInfo.nDefendersTime > 0)
            {
                // The refresh and guard-leave rows both depend on the refresh stamp still lying
                // ahead of server time.
                long lTemp = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;
                if (lTemp > 0)
                {
                    strValue.Add(new TipsInfo(lTemp.ToString(), TipsInfoType.DefendersRefresh));
                    if (tileDetailInfo.bAddDefend == true)
                    {
                        strTemp = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(strTemp, TipsInfoType.GuardLeaveCount));
                    }
                    else
                    {
                        strTemp = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(strTemp, TipsInfoType.GuardLeaveCount));
                    }
                }
            }

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));
            WorldAreaSerializer ser = API.Serial.GetSerializer<WorldAreaSerializer>();
            // The area comes from the build's server coordinates cast to int. Its climate value
            // keys the climate buff lookup.
            Area area = WorldMapManager.Instance.GetArea((int)build.ServerX, (int)build.ServerY);
            int nClimate = (int)area.climate;

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));
            ClimateBuffSerializer clime = API.Serial.GetSerializer<ClimateBuffSerializer>();
            ClimateBuffInfo cbi = clime.GetClimateBuff(nClimate);
            // Without a climate buff the method returns early, skipping every remaining row
            // including the head rank list.
            if (cbi == null)
            {
                LogHelper.LogError("ClimateBuffInfo is NULL at TipsCitySStyle.Create()");
                return;
            }
            string strClimate = API.StringHelper.StringBuilder(API.Text.GetUIString(cbi.BuffName), API.Text.GetUIString(mType.ToString()));
            strValue.Add(new TipsInfo(strClimate, TipsInfoType.Climate));

            // The climate row gets a description line from the buff that the climate entry
            // references, looked up through API.Buff.
            BufferInfo bi = API.Buff.GetBufferInfo(cbi.BuffID);
            if (bi != null)
            {
                // BuffDes is localized with GetBuffString, like the text in AddBuffDes.
                strValue.Add(new TipsInfo(API.Text.GetBuffString(bi.BuffDes), TipsInfoType.ClimateDesc));
            }
            TerrainBuffSerializer ts = API.Serial.GetSerializer<TerrainBuffSerializer>();
            TerrainBuffInfo tbi = ts.GetTerrainBuffInfo((int)area.layer);
            // Any terrain entry for the area's layer adds its BuffDes text directly as a second
            // description row, without a buff id check or a buff lookup.
            if (tbi != null)
            {
                strValue.Add(new TipsInfo(tbi.BuffDes, TipsInfoType.ClimateDesc));
            }

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));
            // An empty AllianceOccupy row precedes the occupy buff text, which appears only when
            // AddBuffDes returns a non-empty string.
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.AllianceOccupy, string.Empty));
            string strBuffDes = AddBuffDes(build, ser);
            if (string.IsNullOrEmpty(strBuffDes) == false)
                strValue.Add(new TipsInfo(strBuffDes, TipsInfoType.Occupy));

            // Head rank rows close the tooltip under the attack-wonder-rank title.
            ShowHeadRank(tileDetailInfo, API.Text.GetUIString("UI_AttackWonderRank"));
        }

        /// <summary>
        /// Finds the area entry for the build's coordinates and looks up its occupy buff. It
        /// returns the title, a newline and the localized buff description. It returns an empty
        /// string when the area entry, the serializer or the buff is missing, and only the missing
        /// area entry is logged.
        /// </summary>
        private string AddBuffDes(WorldBuildInfo build, WorldAreaSerializer ser)
        {
            int nAreaId = WorldMapManager.Instance.GetAreaId(build.ServerX, build.ServerY);
            WorldAreaInfo wai = ser.GetWorldAreaInfo(nAreaId);
            if (wai == null)
            {
                LogHelper.LogError("WorldAreaInfo is NULL at TipsCitySStyle.Create()");
                return string.Empty;
            }
            BufferSerializer bs = API.Serial.GetSerializer<BufferSerializer>();
            if (bs != null)
            {
                BufferInfo buff = bs.GetBufferInfo(wai.OccupyBuffID);
                if (buff != null)
                {
                    string strTitle = API.Text.GetUIString("BuffDesTitle");
                    string strDesc = API.Text.GetBuffString(buff.BuffDes);
                    return API.StringHelper.StringBuilder(strTitle, "\n", strDesc);
                }
            }

            return string.Empty;
        }
    }
}
