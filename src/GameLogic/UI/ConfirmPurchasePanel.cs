/*
 * Shows a confirmation dialog for buying one shop item and reports the player's choice upward.
 * Open takes a CShopItemInfo as object 0 of the store and fills the item preview, the cost icon
 * and count, and the notice text. It enables the confirm button only when the player holds enough
 * of the cost resource. The preview widget is loaded asynchronously on the first open and reused
 * after that. Confirming dispatches a bubbling event with the OnSurePurchase id carrying the item
 * and then closes; Close clears the held item, and OnDestroy detaches the listeners and destroys
 * the preview.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine.Events;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class ConfirmPurchasePanel : ISubUI
    {
        /// <summary>
        /// Event id bubbled by the confirm button; listeners find the CShopItemInfo as object 0 of
        /// the event's store.
        /// </summary>
        public const int OnSurePurchase = 10001;

        /// <summary>
        /// Item currently shown: set by Open, cleared by Close and OnDestroy, and checked by the
        /// confirm handler.
        /// </summary>
        private CShopItemInfo goodsInfo = null;

        /// <summary>
        /// Preview widget created once by OnLoadPropItem; it stays null until that load has
        /// finished.
        /// </summary>
        private PropItemBase mPropItem = null;

        private RectTransform mItemTrans;
        
        private CButton mMask;

        private CButton mClose;

        private CRawImage mCostIcon;

        private CText mCostNum;

        private CText mNotice;

        private CButton mSureButton;

        public ConfirmPurchasePanel(GameObject go) : base(go)
        {
            
        }

        public override void OnStart()
        {
            base.OnStart();

            mMask = this.GetChild<CButton>("Mask");
            // The mask and the close button share one handler, so clicking outside the dialog
            // cancels it the same way.
            mMask.onClick.AddListener(OnCloseHandler);

            mClose = this.GetChild<CButton>("Close");
            mClose.onClick.AddListener(OnCloseHandler);

            mCostIcon = this.GetChild<CRawImage>("Info/Cost/CostIcon");
            mCostNum = this.GetChild<CText>("Info/Cost/CostNum");
            mNotice = this.GetChild<CText>("Info/CText");

            mSureButton = this.GetChild<CButton>("Info/CButton");
            mSureButton.onClick.AddListener(OnSurePurchaseHandler);

            mItemTrans = this.GetChild<RectTransform>("Info/Item");
        }

        void OnSurePurchaseHandler()
        {
            if(goodsInfo != null)
            {
                VarStore Store = VarStore.CreateVarStore();
                Store.AddObject(goodsInfo);
                // The item goes into a fresh store, so the receiver does not depend on goodsInfo,
                // which Close clears right after.
                DispatchEvent(new BubbleEvent(OnSurePurchase, Store));
            }

            // The dialog closes whether or not an event was sent.
            Close();
        }

        void OnCloseHandler()
        {
            Close();
        }

        public override void Open(VarStore store)
        {
            // A null or empty store is ignored and the dialog stays closed. A store whose first
            // object is not a CShopItemInfo still opens the dialog, but with the widgets left as
            // they were.
            if(store != null && store.GetCount() > 0)
            {
                goodsInfo = store.GetObject(0) as CShopItemInfo;
                if(goodsInfo != null)
                {
                    if(mPropItem != null)
                    {
                        // Reuses the preview created on an earlier open and refills it with this
                        // item.
                        mPropItem.Init(null);
                        mPropItem.SetData(goodsInfo);
                    }
                    else
                    {
                        // First open: the item travels in its own store, so the load callback
                        // fills the preview with the item it was opened for even if goodsInfo has
                        // changed by then.
                        VarStore Store1 = VarStore.CreateVarStore();
                        Store1.AddObject(goodsInfo);
                        Helper.Asset.LoadAssetAsync(ResourceDefine.PropItemPath, OnLoadPropItem, Store1);
                    }
                    API.UITools.SetRawImage(mCostIcon, goodsInfo.CostRes.ItemPath, null, null, false);
                    if(mCostNum != null)
                    {
                        mCostNum.text = goodsInfo.CostRes.Count.ToString();
                    }
                    if(mNotice != null)
                    {
                        mNotice.text = API.Text.GetUIString(goodsInfo.PurchaseDes);
                    }

                    // Must run after goodsInfo is set, because it reads the cost straight from it.
                    SetButtonState(); 
                }

                base.Open(store);
            }
        }

        void OnLoadPropItem(Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject prefab = oAsset as GameObject;
            // A failed load or a missing store leaves mPropItem null, so the next Open tries the
            // load again.
            if (prefab == null || varStore == null)
            {
                return;
            }
            GameObject go = GameObject.Instantiate(prefab);
            RectTransform Trans = go.GetComponent<RectTransform>();

            if (Trans != null)
            {
                Trans.SetParent(mItemTrans);
                // Placed at the origin of the Info/Item slot at unit scale.
                Trans.anchoredPosition3D = Vector3.zero;
                Trans.localScale = Vector3.one;
                mPropItem = go.AddComponent<PropItemBase>();
                mPropItem.Init(null);

                CShopItemInfo Info = varStore.GetObject(0) as CShopItemInfo;

                if(Info != null)
                {
                    mPropItem.SetData(Info);
                }
            }
        }

        /// <summary>
        /// Finds how much of the cost resource the player owns, by cost type and config id, and
        /// enables confirm only when that amount is at least the cost count. Holding 50 against a
        /// cost of 80 disables it, and holding exactly 80 enables it. Any type or id not matched
        /// here leaves the owned amount at 0.
        /// </summary>
        void SetButtonState()
        {
            long nowCount = 0;

            // Type 0 reads the four basic resources from the resource service, and Copper and
            // Silver from the capital service; if the resource service is missing, nothing is
            // read.
            if(goodsInfo.CostRes.Type == 0)
            {
                var resService = API.DataService.Get<GameLogic.Service.ResourceInfoService>();
                if(resService != null)
                {
                    if(goodsInfo.CostRes.ConfigID == "ResCrop")
                    {
                        nowCount = resService.Crop;
                    }
                    else if(goodsInfo.CostRes.ConfigID == "ResWood")
                    {
                        nowCount = resService.Wood;
                    }
                    else if(goodsInfo.CostRes.ConfigID == "ResMetal")
                    {
                        nowCount = resService.Metal;
                    }
                    else if(goodsInfo.CostRes.ConfigID == "ResStone")
                    {
                        nowCount = resService.Stone;
                    }
                    else if(goodsInfo.CostRes.ConfigID == "Copper")
                    {
                        nowCount = API.DataService.Get<GameLogic.Service.CapitalService>().Copprer;
                    }
                    else if(goodsInfo.CostRes.ConfigID == "Silver")
                    {
                        nowCount = API.DataService.Get<GameLogic.Service.CapitalService>().Silver;
                    }
                }
            }
            else if(goodsInfo.CostRes.Type == 1)
            {
                // Type 1 checks only Copper and Silver.
                var CapitalService = API.DataService.Get<GameLogic.Service.CapitalService>();
                if(CapitalService != null)
                {
                    if(goodsInfo.CostRes.ConfigID == "Copper")
                    {
                        nowCount = CapitalService.Copprer;
                    }
                    else if(goodsInfo.CostRes.ConfigID == "Silver")
                    {
                        nowCount = CapitalService.Silver;
                    }
                }
            }else if(goodsInfo.CostRes.Type == 4)
            {
                // Type 4 reads the arena score or the current exploit from the role.
                if(goodsInfo.CostRes.ConfigID == "ArenaScorePoint")
                {
                    nowCount = API.Role.ArenaScorePoint;
                }else if(goodsInfo.CostRes.ConfigID == "ExploitCur")
                {
                    nowCount = API.Role.ExploitCur;
                }
            }

            if(nowCount < goodsInfo.CostRes.Count)
            {
                mSureButton.interactable = false;
            }else
            {
                mSureButton.interactable = true;
            }
        }

        public override void Close()
        {
            // With the item cleared, a later confirm press sends nothing until Open sets it again.
            goodsInfo = null;
            
            base.Close();
        }

        public override void OnDestroy()
        {
            goodsInfo = null;
            if(mPropItem != null)
            {
                mPropItem.Destroy();
                mPropItem = null;
            }
            if(mMask != null)
            {
                mMask.onClick.RemoveListener(OnCloseHandler);
                mMask = null;
            }
            if(mClose != null)
            {
                mClose.onClick.RemoveListener(OnCloseHandler);
                mClose = null;
            }
            if(mSureButton != null)
            {
                mSureButton.onClick.RemoveListener(OnSurePurchaseHandler);
                mSureButton = null;
            }

            mCostIcon = null;
            mCostNum = null;
            mNotice = null;
            
            base.OnDestroy();
        }
    }
}
