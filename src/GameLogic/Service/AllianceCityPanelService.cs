/*
 * Shows the alliance city panel and links its events to the server and to the world map. Guild
 * messages built by the panel are sent unchanged. A click on a city position closes this service
 * and the alliance service's panel, then moves the view to that coordinate. Outside the main scene
 * it first switches to the world scene and jumps after the reverse transition effect completes.
 * Inside the main scene it forwards the position as a WorldMap_GotoPos event.
 */
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using System.Collections;
using System.Collections.Generic;
using Civilization.GameLogic.UI;
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.Service
{
    public class AllianceCityPanelService: BaseService
    {
        private AllianceCityPanel mPanel = null;
        /// <summary>
        /// Target coordinate saved on click and read later by the scene-effect callback.
        /// </summary>
        private int mCoordX = 0;
        private int mCoordY = 0;
        ArrayList mCityList = new ArrayList();

        public AllianceCityPanelService()
        {
        }

        public override bool Create()
        {
            if (!base.Create())
                return false;

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
                return false;

            mPanel = Helper.GUI.ShowPanel<AllianceCityPanel>( varStore );

            // Stop removes these same three listeners.
            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.AddEventListener( AllianceCityPanel.SEND_CSMSG_ALLIANCE, OnSendCustomMsgAlliance );
            mPanel.AddEventListener(AllianceCityPanel.ON_CLICK_MAINPOS, OnClickMainPos);

            return true;
        }

        /// <summary>
        /// Removes the three listeners, hides the panel, then clears and releases the city list.
        /// </summary>
        public override bool Stop()
        {
            if (!base.Stop())
                return false;

            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.RemoveEventListener(AllianceCityPanel.SEND_CSMSG_ALLIANCE, OnSendCustomMsgAlliance);
            mPanel.RemoveEventListener(AllianceCityPanel.ON_CLICK_MAINPOS, OnClickMainPos);

            Helper.GUI.HidePanel<AllianceCityPanel>();

            mPanel = null;

            if (mCityList != null)
            {
                mCityList.Clear();
                mCityList = null;
            }

            return true;
        }


        public override bool Destroy()
        {
            if (!base.Destroy())
                return false;

            Helper.GUI.DestroyPanel<AllianceCityPanel>();

            return true;
        }


        public override bool Reset()
        {
            if (!base.Reset())
                return false;

            return true;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<AllianceCityPanelService>();
        }

        private void OnClickMainPos(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if (null != evt && evt.data != null)
            {
                // X is read from index 0 and Y from index 1 of the click data.
                mCoordX = evt.data.GetInt(0);
                mCoordY = evt.data.GetInt(1);

                // Both this panel and the alliance service's panel close before the view moves.
                API.UIService.Close<AllianceCityPanelService>();
                if (API.DataService.StateRunning<AllianceService>())
                {
                    API.DataService.Get<AllianceService>().ClosePanelService();
                }

                if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                {
                    API.CommonUI.GotoWorldScene(mCoordX, mCoordY, null, null);
                    // One-shot subscription: the handler removes itself after the jump, so each
                    // click outside the main scene triggers exactly one jump.
                    API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
                }
                else
                {
                    // In the main scene the click data, with X at 0 and Y at 1, goes straight to
                    // the map.
                    API.Event.Send(EventDefine.WorldMap_GotoPos, evt.data);
                }
            }
        }

        void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            // Uses the stored coordinate, because the effect event carries no position that is
            // read here.
            WorldMapManager.Instance.OnWorldMapGotoPos(mCoordX, mCoordY, true, false, 0,0);
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
        }

        /// <summary>
        /// Forwards the panel's data unchanged on the guild channel; events that are not UIEvents
        /// are ignored.
        /// </summary>
        private void OnSendCustomMsgAlliance(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if(null!= evt)
            {
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, evt.data);
            }
        }
    }
}
