/*
 * Runs the conquer shop panel. Create makes the purchase record once. Start shows the panel, wires
 * the panel events, the buy-success message and the record callback, then queries the record and
 * draws the list. Every redraw rebuilds the whole ware list from the shop table merged with the
 * purchase rows, so a panel show, a record change and a successful buy all lead to the same
 * FreshShop. Stop unwires everything and hides the panel; Destroy removes the panel and the
 * record.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// The conquer shop: lists the wares of the conquer shop table with the player's purchases
    /// from "CSShopRec", and asks the server to buy the ware the panel confirms.
    /// </summary>
    public class ConquerShopPanelService : BaseService
    {
        /// <summary>
        /// Set only between Start and Stop; FreshShop does nothing while it is null.
        /// </summary>
        private ConquerShopPanel mPanel;
        /// <summary>
        /// Created in Create and kept across Stop and Start, so its rows survive hiding the panel
        /// until Destroy.
        /// </summary>
        private ConquerShopRecord mRecord;

        public ConquerShopPanelService()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                mRecord = new ConquerShopRecord();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Listeners are added to the panel returned here, and Stop removes the same set
                // before hiding it.
                mPanel = Helper.GUI.ShowPanel<ConquerShopPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(ConquerShopPanel.OnGetShopItemClickEvent, OnBuyHandler);
                API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_CSSHOP_BUY_SUCCEED, OnBuySucceed);
                mRecord.RegistCallback(OnRecordChange);
                // The query comes before the first draw, and OnRecordChange redraws on every row
                // change, so purchases that reach the record after this draw still show.
                mRecord.QueryData();
                FreshShop();
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // The callbacks are removed first, so no redraw can run against the panel while it
                // is being hidden.
                mRecord.UnRegistCallback(OnRecordChange);
                API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_CSSHOP_BUY_SUCCEED, OnBuySucceed);
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                    mPanel.RemoveEventListener(ConquerShopPanel.OnGetShopItemClickEvent, OnBuyHandler);
                    Helper.GUI.HidePanel<ConquerShopPanel>();
                    mPanel = null;
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // The panel is destroyed regardless of mRecord, and the record is destroyed only
                // when one exists.
                Helper.GUI.DestroyPanel<ConquerShopPanel>();
                if (mRecord != null)
                {
                    mRecord.Destory();
                    mRecord = null;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the wares in table order. A ware whose award gives no item is left out.
        /// </summary>
        private List<ConquerShopItem> GetShopItems()
        {
            // An empty list is returned, never null, when the serializer or its table is missing.
            List<ConquerShopItem> list = new List<ConquerShopItem>();
            ConquerShopSerializer ser = API.Serial.GetXmlSerializer<ConquerShopSerializer>();
            if (ser == null)
            {
                return list;
            }
            List<ConquerShopInfo> infos = ser.GetConquerShopInfo();
            if (infos == null)
            {
                return list;
            }
            for (int i = 0; i < infos.Count; i++)
            {
                ConquerShopInfo info = infos[i];
                if (info == null)
                {
                    continue;
                }
                List<AwardItemData> awards = new List<AwardItemData>();
                // Each ware's RewardId is expanded into award data, and only the first award is
                // used for the item, name, icon, count and color.
                AwardItemCellDataModel.GetAwardItemCellData(new List<string> { info.RewardId }, ref awards, false);
                // A ware whose reward yields no award is dropped, so the panel can show fewer
                // wares than the table has.
                if (awards.Count == 0 || awards[0] == null)
                {
                    continue;
                }
                AwardItemData award = awards[0];
                ConquerShopItem item = new ConquerShopItem();
                item.ShopID = info.ID;
                item.MaxBuyTimes = info.MaxCount;
                item.PriceType = (CSType)info.CSType;
                item.Price = info.NeedAmount;
                item.ItemID = award.ItemID;
                item.ItemNameStr = award.ItemNameStr;
                item.ItemType = award.itemType;
                item.ItemResPath = award.ItemResPath;
                item.ItemCount = award.ItemCount;
                item.Color = award.Color;
                // Purchases are matched by shop id. With no record or no matching row, BuyTimes
                // and TodayCanBuy keep their ConquerShopItem defaults.
                ConquerShopRecordData bought = mRecord != null ? mRecord.GetConquerShopRecordDataByID(info.ID) : null;
                if (bought != null)
                {
                    item.BuyTimes = bought.Times;
                    item.TodayCanBuy = bought.TodayCanBuy;
                }
                list.Add(item);
            }
            return list;
        }

        private void FreshShop()
        {
            // The panel gets a freshly built list each time.
            if (mPanel != null)
            {
                mPanel.FreshShopData(GetShopItems());
            }
        }

        private void OnPanelShow(BubbleEventBase bEvent)
        {
            FreshShop();
        }

        private void OnRecordChange(RecordMode mode, Record<ConquerShopRecordData> record, ConquerShopRecordData item, int row)
        {
            FreshShop();
        }

        /// <summary>
        /// A successful buy redraws from the current record; the message's own data is not read.
        /// </summary>
        private void OnBuySucceed(VarStore args)
        {
            FreshShop();
        }

        private void OnBuyHandler(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            // The clicked ware is expected as the first object of the event data; anything else is
            // ignored without sending.
            if (evt == null || evt.data == null || evt.data.GetCount() == 0)
            {
                return;
            }
            ConquerShopItem item = evt.data.GetObject(0) as ConquerShopItem;
            if (item == null)
            {
                return;
            }
            VarStore data = VarStore.CreateVarStore();
            // Only the shop id is sent; the price and limits are not checked here before the
            // request goes out.
            data.AddInt(item.ShopID);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CSSHOP_BUY, data);
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing goes through the UI service instead of calling Stop directly.
            API.UIService.Close<ConquerShopPanelService>();
        }
    }
}
