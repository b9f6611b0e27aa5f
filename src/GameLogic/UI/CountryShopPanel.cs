/*
 * Shows the nation shop and talks to its service only through bubbled ButtonType events and public
 * methods. OnShow just asks for the wares. The service answers with InitData, which fills the list
 * and the labels, and afterwards calls FreshExploit, FreshLeftBuyTimes and FreshCellData. A tap in
 * a cell bubbles GETBUTTONCLICK up through the scroll; the panel sends the ware on again as
 * OnGetShopItemClick. mItems holds the list that InitData last received.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The nation shop: its wares with their prices and purchases left, the purchases the nation
    /// has left today, the player's exploit and the nation's city count. It raises
    /// OnCountryShopPanelShow when shown (the service then asks for the wares), OnGetShopItemClick
    /// with the ware tapped and OnClickBtnClick from the close button.
    /// </summary>
    public class CountryShopPanel : IPanel
    {
        /// <summary>
        /// The listener tells these ids apart by value, so each must stay distinct.
        /// </summary>
        public enum ButtonType
        {
            OnClickBtnClick = 10001,
            OnCountryShopPanelShow = 10002,
            OnGetShopItemClick = 10003,
        }

        private Button mCloseBtn;
        private LoopVerticalScrollRect mWaresScroll;
        private CText mLeftBuyTimes;
        private CText mExploit;
        private CText mCityNum;
        /// <summary>
        /// This starts as an empty list so FreshCellData's bounds check works even before InitData
        /// runs.
        /// </summary>
        private List<CountryShopItem> mItems = new List<CountryShopItem>();

        public CountryShopPanel() : base("CountryShopPanel", true)
        {
        }

        public override void OnStart()
        {
            mCloseBtn = GetChild<Button>("Frame/Close");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickClose);
            }
            mWaresScroll = GetChild<LoopVerticalScrollRect>("UI/LoopVerticalScrollRect");
            if (mWaresScroll != null)
            {
                mWaresScroll.SetCellClass<CountryShopItemCell>();
                mWaresScroll.AddEventListener(CountryShopItemCell.GETBUTTONCLICK, OnClickWare);
            }
            mLeftBuyTimes = GetChild<CText>("UI/LeftBuyTimesVal");
            mExploit = GetChild<CText>("UI/ExploitVal");
            mCityNum = GetChild<CText>("UI/CityNumVal");
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            // The event carries no data; the wares appear only when the service calls InitData.
            DispatchEvent(new BubbleEvent((int)ButtonType.OnCountryShopPanelShow, null));
        }

        /// <summary>
        /// The ware list from the server; the unlock table is kept by the service, which has
        /// already set each ware's unlock state.
        /// </summary>
        public void InitData(CountryShopData data, List<DShopWaresUnlockInfo> unlockInfo)
        {
            if (data == null)
            {
                return;
            }
            // A null ware list becomes an empty one, so the scroll is cleared instead of failing.
            mItems = data.CountryShopItemList1 ?? new List<CountryShopItem>();
            // For example, TotalBuyTimes 10 and BuyTimes 3 show 7.
            FreshLeftBuyTimes(data.TotalBuyTimes - data.BuyTimes);
            if (mCityNum != null)
            {
                mCityNum.text = data.CityNum.ToString();
            }
            if (mWaresScroll != null)
            {
                // Clearing, filling and refilling in this order drops the previous list's cells
                // before the new one is laid out. The scroll is given an ArrayList copy of the
                // list.
                mWaresScroll.ClearCells();
                mWaresScroll.SetObjectsToFill(new ArrayList(mItems));
                mWaresScroll.RefillCells();
            }
        }

        public void FreshLeftBuyTimes(int leftTimes)
        {
            if (mLeftBuyTimes != null)
            {
                mLeftBuyTimes.text = leftTimes.ToString();
            }
        }

        public void FreshExploit(long exploit)
        {
            if (mExploit != null)
            {
                mExploit.text = exploit.ToString();
            }
        }

        /// <summary>
        /// One ware changed (after a purchase): its cell is drawn again.
        /// </summary>
        public void FreshCellData(CountryShopItem item, int index)
        {
            // A null ware or an index outside the current list is ignored.
            if (item == null || index < 0 || index >= mItems.Count)
            {
                return;
            }
            mItems[index] = item;
            if (mWaresScroll != null)
            {
                mWaresScroll.RefreshCells();
            }
        }

        /// <summary>
        /// Only the ware, taken from position 0 of the cell's store, is sent on, under the panel's
        /// own id. An event with an empty store is dropped.
        /// </summary>
        private void OnClickWare(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null && evt.data.GetCount() > 0)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(evt.data.GetObject(0));
                DispatchEvent(new BubbleEvent((int)ButtonType.OnGetShopItemClick, varStore));
            }
        }

        private void OnClickClose()
        {
            DispatchEvent(new BubbleEvent((int)ButtonType.OnClickBtnClick, null));
        }

        public override void OnDestroy()
        {
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }
            if (mWaresScroll != null)
            {
                // The cells are cleared and the listener removed before the reference is dropped.
                mWaresScroll.ClearCells();
                mWaresScroll.RemoveEventListener(CountryShopItemCell.GETBUTTONCLICK, OnClickWare);
                mWaresScroll = null;
            }
            mItems.Clear();
            base.OnDestroy();
        }
    }

    /// <summary>
    /// One ware of the nation shop: the item, its price, the purchases left of the most, and a
    /// buy button that works while the ware can be bought.
    /// </summary>
    public class CountryShopItemCell : ScrollCellBase
    {
        /// <summary>
        /// The panel listens for this id on its scroll in OnStart.
        /// </summary>
        public const int GETBUTTONCLICK = 20001;

        private CText mPrice;
        private CText mGetBtnText;
        private Button mGetBtn;
        private GameObject mPropItemGo;
        /// <summary>
        /// Null until the load started in SetData reports back through OnLoadedPropItem. Until
        /// then, each SetData call starts a load instead of updating.
        /// </summary>
        private PropItemBase mPropItem;

        public override void Init()
        {
            mPrice = GetChild<CText>("txtPrice");
            mGetBtn = GetChild<Button>("btnGet");
            mGetBtnText = GetChild<CText>("btnGet/ResNum");
            mPropItemGo = GetChild("PropItem");
            if (mGetBtn != null)
            {
                mGetBtn.onClick.AddListener(GetBtnClick);
            }
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            CountryShopItem item = value as CountryShopItem;
            if (item == null)
            {
                return;
            }
            if (mPropItem == null)
            {
                // A tap on the loaded item view also calls GetBtnClick, the same handler as the
                // buy button.
                API.CommonUI.DynamicLoadPropItem(mPropItemGo, item, GetBtnClick, OnLoadedPropItem);
            }
            else
            {
                mPropItem.SetData(item);
            }
            if (mPrice != null)
            {
                mPrice.text = item.Price.ToString();
            }
            if (mGetBtnText != null)
            {
                // For example, 2 purchases left of 5 shows "2/5".
                mGetBtnText.text = API.StringHelper.StringBuilder(item.LeftBuyTimes, "/", item.MaxBuyTimes);
            }
            if (mGetBtn != null)
            {
                // The button works only when the ware is in the can-buy state and at least one
                // purchase is left.
                mGetBtn.interactable = item.UnlockStatus == CountryShopItemStatus.GUILD_SHOP_WARES_STATE_CAN_BUY && item.LeftBuyTimes > 0;
            }
        }

        private void OnLoadedPropItem(PropItemBase propItem)
        {
            mPropItem = propItem;
        }

        private void GetBtnClick()
        {
            // This is the ware last passed to SetData; it is null before the first call.
            object data = GetData();
            if (data == null)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(data);
            DispatchEvent(new BubbleEvent(GETBUTTONCLICK, varStore));
        }

        public override void Destroy()
        {
            if (mGetBtn != null)
            {
                mGetBtn.onClick.RemoveListener(GetBtnClick);
                mGetBtn = null;
            }
            // The loaded item view belongs to this cell and is destroyed with it.
            if (mPropItem != null)
            {
                mPropItem.Destroy();
                mPropItem = null;
            }
            base.Destroy();
        }
    }
}
