/*
 * Shows the equipment lottery panel and, when a trade ID is supplied, checks whether a trade-house
 * task linked to that trade is ready to submit. Start reads the ID, runs that check before showing
 * the panel, and wires the close button. Stop unhooks it and hides the panel, and Destroy destroys
 * it. ReceiveTradeInfo submits a task reward through the trade data service once an army UID is
 * known.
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
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    public class EquipLotteryPanelService : BaseService
    {
        /// <summary>
        /// Read from index 0 of the Start store. If the store is null it keeps its previous value,
        /// and no submit check runs.
        /// </summary>
        private int mTradeID;
        private EquipLotteryPanel mPanel;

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
                if (varStore != null)
                {
                    mTradeID = varStore.GetInt(0);
                    // Runs before the panel is shown, so any submit request goes out at the moment
                    // of opening.
                    JudgeNeedSubmmitTask();
                }
				mPanel = Helper.GUI.ShowPanel<EquipLotteryPanel>(varStore);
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
				mPanel.RemoveEventListener(EventDefine.UI_Button_Close, OnCloseHandler);
				Helper.GUI.HidePanel<EquipLotteryPanel>();
				mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<EquipLotteryPanel>();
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

        #region helper methods

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
			API.UIService.Close<EquipLotteryPanelService>();
        }

		/// <summary>
		/// Does nothing while the panel is not showing.
		/// </summary>
		public void UpdateUI()
		{
			if (mPanel != null)
			{
				mPanel.UpdateUI();
			}
		}
        
        /// <summary>
        /// Sends a reward-submit request only when the task found for mTradeID exists, has a task
        /// index list and is in the can-submit state. The payload is the ARM task type followed by
        /// the task's source trade ID. If the data service is missing, nothing happens.
        /// </summary>
        private void JudgeNeedSubmmitTask()
        {
            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
            if (service != null)
            {
                TradeHouseTaskData tradeHouseTask = service.tradeHouseTaskRecord.GetDataBySourceTradeUID(mTradeID);
                if (tradeHouseTask != null && tradeHouseTask.TaskIndexList != null && tradeHouseTask.TaskState == SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_SUBMIT)
				{
					VarStore store = VarStore.CreateVarStore();
					store.AddInt((int)KeyConst.TH_TASK_TYPE.TH_TASK_TYPE_ARM);
					store.AddInt(tradeHouseTask.SrcTradeID);
					Helper.Net.SendCustom((int)KeyConst.GAMED_CLIENT_TAG.GAMED_CLIENT_GET_SUBMIT_REWARD, store);
				}
            }
        }

        /// <summary>
        /// Requires trade info with a non-empty army UID. It looks the task up by the trade ID
        /// carried in that info, not by mTradeID, and submits with the task's trade ID, task UID
        /// and the army UID under the same task conditions as JudgeNeedSubmmitTask.
        /// </summary>
        public void ReceiveTradeInfo(SearborneTradeDataService.TradeInfoArrData taskArrData)
        {
            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
            if (service != null && taskArrData != null && !string.IsNullOrEmpty(taskArrData.armyUID))
            {
                TradeHouseTaskData tradeHouseTask = service.tradeHouseTaskRecord.GetDataBySourceTradeUID(taskArrData.srcTradeID);
                if (tradeHouseTask != null && tradeHouseTask.TaskIndexList != null && tradeHouseTask.TaskState == SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_SUBMIT)
                {
                    service.SendSubmitReward(tradeHouseTask.SrcTradeID, tradeHouseTask.TaskUID, taskArrData.armyUID);
                }
            }
        }
        #endregion

    }
}
