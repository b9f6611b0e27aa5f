/*
 * Shows the BoursePanel for one trade. When started with an id, it first asks
 * SearborneTradeDataService to query that trade's information. The answer comes back through
 * ReceiveTradeInfo, which hands it to the panel. The panel's close event closes the service
 * through the UI service. Stop unhooks that listener, hides the panel and clears the reference.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;


namespace Civilization.GameLogic.Service
{
    public class BoursePanelService : BaseService
    {
        //UI
        private BoursePanel mPanel;

        /// <summary>
        /// Taken from the first int of the start arguments. It keeps its earlier value when Start
        /// receives no arguments.
        /// </summary>
        private int mTradeID;

        public BoursePanelService()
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
                if (varStore != null)
                {
                    if (varStore.GetCount() > 0)
                    {
                        mTradeID = varStore.GetInt(0);

                        // The query is sent before the panel is shown. If the data service is not
                        // found, the panel still opens but no query is made.
                        SearborneTradeDataService tdService = API.DataService.Get<SearborneTradeDataService>();
                        if (tdService != null)
                        {
                            tdService.QueryTradeInfo(mTradeID);
                        }
                    }
                }

                mPanel = Helper.GUI.ShowPanel<BoursePanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<BoursePanel>();
                mPanel = null;

                return true;
            }
            return false;
        }
         
        public override bool Destroy()
        {
            if (base.Destroy())
            {                
                Helper.GUI.DestroyPanel<BoursePanel>();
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

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<BoursePanelService>();
        }

        /// <summary>
        /// Forwards data only when both the data and its tradeInfoList are non-null. mPanel is used
        /// without a check, so this must be called between Start and Stop.
        /// </summary>
        public void ReceiveTradeInfo(SearborneTradeDataService.TradeInfoArrData taskArrData)
        {
            if (taskArrData != null && taskArrData.tradeInfoList != null)
            {
                mPanel.UpdateTradeInfo(taskArrData);
            }
        }

    }
}
