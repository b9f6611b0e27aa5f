/*
 * Shows the talent-tree preview panel. The talent-book messages and reply handling match the
 * learning service, but there is no General, no point index and no learn action. Start shows the
 * panel with the caller's VarStore and hooks the close, shown and item-click events plus the
 * server callback; Stop removes the same set before hiding the panel. The shown event triggers a
 * query with sub-command 3, and its reply fills the icons. An item click sends sub-command 4, and
 * its reply selects items.
 */
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using System.Collections.Generic;
using Civilization.Core.Net;


namespace Civilization.GameLogic.Service
{
    public class TalentTreePreviewPanelService: BaseService
    {
        /// <summary>
        /// Set in Start and cleared in Stop. The reply handler calls into it, so Stop unregisters
        /// the server callback before clearing it.
        /// </summary>
        TalentTreePreviewPanel				mPanel							=	null;

        public TalentTreePreviewPanelService()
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
                // The whole start VarStore is passed on to the panel; this service reads nothing
                // from it itself.
                mPanel = Helper.GUI.ShowPanelHigh<TalentTreePreviewPanel>(varStore, true);

                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(TalentTreePreviewPanel.ShowedEventID, OnAfterShow);
				mPanel.AddEventListener(TalentTreePreviewPanel.OnClickTalentItemEventID, OnClickTalentItemHandler);

				// The reply handler sorts the query and free-item replies by the sub-command at
				// the start of the body.
				API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK, OnFreeTalentTreeInfoHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
               
				mPanel.RemoveEventListener(TalentTreePreviewPanel.ShowedEventID, OnAfterShow);
				mPanel.RemoveEventListener(TalentTreePreviewPanel.OnClickTalentItemEventID, OnClickTalentItemHandler);
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK, OnFreeTalentTreeInfoHandler);

                Helper.GUI.HidePanel<TalentTreePreviewPanel>();
				mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if(base.Destroy())
            {
                Helper.GUI.DestroyPanel<TalentTreePreviewPanel>();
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
		//通用
		void OnCloseHandler(BubbleEventBase bEvent)
		{
			API.UIService.Close<TalentTreePreviewPanelService> ();
		}
		void OnAfterShow(BubbleEventBase bEvent)
		{
			QueryLearntAmount();
		}
		//自由天赋点ClickItem
		void OnClickTalentItemHandler(BubbleEventBase bEvent)
		{
			UIEvent uiEvent = bEvent as UIEvent;
			if (uiEvent != null && uiEvent.data != null){
				FreeTalentPointCell freeTalentPointCell = uiEvent.data.GetObject (0) as FreeTalentPointCell;
				if (freeTalentPointCell != null && freeTalentPointCell.mCellData != null && freeTalentPointCell.mCellData.dfreeItemInfo != null) {
					// The request carries sub-command 4 and the clicked cell's free item ID.
					// Nothing is sent unless the cell, its data and its item info are all present.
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
			// After the header is skipped, this int picks the reply layout; unknown values fall
			// through and are ignored.
			switch (args.GetInt()) {
			case 3:
				Dictionary<string, int> learntTalents = new Dictionary<string, int>();

				// Reads count pairs of ID and learnt count; a duplicate ID would make
				// Dictionary.Add throw.
				int cont	=	args.GetInt();
				for (int i = 0; i < cont; i++) {
					string ID	=	args.GetString();
					int count = args.GetInt();
					learntTalents.Add (ID,count);
				}

				// Unlike the learning service, no display style from settings is passed here.
				mPanel.ShowIcons (learntTalents);
				break;
			case 4:
				List<string> lstTalent = new List<string>();

				// The reply body is a count followed by that many talent IDs, which become the
				// panel's selected free items.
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
