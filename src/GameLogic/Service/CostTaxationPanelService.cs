/*
 * Runs the taxation panel, linking server data to the UI. Create sets up a record of decree rows
 * and a listener for building custom messages, and both are kept until Destroy. Each Start asks
 * the server for the base tax value and loads two config tables asynchronously. OpenPanel is
 * called when any of the three arrives and only proceeds once all are present, so whichever
 * arrives last opens the panel. Clicking an item sends a collect request with its taxation id, and
 * record changes later update single items in the open panel.
 */
using System;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.GameLogic.Net;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.Lanuch.SystemText;
using ClientNet.VirtualObejct;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 征税Service
    /// 
    /// 连接数据层和UI层
    /// 
    /// </summary>
    public class CostTaxationPanelService : BaseService
    {
        private CostTaxationConfigSerializer mCostTaxationConfigSerializer;
        private TaxationSerializer mTaxationSerializer;
        /// <summary>
        /// Filled on the first read of taxationCastleSerializer through a synchronous lookup.
        /// </summary>
        private TaxationCastleSerializer _taxationCastleSerializer;

        /// <summary>
        /// 国家政策面板
        /// </summary>
        private CostTaxationPanel mPanel;

        /// <summary>
        /// 王城可以征税额
        /// </summary>
        private TaxationDecreeRecord taxationDecreeRecord = null;

        /// <summary>
        /// Main city object cached in Start when the main-city data service is running; it stays
        /// null otherwise.
        /// </summary>
        private VirtualCityObject cityObject = null;

        /// <summary>
        /// Lazy getter; the lookup is repeated on later reads only while it keeps returning null.
        /// </summary>
        private TaxationCastleSerializer taxationCastleSerializer
        {
            get
            {
                if (_taxationCastleSerializer == null)
                {
                    _taxationCastleSerializer = API.Serial.GetSerializer<TaxationCastleSerializer>();
                }
                return _taxationCastleSerializer;
            }
        }

        public CostTaxationPanelService()
            : base()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BUILDING, OnReciveBuildRecruitMsg);
                // The decree record and its change callback live from Create to Destroy, across
                // any number of Start and Stop cycles.
                taxationDecreeRecord = new TaxationDecreeRecord();
                taxationDecreeRecord.QueryData();
                taxationDecreeRecord.RegistCallback(OnTaxationDecreeChange);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set only by the base-value reply and cleared by Start and Stop, so each opening waits
        /// for a fresh value from the server.
        /// </summary>
        private bool bGetBaseVaule = false;
        private int BaseVaule = 0;

        private void OnReciveBuildRecruitMsg(VarStore args)
        {
            // Entry 2 holds the subtype and entry 3 the base value; other subtypes on this message
            // are ignored.
            int index = 2;
            int type = args.GetInt(index++);
            if (type == (int)NetMsg_Custom.NET_CUSTOM_GET_COST_TAX_BASE)
            {
                BaseVaule = args.GetInt(index++);
                bGetBaseVaule = true;
                OpenPanel();
            }
        }

        /// <summary>
        /// Ignored until the panel and the config table both exist. Added or updated rows resync
        /// the matching config item with the row's money and refresh that one item, while other
        /// modes change nothing.
        /// </summary>
        private void OnTaxationDecreeChange(RecordMode mode, Record<TaxationDecreeData> record, TaxationDecreeData item, int row)
        {
            if (mPanel == null)
            {
                return;
            }
            if (mCostTaxationConfigSerializer == null)
            {
                return;
            }
            if (mode == RecordMode.ADD
                || mode == RecordMode.UPDATE)
            {
                // Items are looked up by the row's Index, the same key SetState uses.
                CCostTaxationConfigInfo configInfo = mCostTaxationConfigSerializer.GetCostTaxationConfigInfo(item.Index);
                if (configInfo != null)
                {
                    configInfo.SyncDataByServer(true, item.Money);
                    mPanel.FreshItem(item.Index, configInfo);
                }
            }
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Cleared before the query is sent, so OpenPanel waits for this opening's reply.
                bGetBaseVaule = false;
                QueryCostTax();

                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService mainCity = API.DataService.Get<MainCityDataService>();
                    if (mainCity != null)
                    {
                        cityObject = mainCity.GetVirtualCityObject();
                    }
                }

                API.Serial.GetSerializerAsync<CostTaxationConfigSerializer>(OnCostTaxationConfigSerializerLoad);
                API.Serial.GetSerializerAsync<TaxationSerializer>(OnTaxationSerializerLoad);
                return true;
            }
            return false;
        }

        private void OnTaxationSerializerLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            if (serializer != null)
            {
                mTaxationSerializer = serializer as TaxationSerializer;
            }
            // Called even when the load returns null; OpenPanel then finds the table missing and
            // does nothing.
            OpenPanel();
        }

        private void OnCostTaxationConfigSerializerLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            if (serializer != null)
            {
                mCostTaxationConfigSerializer = serializer as CostTaxationConfigSerializer;
            }
            OpenPanel();
        }

        /// <summary>
        /// Panel data is the base value as a float, followed by every non-null config item after
        /// SetState has marked it from the decree record.
        /// </summary>
        private void OpenPanel()
        {
            if (mTaxationSerializer == null || mCostTaxationConfigSerializer == null || bGetBaseVaule == false)
            {
                return;
            }
            VarStore data = VarStore.CreateVarStore();
            data.AddFloat(BaseVaule);//征税总值
            for (int i = 0; i < mCostTaxationConfigSerializer.Data.Length; i++)
            {
                CCostTaxationConfigInfo configInfo = mCostTaxationConfigSerializer.Data[i];
                if (configInfo != null)
                {
                    SetState(ref configInfo);
                    data.AddObject(configInfo);
                }
            }
            // Listeners added here are removed in Stop, which checks mPanel because the panel may
            // never have opened.
            mPanel = Helper.GUI.ShowPanel<CostTaxationPanel>(data);
            mPanel.AddEventListener((int)CostTaxationPanel.EventDefine.ClickItem, OnClickItemHandler);
            mPanel.AddEventListener((int)CostTaxationPanel.EventDefine.LessMoney, OnLessMoneyHanlder);
            mPanel.AddEventListener((int)BaseUIPanel.PanelEventDefine.Close, OnCloseHandler);

            API.Event.Add(EventDefine.TaxationDecreeRecord_Change, OnTaxationDecreeChange);
        }

        private void OnLessMoneyHanlder(BubbleEventBase bEvent)
        {
            // The shop opens only when the OpenPayPanel config string is exactly 1; otherwise the
            // event does nothing.
            if (API.Text.GetGameConfigString("OpenPayPanel") == "1")
            {
                API.UIService.Open<ShopPanelService>();
            }
        }

        /// <summary>
        /// 根据选的进行设置
        /// </summary>
        /// <param name="configInfo"></param>
        private void SetState(ref CCostTaxationConfigInfo configInfo)
        {
            // An item that has a decree row for its index is marked true with that row's money;
            // one without a row is marked false with 0.
            if (taxationDecreeRecord != null && configInfo != null)
            {
                TaxationDecreeData data = taxationDecreeRecord.GetData(configInfo.Index);
                if (data != null)
                {
                    configInfo.SyncDataByServer(true, data.Money);
                }
                else
                {
                    configInfo.SyncDataByServer(false, 0);
                }
            }
        }

        private void OnTaxationDecreeChange(ObjectEvent oEvent)
        {

        }

        /// <summary>
        /// Asks for the base value; the reply arrives through OnReciveBuildRecruitMsg.
        /// </summary>
        private void QueryCostTax()
        {
            VarStore save = VarStore.CreateVarStore();
            save.AddInt((int)NetMsg_Custom.NET_CUSTOM_GET_COST_TAX);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TAXATION, save);
        }

        private void OnClickItemHandler(BubbleEventBase bEvent)
        {
            //觉得没有必要判断是否可以征税
            BubbleEvent evt = bEvent as BubbleEvent;
            // Entry 0 of the event data is the taxation id; events without data send nothing.
            if (evt != null && evt.data != null && evt.data.GetCount() > 0)
            {
                int taxationId = evt.data.GetInt(0);
                VarStore save = VarStore.CreateVarStore();
                // Request layout is the collect subtype followed by the taxation id, sent on the
                // taxation client message.
                save.AddInt((int)NetMsg_Custom.NET_CUSTOM_COLLECT_COST_TAX);
                save.AddInt(taxationId);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TAXATION, save);
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // The config table is destroyed on each Stop, so the next Start loads it again.
                if (mCostTaxationConfigSerializer != null)
                {
                    mCostTaxationConfigSerializer.Destroy();
                    mCostTaxationConfigSerializer = null;
                }
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener((int)BaseUIPanel.PanelEventDefine.Close, OnCloseHandler);
                    mPanel.RemoveEventListener((int)CostTaxationPanel.EventDefine.ClickItem, OnClickItemHandler);
                    mPanel.RemoveEventListener((int)CostTaxationPanel.EventDefine.LessMoney, OnLessMoneyHanlder);
                }
                Helper.GUI.HidePanel<CostTaxationPanel>();
                API.Event.Remove(EventDefine.TaxationDecreeRecord_Change, OnTaxationDecreeChange);
                mPanel = null;
                bGetBaseVaule = false;

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Undoes what Create registered and clears the decree record.
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BUILDING, OnReciveBuildRecruitMsg);
                if (taxationDecreeRecord != null)
                {
                    taxationDecreeRecord.UnRegistCallback(OnTaxationDecreeChange);
                    taxationDecreeRecord.Clear();
                    taxationDecreeRecord = null;
                }
                Helper.GUI.DestroyPanel<CostTaxationPanel>();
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
            API.UIService.Close<CostTaxationPanelService>();
        }
    }
}
