/*
 * Shows the server-choice panel in the highest layer on Start, passing the start store and true.
 * Stop hides the panel and clears the reference, and Destroy destroys it. Each step runs only when
 * the matching base call succeeds; Create and Reset add nothing beyond the base class.
 */
using UnityEngine;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
namespace Civilization.GameLogic.Service
{
	public class ChooseServerPanelService : BaseService  
	{
		private ChooseServerPanel mPanel;
		public ChooseServerPanelService()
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
				mPanel = Helper.GUI.ShowPanelHighest<ChooseServerPanel>(varStore , true);
				return true;
			}
			return false;
		}
		public override bool Stop()
		{
			if (base.Stop())
			{
				Helper.GUI.HidePanel<ChooseServerPanel>();
				mPanel = null;
				return true;
			}
			return false;
		}
		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<ChooseServerPanel>();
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
	}
}
