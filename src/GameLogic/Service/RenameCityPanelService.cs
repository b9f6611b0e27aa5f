/*
 * Runs the city rename panel. Start keeps the city UID passed in the store and shows the panel.
 * The confirm event sends the new name for that city to the server and closes the service without
 * waiting for a reply. Stop removes both listeners and hides the panel, and Destroy destroys it.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.SystemText;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 重命名城市界面服务
    /// </summary>
	public class RenameCityPanelService : BaseService
	{
        private RenameCityPanel mPanel;
        /// <summary>
        /// Taken from index 0 of the store in Start; if a later Start gets a null or empty store,
        /// the UID from the previous opening stays.
        /// </summary>
        private string strCityUID;

	    /// <summary>
	    /// This value is sent as the first int of a rename request and selects either the query or
	    /// the actual change.
	    /// </summary>
	    public enum CS_CHANGENAME
	    {
            CS_NAME_CAN_CHANGE = 0,  //改名前询问
            CS_NAME_CHANGE   = 1,    //改名
	    }

        /// <summary>
        /// CHANGENAME_CAN is an alias with the same value as SC_NAME_CAN_CHANGE, so both names
        /// match a 0.
        /// </summary>
        public enum SC_CHANGENAME
        {
            SC_NAME_CAN_CHANGE = 0,   //询问结果
            SC_NAME_CHANGE     = 1,   //改名结果
            CHANGENAME_CAN = SC_NAME_CAN_CHANGE,
        }

		public RenameCityPanelService ()
		{
		}
		
		public override bool Create()
		{
			if(base.Create())
			{
				return true;
			}
			
			return false;
		}
		
		public override bool Start(VarStore varStore = null)
		{
			if (base.Start(varStore))
            {
                if (varStore != null && varStore.GetCount() > 0)
                {
                    strCityUID = varStore.GetString(0);
                }
                mPanel = Helper.GUI.ShowPanel<RenameCityPanel>(varStore);
                mPanel.AddEventListener(CloseButtonClick, OnCloseHandler);
                mPanel.AddEventListener(RenameCityPanel.CLICK_SURECHANGENAME, OnClickSureChangeName);
				return true;
			}
			
			return false;
		}

	    private void OnClickSureChangeName(BubbleEventBase bEvent)
	    {
	        // The new name is read as a wide string at index 0. The request is sent as sub-type,
	        // city UID, then name, and the service closes straight after sending.
	        UIEvent be = bEvent as UIEvent;
	        if (be != null)
	        {
	            string strCityName = be.data.GetWideStr(0);
                VarStore netData = VarStore.CreateVarStore();
                netData.AddInt((int)CS_CHANGENAME.CS_NAME_CHANGE);
                netData.AddString(strCityUID);
                netData.AddWideStr(strCityName);
                Helper.Net.SendCustom((short)COMMANDID.CD_ACTION_CHANGE_CITYNAME, netData);
                API.UIService.Close<RenameCityPanelService>();
	        }
	    }

        /// <summary>
        /// Sends the query sub-type followed by the name, read as a plain string, with no city UID,
        /// and leaves the panel open.
        /// </summary>
        private void OnClickChangeName(BubbleEventBase bEvent)
        {
            UIEvent be = bEvent as UIEvent;
            if (be != null)
            {
                string strCityName = be.data.GetString(0);
                VarStore netData = VarStore.CreateVarStore();
                netData.AddInt((int)CS_CHANGENAME.CS_NAME_CAN_CHANGE);
                netData.AddString(strCityName);
                Helper.Net.SendCustom((short)COMMANDID.CD_ACTION_CHANGE_CITYNAME, netData);
            }
        }
		
		public override bool Stop()
		{
			if(base.Stop())
            {
                // Listeners are removed before hiding, so a hidden panel no longer drives this
                // service.
                mPanel.RemoveEventListener(CloseButtonClick, OnCloseHandler);
                mPanel.RemoveEventListener(RenameCityPanel.CLICK_SURECHANGENAME, OnClickSureChangeName);
                Helper.GUI.HidePanel<RenameCityPanel>();
                mPanel = null;
                return true;
            }
			
			return false;
		}
		
		public override bool Destroy()
		{
			if(base.Destroy())
			{
                Helper.GUI.DestroyPanel<RenameCityPanel>();
				return true;
			}
			
			return false;
		}
		
		public override bool Reset ()
		{
			if (base.Reset())
			{
				return true;
			}
			
			return false;
		}

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<RenameCityPanelService>();
        }
	}
}
