/*
 * One cell of the conquer-shop scroll list. SetData takes a ConquerShopItem and shows its prop
 * icon, price, currency icon and remaining purchases. It enables the buy button only while
 * purchases remain and the item is buyable today. Clicking the buy button, the background or the
 * prop icon bubbles GETBUTTONCLICK with the cell's data, which the owning panel turns into a
 * purchase confirmation. The prop icon is loaded on the first SetData and reused on later calls
 * once OnLoadedPropItem has stored its component.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ConquerShopLoopScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Bubbled by GetBtnClick with the cell's data object at index 0 of the store.
        /// </summary>
        public const int GETBUTTONCLICK = 20001;

        private CText mPrice = null;

        private CImage mPriceType = null;

        private Button mGetBtn = null;

        private CText mGetBtnText = null;

        private GameObject mPropItemGo = null;

        /// <summary>
        /// Stays null until OnLoadedPropItem finds a PropItemBase on the loaded object; while it is
        /// null, each SetData requests a new load.
        /// </summary>
        private PropItemBase mPropItem = null;

        private CButton mBg = null;

        public ConquerShopLoopScrollItem() : base()
        {
        }

        public override void Init()
        {
            mPrice = this.GetChild<CText>("txtPrice");
            mPriceType = this.GetChild<CImage>("priceType");
            mPropItemGo = GetChild("PropItem");

            mGetBtn = this.GetChild<Button>("btnGet");
            if (mGetBtn != null)
            {
                mGetBtn.onClick.AddListener(GetBtnClick);
            }

            mBg = this.GetChild<CButton>("BG");
            if (mBg != null)
            {
                mBg.onClick.AddListener(GetBtnClick);
            }

            mGetBtnText = this.GetChild<CText>("btnGet/ResNum");
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            ConquerShopItem conquerShop = value as ConquerShopItem;
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            // Data that is not a ConquerShopItem, or a missing hero serializer, leaves the cell
            // exactly as it was.
            if (heroSerializer == null || conquerShop == null)
            {
                return;
            }

            if (mPropItem == null)
            {
                // The icon is requested by ItemID, or by ItemNameStr when ItemID is null or empty.
                // GetBtnClick is passed as the click callback, and OnLoadedPropItem receives the
                // created object.
                API.CommonUI.DynamicLoadPropItem(mPropItemGo, string.IsNullOrEmpty(conquerShop.ItemID) ? conquerShop.ItemNameStr : conquerShop.ItemID, conquerShop.ItemCount, GetBtnClick, OnLoadedPropItem);
            }
            else
            {
                mPropItem.Init(GetBtnClick);
                mPropItem.SetData(conquerShop);
            }

            if (mPrice != null)
            {
                mPrice.text = conquerShop.Price.ToString();
            }

            // The count label and button state are set only inside this check, so they update only
            // when the price-type image was found.
            if (mPriceType != null)
            {
                if (conquerShop.PriceType == CSType.CST_COPPRE)
                {
                    mPriceType.ChangeSprite("UI_MainUI_yinbi");
                }
                else if (conquerShop.PriceType == CSType.CST_SILVER)
                {
                    mPriceType.ChangeSprite("UI_MainUI_zhuang");
                }
                else if (conquerShop.PriceType == CSType.CST_EXPLOIT)
                {
                    mPriceType.ChangeSprite("UI_Alliance_Icon_Shop");
                }
                else if (conquerShop.PriceType == CSType.CST_ARENA)
                {
                    mPriceType.ChangeSprite("UI_AllianceArtCity_Icon_Shop");
                }

                if (mGetBtnText != null)
                {
                    // Shows remaining over maximum, e.g. MaxBuyTimes 5 and BuyTimes 2 give "3/5".
                    mGetBtnText.text = API.StringHelper.StringBuilder(conquerShop.MaxBuyTimes - conquerShop.BuyTimes, "/", conquerShop.MaxBuyTimes);
                }

                if (mGetBtn != null)
                {
                    // With MaxBuyTimes 5 and BuyTimes 5 the button is disabled even when
                    // TodayCanBuy is true; with 5 and 2 it still needs TodayCanBuy.
                    if (conquerShop.MaxBuyTimes > conquerShop.BuyTimes && conquerShop.TodayCanBuy)
                    {
                        mGetBtn.interactable = true;
                    }
                    else
                    {
                        mGetBtn.interactable = false;
                    }
                }
            }
        }

        private void OnLoadedPropItem(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            GameConfigSerializer gameConfig = API.Serial.GetSerializer<GameConfigSerializer>();
            mPropItem = go.GetComponent<PropItemBase>();

            if (mPropItem != null && gameConfig != null)
            {
                // The config value is parsed with 0 as the fallback, so only an exact 1 turns on
                // the default shop background.
                int defaultBG = API.Tools.IntParse(gameConfig.GetGameConfigById("ShopItemUsingDefaultBG"), 0);
                mPropItem.SetShopBGState(defaultBG == 1);
            }
        }

        public override void Destroy()
        {
            mPrice = null;
            mPriceType = null;

            if (mPropItem != null)
            {
                mPropItem.Destroy();
                mPropItem = null;
            }

            if (mGetBtn != null)
            {
                mGetBtn.onClick.RemoveListener(GetBtnClick);
                mGetBtn = null;
            }

            if (mBg != null)
            {
                mBg.onClick.RemoveListener(GetBtnClick);
                mBg = null;
            }

            mGetBtnText = null;

            base.Destroy();
        }

        private void GetBtnClick()
        {
            VarStore store = VarStore.CreateVarStore();
            // m_data is the object passed to base.SetData, so listeners receive whatever item this
            // cell last displayed.
            store.AddObject(m_data);

            BubbleEvent evLvlChange = new BubbleEvent(GETBUTTONCLICK, store);
            DispatchEvent(evLvlChange);
        } 
    }
}
