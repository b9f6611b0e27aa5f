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
    // 世界奇迹
    public class TipsWonder1Style : RedeployTipsStyle
    {
        /// <summary>
        /// Set in Create from VarStore slot 0. SetAdscription and AddBuffDes read its alliance name
        /// and server coordinates without a null check, so Create must have stored one.
        /// </summary>
        WorldBuildInfo build = null;
        int nRegionID;
        /// <summary>
        /// Layer type from slot 2. Its enum name is used as a UI text key for the climate row.
        /// </summary>
        LayerSetting.TypeEnum mType;

        public TipsWonder1Style(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_WONDER_1;
        }

        public override void Create(Civilization.Core.Var.VarStore varStore)
        {
            base.Create(varStore);
            // All three slots are read before the null check, so mType and nRegionID stay set even
            // when build is missing.
            build = varStore.GetObject(0) as WorldBuildInfo;
            mType = (LayerSetting.TypeEnum)varStore.GetInt(2);
            nRegionID = varStore.GetInt(4);

            if (build == null)
            {
                LogHelper.LogError("WorldBuildInfo is NULL at TipsCitySStyle.Create()");
                return;
            }
            // The header row is added only for a named build. No placeholders are reserved, so
            // SetAdscription appends every row with Add.
            if (string.IsNullOrEmpty(build.Name) == false)
            {
                string strType = API.Text.GetUIString("UIRedeploy43");
                string strCmp = API.StringHelper.StringBuilder(strType, API.Text.GetUIString("UIUnLockRegion007", build.Level));
                strValue.Add(new TipsInfo(strCmp, TipsInfoType.BuildTip, build.Name));
            }
        }

        /// <summary>
        /// Rows are appended in a fixed order: owner, alliance, separator, protection and defender
        /// timers, climate, terrain buff, occupy text, then the head rank list.
        /// </summary>
        public override void SetAdscription(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null)
                return;

            // Masking applies only in a hidden region and only when the tile owner is not the
            // current player.
            bool isInvisible = InvisiblePosInfo(nRegionID);
            if (isInvisible == true && tileDetailInfo.strOwnerName != API.Role.Name)
                isInvisible = true;
            else
                isInvisible = false;

            string strTemp = string.Empty;
            // The owner row uses the build's alliance name rather than the tile owner's name. It
            // falls back to "ResourceDesc7" when the build has no alliance.
            if (string.IsNullOrEmpty(build.AllianceName) == false)
                strTemp = API.Text.GetUIString("Redeploy_Tip_ResourceDesc5", isInvisible ? API.Text.GetUIString("UI_QuestionMask") : build.AllianceName);
            else
                strTemp = API.Text.GetUIString("Redeploy_Tip_ResourceDesc7");

            // Tiles that cannot be attacked get the "Reason1" text appended to the owner row.
            if (tileDetailInfo.bCanAttack)
                strValue.Add(new TipsInfo(strTemp, TipsInfoType.ResDesc));
            else
            {
                strTemp = API.StringHelper.StringBuilder(strTemp, API.Text.GetUIString("Redeploy_Tip_Reason1"));
                strValue.Add(new TipsInfo(strTemp, TipsInfoType.ResDesc));
            }

            // The alliance row pairs the tile's relation text with the build's alliance name, or
            // with the question mark when masked.
            if (string.IsNullOrEmpty(build.AllianceName) == false)
                strValue.Add(new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Alliance, isInvisible ? API.Text.GetUIString("UI_QuestionMask") : build.AllianceName));

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));

            // Remaining protection equals the end stamp minus server time, e.g. 900 - 300 = 600
            // gives "600". It is shown only when positive.
            if (tileDetailInfo.lAvoidWarTime > 0)
            {
                long lTemp = tileDetailInfo.lAvoidWarTime - API.GameTime.GetServerTimestamp;
                if (lTemp > 0)
                    strValue.Add(new TipsInfo(lTemp.ToString(), TipsInfoType.AvoidWar));
            }
            if (tileDetailInfo.nDefendersCount > 0)
            {
                // bAddDefend picks the level label key, "UIUnLockRegion016" or
                // "UIUnLockRegion007". The defender count follows "x".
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
                // The refresh row and the guard-leave row are added together, and only while the
                // refresh time is still in the future.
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

            // Two separators are appended in a row, one before and one after the area lookup.
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));
            WorldAreaSerializer ser = API.Serial.GetSerializer<WorldAreaSerializer>();
            // The area is looked up from the build's server coordinates cast to int. Its climate
            // enum value becomes the key for the climate buff.
            Area area = WorldMapManager.Instance.GetArea((int)build.ServerX, (int)build.ServerY);
            int nClimate = (int)area.climate;

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));
            ClimateBuffSerializer clime = API.Serial.GetSerializer<ClimateBuffSerializer>();
            ClimateBuffInfo cbi = clime.GetClimateBuff(nClimate);
            // A missing climate buff ends the method here, so the terrain, occupy and head rank
            // rows are not shown.
            if (cbi == null)
            {
                LogHelper.LogError("ClimateBuffInfo is NULL at TipsCitySStyle.Create()");
                return;
            }
            // Climate text is the localized buff name followed by the localized label keyed by
            // mType's enum name.
            string strClimate = API.StringHelper.StringBuilder(API.Text.GetUIString(cbi.BuffName), API.Text.GetUIString(mType.ToString()));
            strValue.Add(new TipsInfo(strClimate, TipsInfoType.Climate));

            TerrainBuffSerializer ts = API.Serial.GetSerializer<TerrainBuffSerializer>();
            TerrainBuffInfo tbi = ts.GetTerrainBuffInfo((int)area.layer);
            // A terrain buff row appears only when the layer's terrain entry has a buff id and
            // both the buffer serializer and the buff entry exist. Its description is localized
            // with GetBuffString.
            if (tbi != null && string.IsNullOrEmpty(tbi.BuffID) == false)
            {
                BufferSerializer b = API.Serial.GetSerializer<BufferSerializer>();
                if (b != null)
                {
                    BufferInfo bi = b.GetBufferInfo(tbi.BuffID);
                    if (bi != null)
                    {
                        strValue.Add(new TipsInfo(API.Text.GetBuffString(bi.BuffDes), TipsInfoType.ClimateDesc));
                    }
                }
            }

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));
            // An empty AllianceOccupy row is followed by the area's occupy text, which is added
            // only when AddBuffDes returns a non-empty string.
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.AllianceOccupy, string.Empty));
            string strBuffDes = AddBuffDes(build, ser);
            if (string.IsNullOrEmpty(strBuffDes) == false)
                strValue.Add(new TipsInfo(strBuffDes, TipsInfoType.Occupy));

            ShowHeadRank(tileDetailInfo, API.Text.GetUIString("UI_AttackWonderRank"));
        }

        /// <summary>
        /// Resolves the area id from the build's coordinates and returns the localized occupy
        /// description of that area. It returns an empty string after logging when the area entry
        /// is missing, and the caller then skips the row.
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
            return API.Text.GetRegionString(wai.OccupyDesc);
        }
    }
}
