/*
 * Builds the redeploy menu for an alliance gold tile, with sweep, garrison and abandon buttons.
 * Create registers a server callback for abandon-state changes and checks for a peace world before
 * ShowButton creates the buttons. The callback later passes the same abandon button to
 * UpdateButton with the Abandon or CancelAbandon style. Hide removes that callback and the
 * button's ButtonCool entry, so it must follow each Create.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
namespace Civilization.GameLogic.UI
{
    public class AllianceGoldStyle : RedeployStyle
    {
        private Button mZhuJun;//驻军
        protected Button mAutoZhuShou;//自动驻守
        private Button mSaoDang;//扫荡
        private Button mAbandon;//放弃
        protected Button mAutoSaoDang;//自动扫荡
     
        public AllianceGoldStyle(RedeployPanel parent, GameObject template, Lanuch.Serializer.RedeployButtonSerializer Ser)
            : base(parent, template, Ser)
        {
            showType = RedeployPanel.ShowButtonType.AllianceGold;
        }

        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            // The callback is registered here and removed in Hide, so Create and Hide are expected
            // in pairs.
            API.Recived.RegistCustomCallback((int) ECustomCallback.Abandon, OnChangeAbandonButton);

            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                if (worldTrendDataService != null)
                {
                    // In a peace world only auto garrison is dropped from the buttons.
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

        private void ShowButton(bool flag)
        {
            //右侧按钮栏
            bool scanToChance = false;
            GameConfigSerializer gameConfigSer = API.Serial.GetSerializer<GameConfigSerializer>();
            if (gameConfigSer != null)
            {
                // Plain sweep uses the gold-specific "OpenGoldSaoDang" value (0 when unparsable)
                // or the auto-sweep setting. Neither is checked when there is no config
                // serializer.
                if (API.Tools.IntParse(gameConfigSer.GetGameConfigById("OpenGoldSaoDang"), 0) == 1 || API.Setting.OpenAutoSaoDang)
                {
                    scanToChance = true;
                }
            }
            if (scanToChance)//可以扫荡
            {
                mSaoDang = CreateButton(RedeployStyle.RedeployButtonStyle.SaoDang, mParent.OnClickSaoDang);
            }
            bool autoAndToChance = false;
            // Auto sweep follows "OpenAutoSaoDang" alone.
            if (gameConfigSer != null && API.Tools.IntParse(gameConfigSer.GetGameConfigById("OpenAutoSaoDang"), 0) == 1)
            {
                autoAndToChance = true;
            }
            if (autoAndToChance)
            {
                mAutoSaoDang = CreateButton(RedeployStyle.RedeployButtonStyle.AutoSaoDang, mParent.OnClickAutoSaoDang);
            }

            mZhuJun = CreateButton(RedeployStyle.RedeployButtonStyle.ZhuJun, mParent.OnClickZhuJun);
            if (flag)
            {
                mAutoZhuShou = CreateButton(RedeployStyle.RedeployButtonStyle.AutoZhuJun, mParent.OnClickAutoZhujun);
            }

            //左侧侧按钮栏
            if (mParent.bAbandonWityAllianceTile())
            {
                mAbandon = CreateButton(RedeployStyle.RedeployButtonStyle.CancelAbandon, OnClickCancelAbandon);
            }
            else
            {
                mAbandon = CreateButton(RedeployStyle.RedeployButtonStyle.Abandon, OnClickAbandon);
            }
        }

        void OnChangeAbandonButton(VarStore args)
        {
            // The abandon state is read at index 2 of the reply. Values other than the two handled
            // cases leave the button unchanged.
            var index = 2;
            int bAbandon = args.GetInt(index++);
            switch (bAbandon)
            {
                    // 可以放弃此地
                case (int)AbandonTileEnum.CARN_ABANDON_TILE:
                        UpdateButton(RedeployStyle.RedeployButtonStyle.Abandon,OnClickAbandon, mAbandon);
                    break;
                    //取消放弃此地
                case (int)AbandonTileEnum.CANCEL_ABANDON_TILE:
                        UpdateButton(RedeployStyle.RedeployButtonStyle.CancelAbandon,OnClickCancelAbandon, mAbandon);
                    break;
            }
        }

        void OnClickAbandon()
        {
            // The parent handler runs only when API.ButtonCool.Click returns true for the abandon
            // button's object; the cancel handler below uses the same gate.
            if (API.ButtonCool.Click(mAbandon.gameObject))
            {
                mParent.OnClickAbandonTile();
            }
        }

        void OnClickCancelAbandon()
        {
            if (API.ButtonCool.Click(mAbandon.gameObject))
            {
                mParent.OnClickCancelAbandonTile();
            }
        }

        public override void Hide()
        {
            // The button is removed from ButtonCool only if it was created, and the callback is
            // unregistered before the base hide.
            if (mAbandon != null)
            {
                API.ButtonCool.Remove(mAbandon.gameObject);
            }
            API.Recived.UnRegistCustomCallback((int)ECustomCallback.Abandon, OnChangeAbandonButton);
            base.Hide();
        }
    }
}
