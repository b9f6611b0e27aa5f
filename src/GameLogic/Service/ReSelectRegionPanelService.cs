/*
 * Lets the player pick a region again and hands that choice to CityConvertService. Create makes
 * sure CityConvertService is running. Start shows ReSelectRegionPanel on the highest layer and
 * listens for its close and selection events. A selection forwards the chosen region id to
 * CityConvertService and then closes this service through UIService. Stop removes both listeners
 * and hides the panel, and Destroy closes CityConvertService and destroys the panel. Stop
 * dereferences mPanel, so Start must have succeeded before Stop runs.
 */
using UnityEngine;

using Civilization.Core.Var;
using Civilization.Core.Net;

using ClientNet.VirtualObejct;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;
using UnityEngine.UI;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Service
{
    public class ReSelectRegionPanelService : BaseService
    {
        /// <summary>
        /// Set by Start and cleared by Stop, so it is only non-null between those two calls.
        /// </summary>
        private Civilization.GameLogic.UI.ReSelectRegionPanel mPanel;

        public ReSelectRegionPanelService()
            : base()
        { }

        public override bool Create()
        {
            if (base.Create())
            {
                // Open is called only when CityConvertService is not already running, so it is
                // never opened twice.
                if (!API.DataService.StateRunning<CityConvertService>())
                {
                    API.DataService.Open<CityConvertService>(null);
                }
                
                
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = API.GUI.ShowPanelHighest<Civilization.GameLogic.UI.ReSelectRegionPanel>(varStore);

                // The handlers added here are the same delegates that Stop removes, which keeps
                // the pairs matched.
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(Civilization.GameLogic.UI.ReSelectRegionPanel.OnSelectReadly, OnReSelectRegionHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The region id is the first int of the event data; for example, data [7] leads to
        /// SelectRegion(7). If the event is not a BubbleEvent, or its data is null or empty, no
        /// selection is sent.
        /// </summary>
        private void OnReSelectRegionHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent p = bEvent as BubbleEvent;
                if (p != null)
                {
                    if (p.data != null)
                    {
                        if (p.data.GetCount() > 0)
                        {
                            int regionId = p.data.GetInt(0);

                            // The id is forwarded only when CityConvertService is running and Get
                            // returns an instance; otherwise it is dropped without notice.
                            if (API.DataService.StateRunning<CityConvertService>())
                            {
                                CityConvertService node = API.DataService.Get<CityConvertService>();
                                if (node != null)
                                {
                                    node.SelectRegion(regionId);
                                }
                            }
                        }
                    }
                }
            }
            // This runs on every path, so the service closes even when no region was forwarded.
            API.UIService.Close<Civilization.GameLogic.Service.ReSelectRegionPanelService>();
        }


        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(Civilization.GameLogic.UI.ReSelectRegionPanel.OnSelectReadly, OnReSelectRegionHandler);
                API.GUI.HidePanel<Civilization.GameLogic.UI.ReSelectRegionPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (API.DataService.StateRunning<CityConvertService>())
                {
                    // Closes the service that Create opened, but only if it is still running.
                    API.DataService.Close<CityConvertService>();
                }
                API.GUI.DestroyPanel<Civilization.GameLogic.UI.ReSelectRegionPanel>();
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

        /// <summary>
        /// A plain close from the panel goes through the same UIService close as a finished
        /// selection.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<Civilization.GameLogic.Service.ReSelectRegionPanelService>();
        }
    }
}
