/*
 * Builds the redeploy menu for an alliance wonder. Garrison, transport and upgrade buttons are
 * always created. Sweep, auto-sweep and auto-garrison buttons are added unless the world-trend
 * service reports a peace world. Create decides the flag, and ShowButton creates the buttons
 * before SetPostion lays them out.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    public class AllianceWonderStyle : RedeployStyle
    {
        protected Button mAutoZhuShou;//自动驻守
        protected Button mZhuJun;//驻军
        protected Button mBtnUpgrade;//升级按钮
        protected Button mYunShu;//输送
        protected Button mSaoDang;//扫荡
        protected Button mAutoSaoDang;//自动扫荡

        public AllianceWonderStyle(RedeployPanel parent, GameObject button, Lanuch.Serializer.RedeployButtonSerializer Ser) 
            : base(parent, button, Ser)
        {
            showType = RedeployPanel.ShowButtonType.AllianceWonder;
        }

        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            // When the world-trend service is not running or returns no instance, the full menu is
            // built.
            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                if (worldTrendDataService != null)
                {
                    if (worldTrendDataService.InPeaceWorld())
                    {
                        ShowButton(false);
                        SetPostion();
                        return;
                    }
                }
            }
            ShowButton(true);
            SetPostion();
        }

        private void ShowButton(bool bFlag)
        {
            // In a peace world the sweep checks are skipped entirely, so neither sweep button
            // appears.
            if ( bFlag )
            {
                //扫荡
                bool scanToChance = false;
                GameConfigSerializer gameConfigSer = API.Serial.GetSerializer<GameConfigSerializer>();
                if (gameConfigSer != null)
                {
                    // Sweep uses the famous-city switch "OpenFamousCitySaoDang" (0 when
                    // unparsable) or the auto-sweep setting. Both are read only when a config
                    // serializer exists.
                    if (API.Tools.IntParse(gameConfigSer.GetGameConfigById("OpenFamousCitySaoDang"), 0) == 1 || API.Setting.OpenAutoSaoDang)
                    {
                        scanToChance = true;
                    }
                }
                if (scanToChance)//可以扫荡
                {
                    mSaoDang = CreateButton(RedeployStyle.RedeployButtonStyle.SaoDang, mParent.OnClickSaoDang);
                }
                //自动扫荡
                bool autoAndToChance = false;
                // Auto sweep follows the "OpenAutoSaoDang" config value alone.
                if (gameConfigSer != null && API.Tools.IntParse(gameConfigSer.GetGameConfigById("OpenAutoSaoDang"), 0) == 1)
                {
                    autoAndToChance = true;
                }
                if (autoAndToChance)
                {
                    mAutoSaoDang = CreateButton(RedeployStyle.RedeployButtonStyle.AutoSaoDang, mParent.OnClickAutoSaoDang);
                }

            }
            // 驻军
            mZhuJun = CreateButton(RedeployStyle.RedeployButtonStyle.ZhuJun, mParent.OnClickZhuJun);
            // A second bFlag test puts the garrison button after the sweep buttons and before auto
            // garrison in creation order. Transport and upgrade then reuse the alliance-city
            // button styles and parent handlers.
            if (bFlag)
            {
                // 自动驻守
                mAutoZhuShou = CreateButton(RedeployStyle.RedeployButtonStyle.AutoZhuJun, mParent.OnClickAutoZhujun);
            }
            
            //输送
            mYunShu = CreateButton(RedeployStyle.RedeployButtonStyle.YunShu, mParent.OnClickAllianceTransport);
            //升级
            mBtnUpgrade = CreateButton(RedeployStyle.RedeployButtonStyle.AllianceCitySUpgrade, mParent.OnClickCitySUpgrade);
        }

        public override void Hide()
        {

            base.Hide();
        }
    }
}
