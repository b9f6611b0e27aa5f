using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.UI;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Service for the battle report list; it opens the overview for a chosen report and tracks the
    /// unread count while shown.
    /// </summary>
    public class BattleReportPanelService : BaseService
    {
        BattleReportPanel mReportPanel;
        FightTurnSceneData mFightTurnSceneData;
        BattleReportUnit mSelectUnitdata;
        /// <summary>
        /// 公会聊天中点击的那条战报id
        /// </summary>
        string mChatBattleUID = string.Empty;
        string mChatSenderUID = string.Empty;
        ReportFrom mFromType = ReportFrom.MainPanel;
        public BattleReportPanelService()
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

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Index 0 must be a FightTurnSceneData; its report source is read without a null
                // check.
                if (varStore != null && varStore.GetCount() > 0)
                {
                    mFightTurnSceneData = varStore.GetObject(0) as FightTurnSceneData;
                    mFromType = mFightTurnSceneData.mReportFrom;
                    mReportPanel = Helper.GUI.ShowPanel<BattleReportPanel>(varStore);
                    mReportPanel.AddEventListener((int)BattleReportPanel.PanelEventId.OpenOverView, OnOpenOverView);
                    mReportPanel.AddEventListener((int)BattleReportPanel.PanelEventId.ShowPanel, OnShowPanel);
                    // A second entry is a preselected report, whose overview opens straight away.
                    if(varStore.GetCount()>1)
                    {
                        mSelectUnitdata = varStore.GetObject(1) as BattleReportUnit;
                        OnOpenOverView(mSelectUnitdata);
                    }
                }
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                Helper.GUI.HidePanel<BattleReportPanel>();
                mReportPanel.RemoveEventListener((int)BattleReportPanel.PanelEventId.OpenOverView, OnOpenOverView);
                mReportPanel.RemoveEventListener((int)BattleReportPanel.PanelEventId.ShowPanel, OnShowPanel);
                // Unbinds the unread-count property bound in OnShowPanel, so the callback cannot
                // reach the hidden panel.
                API.Role.UnBindProp("BattleReportUnreadNums", OnReportAmountChange);
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<BattleReportPanel>();
                // Only logs; no service is started here despite the message.
                if(mFromType != ReportFrom.AliBattle && API.UIService.StateStoped<MainPanelService>() && API.Scene.CurSceneType == SceneManager.SceneType.FightScene)
                Civilization.Launch.Helpers.LogHelper.LogError("Start MainPanelService at FightScene. mFromType = ",mFromType);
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
        void OnReportAmountChange()
        {
            mReportPanel.ShowReportRedNums(API.Role.UnreadReportAmount);
        }
        void OnShowPanel(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // The final true argument is passed to BindProp with the handler; OnReportAmountChange
            // then pushes the unread count to the panel.
            API.Role.BindProp("BattleReportUnreadNums", OnReportAmountChange, true);
        }
        void OnOpenOverView(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            var evt = bEvent as Civilization.Launch.Event.BubbleEvent;
            if (evt != null && evt.data != null && evt.data.GetCount() > 0)
            {
                BattleReportUnit battleReportUnit = evt.data.GetObject(0) as BattleReportUnit;
                if (battleReportUnit != null)
                    OnOpenOverView(battleReportUnit);
            }
        }
        /// <summary>
        /// 公会聊天中打开战报
        /// </summary>
        bool OnOpenOverView(string battleUID)
        {
            var battleReportDataSv = API.DataService.Get<BattleReportDataService>();
            if(string.IsNullOrEmpty(battleUID) || battleReportDataSv == null)
                return false;

	        // A uid the data service does not resolve falls through to the null check of the unit
	        // overload and returns false.
	        return OnOpenOverView(battleReportDataSv.GetBattleReportUnitByUID(battleUID));
        }

        bool OnOpenOverView(BattleReportUnit battleReportUnit)
        {
            var battleReportDataSv = API.DataService.Get<BattleReportDataService>();
            if( battleReportUnit == null || battleReportDataSv == null )
                return false;

            // Order matters: the overview service reads the scene data at index 0 and the unit at
            // index 1.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(mFightTurnSceneData);
            varStore.AddObject(battleReportUnit);
            
            // Details are requested before the overview opens; the overview refreshes when they
            // arrive and match its selected uid.
            battleReportDataSv.SendRequstReportDetail(battleReportUnit);
            API.UIService.Open<BattleOverViewPanelService>(varStore);	

            return true;
        }
    }
}
