/*
 * Shows the arena battle report panel, passes its events on and fills it with report data. Start
 * shows the panel and subscribes to its item-click, show and close events, plus the global
 * ArenaReportListBack event. The panel's show event asks BattleArenaDataService for reports, and
 * the reply arrives through ArenaReportListBack, which hands it to the panel. Clicking a report
 * opens ArenaBattleReportOverViewPanelService with the click's event data and listens for that
 * service's close event. Stop undoes the subscriptions made by Start and ChooseReportItemBack and
 * hides the panel, so any subscription added to one side must be removed on the other.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Civilization.GameLogic;
using Civilization.Core;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Model;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 角斗战报.
    /// </summary>
    public class ArenaBattleReportPanelService : BaseService
    {
        /// <summary>
        /// Set by Start and cleared by Stop; ArenaReportListBack skips the refresh while it is
        /// null.
        /// </summary>
        private ArenaBattleReportPanel mArenaBattleReportPanel = null;
        /// <summary>
        /// Kept so Stop can remove the close listener added in ChooseReportItemBack; each report
        /// click replaces it with the instance fetched after that click.
        /// </summary>
        private ArenaBattleReportOverViewPanelService mArenaBattleReportOverViewPanelService = null;
        public ArenaBattleReportPanelService() { }

        /// <summary>
        /// 缓存的battleArenaDataService示例.
        /// </summary>
        private Civilization.GameLogic.Service.BattleArenaDataService mBattleArenaDataService
        {
            get
            {
                // Nothing is stored here: each access asks API.DataService for the instance again,
                // and callers check the result for null.
                return API.DataService.Get<Civilization.GameLogic.Service.BattleArenaDataService>();
            }
        }

        public override bool Create()
        {
            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The panel is shown before its listeners are added; if ShowPanel returns null,
                // only the global list handler below is registered.
                mArenaBattleReportPanel = Helper.GUI.ShowPanel<ArenaBattleReportPanel>();
                if (mArenaBattleReportPanel != null)
                {
                    mArenaBattleReportPanel.AddEventListener((int)EventDefine.ArenaBatteReportListItemClick, this.ChooseReportItemBack);
                    mArenaBattleReportPanel.AddEventListener((int)EventDefine.ArenaReportPanelShow, this.ArenaBattleReportPanelOnShow);
                    mArenaBattleReportPanel.AddEventListener((int)EventDefine.ArenaReportPanelClose, this.ArenaBattleReportPanelOnClose);
                }
                // Registered whether or not the panel exists; Stop removes it with the same
                // handler reference.
                API.Event.Add(Launch.Event.EventDefine.ArenaReportListBack, ArenaReportListBack);

                return true;
            }
            return base.Start(varStore);
        }

        public override bool Stop()
        {
            if ( base.Stop())
            {
                // The close listener is removed before the reference is dropped, so a later close
                // of the overview service no longer calls back into this one.
                if (mArenaBattleReportOverViewPanelService != null)
                {
                    mArenaBattleReportOverViewPanelService.RemoveEventListener((int)EventDefine.ArenaBattleReportOverViewPanelClose, this.ArenaBattleReportOverViewPanelClose);
                    mArenaBattleReportOverViewPanelService = null;
                }

                if (mArenaBattleReportPanel != null)
                {
                    mArenaBattleReportPanel.RemoveEventListener((int)EventDefine.ArenaBatteReportListItemClick, this.ChooseReportItemBack);
                    mArenaBattleReportPanel.RemoveEventListener((int)EventDefine.ArenaReportPanelShow, this.ArenaBattleReportPanelOnShow);
                    mArenaBattleReportPanel.RemoveEventListener((int)EventDefine.ArenaReportPanelClose, this.ArenaBattleReportPanelOnClose);

                    Helper.GUI.HidePanel<ArenaBattleReportPanel>();
                    // With the reference cleared here, a Destroy after Stop finds it null and does
                    // not call DestroyPanel.
                    mArenaBattleReportPanel = null;
                }

                API.Event.Remove(Launch.Event.EventDefine.ArenaReportListBack, ArenaReportListBack);
                return true;
            }
            return base.Stop();
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Stop runs first so the listeners and the panel reference are cleared before
                // Start shows the panel and subscribes again.
                Stop();
                Start();
                return true;
            }
            return base.Reset();
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (this.mArenaBattleReportPanel != null)
                {
                    Helper.GUI.DestroyPanel<ArenaBattleReportPanel>();
                    this.mArenaBattleReportPanel = null;
                }
                return true;
            }
            return base.Destroy();
        }

        /// <summary>
        /// 战报数据回来了,刷新数据.
        /// </summary>
        /// <param name="bEvent"></param>
        private void ArenaReportListBack(ObjectEvent bEvent)
        {
            if (bEvent != null)
            {
                if (bEvent.data != null)
                {
                    // Only the first object of the event data is read; any other type, or a
                    // missing value, leaves the list unchanged.
                    ArenaBattleReportData data = bEvent.data.GetObject(0) as ArenaBattleReportData;
                    if (data != null)
                    {
                        if (this.mArenaBattleReportPanel != null)
                        {
                            this.mArenaBattleReportPanel.FreshReportList(data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 点击了战报中列表中的一个战报条目,这里表示要查看该条目的战报详情.
        /// </summary>
        /// <param name="bEvent">B event.</param>
        private void ChooseReportItemBack(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null)
            {
                if (bubbleEvent.data != null)
                {
                    BattleReportUnit pUnit = bubbleEvent.data.GetObject(0) as BattleReportUnit;
                    if (pUnit != null)
                    {
                        // An empty string is appended to the clicked event's own data, so the
                        // overview service receives that same data with one extra empty string at
                        // its end.
                        bubbleEvent.data.AddString("");
                        API.UIService.Open<ArenaBattleReportOverViewPanelService>(bubbleEvent.data);
                        // The service is fetched after Open so the close listener goes to the
                        // instance the UI service now holds.
                        this.mArenaBattleReportOverViewPanelService = API.UIService.Get<ArenaBattleReportOverViewPanelService>();
                        if (this.mArenaBattleReportOverViewPanelService != null)
                        {
                            this.mArenaBattleReportOverViewPanelService.AddEventListener((int)EventDefine.ArenaBattleReportOverViewPanelClose, this.ArenaBattleReportOverViewPanelClose);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 关闭战报详情.
        /// </summary>
        /// <param name="bEvent"></param>
        private void ArenaBattleReportOverViewPanelClose(BubbleEventBase bEvent)
        {
            // Closing goes through the UI service, not the stored reference, which stays set until
            // Stop clears it.
            API.UIService.Close<ArenaBattleReportOverViewPanelService>();
        }

        /// <summary>
        /// 显示,发送请求.
        /// </summary>
        /// <param name="bEvent"></param>
        private void ArenaBattleReportPanelOnShow(BubbleEventBase bEvent)
        {
            if (this.mBattleArenaDataService != null)
            {
                // The arguments 0 and 10 are fixed, so every show sends the same request; the
                // reply comes back through ArenaReportListBack.
                this.mBattleArenaDataService.RequestBattleArenaReportList(0, 10);
            }
        }
        /// <summary>
        /// 关闭.
        /// </summary>
        /// <param name="bEvent"></param>
        private void ArenaBattleReportPanelOnClose(BubbleEventBase bEvent)
        {
            // The panel's close event closes this whole service through the UI service instead of
            // hiding the panel directly.
            API.UIService.Close<ArenaBattleReportPanelService>();
        }
    }
}
