/*
 * Shows a panel for buying a guild pass right for the province that contains a given region.
 * Create registers the guild server callback and starts loading WorldAreaSerializer. The panel
 * opens when that load completes, or in Start if the load already finished and no panel is open.
 * Opening the panel sends a query for the province's pass right, and the buy button sends a buy
 * request for the province that query resolved. The guild callback stays registered from Create
 * until Destroy, across Stop and Start.
 */
using Civilization.GameLogic.UI;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using Civilization.Launch.Tools;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.Service
{
    public class BuyPassRightPanelService : BaseService
    {
        /// <summary>
        /// Null until OpenPanel runs, which may happen after Start returns.
        /// </summary>
        private BuyPassRightPanel mPanel;
        /// <summary>
        /// Region ID from Start. QueryBuyPass turns it into mProvinceID, which the buy request then
        /// reuses.
        /// </summary>
        private int mRegionID ;
        private int mProvinceID;
        /// <summary>
        /// Set once the async serializer load succeeds. Start checks it to decide whether to open
        /// the panel itself.
        /// </summary>
        private WorldAreaSerializer worldAearSer;

        public BuyPassRightPanelService()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, OnBuyPassRightHandler);
                API.Serial.GetSerializerAsync<WorldAreaSerializer>(OnWorldAreaSerializerConfigLoad);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// If the cast fails, the error is logged and the panel is not opened.
        /// </summary>
        void OnWorldAreaSerializerConfigLoad(string strSerializerName, Serializer serializer, VarStore varStore)
        {   
            
            WorldAreaSerializer ser = serializer as WorldAreaSerializer;
            if((UnityEngine.Object)ser == null)
            {
                LogHelper.LogError("FormationSerializer is NULL");
                return;
            }

            worldAearSer = ser;
            
            OpenPanel();   

        }

        /// <summary>
        /// Listeners are added here rather than in Start, which matches the null check in Stop for
        /// a panel that never opened.
        /// </summary>
        void OpenPanel()
        {
            mPanel = Helper.GUI.ShowPanel<BuyPassRightPanel>();

            mPanel.AddEventListener(BubbleEventType.CLOSE_PANEL, OnCloseHandler);
            mPanel.AddEventListener(BubbleEventType.Buy_PASS_RIGHT, BuyPassRightHandler);

            QueryBuyPass();
        }

        /// <summary>
        /// Sends the buy sub-message with the province ID stored by the last query. If no query has
        /// run, that ID is 0.
        /// </summary>
        void BuyPassRightHandler(BubbleEventBase bEvent)
        {
            VarStore _varstore = VarStore.CreateVarStore();
            _varstore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_BUY_PASS_RIGHT);
            _varstore.AddInt(mProvinceID);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, _varstore);
        }

        /// <summary>
        /// Guild messages carry the sub-type at index 2, and the handler receives the next index
        /// (3) to read the rest. Sub-types other than query and buy pass right are ignored, because
        /// other guild messages share this message ID.
        /// </summary>
        void OnBuyPassRightHandler(VarStore args)
        {
            int p = 2;
            int _subtype = args.GetInt(p++);
            switch ((AllianceService.SC_SUB_MSG)_subtype)
            {
                case AllianceService.SC_SUB_MSG.SC_GUILD_QUERY_PASS_RIGHT:
                    OnQueryPass(p, args);
                    break;
                case AllianceService.SC_SUB_MSG.SC_GUILD_BUY_PASS_RIGHT:
                    OnBuyPass(p, args);
                    break;
            }
        }

        void OnBuyPass(int p,VarStore args)
        {
        }

        void OnQueryPass(int p, VarStore args)
        {

        }
#region
        /// <summary>
        /// A null store makes Start return false after base.Start has already succeeded. The region
        /// ID is read from index 0.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (varStore == null)
                {
                    LogHelper.LogError("VarStore is NULL");
                    return false;
                }
                mRegionID = varStore.GetInt(0);
                if (worldAearSer != null && mPanel == null)
                {
                    OpenPanel();
                }
                return true;
            }
            return false;
        }
#endregion
        /// <summary>
        /// Without WorldMapManager, the error is logged and this service closes itself instead of
        /// sending the query.
        /// </summary>
        void QueryBuyPass()
        {
            
            if (WorldMapManager.Instance != null)
            {
                mProvinceID = WorldMapManager.Instance.GetRegionProvinceId(mRegionID);
                VarStore _varstore = VarStore.CreateVarStore();
                _varstore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_QUERY_PASS_RIGHT);
                _varstore.AddInt(mProvinceID);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, _varstore);

            }
            else
            {
                LogHelper.LogError("WorldMapManager is NULL at BuyPassRightPanelService.QueryBuyPass()");
                API.UIService.Close<BuyPassRightPanelService>();
            }
        }

        /// <summary>
        /// mPanel is checked because the panel may not have opened when Stop runs. The guild
        /// callback stays registered here.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(BubbleEventType.CLOSE_PANEL, OnCloseHandler);
                    mPanel.RemoveEventListener(BubbleEventType.Buy_PASS_RIGHT, BuyPassRightHandler);
                }
                Helper.GUI.HidePanel<BuyPassRightPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {   
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, OnBuyPassRightHandler);
                Helper.GUI.DestroyPanel<BuyPassRightPanel>();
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

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<BuyPassRightPanelService>();   
        }
    }
}
