/*
 * Shows a confirmation dialog for one conquer-shop item. Open takes a ConquerShopItem from the
 * first slot of the store and fills the prop preview, currency icon, price and notice. It then
 * greys out the confirm button when the player's balance in that currency is below the price.
 * Confirming bubbles OnSurePurchase with the same item and then closes; the mask, close button and
 * confirm all end in Close, which clears the held item. OnStart must run before Open, because it
 * finds the child widgets and attaches the PropItemBase that Open fills.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ConquerShopConfirmPurchaseSubUI : ISubUI
    {
        /// <summary>
        /// Event id bubbled when the player confirms; the store sent with it holds the
        /// ConquerShopItem at index 0.
        /// </summary>
        public const int OnSurePurchase = 10001;

        private PropItemBase mPropItem = null;

        private CButton mMask = null;

        private CButton mClose = null;

        private CImage mCostIcon = null;

        private CText mCostNum = null;

        private CText mNotice = null;

        private CButton mSureButton = null;

        private CImage ButtonImage = null;

        /// <summary>
        /// The item currently shown: set by Open, cleared by Close and OnDestroy, and read by the
        /// confirm handler and SetButtonState.
        /// </summary>
        private ConquerShopItem goodsInfo = null;

        public ConquerShopConfirmPurchaseSubUI(GameObject go) : base(go)
        {

        }

        public override void OnStart()
        {
            base.OnStart();
            mMask = this.GetChild<CButton>("Mask");
            mMask.onClick.AddListener(OnCloseHandler);

            mClose = this.GetChild<CButton>("Close");
            mClose.onClick.AddListener(OnCloseHandler);

            mCostIcon = this.GetChild<CImage>("Info/Cost/CostIcon");
            mCostNum = this.GetChild<CText>("Info/Cost/CostNum");
            mNotice = this.GetChild<CText>("Info/CText");

            // This lookup and the CImage lookup below use the same path, so the button that is
            // clicked and the image that SetButtonState greys are on one object.
            mSureButton = this.GetChild<CButton>("Info/CButton");
            mSureButton.onClick.AddListener(OnSurePurchaseHandler);
            ButtonImage = this.GetChild<CImage>("Info/CButton");

            // The preview component is added at runtime, which is why OnDestroy calls Destroy on
            // it; if the child is missing, mPropItem stays null and Open skips the preview.
            var go = GetChild("Info/PropItem");
            if (go != null)
                mPropItem = go.AddComponent<PropItemBase>();
        }

        private void OnSurePurchaseHandler()
        {
            // Nothing is dispatched when no item is held, for example after Open got an empty
            // store or a non-ConquerShopItem, but the dialog still closes.
            if (goodsInfo != null)
            {
                var store = VarStore.CreateVarStore();
                store.AddObject(goodsInfo);
                DispatchEvent(new BubbleEvent(OnSurePurchase, store));
            }
            Close();
        }

        private void OnCloseHandler()
        {
            Close();
        }

        public override void Open(VarStore store)
        {
            base.Open(store);

            // Only the first object of the store is read; a null or empty store, or a first object
            // that is not a ConquerShopItem, leaves every widget showing its previous values.
            if (store != null && store.GetCount() > 0)
            {
                goodsInfo = store.GetObject(0) as ConquerShopItem;
                if (goodsInfo != null)
                {
                    HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                    HeroInfo info = heroSerializer.GetHeroInfoByHeroId(goodsInfo.ItemID);

                    if (goodsInfo != null && mPropItem != null)
                    {
                        mPropItem.Init();
                        mPropItem.SetData(goodsInfo);
                    }

                    // Each of the four currency types maps to its own icon sprite; any other type
                    // leaves whatever sprite was set before.
                    if (mCostIcon != null)
                    {
                        if (goodsInfo.PriceType == CSType.CST_COPPRE)
                        {
                            mCostIcon.ChangeSprite("UI_MainUI_yinbi");
                        }
                        else if (goodsInfo.PriceType == CSType.CST_SILVER)
                        {
                            mCostIcon.ChangeSprite("UI_MainUI_zhuang");
                        }
                        else if (goodsInfo.PriceType == CSType.CST_EXPLOIT)
                        {
                            mCostIcon.ChangeSprite("UI_Alliance_Icon_Shop");
                        }
                        else if (goodsInfo.PriceType == CSType.CST_ARENA)
                        {
                            mCostIcon.ChangeSprite("UI_AllianceArtCity_Icon_Shop");
                        }
                    }

                    if (mCostNum != null)
                    {
                        mCostNum.text = goodsInfo.Price.ToString();
                    }

                    if (mNotice != null)
                    {
                        mNotice.text = API.Text.GetUIString("CountryShopPanel013");
                    }

                    // Called last so goodsInfo is already set, since SetButtonState reads it
                    // without a null check.
                    SetButtonState();
                }
            }
        }

        private void SetButtonState()
        {
            // The local price holds the player's current balance in the item's currency: read from
            // CapitalService for the first two types and from the role for the other two.
            long price = 0;
            CapitalService capital = API.DataService.Get<CapitalService>();
            if (capital != null)
            {
                if (goodsInfo.PriceType == CSType.CST_COPPRE)
                {
                    price = capital.Copprer;
                }
                else if (goodsInfo.PriceType == CSType.CST_SILVER)
                {
                    price = capital.Silver;
                }
                else if (goodsInfo.PriceType == CSType.CST_EXPLOIT)
                {
                    price = API.Role.ExploitCur;
                }
                else if (goodsInfo.PriceType == CSType.CST_ARENA)
                {
                    price = API.Role.AtkCityValue;
                }
            }

            // Worked example: a balance of 500 against an item Price of 800 gives 500 < 800, so
            // the image turns grey and stops taking raycasts, which keeps pointer clicks from
            // hitting the button. A balance of 800 or more restores both. With no CapitalService
            // or an unlisted type, the balance stays 0, so any positive price greys the button.
            if (ButtonImage != null)
            {
                if (price < goodsInfo.Price) //don't has enough material
                {
                    ButtonImage.SetGray(true);
                    ButtonImage.raycastTarget = false;
                }
                else
                {
                    ButtonImage.SetGray(false);
                    ButtonImage.raycastTarget = true;
                }
            }
        }

        public override void Close()
        {
            // Clearing the item before base.Close means a later confirm click cannot resend it
            // unless Open runs again.
            goodsInfo = null;
            base.Close();
        }

        public override void OnDestroy()
        {
            goodsInfo = null;
            if (mPropItem != null)
            {
                // The PropItemBase added in OnStart is destroyed here; below, each button loses
                // the same handler it was given in OnStart.
                mPropItem.Destroy();
                mPropItem = null;
            }

            if (mMask != null)
            {
                mMask.onClick.RemoveListener(OnCloseHandler);
                mMask = null;
            }

            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnCloseHandler);
                mClose = null;
            }

            if (mSureButton != null)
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
