/*
 * Shows the force increase panel and defines the numeric codes for its promotion ways. Start shows
 * the panel and routes its close button to a close request on the UI service. Stop unhooks it,
 * hides the panel, and then, if the army panel service is running, tells it to refresh its force.
 * UpdateShow lets other code redraw the panel while it is up, and Destroy destroys the panel.
 */
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.Service
{
    public class ForceIncreasePanelService : BaseService
    {
        #region

        /// <summary>
        /// Non-null only between a successful Start and Stop, which is why UpdateShow checks it.
        /// </summary>
        private ForceIncreasePanel mPanel;

        /// <summary>
        /// Codes for the places a promotion way leads to. The numbers matter, not the declaration
        /// order: PubRecruit is 3 but is listed after Train, which is 4.
        /// </summary>
        public enum PromoWayEnum
        {
            /// <summary>
            /// 英雄卡牌
            /// </summary>
            HeroCardsPanel = 1,

            /// <summary>
            /// 特产资源
            /// </summary>
            SpecialRes = 2,

            /// <summary>
            /// 生产训练
            /// </summary>
            Train = 4,

            /// <summary>
            /// 酒馆招募
            /// </summary>
            PubRecruit = 3,

            /// <summary>
            /// 大地探宝
            /// </summary>
            MapTreasure = 5,

            /// <summary>
            /// 成长奖励
            /// </summary>
            GrowthReward = 6,

            /// <summary>
            /// 运营活动选项
            /// </summary>
            OperaActivity = 7,

            /// <summary>
            /// 大地图界面
            /// </summary>
            Map = 8,

            /// <summary>
            /// 军队界面
            /// </summary>
            MapSoldier = 9,

            /// <summary>
            /// Item特殊处理，打开英雄卡牌界面，并打开鼓舞Tips
            /// </summary>
            HeroCardsPanel_Item = 10,

            /// <summary>
            /// 国家商店界面
            /// </summary>
            CountryShop = 11,

            /// <summary>
            /// 交易之城
            /// </summary>
            ExchangeShop = 12,

            /// <summary>
            /// 擂台
            /// </summary>
            Arena = 13
        }

        #endregion

        #region Interface
        /// <summary>
        /// Create this instance.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The store goes to the panel unread and may be null.
                mPanel = Helper.GUI.ShowPanel<ForceIncreasePanel>(varStore);
                mPanel.AddEventListener(EventDefine.UI_Button_Close, OnCloseHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stop this instance.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                // The listener is removed and the panel hidden before the army refresh, so the
                // refresh runs after this panel has closed.
                mPanel.RemoveEventListener(EventDefine.UI_Button_Close, OnCloseHandler);
                Helper.GUI.HidePanel<ForceIncreasePanel>();
                mPanel = null;

                // The refresh is requested only when ArmyPanelService is running, so closing this
                // panel with no army panel open does nothing further.
                if (API.UIService.StateRunning<ArmyPanelService>())
                    API.UIService.Get<ArmyPanelService>().RefreshForce();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Redraws the panel when it is showing and does nothing otherwise.
        /// </summary>
        public void UpdateShow()
        {
            if (mPanel != null)
                mPanel.UpdateShow();
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Only Destroy releases the panel; Stop hides it.
                Helper.GUI.DestroyPanel<ForceIncreasePanel>();
                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        #endregion

        #region helper method

        /// <summary>
        /// Asks the UI service to close this service; the actual teardown happens in Stop.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<ForceIncreasePanelService>();
        }

        #endregion
    }
}
