/*
 * Shows the battle-report overview panel and turns its replay click into a scene action. The panel
 * is shown only when Start receives a non-empty store, which is also passed to the panel. Other
 * services call ShowCollectText, UpdatePanel and RefreshPanel, and each of them is ignored while
 * no panel exists. RefreshPanel applies only data for the report currently selected in the panel.
 * Stop hides the panel but keeps the reference, and Destroy destroys it.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
namespace Civilization.GameLogic.Service
{
    public class BattleOverViewPanelService : BaseService
    {
        private BattleReporOverViewPanel mOverViewPanel;
        
        public BattleOverViewPanelService()
            : base()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// 战报选择UID，准备拉详情
        /// </summary>
        public string SelectUid
        {
            get {
                // With no panel this returns an empty string, so RefreshPanel's UID comparison
                // fails only if the unit's UID is non-empty.
                if (mOverViewPanel != null)
                {
                    return mOverViewPanel.SelectUid;
                }
                return string.Empty;
            }
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (varStore != null && varStore.GetCount() > 0)
                {
                    // The arguments go straight to the panel. An empty store leaves mOverViewPanel
                    // unset and the service running with nothing on screen.
                    mOverViewPanel = Helper.GUI.ShowPanel<BattleReporOverViewPanel>(varStore);
                    mOverViewPanel.AddEventListener((int)BattleReporOverViewPanel.PanelEventId.ClickMovie, ClickBattleMovie);
                }
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // The panel is only hidden here, and the field is not cleared. Calls made after
                // Stop still reach the hidden panel until Destroy.
                Helper.GUI.HidePanel<BattleReporOverViewPanel>();
                // Start creates the panel only with arguments; a start without them leaves it null here.
                if (mOverViewPanel != null)
                    mOverViewPanel.RemoveEventListener((int)BattleReporOverViewPanel.PanelEventId.ClickMovie, ClickBattleMovie);
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<BattleReporOverViewPanel>();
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

        /// <summary>
        /// 调用回看方法,通知场景切换
        /// </summary>
        private void ClickBattleMovie(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt == null)
                return;

            // The report list is closed in both branches. Inside a fight scene this service also
            // closes and the event data is sent as a replay request. Elsewhere the same data is
            // sent as a scene switch.
            API.UIService.Close<BattleReportPanelService>();
            if (API.Scene.CurSceneType == Manager.SceneManager.SceneType.FightScene)
            {
                API.UIService.Close<BattleOverViewPanelService>();
                API.Event.Send(EventDefine.Fight_Replay,evt.data);
            }
            else
            {
                API.Event.Send(EventDefine.Scene_Switch, evt.data);
            }
        }

        public void ShowCollectText(bool isCollect)
        {
            if (mOverViewPanel != null)
            {
                mOverViewPanel.ShowCollectText(isCollect);
            }
        }

        public void UpdatePanel(VarStore store)
        {
            if (mOverViewPanel != null)
            {
                mOverViewPanel.UpdatePanel(store);
            }
        }

        public void RefreshPanel(VarStore store)
        {
            if(mOverViewPanel != null && store != null)
            { 
                // The report unit is read from index 1. For example, a unit whose mstrBrrColUid
                // equals SelectUid updates the panel, and a unit for any other report is dropped.
                BattleReportUnit unit = store.GetObject(1) as BattleReportUnit;
                if (unit != null && unit.mstrBrrColUid == SelectUid)
                {
                    mOverViewPanel.UpdatePanel(store);
                }
            }
        }
    }
}
