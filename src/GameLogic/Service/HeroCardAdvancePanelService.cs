/*
 * Drives the hero card advance panel and turns its button events into actions. Start shows the
 * panel in its high form with the caller's VarStore, wires three panel events (close, confirm
 * advance, acquisition ways) and subscribes to the global material info change event; Stop removes
 * all four before hiding the panel. Confirming sends a hero cultivate custom message built from a
 * leading int 0 followed by the panel's data. A material info change refreshes the panel and then
 * closes this service.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Utils;
using System.Collections.Generic;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class HeroCardAdvancePanelService : BaseService
    {
        private const int E_CLOSE = 99001;
        /// <summary>
        /// Raised by the panel when the player confirms the advance; its event data becomes the
        /// message payload.
        /// </summary>
        private const int E_CONFIRM_ADVANCE = 1001;
        /// <summary>
        /// Raised by the panel to show where materials can be obtained; its data is forwarded to
        /// AcquiringWayPanelService.
        /// </summary>
        private const int E_GET_WAY = 1002;

        private HeroCardAdvancePanel mPanel;

        public HeroCardAdvancePanelService()
        {
        }

        public override bool Create()
        {
            if (false == base.Create())
            {
                return false;
            }

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (false == base.Start(varStore))
            {
                return false;
            }

            // The high variant of ShowPanel, given the caller's VarStore and a true flag.
            mPanel = Helper.GUI.ShowPanelHigh<HeroCardAdvancePanel>(varStore, true);
            mPanel.AddEventListener(E_CLOSE, OnCloseHandler);
            mPanel.AddEventListener(E_CONFIRM_ADVANCE, OnSureAdvanceHandler);
            mPanel.AddEventListener(E_GET_WAY, OnGetWayHandler);

            // A global subscription, unlike the panel listeners, so it has to be removed in Stop
            // or the handler would keep running after the panel is gone.
            API.Event.Add(Civilization.Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);

            return true;
        }

        public override bool Stop()
        {
            if (false == base.Stop())
            {
                return false;
            }

            // Removed first, so a material change during teardown no longer reaches
            // OnMaterialInfoDataChange once the panel is being hidden and mPanel cleared.
            API.Event.Remove(Civilization.Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);

            mPanel.RemoveEventListener(E_CLOSE, OnCloseHandler);
            mPanel.RemoveEventListener(E_CONFIRM_ADVANCE, OnSureAdvanceHandler);
            mPanel.RemoveEventListener(E_GET_WAY, OnGetWayHandler);
            Helper.GUI.HidePanel<HeroCardAdvancePanel>();
            mPanel = null;

            return true;
        }

        public override bool Destroy()
        {
            if (false == base.Destroy())
            {
                return false;
            }

            Helper.GUI.DestroyPanel<HeroCardAdvancePanel>();
            return true;
        }

        public override bool Reset()
        {
            if (false == base.Reset())
            {
                return false;
            }

            return true;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroCardAdvancePanelService>();
        }

        private void OnSureAdvanceHandler(BubbleEventBase bEvent)
        {
            // Events that are not UIEvent are ignored, as is a UIEvent without data.
            UIEvent evt = bEvent as UIEvent;
			if (evt != null)
			{
				VarStore data = evt.data;

                if (data != null)
                {
                    // Payload layout: an int 0 first, then every value from the panel's data; data
                    // holding a and b produces 0, a, b.
                    VarStore item = VarStore.CreateVarStore();
                    item.AddInt(0);
                    item.Append(data);

                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, item);
                    // The event's VarStore is destroyed once its values are copied into the
                    // message, so it cannot be used after a confirm.
                    data.Destroy();
                }
			}
        }

        private void OnGetWayHandler(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
			if (evt != null)
			{
				VarStore data = evt.data;
                // The event's data is forwarded as is, null included, and is not destroyed here.
                API.UIService.Open<AcquiringWayPanelService>(data);
			}
        }

        private void OnMaterialInfoDataChange(ObjectEvent oEvent)
        {
            if (null != mPanel)
            {
                // Refreshes the panel only while it is still shown.
                mPanel.Update();
            }

            // Runs on every material change, so any change closes the advance panel right after
            // the refresh.
            API.UIService.Close<HeroCardAdvancePanelService>();
        }
    }
}
