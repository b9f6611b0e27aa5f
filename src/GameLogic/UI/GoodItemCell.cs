/*
 * A shop list cell for one item. SetData takes a CShopItemInfo, looks up the item's info and stops
 * if none is found. It then loads a prop-item view under ItemParent the first time, or updates the
 * one already loaded, and fills the cost icon, the cost count and the discount. The buy button and
 * the loaded prop item both call OnBuyItemHandler, which bubbles OnBuyItem with the cell's data.
 * Destroy removes the listener and destroys the prop item.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class GoodItemCell : ScrollCellBase
    {
       
        /// <summary>
        /// Event id bubbled when the item is bought; its VarStore carries the cell's data object.
        /// </summary>
        public const int OnBuyItem = 20001;

     
   
        private CRawImage mCostType;
        private CText mCostNum;
        private CText mDisCount;
        private CButton mBuyBtn;
        private GameObject itemObjParent;
        private PropItemBase mPropItem;
 
        public override void Init()
        {
           
          
            mCostType =  GetChild<CRawImage>("Cost/CostIcon");
            mCostNum =  GetChild<CText>("Cost/CostNum");
            mDisCount =  GetChild<CText>("DisCount");
            mBuyBtn =  GetChild<CButton>("BuyBtn");

            itemObjParent = GetChild("ItemParent");


            mBuyBtn.onClick.AddListener(OnBuyItemHandler);
        }

        private void OnBuyItemHandler()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // Sends the whole data object set by SetData, so the handler can read the
            // CShopItemInfo back from it.
            varStore.AddObject(GetData());
            DispatchEvent(new BubbleEvent(GoodItemCell.OnBuyItem, varStore));
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            CShopItemInfo command = value as CShopItemInfo;
            if (command != null && DSerMgr.Ins.SuperItemSer!=null)
            {
                // No matching info means the cell is left as it was and no cost or discount text
                // is written.
                DSuperItemInfo info = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(command.GetRes.ConfigID);
                if (info == null)
                    return;
                if (mPropItem == null)
                {
                    // Loading completes through OnLoadedPropItem, which stores the view; until
                    // then mPropItem stays null. The same buy handler is passed, so clicking the
                    // item also buys.
                    API.CommonUI.DynamicLoadPropItem(itemObjParent, command.GetRes.ConfigID, command.GetRes.Count, OnBuyItemHandler, OnLoadedPropItem);
                }
                else
                {
                    mPropItem.SetData(command.GetRes.ConfigID, command.GetRes.Count);
                    GameConfigSerializer serializer = API.Serial.GetSerializer<GameConfigSerializer>();
                    if (serializer != null)
                    {
                        // The config value 1 turns on the default shop background; a missing or
                        // non-numeric value is parsed with 0 as the fallback, which leaves it off.
                        int shopItemUsingDefaultBG = API.Tools.IntParse(serializer.GetGameConfigById("ShopItemUsingDefaultBG"), 0);
                        mPropItem.SetShopBGState(shopItemUsingDefaultBG == 1);
                    }
                }
                API.UITools.SetRawImage(mCostType, command.CostRes.ItemPath, null, null, false);
               
                mCostNum.text = command.CostRes.Count.ToString();
                // Appends a percent sign to the discount value.
                mDisCount.text = API.StringHelper.StringBuilder(command.Discount,"%");
                // When State is set, the cost number is replaced by a UI string.
                if (command.State)
                {
                    mCostNum.text = API.Text.GetUIString("UIMarketPanel001");
                }
            }
        }

        /// <summary>
        /// Completes the first load from SetData, and applies the same background rule that the
        /// update branch applies to an existing view.
        /// </summary>
        private void OnLoadedPropItem(GameObject go)
        {
            if (go == null)
                return;
            GameConfigSerializer serializer = API.Serial.GetSerializer<GameConfigSerializer>();
            mPropItem = go.GetComponent<PropItemBase>();
            if(mPropItem != null && serializer != null)
            { 
                int shopItemUsingDefaultBG = API.Tools.IntParse(serializer.GetGameConfigById("ShopItemUsingDefaultBG"), 0);
                mPropItem.SetShopBGState(shopItemUsingDefaultBG == 1);
            }
        }

        public override void Destroy()
        {
          
            if (this.mCostType != null)
            {
                mCostType = null;
            }
            if (this.mCostNum != null)
            {
                mCostNum = null;
            }
            if (this.mDisCount != null)
            {
                mDisCount = null;
            }
            if (mBuyBtn != null)
             {
                mBuyBtn.onClick.RemoveListener(OnBuyItemHandler);
                mBuyBtn = null;
             }
            if(mPropItem != null)
            {
                // Destroys the loaded prop-item view along with the cell.
                mPropItem.Destroy();
                mPropItem = null;
            }
         
        }

    }
}
