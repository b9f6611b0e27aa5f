/*
 * Shows the trade exchange panel for one trade entry and keeps its list current by polling. Start
 * reads the trade id from the first VarStore slot, shows the panel and listens for close and
 * after-show events. After-show sends one query at once, then replaces any existing named repeat
 * timer with a new one that fires every 3 seconds. Results are pushed in from outside through
 * RefreshExchangeList, which forwards them to the panel while one exists. The polling timer is
 * removed in Destroy, not in Stop.
 */
using UnityEngine;
using Civilization.Core;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Scene;
namespace Civilization.GameLogic.Service
{
    public class TradeExchangePanelService : BaseService
	{
        /// <summary>
        /// Name under which the polling timer is registered with the timer helper. The same name is
        /// used to test for, create and destroy that one timer.
        /// </summary>
        private const string RepeatQueryTradeExchangeTimer = "RepeatQueryTradeExchangeTimer";
        private TradeExchangePanel mPanel = null;
        /// <summary>
        /// Trade entry id sent with every exchange query. It keeps its earlier value when Start
        /// gets a null VarStore, as it does from Reset.
        /// </summary>
        private int mTradeID = 0;
        #region override
        public override bool Create()
		{
			if (base.Create())
			{
                return true;
			}
			return false;
		}

		public override bool Start(Civilization.Core.Var.VarStore varStore=null)
		{
			if (base.Start(varStore))
			{
                if (varStore != null)
                {
                    mTradeID = varStore.GetInt(0);//TradeExchangeItemData TableID
                }
                mPanel = Helper.GUI.ShowPanel<TradeExchangePanel>(varStore);
                //为面板注册事件
                mPanel.AddEventListener(UIEventDefine.CLOSE_VIEW, OnCloseHandler);
                mPanel.AddEventListener(UIEventDefine.ON_SHOW_VIEW_AFTER, OnAfterShowHandler);
				return true;
			}
			return false;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
                //为面板移除事件
                mPanel.RemoveEventListener(UIEventDefine.ON_SHOW_VIEW_AFTER, OnAfterShowHandler);
                mPanel.RemoveEventListener(UIEventDefine.CLOSE_VIEW, OnCloseHandler);
                // mPanel is kept after hiding; only Destroy clears it.
                Helper.GUI.HidePanel<TradeExchangePanel>();
				return true;
			}
			return false;
		}

		public override bool Destroy()
		{
            if (base.Destroy())
            {
                //是否存在定时器
                if (Helper.Timer.IsHaveTimer(RepeatQueryTradeExchangeTimer))
                {
                    Helper.Timer.DestroyTimer(RepeatQueryTradeExchangeTimer);
                }
                // The timer is removed before the panel is destroyed and the reference cleared.
                Helper.GUI.DestroyPanel<TradeExchangePanel>();
                mPanel = null;
				return true;
			}
			return false;
		}

		public override bool Reset()
		{
			if(base.Reset())
			{
                // Restarts with a null VarStore, so the panel is shown again without arguments
                // while mTradeID keeps the id from the earlier start.
                Stop();
                Start(null);
				return true;
			}
			return false;
		}
        #endregion
        #region function
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<TradeExchangePanelService>();
        }
        //刷新界面
        public void RefreshExchangeList(List<TradeExchangeItemData> tradeExList)
        {
            // Does nothing before Start has set the panel or after Destroy has cleared it.
            if (mPanel != null)
            {
                mPanel.ShowExchangeList(tradeExList);
            }
        }

        /// <summary>
        /// Runs each time the panel reports it has been shown. The immediate query means the first
        /// data does not wait a full 3-second interval.
        /// </summary>
        private void OnAfterShowHandler(BubbleEventBase bEvent)
        {         
            //界面打开后第一次发包请求兑换数据
            RepeatQueryExchangeInfo(null);
            //存在就摧毁
            if (Helper.Timer.IsHaveTimer(RepeatQueryTradeExchangeTimer))
            {
                // Removing the existing timer first keeps a repeated after-show from leaving two
                // timers under one name.
                Helper.Timer.DestroyTimer(RepeatQueryTradeExchangeTimer);
            }
            //3秒循环发送请求
            Helper.Timer.CreateRepeatTimer(RepeatQueryTradeExchangeTimer, 3.0f, RepeatQueryExchangeInfo);
        }

        /// <summary>
        /// Serves as both the timer callback and the first query, and ignores its VarStore
        /// argument. Nothing is sent unless the seaborne trade data service is running, so polling
        /// goes on without effect while that service is not running.
        /// </summary>
        private void RepeatQueryExchangeInfo(VarStore var)
        {
            if(API.DataService.StateRunning<SearborneTradeDataService>())
            {
                API.DataService.Get<SearborneTradeDataService>().QueryTradeExchange(mTradeID);
            }
        }
        #endregion
 	}
}
