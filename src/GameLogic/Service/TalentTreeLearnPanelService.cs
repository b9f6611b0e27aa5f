/*
 * Runs the talent-tree learning panel for one General. Start takes the General and a talent point
 * index from the caller's VarStore, shows the panel, and hooks the panel events and the
 * talent-book server callback; Stop unhooks the same set. When the panel reports it is shown,
 * sub-command 3 is sent. Its reply of learnt IDs and counts goes to the panel with the display
 * style from settings. A free item click sends sub-command 4, and the returned ID list becomes the
 * panel's selection. Confirming a learn sends the request and closes the service.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using System.Collections.Generic;


namespace Civilization.GameLogic.Service
{
    public class TalentTreeLearnPanelService: BaseService
    {
        /// <summary>
        /// Shown in Start and set to null in Stop. The server reply handler writes to this panel,
        /// so Stop unregisters that callback before the field is cleared.
        /// </summary>
        TalentTreeLearnPanel				mPanel							=	null;

		/// <summary>
		/// Taken from slot 0 of the start VarStore; its strUID identifies the General in the learn
		/// request.
		/// </summary>
		General								mGeneral						=	null;
		int									talentPointIndex;

        public TalentTreeLearnPanelService()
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
                // Start needs a non-null VarStore with the General at slot 0 and the talent point
                // index at slot 1. The same store is then handed to the panel when it is shown.
                mGeneral		=	varStore.GetObject (0) as General;
				talentPointIndex=	varStore.GetInt (1);
                mPanel = Helper.GUI.ShowPanelHigh<TalentTreeLearnPanel>(varStore, true);

				mPanel.AddEventListener(TalentTreeLearnPanel.ON_CLICK_FREE_LEARN, OnClickLearnTalentPoint);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(TalentTreeLearnPanel.ShowedEventID, OnAfterShow);
				mPanel.AddEventListener(TalentTreeLearnPanel.OnClickTalentItemEventID, OnClickTalentItemHandler);

				// One callback serves both the query reply and the free-item reply; the
				// sub-command at the start of the reply body decides which panel method gets the
				// data.
				API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK, OnFreeTalentTreeInfoHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(TalentTreeLearnPanel.ON_CLICK_FREE_LEARN, OnClickLearnTalentPoint);
         
				mPanel.RemoveEventListener(TalentTreeLearnPanel.ShowedEventID, OnAfterShow);
				//Free Talent Point
				mPanel.RemoveEventListener(TalentTreeLearnPanel.OnClickTalentItemEventID, OnClickTalentItemHandler);
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK, OnFreeTalentTreeInfoHandler);

                Helper.GUI.HidePanel<TalentTreeLearnPanel>();
				mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if(base.Destroy())
            {
                Helper.GUI.DestroyPanel<TalentTreeLearnPanel>();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
			if(base.Reset())
            {
                return true;
            }
            return false;
        }
		#region bubbleEx

		//Common
		void OnCloseHandler(BubbleEventBase bEvent)
		{
			API.UIService.Close<TalentTreeLearnPanelService> ();
		}
		void OnAfterShow(BubbleEventBase bEvent)
		{
			QueryLearntAmount();
		}
		void OnClickLearnTalentPoint(BubbleEventBase bEvent)
		{
			UIEvent uiEvent = bEvent as UIEvent;
			if (uiEvent != null && uiEvent.data != null) {

				// The request is sub-command 0, then the General's UID, the talent point index,
				// and last whatever data the panel attached to the event. The service closes right
				// after sending and does not wait for a reply.
				VarStore varStore = VarStore.CreateVarStore ();
				varStore.AddInt (0);
				varStore.AddString (mGeneral.strUID);

				varStore.AddInt (talentPointIndex);
				varStore.Append (uiEvent.data);
				Helper.Net.SendCustom (Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK, varStore);

				API.UIService.Close<TalentTreeLearnPanelService>();
			}
		}
		//Free
		void OnClickTalentItemHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent = bEvent as UIEvent;
			if (uiEvent != null && uiEvent.data != null){
				// Slot 0 of the event data must be a FreeTalentPointCell with cell data and free
				// item info; if any of these is missing, nothing is sent.
				FreeTalentPointCell freeTalentPointCell = uiEvent.data.GetObject (0) as FreeTalentPointCell;
				if (freeTalentPointCell != null && freeTalentPointCell.mCellData != null && freeTalentPointCell.mCellData.dfreeItemInfo != null) {
					VarStore varStore = VarStore.CreateVarStore ();
					varStore.AddInt (4);
					varStore.AddString (freeTalentPointCell.mCellData.dfreeItemInfo.ID);
					Helper.Net.SendCustom (Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK, varStore);
				}
			}
		}
		#endregion
		//私有
		#region private fun



		void QueryLearntAmount()
		{
			VarStore varStore = VarStore.CreateVarStore ();
			varStore.AddInt (3);
			Helper.Net.SendCustom (Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK, varStore);
		}

		void OnFreeTalentTreeInfoHandler(VarStore args)
		{
			//过滤掉包头
			args.Position	=	2;
			// Once the header is skipped, the first int is the sub-command; values other than 3
			// and 4 are ignored.
			switch (args.GetInt()) {
			case 3:
				Dictionary<string, int> learntTalents = new Dictionary<string, int>();

				// For 3, a count is followed by that many ID and count pairs. Example: count 2
				// reads ID, count, ID, count. A repeated ID makes Dictionary.Add throw.
				int cont	=	args.GetInt();
				for (int i = 0; i < cont; i++) {
					string ID	=	args.GetString();
					int count = args.GetInt();
					learntTalents.Add (ID,count);
				}
				int styleA	=	API.Setting.ShowTalentLearnStyle;
				mPanel.ShowIcons (learntTalents, (ShowTalentLearnStyle)styleA);
				break;
			case 4:
				List<string> lstTalent = new List<string>();

				// For 4, a count is followed by that many talent IDs, which the panel uses as the
				// selected free items.
				int count1 = args.GetInt ();
				for (int i = 0; i < count1; i++) {
					string ID = args.GetString ();
					lstTalent.Add (ID);
				}
				mPanel.OnSelFreeTalentItem (lstTalent);
				break;
			}
		}
		#endregion
    }
}
