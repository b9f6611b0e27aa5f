/*
 * Fills the redeploy tips list for an alliance building in two steps. Create reads the building
 * and region from the store and adds the name-and-level line. SetAdscription needs Create to have
 * run first; it adds the alliance, a separator and the time left on the shield.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Tips for an alliance building: its kind and level, the owning alliance, and the time left
    /// on its war shield.
    /// </summary>
    public class TipsAllianceBuildStyle : RedeployTipsStyle
    {
        WorldBuildInfo build = null;
        int nRegionId;

        public TipsAllianceBuildStyle(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_MIN;
        }

        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            build = varStore.GetObject(0) as WorldBuildInfo;
            // Index 4 holds the region id. It is read even when the building is missing, and the
            // name line uses it for the region name.
            nRegionId = varStore.GetInt(4);
            if (build == null)
            {
                LogHelper.LogError("WorldBuildInfo is NULL at TipsAllianceBuildStyle.Create()");
                return;
            }
            string strCmp = API.StringHelper.StringBuilder(API.UITools.GetBuildName(build.CityType), API.Text.GetUIString("UIUnLockRegion007", build.Level));
            strValue.Add(new TipsInfo(strCmp, TipsInfoType.BuildTip, GetCityRegionName(nRegionId)));
        }

        public override void SetAdscription(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null || build == null)
                return;

            // The alliance name is replaced by the question-mark text when the region is hidden
            // and the tile is not the player's own.
            bool isInvisible = InvisiblePosInfo(nRegionId) && tileDetailInfo.strOwnerName != API.Role.Name;
            if (!string.IsNullOrEmpty(build.AllianceName))
            {
                strValue.Add(new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Alliance, isInvisible ? API.Text.GetUIString("UI_QuestionMask") : build.AllianceName));
            }
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty));

            if (tileDetailInfo.lAvoidWarTime > 0)
            {
                // Time left is the end stamp minus server time, e.g. 1000 - 940 = 60; a shield
                // that has already ended adds no line.
                long lTemp = tileDetailInfo.lAvoidWarTime - API.GameTime.GetServerTimestamp;
                if (lTemp > 0)
                    strValue.Add(new TipsInfo(lTemp.ToString(), TipsInfoType.AvoidWar));
            }
            ShowGMInfo();
        }
    }
}
