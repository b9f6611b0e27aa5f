/*
 * Drives the market trade panel for one city building. Start reads the building id from slot 1 of
 * the VarStore and, when MainCityDataService is running, takes the city UID, the building level
 * and the city's virtual object from it. OpenPanle joins each server market record entry with its
 * goods config into a CShopItemInfo list and hands that list, with the free refresh count, to
 * MarketPanel. Buy and refresh clicks send Msg_MarkeTrade_C2S requests carrying the city UID, and
 * a MARKET_BUY reply shows the goods gained. Record changes rebuild the grid, and Stop removes
 * every listener, binding and callback that Start and OpenPanle added.
 */
namespace Civilization.GameLogic.Service
{
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Model;
    using Civilization.GameLogic.Net;
    using Civilization.GameLogic.Scene.World;
    using Civilization.GameLogic.ServerData;
    using Civilization.GameLogic.UI;
    using Civilization.GameLogic.Utils;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.Launch.Event;
    using Civilization.Lanuch.Serializer;
    using Civilization.Core.Helpers;
    using ClientNet.VirtualObejct;
    using Civilization.Core.Var;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 黑市界面服务
    /// </summary>
    public class MarketPanelService : BaseService
    {
        /// <summary>
        /// 建筑ID
        /// </summary>
        private int mBuildID;
        /// <summary>
        /// 城市UID
        /// </summary>
        private string mCityUID;
        /// <summary>
        /// 建筑等级
        /// </summary>
        private int mBuildLevel;
        /// <summary>
        /// 界面
        /// </summary>
        private MarketPanel mPanel;
        /// <summary>
        /// 当前城市信息
        /// </summary>
        private VirtualCityObject cityObject;
        /// <summary>
        /// 英雄配置
        /// </summary>
        private HeroSerializer heroSerializer;

        /// <summary>
        /// 英雄配置
        /// </summary>
        public HeroSerializer Hero
        {
            // The serializer is fetched on first access and cached in heroSerializer, so later
            // reads skip the lookup unless the first one returned null.
            get
            {
                if (heroSerializer == null)
                {
                    heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                }
                return heroSerializer;
            }
        }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start does not check varStore for null before reading from it, so callers must always
        /// pass a store with the building id at index 1.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mBuildID = varStore.GetInt(1);
                // If MainCityDataService is not running, this whole block is skipped. cityObject
                // and mCityUID then keep their earlier values (null on a first start), OpenPanle
                // shows nothing, and Start still returns true.
                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();
                    if (mMainCityDataService != null)
                    {
                        mCityUID = mMainCityDataService.strCityUID;
                        SBuildingInfo buildingInfo = mMainCityDataService.GetSBuildingInfo(mBuildID);
                        // mBuildLevel changes only when the building is found; otherwise it keeps
                        // whatever value it held before.
                        if (buildingInfo != null)
                        {
                            mBuildLevel = buildingInfo.mBuildLevel;
                        }
                        //获取城市信息
                        cityObject = mMainCityDataService.GetVirtualCityObject();
                        if (cityObject == null)
                        {
                            Civilization.Launch.Helpers.LogHelper.LogError("GetVirtualCityObject is null");
                            // Returning here happens before the network callback is registered and
                            // before the panel opens, so Stop has nothing of this service's own to
                            // undo.
                            return false;
                        }
                    }
                }

                // The reply handler is registered before the panel opens, so a buy reply can reach
                // OnMarketReg as soon as the panel can send requests.
                API.Recived.RegistCustomCallback(NetCustomDataHelper.enumNetCustomType.Msg_MarKetExchange_S2C, OnMarketReg);
                OpenPanle();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        private void OpenPanle()
        {
            MarketGoodsSerializer marketGoodsSerializer = API.Serial.GetCombineSerializer<MarketGoodsSerializer>(1);
            if (marketGoodsSerializer != null && cityObject != null)
            {
                // The panel is shown only when the city has a market record with data. Otherwise
                // mPanel stays null, and the handlers that check mPanel do nothing.
                if (cityObject.GetMarketGoodRecord != null && cityObject.GetMarketGoodRecord.Data != null)
                {
                    VarStore store = VarStore.CreateVarStore();
                    List<CShopItemInfo> cacheList = new List<CShopItemInfo>();
                    MarketData data = null;
                    for (int index = 0; index < cityObject.GetMarketGoodRecord.Data.Count; index++)
                    {
                        data = cityObject.GetMarketGoodRecord.Data[index];
                        if (data != null)
                        {
                            // data.Index keys the goods config, while Row and State come from the
                            // server record. Each list item therefore joins static config fields
                            // with the per-slot status.
                            MarketGoodsInfo info = marketGoodsSerializer.GetMarketGoodsInfo(data.Index);
                            CShopItemInfo itemInfo = new CShopItemInfo();
                            itemInfo.SetData(info.ID, info.Weight, info.GetRes, info.CostRes, info.Discount, info.PurchaseDes);
                            // SetMarketItemInfo fills the display name and icon directly into the
                            // cost and gain items already held by itemInfo.
                            SetMarketItemInfo(itemInfo.CostRes);
                            SetMarketItemInfo(itemInfo.GetRes);
                            itemInfo.Row = data.Row;
                            itemInfo.State = data.State;
                            cacheList.Add(itemInfo);
                        }
                    }

                    //设置数据
                    store.AddInt(cityObject.MarketFreshCount);
                    store.AddObject(cacheList);

                    mPanel = Helper.GUI.ShowPanel<MarketPanel>(store);
                    mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                    mPanel.AddEventListener(MarketPanel.OnBuyItem, OnBuyItemHandler);
                    mPanel.AddEventListener(MarketPanel.OnFreshItem, OnFreshItemHandler);

                    API.Event.Add(EventDefine.MarketGoodRecord_Change, OnMarketGoodRecordChangeHandler);
                    // Later changes to the city's MarketRefresh property call OnFreshCountChange,
                    // which pushes the new refresh count to the panel.
                    cityObject.BindProp("MarketRefresh", OnFreshCountChange, false);
                }
            }
        }

        /// <summary>
        /// Hero-type items are resolved through GetHeroItem, which also sets color and the hero
        /// flag. Every other type goes through GetItemConfig, so color stays 0 and hero stays
        /// false. The item is updated only when both name and path were found; for example, an
        /// unknown config id leaves name empty and the item is left untouched.
        /// </summary>
        private void SetMarketItemInfo(MarketItem marketItem)
        {
            if (marketItem != null)
            {
                string name = string.Empty;
                string path = string.Empty;
                int color = 0;
                bool hero = false;
                if (marketItem.Type == (int)Civilization.Lanuch.Serializer.MarketItem.MarketItemOwner.Hero)
                {
                    GetHeroItem(marketItem.ConfigID, ref name, ref path,ref color,ref hero);
                }
                else
                {
                    GetItemConfig(marketItem.ConfigID, ref name, ref path);
                }
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(path))
                {
                    marketItem.ItemInfo(name, path,color,hero);
                }
            }
        }


        /// <summary>
        /// 获取配置
        /// </summary> 
        private bool GetItemConfig(string strItemID, ref string ItemName, ref string ItemPath)
        {
            //道具表
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                // An empty id returns false without a lookup or a warning.
                if (string.IsNullOrEmpty(strItemID))
                {
                    return false;
                }

                DSuperItemInfo itemInof = DSerMgr.Ins.SuperItemSer.GetItemConfigInfo(strItemID);
                if (itemInof != null)
                {
                    //处理世界npc
                    if (itemInof.Script == "WorldNpc")
                    {
                        ItemName = API.Text.GetNameString(itemInof.Name);
                        ItemPath = API.StringHelper.StringBuilder(ResourceDefine.WorldResNPCPath, itemInof.Photo);
                    }
                    else
                    {
                        ItemName = API.Text.GetNameString(itemInof.Name);
                        ItemPath = API.StringHelper.StringBuilder(ResourceDefine.ItemIcon, itemInof.Photo);
                    }
                    return true;
                }
                else
                {
                    Civilization.Launch.Helpers.LogHelper.LogWarning("GetItemConfig Faild Item ID:", strItemID);
                }
            }
            else
            {
                Civilization.Launch.Helpers.LogHelper.LogWarning("itemConfigSerializer is Null:");
            }
            return false;
        }


        /// <summary>
        /// 获取配置
        /// </summary> 
        private bool GetHeroItem(string strHeroID, ref string ItemName, ref string ItemPath, ref int color,ref bool hero)
        {
            if (Hero != null)
            {
                if (string.IsNullOrEmpty(strHeroID))
                {
                    return false;
                }

                // Hero details come from the shared super-item serializer by hero id. Hero is used
                // only as a gate before that lookup.
                DSuperItemInfo heroInof = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(strHeroID);
                if (heroInof != null)
                {
                    color = heroInof.Color;
                    ItemName = API.Text.GetNameString(heroInof.Name);
                    ItemPath = API.StringHelper.StringBuilder(ResourceDefine.HeroPhotoPath, heroInof.ImgBg);
                    // The hero flag is set only when the found entry's ID begins with "Hero";
                    // other entries still get a name, icon and color.
                    if (heroInof.ID.StartsWith("Hero"))
                    {
                        hero = true;
                    }
                    return true;
                }
                else
                {
                    Civilization.Launch.Helpers.LogHelper.LogWarning("GetHeroItem Faild HeroID :", strHeroID);
                }
            }
            else
            {
                Civilization.Launch.Helpers.LogHelper.LogWarning("itemConfigSerializer is Null:");
            }
            return false;
        }

        /// <summary>
        /// 免费刷新次数改变
        /// </summary>
        private void OnFreshCountChange()
        {
            // Both checks are needed because this binding can fire while no panel is shown.
            if (mPanel != null && cityObject != null)
            {
                mPanel.SetFreshCost(cityObject.MarketFreshCount);
            }
        }

        /// <summary>
        /// 市场物品刷新
        /// </summary> 
        private void OnMarketGoodRecordChangeHandler(Civilization.GameLogic.Event.ObjectEvent oEvent)
        {
            // This builds the same item list as OpenPanle but updates the existing grid through
            // FreshGrid. It does not send a refresh count, because OnFreshCountChange handles
            // that.
            MarketGoodsSerializer marketGoodsSerializer = API.Serial.GetCombineSerializer<MarketGoodsSerializer>(1);
            if (mPanel != null && marketGoodsSerializer != null)
            {
                List<CShopItemInfo> cacheList = new List<CShopItemInfo>();
                MarketData data = null;
                for (int index = 0; index < cityObject.GetMarketGoodRecord.Data.Count; index++)
                {
                    data = cityObject.GetMarketGoodRecord.Data[index];
                    if (data != null && marketGoodsSerializer != null)
                    {
                        MarketGoodsInfo info = marketGoodsSerializer.GetMarketGoodsInfo(data.Index);
                        CShopItemInfo itemInfo = new CShopItemInfo();
                        itemInfo.SetData(info.ID, info.Weight, info.GetRes, info.CostRes, info.Discount, info.PurchaseDes);
                        SetMarketItemInfo(itemInfo.CostRes);
                        SetMarketItemInfo(itemInfo.GetRes);
                        itemInfo.Row = data.Row;
                        itemInfo.State = data.State;
                        cacheList.Add(itemInfo);
                    }
                }
                mPanel.FreshGrid(cacheList);
            }
        }

        /// <summary>
        /// 刷新列表
        /// </summary> 
        private void OnFreshItemHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // The refresh request is the FRESH sub-message id followed by the city UID.
            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)ResTradeHelper.C2SSubMsg.C2S_SUB_MSG_MARKET_FRESH);
            store.AddString(mCityUID);
            Helper.Net.SendCustom(NetCustomDataHelper.enumNetCustomType.Msg_MarkeTrade_C2S, store);
        }

        /// <summary>
        /// 购买物品
        /// </summary> 
        private void OnBuyItemHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // The panel must send a BubbleEvent whose data holds the clicked CShopItemInfo at
            // position 0; any other shape is ignored.
            BubbleEvent oEvent = bEvent as BubbleEvent;
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                CShopItemInfo itemInfo = oEvent.data.GetObject(0) as CShopItemInfo;
                if (itemInfo != null)
                {
                    // A State of false is sent as an exchange request with the sub-message id, the
                    // city UID and the item's Row. A State of true only logs that the goods were
                    // already exchanged.
                    if (itemInfo.State == false)
                    {
                        VarStore store = VarStore.CreateVarStore();
                        store.AddInt((int)ResTradeHelper.C2SSubMsg.C2S_SUB_MSG_MARKET_EXCHANGE);
                        store.AddString(mCityUID);
                        store.AddInt(itemInfo.Row);
                        Helper.Net.SendCustom(NetCustomDataHelper.enumNetCustomType.Msg_MarkeTrade_C2S, store);
                        return;
                    }
                    else
                    {
                        Civilization.Launch.Helpers.LogHelper.Log("Goods Has ExChange  !");
                    }
                }
            }
        }

        /// <summary>
        /// 响应返回信息
        /// </summary> 
        private void OnMarketReg(VarStore args)
        {
            // Reply fields start at position 2: the sub-message id is there, and for MARKET_BUY
            // the row is at position 3. Any other sub-message is ignored.
            int idx = 2;
            int msgId = args.GetInt(idx++);
            ResTradeHelper.S2CSubMsg subMsg = (ResTradeHelper.S2CSubMsg)msgId;
            switch (subMsg)
            {
                case ResTradeHelper.S2CSubMsg.S2C_SUB_MSG_MARKET_BUY:
                    int row = args.GetInt(idx++);
                    if (cityObject != null)
                    {
                        // The row from the reply is mapped back to the city's record entry, and
                        // that entry's Index is then mapped to the goods config to find what was
                        // gained.
                        MarketData mData = cityObject.GetMarketGoodRecord.GetDataByRow(row);
                        if (mData != null)
                        {
                            MarketGoodsSerializer serializer = API.Serial.GetCombineSerializer<MarketGoodsSerializer>(1);
                            if (serializer != null)
                            {
                                //显示物品
                                MarketGoodsInfo info = serializer.GetMarketGoodsInfo(mData.Index);
                                if (info != null && info.GetRes != null)
                                {
                                    // The gained goods are written as "ConfigID:Count" (config "A"
                                    // with count 5 gives "A:5") and wrapped in a temporary
                                    // DRewardInfo, so the shared award conversion can produce
                                    // AwardItemData.
                                    string config = info.GetRes.ConfigID + ":" + info.GetRes.Count;
                                    var itemConfig = new DRewardInfo("temp", "temp", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, config, string.Empty);
                                    List<AwardItemData> itemDataList = new List<AwardItemData>();
                                    AwardItemCellDataModel.GetAwardItemCellData(itemConfig, ref itemDataList);
                                    List<AwardItemCellData> awardItemCellDataList = new List<AwardItemCellData>();
                                    for (int index = 0; index < itemDataList.Count; index++)
                                    {
                                        AwardItemData item = itemDataList[index];
                                        if (item != null)
                                        {
                                            // Each AwardItemData becomes an AwardItemCellData with
                                            // an empty final string argument; null entries are
                                            // skipped.
                                            AwardItemCellData aictData = new AwardItemCellData(item.ItemID, (AwardItemCellData.ItemType)item.itemType, item.ItemResPath, item.ItemDesc, item.ItemCount,string.Empty);
                                            awardItemCellDataList.Add(aictData);
                                        }
                                    }
                                    API.CommonUI.ShowAwardPanel(awardItemCellDataList);
                                    DSuperItemInfo infoS = null;
                                    if (DSerMgr.Ins.SuperItemSer.GetItemConfigInfo(info.GetRes.ConfigID, ref infoS))
                                    {
                                        // Only gained items whose config has ObtainType 1 get an
                                        // OK/Cancel box, built from the UIMarketPanel008 text and
                                        // the item name. OK runs OnSure, and Cancel has no
                                        // callback.
                                        if (infoS != null && infoS.ObtainType == 1)
                                        {
                                            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIMarketPanel008", infoS.Name),
                                                MessageBoxType.OK_CANCEL, OnSure, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The market is closed first, then the camera goes to the main city. In MainScene the
        /// world map moves to MainCityPos directly; in any other scene the world scene is opened at
        /// that position.
        /// </summary>
        private void OnSure(VarStore var)
        { 
            API.UIService.Close<MarketPanelService>();
            if (API.Scene.CurSceneType == Civilization.GameLogic.Manager.SceneManager.SceneType.MainScene)
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(API.Role.MainCityPos.x, API.Role.MainCityPos.y, true);
            }
            else
            {
                API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
            }
        }

        /// <summary>
        /// Every removal here is guarded or matches an earlier add. The panel is only hidden here,
        /// and Destroy is what destroys it.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (cityObject != null)
                {
                    cityObject.UnBindProp("MarketRefresh", OnFreshCountChange);
                }
                API.Event.Remove(EventDefine.MarketGoodRecord_Change, OnMarketGoodRecordChangeHandler);
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                    mPanel.RemoveEventListener(MarketPanel.OnBuyItem, OnBuyItemHandler);
                    mPanel.RemoveEventListener(MarketPanel.OnFreshItem, OnFreshItemHandler);

                    Helper.GUI.HidePanel<MarketPanel>();
                    mPanel = null;
                }
                API.Recived.UnRegistCustomCallback(NetCustomDataHelper.enumNetCustomType.Msg_MarKetExchange_S2C, OnMarketReg);
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // The panel is destroyed only at Destroy, so a restart after Stop can reuse the
                // hidden panel.
                Helper.GUI.DestroyPanel<MarketPanel>();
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
        /// The close button goes through UIService to close this service rather than hiding the
        /// panel itself.
        /// </summary>
        private void OnCloseHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            API.UIService.Close<MarketPanelService>();
        }

    }
}
