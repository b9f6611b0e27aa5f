/*
 * Runs the market screen: a scrolling list of goods, a paid refresh button and a countdown to the
 * next refresh. OnStart caches the child widgets and wires the close and refresh buttons, the
 * confirmation sub-panel and the list's buy events. It also loads the refresh-cost table and the
 * daily refresh times from game config. OnShow expects a refresh count followed by the item list;
 * it prices the refresh button, restarts the countdown and refills the list. Buying goes from a
 * cell click to the confirmation panel, then to an OnBuyItem event dispatched from this panel. The
 * refresh button dispatches OnFreshItem, and listeners of this panel carry out the purchase or
 * refresh.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using ClientNet;

namespace Civilization.GameLogic.UI
{
    public class MarketPanel : FFBasePanel
    {
        /// <summary>
        /// Event ids dispatched from this panel; OnBuyItem is also the id the confirmation panel
        /// raises when the player confirms.
        /// </summary>
        public const int OnBuyItem=10001;
        public const int OnFreshItem =10002;

        private Button mClose;

        private GameObject mOpenPart;

        private LoopScrollRect mLoopVerticalScrollRect;

        private Button mCButton;

        private CText mRefreshText;

        private CText mRefreshCostText;

        private CText mTimer;

        private GameObject mUnOpenPart;

        private GameObject mMaxCountTex;

        /// <summary>
        /// Refresh price, indexed by how many refreshes have already been used; filled by SetCost
        /// from FreshMarketCost.
        /// </summary>
        private List<int> FreshCost = new List<int>();


        /// <summary>
        /// Refresh moments in the same seconds-of-day unit as API.GameTime.PassedTodaySeconds, kept
        /// sorted ascending by SetFreshTime.
        /// </summary>
        private List<int> FreshList=new List<int>();

        /// <summary>
        /// Name of the single countdown timer; SetTime and OnDestroy look it up by this name to
        /// replace or stop it.
        /// </summary>
        private const string TimerCountDownForMarket="TimerCountDownForMarket";

        private ConfirmPurchasePanel confirmPurchasePanel;

        public MarketPanel()
            : base("MarketPanel", true)
        {

        }

        public override void OnStart()
        {

            mClose = GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);

            mOpenPart = GetChild("FF/OpenPart");

            mLoopVerticalScrollRect = GetChild<LoopScrollRect>("FF/OpenPart/LoopVerticalScrollRect");

            mCButton = GetChild<Button>("FF/OpenPart/CButton");
            mCButton.onClick.AddListener(OnClickCButtonHandler);

            mRefreshText = GetChild<CText>("FF/OpenPart/CButton/Text");

            mRefreshCostText = GetChild<CText>("FF/OpenPart/CButton/txtCost");
            
            mTimer = GetChild<CText>("FF/OpenPart/Timer");

            mMaxCountTex = GetChild("FF/OpenPart/MaxCount");

            mUnOpenPart = GetChild("FF/UnOpenPart");

            confirmPurchasePanel = new ConfirmPurchasePanel(GetChild("ConfirmPurchasePanel"));
            confirmPurchasePanel.AddEventListener(OnBuyItem, OnSurePurchaseHandler);
            confirmPurchasePanel.Active = false;

            BindCallBack();

            // Both config tables are loaded once here; OnShow only reads them.
            SetCost();
            SetFreshTime();
        }

        bool SetFreshTime()
        {
            FreshList.Clear();
            string strdata =API.Text.GetGameConfigString("MarketOpenList");
            if (string.IsNullOrEmpty(strdata))
            {
                LogHelper.LogError("MarketPanel:: SetFreshTime Faild MarketOpenList is null !");
                return false;
            }
            // Empty entries are dropped, so "3600,,7200" yields two times.
            string[] tempList= API.StringHelper.Split(strdata, ',',System.StringSplitOptions.RemoveEmptyEntries);

            if (tempList==null||tempList.Length==0)
            {
                LogHelper.LogError("MarketPanel:: SetFreshTime Faild, tempList is null or Length==0!");
                return false;
            }
            FreshList.Clear();
            for (int i = 0; i < tempList.Length; i++)
            {
                FreshList.Add(API.StringHelper.IntParse(tempList[i], 0));
            }
            // Sorting lets GetLastFreshTime stop at the first entry later than now, which is then
            // the nearest upcoming refresh.
            FreshList.Sort();
            return true;
        }

        /// <summary>
        /// Returns the seconds until the next refresh today. Example: with times 21600, 43200 and
        /// 72000 and now at 50000, the result is 72000 - 50000 = 22000. When no time is later than
        /// now, or the list is empty, it returns 0.
        /// </summary>
        int GetLastFreshTime()
        {
            if (FreshList!=null&& FreshList.Count> 0)
            {
                int iNow = API.GameTime.PassedTodaySeconds;
                int fresh = 0;
                for (int i = 0; i < FreshList.Count; i++)
                {
                    if (FreshList[i]> iNow)
                    {
                        fresh = FreshList[i];
                        return fresh - iNow;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Copies the shop item's fields into list-cell data tagged SHOP_TYPE_ARENA; a null input
        /// gives null.
        /// </summary>
        ShopItemCellData CMarketGoodsInfoToShopItemCellData(CShopItemInfo goodsInfo)
        {
            if (goodsInfo!=null)
            {
                ShopItemCellData data = new ShopItemCellData(goodsInfo.Row, ShopType.SHOP_TYPE_ARENA,
                    goodsInfo.State, goodsInfo.CostRes.ItemPath, goodsInfo.GetRes.ItemName, goodsInfo.PurchaseDes, goodsInfo.GetRes.ItemPath,
                    goodsInfo.GetRes.Count, goodsInfo.GetRes.Type, goodsInfo.CostRes.Count, goodsInfo.Discount);
                return data;
            }
            return null;
        }

        /// <summary>
        /// 确定购买处理
        /// </summary>
        /// <param name="bEvent"></param>
        void OnSurePurchaseHandler(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt!=null && evt.data!=null && evt.data.GetCount()>0)
            {
                CShopItemInfo info = evt.data.GetObject(0) as CShopItemInfo;
                if (info!=null)
                {
                    // Items whose State is true are not passed on; the same check guards opening
                    // the confirmation in OnBuyItemHandler.
                    if (info.State)
                    {
                        return;
                    }
                    VarStore varstore = VarStore.CreateVarStore();
                    varstore.AddObject(info);
                    // Re-packs the item in a fresh store so the dispatched OnBuyItem carries it at
                    // slot 0.
                    DispatchEvent(new BubbleEvent(OnBuyItem, varstore));
                }
            }
        }

        void SetCost()
        {
            string strdata = API.Text.GetGameConfigString("FreshMarketCost");
            FreshCost.Clear();

            // A missing config string leaves the cost table empty, and SetFreshCost then changes
            // nothing on the button.
            if (!string.IsNullOrEmpty(strdata))
            {
                string[] temp = API.StringHelper.Split(strdata, ',', System.StringSplitOptions.RemoveEmptyEntries);
                if (temp != null && temp.Length > 0)
                {
                    for (int i = 0; i < temp.Length; i++)
                    {
                        FreshCost.Add(API.StringHelper.IntParse(temp[i], 0));
                    }
                }
            }
        }

        void BindCallBack()
        {
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.SetCellClass<GoodItemCell>();
                // Cells are created as GoodItemCell, and the panel listens on the scroll rect for
                // GoodItemCell.OnBuyItem.
                mLoopVerticalScrollRect.SelectedIndex = 0;
                mLoopVerticalScrollRect.AddEventListener(GoodItemCell.OnBuyItem, OnBuyItemHandler);
            }
        }

        void OnBuyItemHandler(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null && evt.data.GetCount() > 0)
            {
                CShopItemInfo info = evt.data.GetObject(0) as CShopItemInfo;
                if (info != null)
                {
                    if (info.State)
                    {
                        return;
                    }
                    VarStore varstore = VarStore.CreateVarStore();
                    varstore.AddObject(info);
                    if (confirmPurchasePanel!=null)
                    {
                        confirmPurchasePanel.Open(varstore);
                    }
                }
            }
        }

        void UnBindCallBack()
        {
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.RemoveEventListener(GoodItemCell.OnBuyItem, OnBuyItemHandler);
                // Set to null after unsubscribing, so a second call does nothing.
                mLoopVerticalScrollRect = null;
            }
        }


        public override void OnShow(VarStore varStore = null)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                // Rewinds the read cursor so the store is read from its start: an int refresh
                // count, then the item list. A missing or mistyped list leaves the grid as it was.
                varStore.Position = 0;
                int numFresh = varStore.GetInt();
                SetFreshCost(numFresh);
                SetTime();
                List<CShopItemInfo> list = varStore.GetObject() as List<CShopItemInfo>;
                if (list!=null)
                {
                    FreshGrid(list);
                }
            }

            base.OnShow(varStore);
        }

        public void SetFreshCost(int count)
        {
            CapitalService capitalDS = API.DataService.Get<CapitalService>();
            if (capitalDS ==null)
                return;

            if (FreshCost != null && FreshCost.Count > 0)
            {
                // count is the number of refreshes used so far and selects its price. Example:
                // with costs 10, 20, 50 and count 1 the price is 20; with 15 silver the price is
                // wrapped in the red-text string and the button is disabled. A negative count or
                // one of 3 or more hides the button and shows the max-count marker instead.
                if (count > -1 && count < FreshCost.Count)
                {
                    mCButton.gameObject.SetActive(true);
                    mMaxCountTex.SetActive(false);

                    int costcount = FreshCost[count];
                    string costText = FreshCost[count].ToString();
                    if (capitalDS.Silver < costcount)
                    {
                        costText = API.Text.GetUIString("StaticsFontColorRed", costText);
                    }
                    if (mRefreshCostText != null)
                    {
                        mRefreshCostText.text = costText;
                    }
                    mCButton.interactable = capitalDS.Silver >= costcount ? true : false;
                }
                else
                {
                    mCButton.gameObject.SetActive(false);
                    mMaxCountTex.SetActive(true);
                }
            }

        }

        public void SetTime()
        {
            int seconds = GetLastFreshTime();
            // Destroying any existing timer first keeps a single countdown running even when
            // OnShow is called repeatedly.
            if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer(TimerCountDownForMarket))
            {
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer(TimerCountDownForMarket);
            }
            mUnOpenPart.SetActive(false);
            mOpenPart.SetActive(true);
            API.Sound.PlayUIAudio("UI_OpenMarket");
            mTimer.text = API.Text.GetUIString("UIMarketPanel003", ClientNet.Tools.ConvertSecsToHours(seconds));
            // Counts down from the seconds left; OnTimerCount rewrites the label each tick and
            // calls SetTime again at zero to start the next countdown.
            Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(TimerCountDownForMarket, seconds, OnTimerCount, null, false);
        }

        private void OnTimerCount(int iCount, VarStore varStore)
        {
            if (iCount > 0)
            {
                mTimer.text = API.Text.GetUIString("UIMarketPanel003", ClientNet.Tools.ConvertSecsToHours(iCount));
            }
            else if (iCount <= 0)
            {
                SetTime();
            }
        }

        public void FreshGrid(List<CShopItemInfo> list)
        {
            if (list != null)
            {
                // Existing cells are cleared before the list is refilled from a copy of the given
                // items.
                mLoopVerticalScrollRect.ClearCells(false);
                mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(list));
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // The timer is stopped first, so its callback no longer writes to the label.
            if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer(TimerCountDownForMarket))
            {
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer(TimerCountDownForMarket);
            }

            if (confirmPurchasePanel!=null)
            {
                confirmPurchasePanel.RemoveEventListener(OnBuyItem, OnSurePurchaseHandler);
                confirmPurchasePanel.OnDestroy();
            }

            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }
            if (mCButton != null)
            {
                mCButton.onClick.RemoveListener(OnClickCButtonHandler);
                mCButton = null;
            }
            UnBindCallBack();
            FreshCost.Clear();
            base.OnDestroy();
        }

        void OnClickCloseHandler()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        void OnClickCButtonHandler()
        {
            DispatchEvent(new BubbleEvent(OnFreshItem, null));
        }
    }

}
