/*
 * Builds the tooltip rows for a personal building tile on the world map. Create takes the building
 * from slot 0 of the var store and uses its city type as the show type. SetAdscription then
 * rebuilds the inherited strValue list from that building and the tile detail: config name,
 * alliance relation with player name, defenders, refresh countdown with guard count, and effect
 * lines from GetEffectData. Create must run first, because SetAdscription returns without change
 * while build is null.
 */
using System.Collections.Generic;
using Civilization.Launch.Utils;

namespace Civilization.GameLogic.UI
{
    // 个人建筑格子弹窗
    public class TipsPersonalBuildStyle : RedeployTipsStyle
    {
        /// <summary>
        /// Set by Create and read by SetAdscription; stays null when slot 0 does not hold a
        /// WorldBuildInfo.
        /// </summary>
        private Scene.World.WorldBuildInfo      build = null;

        public TipsPersonalBuildStyle(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {

        }

        public override void Create(Core.Var.VarStore varStore)
        {
            base.Create(varStore);

            // The as cast yields null for a wrong type instead of throwing, so the early return
            // leaves showType as the base left it.
            build = varStore.GetObject(0) as Scene.World.WorldBuildInfo;

            if (build == null)
            {
                return;
            }

            showType    = build.CityType;
        }

        public override void SetAdscription(Scene.World.TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null)
            {
                return;
            }

            if (build == null)
            {
                return;
            }

            // Runs only after both null checks, so a null tile or building keeps whatever rows
            // were there before; otherwise each call replaces the rows.
            strValue.Clear();

            // Stays null if the serializer or the config for this city type is missing; the title
            // row is then skipped and GetEffectData adds no effect rows.
            Xml.Serializer.DPersonalBuildInfo buildInfo                     = null;

            var buildinfoSerializer                                         = API.Serial.GetXmlSerializer<Xml.Serializer.DPersonalBuildInfoSer>();
            if (buildinfoSerializer != null)
            {
                buildInfo = buildinfoSerializer.GetBuildConfig((int)build.CityType);
                if (buildInfo != null)
                {
                    strValue.Add(new TipsInfo(API.Text.GetUIString(buildInfo.Name), TipsInfoType.BuildTip, string.Empty));

                    strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator));
                }
            }

            // 联盟关系 + 玩家名字
            if (!string.IsNullOrEmpty(build.AllianceName))
            {
                // The relation text comes from the tile and the player name is the third argument;
                // the row appears only when the building has an alliance name.
                strValue.Add(new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Name, build.PlayerName));
            }

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator));
            // bAddDefend picks text key UIUnLockRegion016 over UIUnLockRegion007, formatted with
            // the defender level and followed by "x" and the count, e.g. count 5 ends in "x5".
            if (tileDetailInfo.nDefendersCount > 0)
            {
                if (tileDetailInfo.bAddDefend == true)
                {
                    string addDefendText = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(addDefendText, TipsInfoType.Defenders, string.Empty));
                }
                else
                {
                    string defendText = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(defendText, TipsInfoType.Defenders, string.Empty));
                }
            }

            if (tileDetailInfo.nDefendersTime > 0)
            {
                // Remaining time is refresh timestamp minus server now, e.g. 1000 - 940 = 60,
                // passed on as the string "60"; a past timestamp gives zero or less and skips both
                // the countdown and guard rows.
                long lleftTime = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;
                if (lleftTime > 0)
                {
                    strValue.Add(new TipsInfo(lleftTime.ToString(), TipsInfoType.DefendersRefresh, string.Empty));

                    if (tileDetailInfo.bAddDefend == true)
                    {
                        // Same key choice as the defender row, but the count shown is
                        // nGuardLeaveCount.
                        string nKillCnt = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(nKillCnt, TipsInfoType.GuardLeaveCount, string.Empty));
                    }
                    else
                    {
                        string nKillCnt = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", tileDetailInfo.nDefendersLevel), "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(nKillCnt, TipsInfoType.GuardLeaveCount, string.Empty));
                    }
                }
            }

            // With no defender rows this separator follows the one above directly.
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator));

            List<string> list   = GetEffectData(buildInfo, build.Level);
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    strValue.Add(new TipsInfo( list[i], TipsInfoType.Occupy, string.Empty));
                }
            }

            ShowGMInfo();
        }

        /// <summary>
        /// Returns null only for a null config; otherwise the list holds at least one line.
        /// </summary>
        private List<string> GetEffectData(Xml.Serializer.DPersonalBuildInfo dpbInfo, int level)
        {
            if (dpbInfo == null)
            {
                return null;
            }

            List<string>    list    = new List<string>();
            var             serializer  = API.Serial.GetSerializer<Lanuch.Serializer.EffectTypeSerializer>();
            var             lvInfo      = dpbInfo.GetLvInfo(level);
            if (lvInfo != null && serializer != null)
            {
                var effectInfo = serializer.GetEffectTypeInfo(lvInfo.EffectBuff);
                if (effectInfo != null)
                {
                    list.Add(API.Text.GetBuffString(effectInfo.Des));
                }

                // The resource key is "UIResType" joined with the ResType value; without a
                // positive bonus and a set type the building description is used instead, after
                // any buff line.
                if (lvInfo.ResInc > 0 && lvInfo.ResType != Config.TRes.None)
                {
                    list.Add(API.Text.GetUIString("HeroCardInfoPanel_PropAdd", API.Text.GetUIString(API.StringHelper.StringBuilder("UIResType", lvInfo.ResType)), lvInfo.ResInc.ToString()));
                }
                else
                {
                    list.Add(API.Text.GetUIString(dpbInfo.BuildingDesc));
                }
            }
            else
            {
                // No level entry for this level, or no effect serializer: only the building
                // description is shown.
                list.Add(API.Text.GetUIString(dpbInfo.BuildingDesc));
            }

            return list;
        }
    }
}
