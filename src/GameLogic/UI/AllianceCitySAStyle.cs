/*
 * Builds the redeploy menu for an alliance-held S-type city, reading feature switches from the
 * game config and the world-trend service. Create checks whether the world is at peace, ShowButton
 * creates the buttons in a fixed sequence, and SetPostion then lays them out. A peace world drops
 * the auto-garrison and diplomacy buttons. Each button sends its click to a handler on the parent
 * RedeployPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.UI
{
    public class AllianceCitySAStyle : RedeployStyle
    {
        protected Button mZhuJun;//驻军
        protected Button mAutoZhuShou;//自动驻守
        protected Button mBtnResult;//查看占领效果
        protected Button mBtnUpgrade;//升级
        protected Button mYunShu;//输送
        protected Button mStratagem;//外交
        protected Button mSaoDang;//扫荡
        protected Button mAutoSaoDang;//自动扫荡

        public AllianceCitySAStyle(RedeployPanel parent, GameObject button, Lanuch.Serializer.RedeployButtonSerializer Ser) 
            : base(parent, button, Ser)
        {
            showType = RedeployPanel.ShowButtonType.Alliance_CitySA;
        }

        public override void Create( VarStore varStore)
        {
            base.Create(varStore);
            // The peace check applies only when the world-trend service is running and returns an
            // instance; otherwise the full set of buttons is shown.
            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                if (worldTrendDataService != null)
                {
                    if (worldTrendDataService.InPeaceWorld())
                    {
                        ShowButton(false,varStore);
                        SetPostion();
                        return;
                    }
                }
            }

            ShowButton(true,varStore);
            SetPostion();
        }

        private void ShowButton(bool bFlag,VarStore varStore)
        {
            bool scanToChance = false;
            GameConfigSerializer gameConfigSer = API.Serial.GetSerializer<GameConfigSerializer>();
            if ( gameConfigSer != null)
            {
                // Sweep is offered when the config value "OpenFamousCitySaoDang" parses to 1 (an
                // unparsable value counts as 0) or the auto-sweep setting is on. Both tests are
                // skipped when there is no config serializer.
                if ( API.Tools.IntParse(gameConfigSer.GetGameConfigById("OpenFamousCitySaoDang"),0 ) == 1 || API.Setting.OpenAutoSaoDang)
                {
                    scanToChance = true;
                }
            }
            if ( scanToChance )//可以扫荡
            {
                mSaoDang = CreateButton(RedeployStyle.RedeployButtonStyle.SaoDang, mParent.OnClickSaoDang);
            }
            bool autoAndToChance = false;
            // Auto sweep depends only on the "OpenAutoSaoDang" config value, not on the setting
            // tested above.
            if ( gameConfigSer != null && API.Tools.IntParse(gameConfigSer.GetGameConfigById("OpenAutoSaoDang"), 0) == 1)
            {
                autoAndToChance = true;
            }
            if ( autoAndToChance )
            {
                mAutoSaoDang = CreateButton(RedeployStyle.RedeployButtonStyle.AutoSaoDang, mParent.OnClickAutoSaoDang);
            }

            mZhuJun = CreateButton(RedeployStyle.RedeployButtonStyle.ZhuJun, mParent.OnClickZhuJun);
            if (bFlag)
            {
                mAutoZhuShou = CreateButton(RedeployStyle.RedeployButtonStyle.AutoZhuJun, mParent.OnClickAutoZhujun);
                mStratagem = CreateButton(RedeployStyle.RedeployButtonStyle.Stratagem, mParent.OnStartagem);
                // Outside a peace world the diplomacy button is always created, but it is
                // clickable only for members with the relationship-handling guild right.
                mStratagem.interactable = API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_HANDLE_RELATIONSHIP);
                
            }
            mYunShu = CreateButton(RedeployStyle.RedeployButtonStyle.YunShu, mParent.OnClickAllianceTransport);

            // The occupation-effect button appears when there is no tile, or when the tile has
            // build info that is not flagged bSpecialSCity. A tile with no build info gets no such
            // button.
            if (mTile != null)
            {
                var tmpWorldBuildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)mTile.dataX, (ushort)mTile.dataY);
                if (tmpWorldBuildInfo != null)
                {
                    if (!tmpWorldBuildInfo.bSpecialSCity)
                    {
                        mBtnResult = CreateButton(RedeployStyle.RedeployButtonStyle.OccupationEffect, mParent.OnClickCitySOccupationEffect);
                    }
                }           

            }
            else
            {
                mBtnResult = CreateButton(RedeployStyle.RedeployButtonStyle.OccupationEffect, mParent.OnClickCitySOccupationEffect);
            }
          
     
            // The upgrade button is added on every path and is created last.
            mBtnUpgrade = CreateButton(RedeployStyle.RedeployButtonStyle.AllianceCitySUpgrade, mParent.OnClickCitySUpgrade);
        }

        public override void Hide()
        {

            base.Hide();
        }
    }
}
