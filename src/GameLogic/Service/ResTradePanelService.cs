/*
 * Runs the market screen that trades one resource for another, in steps that depend on each other.
 * Create asks for the main city's virtual object and builds a ResourceRecord. Start only begins an
 * async load of InnerCityLevelupSerializer. The panel is shown once that load finishes. Only after
 * the panel reports it is shown does OnShowPanel register the record callback, the trade listener,
 * the role property binding and the server market callback. A confirm from the panel is packed
 * into a custom market message by SureTrade. The server's reply reaches OnMarketReg, which reports
 * a successful exchange. Stop undoes these registrations, clears the record and hides the panel.
 */
using ClientNet.VirtualObejct;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Delegate;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    //市场交易面板
    public class ResTradePanelService : BaseService
    {
        /// <summary>
        /// Holds the city's resource amounts and limits. It is created in Create, queried each time
        /// the panel shows, and cleared in Stop.
        /// </summary>
        private ResourceRecord mResRecord;
        private ResTradePanel mResTradePanel;
        /// <summary>
        /// Set by the async load callback. OnShowPanel can rely on it because the panel is only
        /// shown after this field is assigned.
        /// </summary>
        private InnerCityLevelupSerializer mInnerCityLevelupSerializer = null;
        public ResTradePanelService()
            : base()
        { }

        public override bool Create()
        {
            if (base.Create())
            {
                API.Recived.CreateVirtualObject(API.Role.MainCityUID, OnCityObjCreate);
                mResRecord = new ResourceRecord();
                return true;
            }
            return false;
        }

        private void OnCityObjCreate(string Struid, VirtualObject Obj)
        {
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The panel is not shown here. A successful start therefore comes before the panel
                // exists, and the panel appears only if the load returns an
                // InnerCityLevelupSerializer.
                API.Serial.GetSerializerAsync<InnerCityLevelupSerializer>(OnBuildLevelupConfigLoad);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Stop reverses what OnShowPanel and the load callback registered, using the same
                // delegates.
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MARKET, OnMarketReg);//注销交易结果返回监听回调
                mResRecord.UnRegistCallback(OnResRescordChange);
                mResRecord.Clear();
                mResTradePanel.RemoveEventListener(1, SureTrade);
                mResTradePanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW,OnShowPanel);
                API.Role.UnBindProp("MarketExchange", OnMarketExchaneChange);
                API.GUI.HidePanel<ResTradePanel>();
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.GUI.DestroyPanel<ResTradePanel>();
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

        private void OnBuildLevelupConfigLoad(string strSerializerName, Serializer serializer, VarStore varStore = null)
        {
            // A null or wrongly typed serializer leaves the panel unshown, so none of the later
            // setup happens.
            if (serializer == null)
            {
                return;
            }
            InnerCityLevelupSerializer ser = serializer as InnerCityLevelupSerializer;
            if (ser != null)
            {
                mInnerCityLevelupSerializer = ser;

                mResTradePanel = API.GUI.ShowPanel<ResTradePanel>();
                // The rest of the setup waits for this show event and is done in OnShowPanel.
                mResTradePanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowPanel);
            }
        }


        private void OnResRescordChange(RecordMode mode, Record<ResourceInfo> record, ResourceInfo item, int row)
        {
            // Only UPDATE changes refresh the panel, and each one pushes that row's resource type
            // and amount. All other record modes are ignored.
            if (mode == RecordMode.UPDATE)
            {
                mResTradePanel.ShowResInfo(item.sType, item.lNum);
            }
        }

        //交易结果返回
        void OnMarketReg(VarStore args)
        {
            // The sub-message code is read from index 2 of the reply, and the first two entries
            // are skipped. Codes other than S2C_SUB_MSG_MARKET_EXCHANGE fall through the switch
            // with no effect.
            int head = 2;
            int result = args.GetInt(head++);
            ResTradeHelper.S2CSubMsg subMsg = (ResTradeHelper.S2CSubMsg)result;
            switch (subMsg)
            {
                case ResTradeHelper.S2CSubMsg.S2C_SUB_MSG_MARKET_EXCHANGE:
                    //交易成功
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("ui_resTrade_tradesuccess"), SystemType.Text);
                    this.mResTradePanel.ShowTradeInfo(0);

                    break;
            }
        }

        private void OnShowPanel(BubbleEventBase bEvent)
        {
            // The callback is registered before QueryData runs so that updates from the query
            // reach OnResRescordChange.
            mResRecord.RegistCallback(OnResRescordChange);
            mResRecord.QueryData();
            // Listener id 1 carries the trade confirm from the panel; Stop removes it with the
            // same id.
            mResTradePanel.AddEventListener(1, SureTrade);

            //加载市场交易信息
            mResTradePanel.ShowResInfo(ResType.RESOURCE_TYPE_CROP, mResRecord.Crop);
            mResTradePanel.ShowResInfo(ResType.RESOURCE_TYPE_WOOD, mResRecord.Wood);
            mResTradePanel.ShowResInfo(ResType.RESOURCE_TYPE_STONE, mResRecord.Stone);
            mResTradePanel.ShowResInfo(ResType.RESOURCE_TYPE_METAL, mResRecord.Metal);
            // The levelup serializer is guaranteed non-null here, because this handler is only
            // attached after it was stored.
            mResTradePanel.InitShowInfo(mInnerCityLevelupSerializer.GetBuildMaxLevel(13));
            mResTradePanel.SetResMax(mResRecord.MaxCrop, mResRecord.MaxWood, mResRecord.MaxStone, mResRecord.MaxMetal);

            // From this point, any change to the role's MarketExchange property refreshes the
            // ratio and the market level on the panel.
            API.Role.BindProp("MarketExchange", OnMarketExchaneChange);
            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MARKET, OnMarketReg);//监听交易成功返回
        }

        void OnMarketExchaneChange()
        {
            // The callback takes no arguments, so the current ratio is read from the role.
            mResTradePanel.ShowRatio(API.Role.MarketRatio);

            //刷新交易开放等级
            mResTradePanel.ShowMarketLevel();
        }

        private void SureTrade(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent p = bEvent as BubbleEvent;
                if (p != null)
                {
                    if (p.data != null)
                    {
                        // The message is built as [3, data int 0, data int64 1, data int 2], with
                        // the leading 3 sent as is. For example, panel data (a, b, c) becomes [3,
                        // a, b, c]. A null event, a non-BubbleEvent or null data sends nothing.
                        VarStore varStore = VarStore.CreateVarStore();
                        varStore.AddInt(3);
                        varStore.AddInt(p.data.GetInt(0));
                        varStore.AddInt64(p.data.GetInt64(1));
                        varStore.AddInt(p.data.GetInt(2));

                        //交易请求
                        Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MARKET, varStore);
                    }
                }
            }
        }
    }
}
