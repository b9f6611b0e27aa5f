/*
 * Shows the world map panel and keeps its march paths in step with the player's marches. Start
 * turns off mouse panning on the world map, shows the panel, subscribes to march events and asks
 * the server for march info. Once the panel reports that its prefab has loaded, every march in
 * MineArmy is drawn. After that, create events add paths, and destroy or update events remove
 * them. Stop unsubscribes and hides the panel, and Destroy turns panning back on only when the
 * current scene is the main scene.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic;

namespace Civilization.GameLogic.Service
{
	public class WorldMapPanelService : BaseService
	{
		private WorldMapPanel mPanel;
		public WorldMapPanelService()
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
                // Panning is off while the panel is up; the null check lets Start run when no
                // world map manager exists.
                if (WorldMapManager.Instance != null)
                {
                    WorldMapManager.Instance.AllowMousePan(false);
                }
				mPanel = Helper.GUI.ShowPanel<WorldMapPanel>(varStore);
				mPanel.AddEventListener((UInt32)WorldMapPanel.WMEvent.WORLD_MAP_PREFAB_LOADED, OnWorldMapPrefabLoaded);
				API.Event.Add(EventDefine.March_Create, OnMarchCreateHandler);
				API.Event.Add(EventDefine.March_Destroy, OnMarchDestroyHandler);
				// Update events share the destroy handler, so each update removes the path of the
				// march it carries.
				API.Event.Add(EventDefine.March_UpdateUI, OnMarchDestroyHandler);
				// A custom message asks the server for the initial march info.
				VarStore vs = VarStore.CreateVarStore();
				vs.AddInt((Int32)(CustomString.CustomMsgWorldMap.INIT_MARCH_INFO));
				Helper.Net.SendCustom(Msg.CS_MAIN_MSG_ID.CS_MSG_CUSTOM_START, vs);
				return true;
			}
			return false;
		}
		public override bool Stop()
		{
			if (base.Stop())
			{
				API.Event.Remove(EventDefine.March_Create, OnMarchCreateHandler);
				API.Event.Remove(EventDefine.March_Destroy, OnMarchDestroyHandler);
				API.Event.Remove(EventDefine.March_UpdateUI, OnMarchDestroyHandler);
				mPanel.RemoveEventListener((UInt32)WorldMapPanel.WMEvent.WORLD_MAP_PREFAB_LOADED, OnWorldMapPrefabLoaded);
				// Both march handlers check mPanel, so once it is null any later callback does
				// nothing.
				mPanel = null;
				Helper.GUI.HidePanel<WorldMapPanel>();
				return true;
			}
			return false;
		}
		public override bool Destroy()
		{
			if (base.Destroy())
			{
                // Panning is restored only in the main scene; in any other scene it stays as Start
                // left it.
                if (WorldMapManager.Instance != null && API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                {
                    WorldMapManager.Instance.AllowMousePan(true);
                }
				Helper.GUI.DestroyPanel<WorldMapPanel>();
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
		private void OnWorldMapPrefabLoaded(BubbleEventBase bEvent)
		{
			InitMarchPaths();
		}

		/// <summary>
		/// Adds a path for each march in MineArmy, in list order. It returns without doing anything
		/// if the panel, the data service or the list is null.
		/// </summary>
		private void InitMarchPaths()
		{
			if (mPanel != null)
			{
				MarchingRecordService marchingRecordService = API.DataService.Get<MarchingRecordService>();
				if (marchingRecordService != null)
				{
					List<MarchInfo> myarmies = marchingRecordService.MineArmy;
					if (myarmies != null)
					{
						for (int i = 0; i < myarmies.Count; i++)
						{
							MarchInfo march = myarmies[i];
							mPanel.AddMarchPath(march);
						}
					}
				}
			}
		}

		private void OnMarchDestroyHandler(ObjectEvent oEvent)
		{
			if (mPanel != null)
			{
				if (oEvent.data != null)
				{
					// The march is read from slot 0 of the event data. An object that is not a
					// MarchInfo becomes null and is passed on as null.
					MarchInfo march = oEvent.data.GetObject(0) as MarchInfo;
					mPanel.RemoveMarchPath(march);
				}
			}
		}

		private void OnMarchCreateHandler(ObjectEvent oEvent)
		{
			if (mPanel != null)
			{
				if (oEvent.data != null)
				{
					MarchInfo march = oEvent.data.GetObject(0) as MarchInfo;
					mPanel.AddMarchPath(march);
				}
			}
		}
	}
}
