/*
 * Drives the wild-build panel for one world tile. Start takes a WorldBuildInfo from slot 0 of the
 * passed VarStore, shows the panel, and subscribes to the panel's close and shown events and to a
 * server custom-message callback. When the panel raises its shown event, a query carrying the
 * tile's server coordinates is sent, and the matching server reply refreshes the panel's
 * occupation display. Stop removes these subscriptions and hides the panel, and Destroy then sends
 * an event carrying the same coordinates.
 */
using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.Service
{
	public class WildBuildPanelService : BaseService
	{
		public const int SC_SUB_MSG_GRID_INFO = 3;
		private WildBuildPanel mPanel;
		/// <summary>
		/// Set in Start and not cleared by Stop, so Destroy can still read the coordinates
		/// afterwards.
		/// </summary>
		private WorldBuildInfo mBuildInfo;
		public WildBuildPanelService()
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
				mBuildInfo = varStore.GetObject(0) as WorldBuildInfo;
				mPanel = Helper.GUI.ShowPanel<WildBuildPanel>(varStore);
				mPanel.AddEventListener((Int32)WildBuildPanel.WildBuildEvent.CLOSE, OnCloseHandler);
				API.Recived.RegistCustomCallback((Int32)NetDefine.SC_MAIN_MSG_ID.SC_NEW_CUSTOM_START, OnSceneHandler);
				
				// Each shown event from the panel leads to OnAfterShowHandler, which sends the
				// occupation query.
				mPanel.AddEventListener((Int32)EventDefine.UIPanel_BeShown, OnAfterShowHandler);
				return true;
			}
			return false;
		}
		public override bool Stop()
		{
			if (base.Stop())
			{
				mPanel.RemoveEventListener((Int32)EventDefine.UIPanel_BeShown, OnAfterShowHandler);

				API.Recived.UnRegistCustomCallback((Int32)NetDefine.SC_MAIN_MSG_ID.SC_NEW_CUSTOM_START, OnSceneHandler);
				mPanel.RemoveEventListener((Int32)WildBuildPanel.WildBuildEvent.CLOSE, OnCloseHandler);
				Helper.GUI.HidePanel<WildBuildPanel>();
				mPanel = null;
                // After the panel is hidden, the world map's selected tile is reset.
                WorldMapManager.Instance.ResetSelectedTileMapAdscrip();
				return true;
			}
			return false;
		}
		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<WildBuildPanel>();
				// Guarded because no build info may have been stored; the event data holds X
				// first, then Y.
				if (mBuildInfo != null)
				{
					VarStore vs = VarStore.CreateVarStore();
					vs.AddInt(mBuildInfo.ServerX);
					vs.AddInt(mBuildInfo.ServerY);
					API.Event.Send(EventDefine.Reserved_Message_Define_30, vs);
				}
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
			API.UIService.Close<WildBuildPanelService>();
		}
		public void UpdateTileDetail(TileDetailInfo tileDetailInfo)
		{
			// Updates are dropped, not queued, while the panel is absent or not shown.
			if (mPanel != null && mPanel.IsShow())
			{
				mPanel.UpdateTileDetail(tileDetailInfo);
			}
		}

		private void OnAfterShowHandler (BubbleEventBase bEvent)
		{
			QueryOccu();
		}

		private void QueryOccu()
		{
			// Without build info there are no coordinates, so no query is sent.
			if (mBuildInfo == null) {
				return;
			}
			VarStore vs = VarStore.CreateVarStore ();
			vs.AddInt (29);
			vs.AddInt(mBuildInfo.ServerX);
            vs.AddInt(mBuildInfo.ServerY);
			Helper.Net.SendCustom (Msg.CS_MAIN_MSG_ID.CS_MSG_QUERY_CUSTOM_START, vs);
		}

		private void OnSceneHandler (VarStore args)
		{
			// The sub-message id is read from position 2. For the occupation case, the next fields
			// are the result, the occupation timestamp and the reset timestamp, read in that
			// order. Any other sub id is ignored.
			int index = 2;
			int sub = args.GetInt(index++);
			switch (sub) {
			case (Int32)(CustomString.CustomMsg.SC_SUB_MSG_ISLAND_OCCUPATION):
				WorldSceneService.WildIslandFightResult result = (WorldSceneService.WildIslandFightResult)args.GetInt(index++);
				Int64 occuTimestamp = args.GetInt64(index++);
				Int64 resetTimestamp = args.GetInt64(index++);
				if (mPanel != null) {
					// The reset timestamp becomes time remaining: for example, a reset of 1000
					// with a server time of 940 passes 60.
					mPanel.FreshOccupation (result, occuTimestamp, resetTimestamp - API.GameTime.GetServerTimestamp);
				}
				break;
			}
		}
	}
}
