///
/// RedeploymentPanel's tips for style - port
///
using Civilization.GameLogic.Scene.World;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Tooltip style for port tiles. Create builds the header and the placeholder rows, and
    /// SetAdscription later fills those placeholders by index and appends the status rows.
    /// SetAdscription reads the build field, so Create must have stored a non-null build first.
    /// </summary>
    public class TipsPortStyle : RedeployTipsStyle
    {
        WorldBuildInfo build = null;
        LayerSetting.TypeEnum mType;
        /// <summary>
        /// Region id from VarStore slot 4, passed to InvisiblePosInfo to decide whether owner and
        /// alliance names are masked.
        /// </summary>
        int nRegionId;

        public TipsPortStyle(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_PORT;
        }

        public override void Create(Civilization.Core.Var.VarStore varStore)
        {
            base.Create(varStore);
            // VarStore slots used here: 0 holds the build, 1 an optional area serializer, 2 the
            // layer type and 4 the region id. nRegionId is read before the null check, so it stays
            // set even when Create returns early.
            build = varStore.GetObject(0) as WorldBuildInfo;
            nRegionId = varStore.GetInt(4);

            if (build == null)
            {
                LogHelper.LogError("WorldBuildInfo is NULL at TipsCityCStyle.Create()");
                return;
            }

            WorldAreaSerializer ser = varStore.GetObject(1) as WorldAreaSerializer;
            if (ser == null)
            {
                // When slot 1 holds no serializer, the shared WorldAreaSerializer is fetched
                // instead.
                ser = API.Serial.GetSerializer<WorldAreaSerializer>();
            }
            string strType = API.Text.GetUIString("Redeploy_Port");
            mType = (LayerSetting.TypeEnum)varStore.GetInt(2);
            // Header text joins the port label with the level string built from build.Level.
            string strCmp = API.StringHelper.StringBuilder(strType, API.Text.GetUIString("UIUnLockRegion007", build.Level));
            strValue.Add(new TipsInfo(strCmp, TipsInfoType.BuildTip, API.Text.GetUIString("Redeploy_Port")));

            // SetAdscription writes to index 1 only if Count > 1 and to index 2 only if Count > 2.
            // The rows added here therefore decide which of those writes happen. The alliance
            // placeholder is added only when the owner has a guild: the player's own guild name if
            // the player owns the tile, otherwise the build's alliance name.
            strValue.Add(new TipsInfo());
            if (build.PlayerUID.Equals(API.Role.UniqueId))
            {
                if (string.IsNullOrEmpty(API.Role.GuildName) == false)
                    strValue.Add(new TipsInfo());
            }
            else
            {
                if (string.IsNullOrEmpty(build.AllianceName) == false)
                    strValue.Add(new TipsInfo());
            }
            // Separator closing the block that Create builds; rows from SetAdscription are
            // appended after it.
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));
        }

        public override void SetAdscription(TileDetailInfo tileDetailInfo)
        {
            // A null tile detail adds and changes nothing.
            if (tileDetailInfo == null)
                return;

            // Names are masked only when the region is hidden and the tile owner is not the
            // current player. The player's own tile always shows real names.
            bool isInvisible = InvisiblePosInfo(nRegionId);
            if (isInvisible == true && tileDetailInfo.strOwnerName != API.Role.Name)
                isInvisible = true;
            else
                isInvisible = false;

            if (strValue.Count > 1)
            {
                // Owner row: "ResourceDesc5" with the owner name, or the question-mark text when
                // masked, if the build has a player name. Otherwise it uses "ResourceDesc7". When
                // the tile cannot be attacked, the "Reason1" text is appended.
                if (string.IsNullOrEmpty(tileDetailInfo.strOwnerName) == false)
                {
                    string strDesc = string.Empty;
                    if (string.IsNullOrEmpty(build.PlayerName) == false)
                        strDesc = API.Text.GetUIString("Redeploy_Tip_ResourceDesc5", isInvisible ? API.Text.GetUIString("UI_QuestionMask") : tileDetailInfo.strOwnerName);
                    else
                        strDesc = API.Text.GetUIString("Redeploy_Tip_ResourceDesc7");

                    if (tileDetailInfo.bCanAttack == true)
                        strValue[1] = new TipsInfo(strDesc, TipsInfoType.ResDesc);
                    else
                    {
                        strDesc = API.StringHelper.StringBuilder(strDesc, API.Text.GetUIString("Redeploy_Tip_Reason1"));
                        strValue[1] = new TipsInfo(strDesc, TipsInfoType.ResDesc);
                    }
                }
                else
                    strValue[1] = new TipsInfo(API.Text.GetUIString("Redeploy_Tip_ResourceDesc7"), TipsInfoType.ResDesc);
            }

            if (strValue.Count > 2)
            {
                // The alliance placeholder is replaced only when the tile reports an alliance
                // name; otherwise it stays an empty TipsInfo.
                if (string.IsNullOrEmpty(tileDetailInfo.strAllianceName) == false)
                {
                    strValue[2] = new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Alliance, isInvisible ? API.Text.GetUIString("UI_QuestionMask") : tileDetailInfo.strAllianceName);
                }
            }

            // Remaining protection time is the end stamp minus server time. For example, 1000 -
            // 400 gives the text "600". Zero or negative remaining time adds no row.
            long lTemp = tileDetailInfo.lAvoidWarTime - API.GameTime.GetServerTimestamp;
            if (lTemp > 0)
                strValue.Add(new TipsInfo(lTemp.ToString(), TipsInfoType.AvoidWar));

            if (tileDetailInfo.nDefendersCount > 0)
            {
                // bAddDefend only switches the level label key between "UIUnLockRegion016" and
                // "UIUnLockRegion007". The count follows an "x", e.g. level text + "x" + 3.
                if (tileDetailInfo.bAddDefend == true)
                {
                    string strDefendersCount = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(strDefendersCount, TipsInfoType.Defenders));
                }
                else
                {
                    string strDefendersCount = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(strDefendersCount, TipsInfoType.Defenders));
                }   
            }

            if (tileDetailInfo.nDefendersTime > 0)
            {
                // lTemp is reused here. After this block it holds the defenders-refresh remaining
                // time when nDefendersTime > 0, and otherwise still holds the avoid-war remaining
                // time. The separator test below depends on that.
                lTemp = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;
                if (lTemp > 0)
                {
                    strValue.Add(new TipsInfo(lTemp.ToString(), TipsInfoType.DefendersRefresh));
                    if (tileDetailInfo.bAddDefend == true)
                    {
                        string strGuardLeaveCount = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(strGuardLeaveCount, TipsInfoType.GuardLeaveCount));
                    }
                    else
                    {
                        string strGuardLeaveCount = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(strGuardLeaveCount, TipsInfoType.GuardLeaveCount));
                    }
                }
            }

            // A separator is added when the last computed remaining time is positive or when the
            // tile belongs to someone else.
            if (lTemp > 0 || (tileDetailInfo.strOwnerName.Equals(API.Role.Name) == false))
                strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));

            // The port description row comes last, followed by the base class's GM info.
            strValue.Add(new TipsInfo(API.Text.GetUIString("PortDesc"), TipsInfoType.Occupy));

            ShowGMInfo();
        }

    }
}
