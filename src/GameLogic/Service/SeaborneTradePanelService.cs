/*
 * Shows the seaborne trade panel, first asking SearborneTradeDataService to query inner trade data
 * when none is cached. The panel's close event closes the service, and Stop removes both listeners
 * and hides the panel. UpdateUI lets other code refresh the panel while the service holds it.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Service
{
    public class SeaborneTradePanelService : BaseService 
    {
        private SeaborneTradePanel mPanel;
        private int mSrcTradeID;
        public SeaborneTradePanelService()
        {
           
        }
        public override bool Create()
        {
            if (!base.Create())
                return false;
           return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if(!base.Start(varStore))
                return false;
            SearborneTradeDataService aSearborneTradeDataService = API.DataService.Get<SearborneTradeDataService>();
            if (aSearborneTradeDataService != null)
            {
                // The query is sent only when the cached inner trade data, its list, or the list's
                // entries are missing; otherwise the cached data is reused as it is.
                if (aSearborneTradeDataService.mInnerTradeData == null || aSearborneTradeDataService.mInnerTradeData.perDataList == null ||
                    aSearborneTradeDataService.mInnerTradeData.perDataList.Count <= 0)
                    aSearborneTradeDataService.QueryInnerTrade();
            }

            // The panel is shown at once with the caller's VarStore, and the query result is not
            // awaited here.
            mPanel = Helper.GUI.ShowPanel<SeaborneTradePanel>(varStore);
            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnAfterShowHandler);
            return true;
        }

        public override bool Stop()
        {
            if (!base.Stop())
                return false;
            mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnAfterShowHandler);
            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            Helper.GUI.HidePanel<SeaborneTradePanel>();
            mPanel = null;
            return true;
        }
        
        void OnAfterShowHandler(BubbleEventBase bEvent)
        {
            
        }

        public override bool Destroy()
        {
            if (!base.Destroy())
                return false;
            Helper.GUI.DestroyPanel<SeaborneTradePanel>();
            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
                return false;
            return true;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<SeaborneTradePanelService>();
        }

        
        
        /// <summary>
        /// Does nothing when no panel is held, for example after Stop has set mPanel to null.
        /// </summary>
        public void UpdateUI()
        {
            if (mPanel != null)
            {
                mPanel.UpdateUI();
            }
        }
    }
}
