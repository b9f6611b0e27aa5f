/*
 * Runs the arena shop panel. Start turns the arena shop data from ShopDataService into display
 * items, shows the panel with them, and subscribes to the panel's Close, Buy and Fresh events, to
 * integral changes and to shop server messages. Each item's config comes from the XML serializer
 * in the new world and from the other serializer otherwise, and the gained and cost resources get
 * names, icons and colours from the super-item config. Buy and refresh send shop messages to the
 * server, and a buy reply plays an effect on the bought slot after a delay. Stop reverses every
 * subscription and clears mPanel.
 */
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Event;
using Civilization.Core.Helpers;
using System;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 竞技场商店
    /// </summary>
    public class ShopArenaPanelService : BaseService
    {
        /// <summary>
        /// Set in Start and cleared in Stop; deferred callbacks check it because the panel may
        /// close before they run.
        /// </summary>
        ShopArenaPanel mPanel;

        /// <summary>
        /// Fetched on first use and cached; provides the config that gets wrapped when the role is
        /// not in the new world.
        /// </summary>
        private ShopArenaSerializer featsSerializer;
        public ShopArenaSerializer shopFeats
        {
            get
            {
                if (featsSerializer == null)
                {
                    featsSerializer = API.Serial.GetSerializer<ShopArenaSerializer>();
                }
                return featsSerializer;
            }
        }

        /// <summary>
        /// Loaded through GetXmlSerializer and cached; used when API.Role.IsNewWorld is true.
        /// </summary>
        private DShopArenaSerializer dfeatsSerializer;
        public DShopArenaSerializer dshopFeats
        {
            get
            {
                if (dfeatsSerializer == null)
                {
                    dfeatsSerializer = API.Serial.GetXmlSerializer<DShopArenaSerializer>();
                }
                return dfeatsSerializer;
            }
        }

        private HeroSerializer heroSerializer;
        public HeroSerializer Hero
        {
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
        /// The goods are built before the panel is shown because the list is the panel's first
        /// argument. If ShopDataService is not running, the panel gets an empty list.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                VarStore args = VarStore.CreateVarStore();
                args.AddObject(GetGoods());
                mPanel = Helper.GUI.ShowPanel<ShopArenaPanel>(args);
                mPanel.AddEventListener((uint)ShopArenaPanel.ShopArenaPanelEvent.Close, OnCloseHandler);
                mPanel.AddEventListener((uint)ShopArenaPanel.ShopArenaPanelEvent.Buy, BuyItemHanlder);
                mPanel.AddEventListener((uint)ShopArenaPanel.ShopArenaPanelEvent.Fresh, OnFreshHanlder);
                API.Event.Add(EventDefine.OnIntergralChange, OnIntergralChange);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SHOP, OnShopReciveHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reading starts at index 2 with the action code. Only action 1 for the arena shop is
        /// handled, and its next int is the slot index of the bought item; everything else is
        /// ignored.
        /// </summary>
        private void OnShopReciveHandler(VarStore args)
        {
            int index = 2;
            int action = args.GetInt(index++);
            if (action == 1)//购买
            {
                ShopType type = (ShopType)args.GetInt(index++);
                if (type == ShopType.SHOP_TYPE_ARENA)
                {
                    int itemIndex = args.GetInt(index++);
                    if (mPanel != null)
                    {                        
                        VarStore temp = VarStore.CreateVarStore();
                        temp.AddInt(itemIndex);
                        // The effect is deferred through NextFrame with the value 5, and the slot
                        // index travels in its own VarStore.
                        API.NextFrame.Add(5, OnNextEx, temp);
                    }
                }
            }
        }

        private void OnNextEx(VarStore varStore)
        {
            // The callback removes its own registration before doing anything, then plays the
            // effect only if the panel still exists.
            API.NextFrame.Remove(OnNextEx);
            if (varStore != null && varStore.GetCount() > 0)
            {
                int pos = varStore.GetInt(0);
                if(mPanel != null)
                {
                    mPanel.ShowEffect(pos);
                }
            }
        }

        //刷新回调
        private void OnFreshHanlder(BubbleEventBase bEvent)
        {
            // Action 2 with the arena shop type asks the server to refresh the shop; this handler
            // does not update the panel itself.
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(2);
            args.AddInt((int)ShopType.SHOP_TYPE_ARENA);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SHOP, args);
        }

        private void BuyItemHanlder(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent evt = bEvent as BubbleEvent;
                if (evt != null)
                {
                    // The event carries the clicked CShopItemInfo, and its Index is the value set
                    // from the config in CreatShopItemCellData.
                    CShopItemInfo itemInfo = evt.data.GetObject(0) as CShopItemInfo;
                    if (itemInfo != null)
                    {
                        VarStore args = VarStore.CreateVarStore();
                        args.AddInt(1);//购买
                        args.AddInt((int)ShopType.SHOP_TYPE_ARENA);
                        args.AddInt(itemInfo.Index);
                        Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SHOP, args);
                    }
                }
            }
        }

        /// <summary>
        /// Items keep the order of the service's integral shop list, and null entries in that list
        /// are skipped.
        /// </summary>
        private List<CShopItemInfo> GetGoods()
        {
            List<CShopItemInfo> temp = new List<CShopItemInfo>();
            if (API.DataService.StateRunning<ShopDataService>())
            {
                ShopDataService service = API.DataService.Get<ShopDataService>();
                if (service != null)
                {
                    List<ArenaShopData> items = service.GetIntegralShop;
                    if (items != null && items.Count > 0)
                    {
                        ArenaShopData tempData = null;
                        for (int i = 0; i < items.Count; i++)
                        {
                            tempData = items[i];
                            if (tempData != null)
                            {
                                CShopItemInfo info = CreatShopItemCellData(tempData, i);
                                temp.Add(info);
                            }
                        }
                    }
                }
            }
            return temp;
        }
        /// <summary>
        /// 生成购物面板信息
        /// </summary>
        /// <param name="integralData"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private CShopItemInfo CreatShopItemCellData(ArenaShopData integralData, int row)
        {
            // Returns null when the data or either serializer is missing, or when no config exists
            // for the index. Row and State come from the server data, not from the config.
            if (integralData != null && shopFeats != null && dshopFeats != null)
            {
                DShopArenaInfo info = null;
                if (API.Role.IsNewWorld)
                {
					info = dshopFeats.GetShopExploitInfo(integralData.Index);
                }
                else 
                {
            		info = new DShopArenaInfo(shopFeats.GetShopExploitInfo(integralData.Index));
                }
                if (info != null)
                {
                    CShopItemInfo local = new CShopItemInfo();
                    local.SetData(info.ID, info.Weight, info.GetRes, info.CostRes, info.Discount, info.PurchaseDes);
                    local.SetIndex(info.Index);    
                    SetMarketItemInfo(local.GetRes);
                    SetMarketItemInfo(local.CostRes);
                    local.Row = integralData.Row;
                    local.State = integralData.State;
                    return local;
                }
            }
            return null;
        }
        /// <summary>
        /// 设置道具信息
        /// </summary>
        /// <param name="marketItem"></param>
        private void SetMarketItemInfo(MarketItem marketItem)
        {
            if (marketItem != null)
            {
                string name = string.Empty, path = string.Empty;
                int color = 0;
                bool hero = false;
                if (marketItem.Type == (uint)CostType.COST_TYPE_HERO_EVOLUTION)
                {
                    GetHeroItem(marketItem.ConfigID, ref name, ref path, ref color, ref hero);
                }
                else
                {
                    GetItemConfig(marketItem.ConfigID, ref name, ref path);
                }
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(path))
                {
                    marketItem.ItemInfo(name, path, color, hero);
                }
            }
        }
        /// <summary>
        /// On a hit, the name comes from the text table and the path is the item icon folder plus
        /// Photo. On a miss, GetHeroItem fills the name and path instead, and its colour and hero
        /// flag are discarded.
        /// </summary>
        private bool GetItemConfig(string strItemID, ref string ItemName, ref string ItemPath)
        {
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                if (string.IsNullOrEmpty(strItemID))
                {
                    return false;
                }
                DSuperItemInfo info = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(strItemID);
                if (info != null)
                {
                    ItemName = API.Text.GetNameString(info.Name);
                    ItemPath = API.StringHelper.StringBuilder(Define.ResourceDefine.ItemIcon, info.Photo);
                    return true;
                }
                int color = 0;
                bool hero = false;
                GetHeroItem(strItemID, ref ItemName, ref ItemPath, ref color, ref hero);
            }
            else
            {
                LogHelper.LogWarning("itemConfigSerializer is Null:");
            }
            return false;
        }
        /// <summary>
        /// If the text table returns the raw Name unchanged, the name falls back to HeroManager's
        /// evolution card name. The path is the hero photo folder plus ImgBg, and the hero flag is
        /// set when the config ID starts with "Hero".
        /// </summary>
        private bool GetHeroItem(string strHeroID, ref string ItemName, ref string ItemPath, ref int color, ref bool hero)
        {
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                if (string.IsNullOrEmpty(strHeroID))
                {
                    return false;
                }
                DSuperItemInfo info = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(strHeroID);
                if (info != null)
                {
                    color = info.Color;
                    ItemName = API.Text.GetNameString(info.Name);
                    if (ItemName == info.Name)
                    {
                        string path = string.Empty;
                        ItemName = HeroManager.Instance.GetEvoCardName(strHeroID, ref path);
                    }
                    ItemPath = API.StringHelper.StringBuilder(Define.ResourceDefine.HeroPhotoPath, info.ImgBg);
                    if (info.ID.StartsWith("Hero"))
                    {
                        hero = true;
                    }
                    return true;
                }
                LogHelper.LogWarning("GetHeroItem Faild HeroID :", strHeroID);
            }
            else
            {
                LogHelper.LogWarning("itemConfigSerializer is Null:");
            }
            return false;
        }

        /// <summary>
        /// Any integral change rebuilds the whole goods list rather than patching single items.
        /// </summary>
        private void OnIntergralChange(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                List<CShopItemInfo> goodsList = GetGoods();
                mPanel.FreshGoods(goodsList);
            }
        }

        /// <summary>
        /// Clearing mPanel makes a still-pending OnNextEx skip its effect.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SHOP, OnShopReciveHandler);
                API.Event.Remove(EventDefine.OnIntergralChange, OnIntergralChange);
                mPanel.RemoveEventListener((uint)ShopArenaPanel.ShopArenaPanelEvent.Close, OnCloseHandler);
                mPanel.RemoveEventListener((uint)ShopArenaPanel.ShopArenaPanelEvent.Buy, BuyItemHanlder);
                mPanel.RemoveEventListener((uint)ShopArenaPanel.ShopArenaPanelEvent.Fresh, OnFreshHanlder);
                Helper.GUI.HidePanel<ShopArenaPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<ShopArenaPanel>();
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
            API.UIService.Close<ShopArenaPanelService>();
        }
    }
}
