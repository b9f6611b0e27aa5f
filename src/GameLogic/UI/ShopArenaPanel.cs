/*
 * Shows the arena shop's wares in a looping scroll list, asks for confirmation in a child
 * ConfirmPurchasePanel before a purchase, and reports the player's choices upward as bubble
 * events. OnStart wires the buttons, the scroll's buy event and the confirm panel, and OnShow and
 * FreshGoods fill the list. A cell's buy request goes through OnClickGoods to the confirm panel,
 * and that panel's OnSurePurchase answer becomes a Buy event. ShowEffect is called from outside
 * with the bought ware's position, and OnDestroy removes what OnStart added.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The arena shop: its wares (a List of CShopItemInfo, in the store when shown and again after
    /// each change), a confirmation before a purchase and a refresh button. It raises
    /// ShopArenaPanelEvent.Buy with the confirmed ware, Fresh and Close; a bought ware's cell plays
    /// the purchase effect.
    /// </summary>
    public class ShopArenaPanel : IPanel
    {
        /// <summary>
        /// These values are raised as ints through DispatchEvent, and listeners can register for
        /// them through the uint overloads below.
        /// </summary>
        public enum ShopArenaPanelEvent : uint
        {
            Close = 10001,
            Buy = 10002,
            Fresh = 10003,
        }

        private Button mCloseBtn;
        private Button mFreshBtn;
        private LoopScrollRect mGoodsScroll;
        private ConfirmPurchasePanel mConfirmPanel;
        private GameObject mBuyEffect;

        public ShopArenaPanel() : base("ShopArenaPanel", true)
        {
        }

        /// <summary>
        /// Casts the uint to its int value, e.g. ShopArenaPanelEvent.Buy to 10002, and hands it to
        /// the int overload, so listeners register under the same id that DispatchEvent uses.
        /// </summary>
        public void AddEventListener(uint type, OnBubbleEventHandler function)
        {
            AddEventListener((int)type, function);
        }

        public void RemoveEventListener(uint type, OnBubbleEventHandler function)
        {
            RemoveEventListener((int)type, function);
        }

        public override void OnStart()
        {
            // Each child is looked up by path and wired only when found, so a missing button
            // leaves that action unavailable.
            mCloseBtn = GetChild<Button>("Close");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickClose);
            }
            mFreshBtn = GetChild<Button>("UI/FreshBtn");
            if (mFreshBtn != null)
            {
                mFreshBtn.onClick.AddListener(OnClickFresh);
            }
            mGoodsScroll = GetChild<LoopScrollRect>("UI/LoopVerticalScrollRect");
            if (mGoodsScroll != null)
            {
                mGoodsScroll.SetCellClass<GoodItemCell>();
                mGoodsScroll.AddEventListener(GoodItemCell.OnBuyItem, OnClickGoods);
            }
            // The confirm panel is built over its child node and starts hidden; it stays hidden
            // until OnClickGoods opens it.
            mConfirmPanel = new ConfirmPurchasePanel(GetChild("ConfirmPurchasePanel"));
            mConfirmPanel.AddEventListener(ConfirmPurchasePanel.OnSurePurchase, OnSurePurchase);
            mConfirmPanel.Active = false;
            mBuyEffect = GetChild("UI/BuyEffect");
            if (mBuyEffect != null)
            {
                mBuyEffect.SetActive(false);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            if (varStore != null && varStore.GetCount() > 0)
            {
                // Only the first stored value is read; anything that isn't a List<CShopItemInfo>
                // becomes null, and FreshGoods then leaves the list as it was.
                FreshGoods(varStore.GetObject(0) as List<CShopItemInfo>);
            }
        }

        public void FreshGoods(List<CShopItemInfo> goods)
        {
            if (mGoodsScroll == null || goods == null)
            {
                return;
            }
            // Old cells are cleared before the new wares are set, and the wares are copied into a
            // new ArrayList, so later changes to the caller's List don't reach the scroll.
            mGoodsScroll.ClearCells(false);
            mGoodsScroll.SetObjectsToFill(new ArrayList(goods));
        }

        /// <summary>
        /// Plays the purchase effect over the cell of the ware bought (its position in the list).
        /// </summary>
        public void ShowEffect(int pos)
        {
            if (mBuyEffect == null || mGoodsScroll == null)
            {
                return;
            }
            // The ware's position becomes the scroll's selected index. Switching the effect off
            // and then on makes Unity enable it afresh, so it starts again even while still
            // showing from an earlier purchase.
            mGoodsScroll.SelectedIndex = pos;
            mBuyEffect.SetActive(false);
            mBuyEffect.SetActive(true);
        }

        private void OnClickGoods(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt == null || evt.data == null || evt.data.GetCount() == 0)
            {
                return;
            }
            CShopItemInfo info = evt.data.GetObject(0) as CShopItemInfo;
            // Wares whose State is true are ignored and never reach the confirm panel.
            if (info == null || info.State)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(info);
            mConfirmPanel.Open(varStore);
        }

        private void OnSurePurchase(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt == null || evt.data == null || evt.data.GetCount() == 0)
            {
                return;
            }
            // The confirmed object is forwarded unchanged in a new store, so Buy listeners read it
            // at index 0 just as the confirm panel sent it.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(evt.data.GetObject(0));
            DispatchEvent(new BubbleEvent((int)ShopArenaPanelEvent.Buy, varStore));
        }

        private void OnClickFresh()
        {
            DispatchEvent(new BubbleEvent((int)ShopArenaPanelEvent.Fresh, null));
        }

        private void OnClickClose()
        {
            DispatchEvent(new BubbleEvent((int)ShopArenaPanelEvent.Close, null));
        }

        public override void OnDestroy()
        {
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }
            if (mFreshBtn != null)
            {
                mFreshBtn.onClick.RemoveListener(OnClickFresh);
                mFreshBtn = null;
            }
            if (mGoodsScroll != null)
            {
                // Cells are cleared while the buy listener is still attached; then the listener is
                // removed.
                mGoodsScroll.ClearCells();
                mGoodsScroll.RemoveEventListener(GoodItemCell.OnBuyItem, OnClickGoods);
                mGoodsScroll = null;
            }
            if (mConfirmPanel != null)
            {
                mConfirmPanel.RemoveEventListener(ConfirmPurchasePanel.OnSurePurchase, OnSurePurchase);
                mConfirmPanel.OnDestroy();
                mConfirmPanel = null;
            }
            base.OnDestroy();
        }
    }
}
