/*
 * Ties the technology panel to this service's lifecycle. A successful start shows the panel with
 * the start arguments and subscribes to its close-view event. A successful stop unsubscribes,
 * hides the panel and drops the reference, and destroy removes the panel. When the panel raises
 * close-view, the service asks the UI service to close it by this service's type, so closing
 * follows the same path as any other service close.
 */
using UnityEngine;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Scene;
namespace Civilization.GameLogic.Service
{
	public class TechnologyPanelService : BaseService
	{
        private TechnologyPanel mPanel = null;
        #region override
        public override bool Create()
		{
			if (base.Create())
			{
				return true;
			}
			return false;
		}

		public override bool Start(Civilization.Core.Var.VarStore varStore=null)
		{
			if (base.Start(varStore))
			{
                // The start VarStore is handed to the panel unchanged, so whatever arguments the
                // caller supplied reach it directly.
                mPanel = Helper.GUI.ShowPanel<TechnologyPanel>(varStore);
                //为科技界面注册事件
                mPanel.AddEventListener(UIEventDefine.CLOSE_VIEW, OnCloseHandler);
				return true;
			}
			return false;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
                // Expects a prior successful Start, because mPanel is used here without a null
                // check. The listener is removed before the panel is hidden and the reference
                // cleared.
                mPanel.RemoveEventListener(UIEventDefine.CLOSE_VIEW, OnCloseHandler);
                Helper.GUI.HidePanel<TechnologyPanel>();
                mPanel = null;
				return true;
			}
			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
                Helper.GUI.DestroyPanel<TechnologyPanel>();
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
        #endregion
        #region function
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closes through the UI service, keyed by this service type, instead of hiding the
            // panel here.
            API.UIService.Close<TechnologyPanelService>();
        }
        #endregion
 	}
}
