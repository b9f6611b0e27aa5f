/*
 * Drives the country shop panel. Start shows the panel, wires its three button events, registers
 * ShopDataBack on the alliance info channel, binds the exploit property, loads the unlock table
 * for the role's world type and starts a purchase-record query. Showing the panel sends a shop
 * query. The reply builds mCountryShopData from the server item list plus the static shop and
 * award tables, then hands it to the panel in one InitData call. Later single-item updates and
 * record changes patch that cached data in place. Purchase successes only show the reward panel.
 */
using System.Collections.Generic;

using Civilization.Launch.Event;
using Civilization.Launch.Helpers;

using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.GameLogic.Net;

using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Model;

using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Service{
    /// <summary>
    /// The cached shop reply lives in mCountryShopData; most handlers patch it instead of
    /// rebuilding it.
    /// </summary>
    public class CountryShopPanelService : BaseService {

        private CountryShopPanel mCountryShopPanel;
        /// <summary>
        /// Stays null until the first full shop reply and is replaced on each later one, so
        /// handlers that patch items check it first.
        /// </summary>
        private CountryShopData mCountryShopData;
        /// <summary>
        /// Unlock rows for the role's world type, passed to the panel together with the shop data.
        /// </summary>
        private List<DShopWaresUnlockInfo> mShopWaresUnlockInfo;
        /// <summary>
        /// The number of rows in this record is used as the count of purchases made, and a row for
        /// an award id marks that item as already bought.
        /// </summary>
        private CountryShopRecord mCountryShopRecord;

        public CountryShopPanelService() {
        }

        public override bool Create() {
            if(base.Create() == true) {
                return true;
            }
            return base.Create();
        }

        public override bool Start(VarStore varStore = null) {
            if(base.Start(varStore) == true) {
                // The three listeners are added only when ShowPanel returns a panel; the network
                // callback, property binding and record query are set up either way.
                mCountryShopPanel = Helper.GUI.ShowPanel<CountryShopPanel>();
                if(mCountryShopPanel != null) {
                    mCountryShopPanel.AddEventListener((int)CountryShopPanel.ButtonType.OnClickBtnClick, OnClickBtnClick);
                    mCountryShopPanel.AddEventListener((int)CountryShopPanel.ButtonType.OnCountryShopPanelShow, OnCountryShopPanelShow);
                    mCountryShopPanel.AddEventListener((int)CountryShopPanel.ButtonType.OnGetShopItemClick, OnGetShopItemClick);

                }
                // Shop replies share the alliance info channel, so ShopDataBack acts only on the
                // sub-messages listed in its switch; Stop unregisters it.
                API.Recived.RegistCustomCallback(CustomIndex.RESID_ALLIANCE_INFO_BACK, ShopDataBack);
                //加载外城商店开放信息子静态表
                DShopWaresUnlockSer mDShopWaresUnlockSer = API.Serial.GetXmlSerializer<DShopWaresUnlockSer>();
                if (mDShopWaresUnlockSer != null) {
                    // If the serializer is missing, the unlock list keeps its previous value.
                    mShopWaresUnlockInfo = mDShopWaresUnlockSer.GetShopWaresUnlockInfoList(API.Role.WorldType);
                }

                // Keeps the exploit display current while the service runs; Stop unbinds it.
                API.Role.BindProp("ExploitCur", OnExpolitChange, false);

                //货物记录
                mCountryShopRecord = new CountryShopRecord();
                // The callback is registered before QueryData, so changes that follow from the
                // query reach OnRecordChange; Destroy releases the record.
                mCountryShopRecord.RegistCallback(OnRecordChange);
                mCountryShopRecord.QueryData();

                return true;
            }

            return base.Start(varStore);
        }

        /// <summary>
        /// Panel listeners and hiding depend on a panel having been shown, but the callback and
        /// property binding are always released; cached data and the record are kept until Destroy.
        /// </summary>
        public override bool Stop() {
            if(base.Stop() == true) {
                if(mCountryShopPanel != null) {
                    mCountryShopPanel.RemoveEventListener((int)CountryShopPanel.ButtonType.OnClickBtnClick, OnClickBtnClick);
                    mCountryShopPanel.RemoveEventListener((int)CountryShopPanel.ButtonType.OnCountryShopPanelShow, OnCountryShopPanelShow);
                    mCountryShopPanel.RemoveEventListener((int)CountryShopPanel.ButtonType.OnGetShopItemClick, OnGetShopItemClick);
                    Helper.GUI.HidePanel<CountryShopPanel>();
                }

                API.Recived.UnRegistCustomCallback(CustomIndex.RESID_ALLIANCE_INFO_BACK, ShopDataBack);
                API.Role.UnBindProp("ExploitCur", OnExpolitChange);

                return true;
            }

            return base.Stop();
        }

        /// <summary>
        /// Reset runs Stop and then Start, which shows the panel again, re-registers everything and
        /// issues a new record query.
        /// </summary>
        public override bool Reset() {
            if(base.Reset() == true) {
                Stop();
                Start();
                return true;
            }

            return base.Reset();
        }

        /// <summary>
        /// Drops the panel, the cached shop data and the unlock data, then destroys the record so
        /// its callback no longer fires.
        /// </summary>
        public override bool Destroy() {
            if(mCountryShopPanel != null) {
                Helper.GUI.DestroyPanel<CountryShopPanel>();
                mCountryShopPanel = null;
            }
            mCountryShopData = null;
            mShopWaresUnlockInfo = null;

            if (mCountryShopRecord != null)
            {
                mCountryShopRecord.Destory();
                mCountryShopRecord = null;
            }

            return base.Destroy();
        }

        /// <summary>
        /// 货物记录变化
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="record"></param>
        /// <param name="item"></param>
        /// <param name="row"></param>
        private void OnRecordChange(RecordMode mode, Record<CountryShopRecordData> record, CountryShopRecordData item, int row)
        {
            // Only row additions and removals change the purchase count; other modes are ignored.
            // Example: TotalBuyTimes 5 and a record with 2 rows give BuyTimes 2, and the panel
            // shows 3 left.
            if (mode == RecordMode.ADD ||
                mode == RecordMode.REMOVE)
            {
                if (mCountryShopData != null)
                {
                    // A null record list counts as zero purchases.
                    if (record.Data != null)
                    {
                        mCountryShopData.BuyTimes = record.Data.Count;
                    }
                    else{
                        mCountryShopData.BuyTimes = 0;
                    }

                    if (mCountryShopData.CountryShopItemList1 != null)
                    {
                        // Every item's status is recomputed because both the remaining daily count
                        // and the bought flag feed GetUnlockStatus; each item's stored
                        // LeftBuyTimes is reused unchanged.
                        for (int i = 0; i < mCountryShopData.CountryShopItemList1.Count; i++)
                        {
                            CountryShopItem cItem = mCountryShopData.CountryShopItemList1[i];
                            if (cItem != null)
                            {
                                cItem.UnlockStatus = GetUnlockStatus(cItem.ShopID, cItem.LeftBuyTimes);
                            }
                        }
                    }

                    if (mCountryShopPanel != null){
                        mCountryShopPanel.FreshLeftBuyTimes(mCountryShopData.TotalBuyTimes - mCountryShopData.BuyTimes);
                    }
                }
            }
        }

        private void OnExpolitChange(){
            if (mCountryShopPanel != null){
                // Pushes the role's current exploit value to the panel whenever the bound property
                // changes.
                mCountryShopPanel.FreshExploit(API.Role.ExploitCur);
            }
        }

        private void OnCountryShopPanelShow(BubbleEventBase bEvent) {
            // A fresh shop query is sent each time the panel is shown, and its reply arrives in
            // ShopDataBack.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_QUERY_SHOP_WARES);
            Helper.Net.SendCustom(CustomIndex.RESID_ALLIANCE_ACTION, varStore);

            // The exploit display is refreshed at once rather than after the reply.
            if (mCountryShopPanel != null) {
                mCountryShopPanel.FreshExploit(API.Role.ExploitCur);
            }
        }

        /// <summary>
        /// 点击商品立即领取
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnGetShopItemClick(BubbleEventBase bEvent) {
            // The clicked item must be object 0 of the event data, or the click is ignored. Only
            // the ShopID is sent, and local data changes only when the server replies.
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null) {
                CountryShopItem cItem = be.data.GetObject(0) as CountryShopItem;
                if (cItem != null) {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_BUY_SHOP_WARES);
                    varStore.AddInt(cItem.ShopID);
                    Helper.Net.SendCustom(CustomIndex.RESID_ALLIANCE_ACTION, varStore);
                }
            }
        }

        private void OnClickBtnClick(BubbleEventBase bEvent) {
            API.UIService.Close<CountryShopPanelService>();
        }

        private void ShopDataBack(VarStore args) {
            // Fields are read in sequence, starting with the sub-message code at slot 2, and
            // startIndex advances after every read, so the read order must match the server's
            // write order exactly.
            int startIndex = 2;
            AllianceService.SC_SUB_MSG allianceSubMsg = (AllianceService.SC_SUB_MSG)args.GetInt(startIndex++);
            switch (allianceSubMsg) {
                case AllianceService.SC_SUB_MSG.SC_GUILD_QUERY_SHOP_WARES_RESULT://商店物品查询结果
                    List<CountryShopItem> mCountryShopItemList = new List<CountryShopItem>();
                    // The first field is stored as TotalBuyTimes, but the count of purchases made
                    // comes from the local record's row count, not from the reply.
                    int nTodayLeftTimes = args.GetInt(startIndex++);//总购买次数
                    int buyTimes = mCountryShopRecord.Data != null ? mCountryShopRecord.Data.Count : 0;
                    int nCityNum = args.GetInt(startIndex++);//据点数量
                    long joinTime = args.GetInt64(startIndex++);//入会时间
                    // A new object replaces the old one, so references to the previous reply's
                    // data are no longer updated.
                    mCountryShopData = new CountryShopData();
                    mCountryShopData.TotalBuyTimes = nTodayLeftTimes;
                    mCountryShopData.BuyTimes = buyTimes;
                    mCountryShopData.CityNum = nCityNum;
                    mCountryShopData.JoinTime = joinTime;

                    // nCurLink is the item count, and each item takes three ints. All three are
                    // read even when the item is dropped later, which keeps the index aligned; for
                    // example, a count of 2 consumes six ints.
                    int nCurLink = args.GetInt(startIndex++);
                    for (int nLoop = 0; nLoop < nCurLink; ++nLoop) {
                        int nID = args.GetInt(startIndex++);//物品ID
                        int nNum = args.GetInt(startIndex++);//剩余购买次数
                        int nMaxNum = args.GetInt(startIndex++);//最大购买次数

                        CountryShopItem mCountryShopItem = new CountryShopItem();
                        mCountryShopItem.ShopID = nID;
                        mCountryShopItem.LeftBuyTimes = nNum;
                        mCountryShopItem.MaxBuyTimes = nMaxNum;

                        // An item is left out of the list when its id has no static shop row or no
                        // award data, so the list can be shorter than nCurLink.
                        DNationShopDataSer mDNationShopDataSer = API.Serial.GetXmlSerializer<DNationShopDataSer>();
                        if (mDNationShopDataSer != null) {
                            DNationShopDataInfo mDNationShopDataInfo = mDNationShopDataSer.GetByAwardId(nID);
                            if (mDNationShopDataInfo != null) {
                                //获取物品解锁状态
                                CountryShopItemStatus unlockStatus=GetUnlockStatus(nID, nNum);
                                mCountryShopItem.UnlockStatus = unlockStatus;

                                // A nonzero MoneyType is used directly as the price type.
                                // Otherwise price type 3 comes from a positive ExploitNum, and 4
                                // from a positive AtkCityNum, which wins if both are positive
                                // because it is assigned last. If neither is positive, PriceType
                                // and Price keep their defaults.
                                if (mDNationShopDataInfo.MoneyType != 0) {
                                    mCountryShopItem.PriceType = mDNationShopDataInfo.MoneyType;
                                    mCountryShopItem.Price = mDNationShopDataInfo.MoneyNum;
                                }
                                else {
                                    if (mDNationShopDataInfo.ExploitNum > 0) {
                                        mCountryShopItem.PriceType = 3;
                                        mCountryShopItem.Price = mDNationShopDataInfo.ExploitNum;
                                    }
                                    if (mDNationShopDataInfo.AtkCityNum>0) {
                                        mCountryShopItem.PriceType = 4;
                                        mCountryShopItem.Price = mDNationShopDataInfo.AtkCityNum;
                                    }
                                }

                                //获取物品信息
                                List<string> needItem = new List<string>();
                                needItem.Add(mDNationShopDataInfo.AwardId.ToString());
                                List<AwardItemData> awardItemDataList = new List<AwardItemData>();
                                // The award id is resolved through the award cell model to get
                                // name, icon path, type, count and color; only the first result is
                                // used.
                                AwardItemCellDataModel.GetAwardItemCellData(needItem, ref awardItemDataList,false);
                                if (awardItemDataList.Count > 0) {
                                    AwardItemData awardItemData = awardItemDataList[0];
                                    if (awardItemData != null) {
                                        mCountryShopItem.ItemID = awardItemData.ItemID;
                                        mCountryShopItem.ItemNameStr = awardItemData.ItemNameStr;
                                        mCountryShopItem.ItemType = awardItemData.itemType;
                                        mCountryShopItem.ItemResPath = awardItemData.ItemResPath;
                                        mCountryShopItem.ItemCount = awardItemData.ItemCount;
                                        mCountryShopItem.Color = awardItemData.Color;

                                        mCountryShopItemList.Add(mCountryShopItem);
                                    }
                                }

                            }

                        }
                    }

                    // The list is assigned after the loop, so the panel receives the whole set in
                    // one InitData call.
                    mCountryShopData.CountryShopItemList1 = mCountryShopItemList;

                    if (mCountryShopPanel != null) {
                        mCountryShopPanel.InitData(mCountryShopData, mShopWaresUnlockInfo);
                    }


                    break;

                case AllianceService.SC_SUB_MSG.SC_GUILD_QUERY_SHOP_ONE_WARES_RESULT://查询单个物品信息返回
                    break;

                case AllianceService.SC_SUB_MSG.SC_GUILD_QUERY_CAN_BUY_SHOP_WARES_RESULT://查询可以购买的物品

                    break;

                case AllianceService.SC_SUB_MSG.SC_GUILD_QUERY_BUY_SHOP_WARES_SUCCE://物品购买成功

                    // Only the reward panel is shown for the bought award; no cached item is
                    // changed in this case.
                    int nAwardID = args.GetInt(startIndex++);//购买的ID
                    DNationShopDataSer mDNationShopDataSerX = API.Serial.GetXmlSerializer<DNationShopDataSer>();
                    if (mDNationShopDataSerX != null) {
                        DNationShopDataInfo mDNationShopDataInfoX = mDNationShopDataSerX.GetByAwardId(nAwardID);
                        if (mDNationShopDataInfoX != null) {
                            List<string> awardInfo = new List<string>();
                            awardInfo.Add(mDNationShopDataInfoX.AwardId.ToString());
                            API.CommonUI.ShowAwardPanel(awardInfo);
                        }
                    }
                    break;

                    //SC_GUILD_QUERY_SHOP_UPDATE_NOTICE 仓库刷新（消息推送
                case AllianceService.SC_SUB_MSG.SC_GUILD_QUERY_SHOP_UPDATE_NOTICE:
                    // A server push about a shop change triggers the same full query as opening
                    // the panel, so the whole list is rebuilt.
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_QUERY_SHOP_WARES);
                    Helper.Net.SendCustom(CustomIndex.RESID_ALLIANCE_ACTION, varStore);
                    break;

                case AllianceService.SC_SUB_MSG.SC_GUILD_NATION_SHOP_UNITINFO:
                    // Updates one cached item in place and has the panel refresh only that cell,
                    // using the index returned by ref. Nothing happens before the first full reply
                    // or when the id is not in the list.
                    int nShopID = args.GetInt(startIndex++);//购买的ID
                    int nLeftBuyTimes = args.GetInt(startIndex++);//剩余购买次数（-1时不显示）
                    int nMaxBuyTimes = args.GetInt(startIndex++);//最大购买次数
                    if (mCountryShopData!=null) {
                         int itemIndex=-1;
                         CountryShopItem mCountryShopItem = mCountryShopData.GetCountryShopItemByID(nShopID,ref itemIndex);
                         if (mCountryShopItem != null) {
                             mCountryShopItem.ShopID = nShopID;
                             mCountryShopItem.LeftBuyTimes = nLeftBuyTimes;
                             mCountryShopItem.MaxBuyTimes = nMaxBuyTimes;
                             //获取物品解锁状态
                             CountryShopItemStatus unlockStatus = GetUnlockStatus(nShopID, nLeftBuyTimes);
                             mCountryShopItem.UnlockStatus = unlockStatus;

                             if (mCountryShopPanel != null) {
                                 mCountryShopPanel.FreshCellData(mCountryShopItem, itemIndex);
                             }
                         }                    
                    }
                    

                    break;
            }
        }

        /// <summary>
        /// 获取商品解锁状态
        /// </summary>
        /// <param name="shopID">商品ID</param>
        /// <param name="leftBuyTimes">剩余购买次数</param>
        /// <returns></returns>
        private CountryShopItemStatus GetUnlockStatus(int shopID, int leftBuyTimes) {
            // Checks run in priority order and the first match wins: join-time lock, already
            // bought, daily count used up, then out of stock. CAN_BUY is also returned when the
            // table row or mCountryShopData is missing.
            CountryShopItemStatus unlockStatus = CountryShopItemStatus.GUILD_SHOP_WARES_STATE_CAN_BUY;
            DNationShopDataSer mDNationShopDataSer = API.Serial.GetXmlSerializer<DNationShopDataSer>();
            if (mDNationShopDataSer != null) {
                DNationShopDataInfo mDNationShopDataInfo = mDNationShopDataSer.GetByAwardId(shopID);
                if (mDNationShopDataInfo != null) {
                    if (mCountryShopData != null) {
                        // JoinLimit days are turned into seconds and compared with the time since
                        // JoinTime on the server clock. Example: JoinLimit 3 gives 259200, so a
                        // member who joined 100000 seconds ago is LOCK.
                        int canBuyDayTime = mDNationShopDataInfo.JoinLimit * (24 * 60 * 60);//可购买需要加入的天数
                        if (canBuyDayTime > (API.GameTime.GetServerTimestamp - mCountryShopData.JoinTime)) {
                            unlockStatus = CountryShopItemStatus.GUILD_SHOP_WARES_STATE_LOCK;
                        }
                        else {
                            //玩家已经购买过
                            CountryShopRecordData mCountryShopRecordData = mCountryShopRecord.GetCountryShopRecordData(mDNationShopDataInfo.AwardId);
                            if (mCountryShopRecordData != null) {
                                unlockStatus = CountryShopItemStatus.GUILD_SHOP_WARES_STATE_IS_BUY;
                            }
                            else {
                                //玩家可购买次数购买满
                                if ((mCountryShopData.TotalBuyTimes - mCountryShopData.BuyTimes) <= 0) {
                                    unlockStatus = CountryShopItemStatus.GUILD_SHOP_WARES_STATE_NO_COUNT;
                                }
                                else {
                                    if (leftBuyTimes <= 0) {
                                        unlockStatus = CountryShopItemStatus.GUILD_SHOP_WARES_STATE_NO_STOCK;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            return unlockStatus;
        }

    }
}
