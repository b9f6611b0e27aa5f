/*
 * Shows the world scene panel on a low layer and forwards tile-name and refresh requests to it.
 * Start also binds the role's GuideID and GuideStep properties, so a change to either one redraws
 * the panel through UpdateUI. Stop unbinds these properties and removes the panel listeners but
 * keeps mPanel until Destroy. In between, the public forwarding methods still reach the hidden
 * panel.
 */
using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.Service
{
	public class WorldScenePanelService : BaseService
	{
		private WorldScenePanel mPanel;
		public WorldScenePanelService()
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
				mPanel = Helper.GUI.ShowPanelLowest2<WorldScenePanel>(varStore, true);
				mPanel.AddEventListener((int)WorldScenePanel.PCEvent.CLOSE, OnCloseHandler);
				mPanel.AddEventListener((int)EventDefine.UIPanel_BeShown, OnPanelShow);
                API.Role.BindProp("GuideID", OnGuideIDChange, false);
                API.Role.BindProp("GuideStep", OnGuideIDChange, false);
                return true;
			}
			return false;
		}

        private void OnGuideIDChange()
        {
            UpdateUI();
        }

		private void OnPanelShow(BubbleEventBase bEvent)
		{
        }
		public override bool Stop()
		{
			if (base.Stop())
			{
                API.Role.UnBindProp("GuideID", OnGuideIDChange);
                API.Role.UnBindProp("GuideStep", OnGuideIDChange);
                // Because of this guard, Stop still unbinds and hides when no panel was stored.
                if (mPanel != null)
				{
					mPanel.RemoveEventListener((int)WorldScenePanel.PCEvent.CLOSE, OnCloseHandler);
					mPanel.RemoveEventListener((int)EventDefine.UIPanel_BeShown, OnPanelShow);
				}
				Helper.GUI.HidePanel<WorldScenePanel>();
				return true;
			}
			return false;
		}
		public override bool Destroy()
		{
			if (base.Destroy())
			{
				// mPanel is cleared here rather than in Stop, so the forwarding methods work on
				// the hidden panel until Destroy.
				mPanel = null;
				Helper.GUI.DestroyPanel<WorldScenePanel>();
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
			API.UIService.Close<WorldScenePanelService>();
		}
			
		/// <summary>
		/// Each forwarding method does nothing while mPanel is null, which is the case before Start
		/// and after Destroy.
		/// </summary>
		public void InsertTileNameCoord(UInt32 coord)
		{
			if (mPanel != null)
			{
				mPanel.InsertTileNameCoord(coord);
			}
		}

        public void UpdateUI()
        {
            if (mPanel != null)
            {
                mPanel.UpdateUI();
            }
        }

        public void ClearTileName()
        {
            if (mPanel != null)
            {
                mPanel.ClearTileName();
            }
        }
	}
}
