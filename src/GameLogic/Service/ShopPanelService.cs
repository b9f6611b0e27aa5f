/*
 * Runs the in-game shop panel. It builds the list of items for sale from the payment config and
 * marks which items are already bought. A click either goes to the SDK payment call or sends card
 * items to the welfare panel. Start loads the charge record, shows the panel with a first list,
 * then asks the server for month and quarter card state. The server reply, charge record changes
 * and the panel's events all rebuild the list through InitShopItem, and the card flags and
 * remaining days are the state the reply and InitShopItem share. Stop undoes each registration
 * Start makes, and Destroy frees the panel and the record.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using System;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class ShopPanelService : BaseService
    {
        /// <summary>
        /// Set in Start and cleared in Stop; the callbacks check it so a late reply or record
        /// change doesn't touch a closed panel.
        /// </summary>
        private ShopPanel mPanel = null;
        /// <summary>
        /// 充值流水
        /// </summary>
        private ChargeRecord chargeRecord;

        //月卡状态
        private int monthFlag = 0;
        /// <summary>
        /// Filled by OnGamePayCallBack and copied into the MonthCard item's LeftDay. A list built
        /// before the first reply uses the default of zero.
        /// </summary>
        private int monthCardLeftDay = 0;

        /// <summary>
        /// Same pair for the QuarterCard item, read from the reply right after the month values.
        /// </summary>
        private int quarterFlag = 0;
        private int quarterCardLeftDay = 0;


        public ShopPanelService()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                // The record lives from Create to Destroy; Stop only clears its data, so a later
                // Start can query it again.
                chargeRecord = new ChargeRecord();
                return true;
            }

            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if(base.Start(varStore))
            {
                // Whatever the record holds when InitShopItem runs decides IsBuy; later changes
                // reach the panel through OnChargeRecordChange, registered below.
                chargeRecord.QueryData();

                //=== 初始化商城数据
                VarStore store = VarStore.CreateVarStore();
                // The panel receives the item list as object 0 of the store.
                store.AddObject(InitShopItem());
                mPanel = Helper.GUI.ShowPanel<ShopPanel>(store);
                mPanel.AddEventListener(EventDefine.Close, OnCloseHandler);
                mPanel.AddEventListener(EventDefine.ClickSubview, OnShopItemClcikHandler);

                chargeRecord.RegistCallback(OnChargeRecordChange);

                //===  read card state
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_PAY, OnGamePayCallBack);
                // The pay reply handler is registered just above before this request goes out, so
                // the card-state answer finds OnGamePayCallBack in place.
                VarStore arg = VarStore.CreateVarStore();
                arg.AddInt(15);
                arg.AddString("1");
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, arg);
                return true;
            }

            return false;
        }

        private void OnGamePayCallBack(VarStore args)
        {
            // Values 0 and 1 of the message are not read here; the pay sub-message id sits at
            // index 2 and its payload follows.
            int nIndex = 2;
            PayShopCallBack payCallBack = (PayShopCallBack)args.GetInt(nIndex++);
            switch (payCallBack)
            {
                case PayShopCallBack.SC_QUERY_CARD_LEFT_DAY:
                    // The reply carries four ints in this fixed order: month flag, month days,
                    // quarter flag, quarter days. Reading them out of order shifts every value.
                    monthFlag = args.GetInt(nIndex++);
                    monthCardLeftDay = args.GetInt(nIndex++);

                    quarterFlag = args.GetInt(nIndex++);
                    quarterCardLeftDay = args.GetInt(nIndex++);
                    // Only the list is rebuilt; other sub-messages fall to the default case and
                    // are ignored.
                    if (mPanel != null)
                        mPanel.FreshShop(InitShopItem());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        ///  获取充值记录的数据
        /// </summary>
        /// <param name="ProdunceID"></param>
        /// <returns></returns>
        private ChargeData GetChargeData(string ProdunceID)
        {
            // Linear scan that returns the first record whose ProductID matches. It returns null
            // when there is no record, the record is empty, or nothing matches. InitShopItem calls
            // it once per config item.
            if (chargeRecord != null && chargeRecord.Data != null && chargeRecord.Data.Count > 0)
            {
                ChargeData data = null;
                for (int i = 0; i < chargeRecord.Data.Count; i++)
                {
                    data = chargeRecord.Data[i];
                    if (data != null && data.ProductID.Equals(ProdunceID))
                    {

                        return data;
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// 生成商城数据
        /// </summary>
        private List<PaymentConfigData> InitShopItem()
        {
            // The config objects from Helper.shopHelper.PaymentConfigDict are changed in place:
            // IsBuy and LeftDay are written on those objects, and the returned list holds
            // references to them.
            List<PaymentConfigData> list = new List<PaymentConfigData>();

            PaymentConfigData data = null;

            List<PaymentConfigData> vipList = new List<PaymentConfigData>();
            List<PaymentConfigData> investlist = new List<PaymentConfigData>();
            bool bedisplayvip = false;

            string str = "TTT PaymentConfigDictData:  ";

            foreach (var row in Helper.shopHelper.PaymentConfigDict)
            {
                data = row.Value;
                if (data == null)
                {
                    continue;
                }
                // Pay types above TYPE_InvestCardUpGrade never reach the list or the log line.
                if (data.PayType > (int)ShopItem.ItemType.TYPE_InvestCardUpGrade)
                {
                    continue;
                }
                // Builds one log line listing every considered item's ID and ProductID; it is
                // written once after the loop.
                str = API.StringHelper.StringBuilder(str, data.ID, "  ", data.ProductID, " ;\r\n");

                // These two lists only record candidates for removal after the loop; the items are
                // still added to the list below unless skipped.
                if (data.PayType == (int)ShopItem.ItemType.TYPE_INVESTCARD)
                {
                    vipList.Add(data);
                }
                if (data.PayType == (int)ShopItem.ItemType.TYPE_InvestCardUpGrade)
                {
                    investlist.Add(data);
                }
                // IsBuy is reset first, so a product that is no longer in the charge record shows
                // as not bought on the next rebuild.
                data.IsBuy = false;
                ChargeData chargeData = GetChargeData(data.ProductID);
                if (chargeData != null)
                {
                    data.IsBuy = true;
                    // A bought upgrade item is not added, and it sets bedisplayvip, which later
                    // removes every upgrade item from the list.
                    if (data.PayType == (int)ShopItem.ItemType.TYPE_InvestCardUpGrade)
                    {
                        bedisplayvip = true;
                        continue;
                    }
                }

                // Month and quarter cards take their state from the server reply. A flag of 1
                // forces IsBuy, and LeftDay is copied whether the card is bought or not.
                if (data.ID.Equals("MonthCard"))
                {
                    if (monthFlag == 1)
                    {
                        data.IsBuy = true;
                    }
                    data.LeftDay = monthCardLeftDay;
                }
                if (data.ID.Equals("QuarterCard"))
                {
                    if (quarterFlag == 1)
                    {
                        data.IsBuy = true;
                    }
                    data.LeftDay = quarterCardLeftDay;
                }

                list.Add(data);
            }
            // A nonzero InvestCardState removes every TYPE_INVESTCARD item. Example: one card item
            // and two unbought upgrade items with state 1 leave just the two upgrade items.
            if (API.Role.InvestCardState != 0)
            {
                if (vipList != null && vipList.Count > 0)
                {
                    foreach (var item in vipList)
                    {
                        if (list.Contains(item))
                            list.Remove(item);
                    }
                }
            }
            // Once any upgrade item has been bought, none of the upgrade items stay in the list.
            if (bedisplayvip)
            {
                if (investlist != null && investlist.Count > 0)
                {
                    foreach (var item in investlist)
                    {
                        if (list.Contains(item))
                            list.Remove(item);
                    }
                }
            }

            LogHelper.Log(str);

            return list;
        }

        /// <summary>
        /// 充值流水记录回调
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="record"></param>
        /// <param name="item"></param>
        /// <param name="row"></param>
        private void OnChargeRecordChange(RecordMode mode, Record<ChargeData> record, ChargeData item, int row)
        {
            // Any change rebuilds the full list, whatever its mode or row.
            if (mPanel != null)
            {
                mPanel.FreshShop(InitShopItem());
            }
        }

        /// <summary>
        /// 商城点击按钮回调
        /// </summary>
        /// <param name="bEvent">PaymentConfigData</param>
        private void OnShopItemClcikHandler(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if (evt != null && evt.data != null && evt.data.GetCount() > 0)
            {
                PaymentConfigData paymentConfigData = evt.data.GetObject(0) as PaymentConfigData;
                if (paymentConfigData != null)
                {
                    // Pay types 3 and 4 skip the SDK payment. The welfare panel opens on index 2
                    // for TYPE_InvestCardUpGrade and on index 3 otherwise, receives the item ID,
                    // and the shop closes.
                    if (paymentConfigData.PayType == 3 || paymentConfigData.PayType == 4) //月卡 vip跳转月卡界面购买
                    {
                        int nindex = 0;
                        if (paymentConfigData.PayType == (int)ShopItem.ItemType.TYPE_InvestCardUpGrade)
                            nindex = 2;
                        else //投资卡
                            nindex = 3;
                        var store = VarStore.CreateVarStore();
                        store.AddInt(nindex);
                        store.AddString(paymentConfigData.ID);
                        API.UIService.Open<WelfarePanelService>(store);
                        API.UIService.Close<ShopPanelService>();
                        return;
                    }

                    // Every other item is paid through the SDK with its whole config object. The
                    // result is only logged; the list changes only through the charge record and
                    // the card reply.
                    GamePay.PayResult result = Helper.Sdk.Gamepay.Pay(paymentConfigData);
                    LogHelper.LogWarning(paymentConfigData.ID, "   ", paymentConfigData.Name, " result = ", result.ToString());
                }
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Listeners are removed before mPanel is cleared, since removing them needs the
                // reference.
                mPanel.RemoveEventListener(EventDefine.Close, OnCloseHandler);
                mPanel.RemoveEventListener(EventDefine.ClickSubview, OnShopItemClcikHandler);

                chargeRecord.UnRegistCallback(OnChargeRecordChange);
                Helper.GUI.HidePanel<ShopPanel>();
                mPanel = null;
                // After this the next Start begins with an empty record until QueryData fills it.
                chargeRecord.Clear();
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_PAY, OnGamePayCallBack);
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<ShopPanel>();
                chargeRecord.Destory();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Restarting with no arguments loses nothing, because Start builds its own store
                // for the panel.
                Stop();
                Start();
                return true;
            }
            return false;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<ShopPanelService>();
        }
    }
}
