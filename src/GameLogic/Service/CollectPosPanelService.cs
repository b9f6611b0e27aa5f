/*
 * Shows the saved-positions panel, relays its button clicks and listens for world-region server
 * messages. Start takes the city and extra-city lists from CityInfoService when that service is
 * running and hands them to the panel through the VarStore. It then wires the close, go-to, share
 * and delete bubbles and the region callback. A region-owner reply fills mBelongList, which
 * BelongList exposes, and then asks the panel to refresh, so the panel reads the names back
 * through this service. Stop reverses Start: it unregisters the callback, drops the panel
 * listeners, hides the panel and discards the owner list.
 */
using Civilization;
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;

using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using System;
using System.Collections.Generic;
using System.IO;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using UnityEngine.Networking;
using Civilization.Launch.Language;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class CollectPosPanelService : BaseService
    {
        /// <summary>
        /// The literal cases in OnReciveWorldRegion use these same values: 7 for the owner-list
        /// reply and 4 for the update, which is not acted on.
        /// </summary>
        public const int CS_SUB_MSG_REGION_OWNER = 4;
        public const int SC_SUB_MSG_REGION_OWNER = 7;


        private CollectPosPanel mPanel;

        public const Int32 SC_SUB_MSG_UPDATE_REGION_OWNER = 4;

        /// <summary>
        /// Owner names from the latest region-owner reply, in the order they were received; null
        /// until the first reply and null again after Stop.
        /// </summary>
        List<string> mBelongList;

        public List<string> BelongList
        {
            get { return mBelongList; }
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
                // Reset calls Start with no store, so a fresh one is created here to carry the
                // city lists.
                if (null == varStore)
                {
                    varStore = VarStore.CreateVarStore();
                }

                List<Civilization.GameLogic.ServerData.City> cityList = null;
                List<Civilization.GameLogic.ServerData.ExtraCity> extraCityList = null;

                // If CityInfoService is not running, both lists stay null and the nulls are still
                // added, so the panel always receives two extra object entries.
                if (API.DataService.StateRunning<CityInfoService>())
                {
                    cityList = API.DataService.Get<CityInfoService>().CityList;
                    extraCityList = API.DataService.Get<CityInfoService>().ExtraCityList;
                }

                // The city list is appended before the extra-city list, after anything the caller
                // already put in the store.
                varStore.AddObject(cityList);
                varStore.AddObject(extraCityList);

                mPanel = API.GUI.ShowPanel<CollectPosPanel>(varStore);

                mPanel.AddEventListener(UIEventDefine.UI_SHOW_FADE_ANIM_FINISH, OnPanelShow);
                mPanel.AddEventListener(UIEventDefine.BUBBLE_OFF_COMMONSAVE01, OnCloseHandler);
                mPanel.AddEventListener(UIEventDefine.BUBBLE_OFF_COLLECT_GOTO, OnGotoHandler);
                mPanel.AddEventListener(UIEventDefine.BUBBLE_OFF_COLLECT_SHARE, OnShareHandler);
                mPanel.AddEventListener(UIEventDefine.BUBBLE_OFF_COLLECT_DELETE, OnDeleteHandler);
                // Registered only after mPanel exists, because the owner-list handler calls into
                // the panel.
                API.Recived.RegistCustomCallback((int)NetCommand.SC_RECV_MSG_WORLD_REGION_INFO, OnReciveWorldRegion);

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // The callback is removed before mPanel is cleared, so a later region reply does
                // not reach a null panel.
                API.Recived.UnRegistCustomCallback((int)NetCommand.SC_RECV_MSG_WORLD_REGION_INFO, OnReciveWorldRegion);
                mPanel.RemoveEventListeners();
                API.GUI.HidePanel<CollectPosPanel>();
                mPanel = null;
                if (null !=  mBelongList)
                {
                    mBelongList.Clear();
                    mBelongList = null;
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.GUI.DestroyPanel<CollectPosPanel>();
                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Restarts by running Stop and then Start, which rebuilds the panel with freshly
                // read city lists and no owner list.
                Stop();
                Start();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 关闭面板
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<CollectPosPanelService>();

        }

        private void OnQueryWorldBelong()
        {
        }

        private void OnReciveWorldRegion(VarStore args)
        {

            // Reading starts at index 2, where the sub-command sits, and the entries before it are
            // not read here.
            args.Position = 2;
            int subcmd = args.GetInt();
            switch (subcmd)
            {
                // Only the owner-list reply is handled. Any other sub-command leaves the state
                // unchanged.
                case 7:
                        OnReciveWorldRegionBelong(args);
                    
                    break;
                case 4:
                        
                    break;
                default:

                    break;
            }
        }
        private void OnReciveWorldRegionBelong(VarStore args)
        {
            // Every entry after the first three, the two skipped ones and the sub-command, is an
            // owner name. For example, a store of 5 entries gives num 2, so two wide strings are
            // read.
            int num = args.GetCount() - 3;
            List<string> allianceName = new List<string>();
            for (int i = 0; i < num; i++)
            {
                // The parameterless getter continues from the position left after the sub-command
                // was read.
                allianceName.Add(args.GetWideStr());
            }
            // The list is replaced, not appended to, so only the names from the latest reply are
            // kept.
            mBelongList = allianceName;

            mPanel.OnRefreshCollect();
        }
        /// <summary>
        /// 跳转
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnGotoHandler(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                // Entries 0 and 1 of the panel's event data are the target x and y.
                int x = uiEvent.data.GetInt(0);
                int y = uiEvent.data.GetInt(1);
                // A true flag is appended to the same data store, and that store is forwarded to
                // the world map.
                uiEvent.data.AddBool(true);
                API.Event.Send(EventDefine.WorldMap_GotoPos, uiEvent.data);
                // The panel is closed after the go-to event has been sent.
                API.UIService.Close<CollectPosPanelService>();
            }

        }

        /// <summary>
        /// 分享
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnShareHandler(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {

            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnDeleteHandler(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                // The panel's event data is sent to the server unchanged as the delete request,
                // and the list is not refreshed here.
                Civilization.Core.Helpers.Helper.Net.SendCustom((int)NetCommand.CS_SEND_MSG_DEL_MY_COMMONSAVE_POINT, uiEvent.data);

            }
        }

        private void OnPanelShow(BubbleEventBase bEvent)
        {
            
            OnQueryWorldBelong();
        }
    }
}
