/*
 * Draws one payment option in a scroll cell from a PaymentConfigData. When its buy button is
 * pressed, it sends the cell's stored data upward as a ClickSubview UI event. Init must run before
 * SetData, because SetData fills only the fields that Init found.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Launch;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One payment option of the shop: its name, tips and price (the Steam price on Steam), and
    /// for cards already bought the days left. Tapping it asks to buy (event 10001 with the
    /// option).
    /// </summary>
    public class ShopItemCell : ScrollCellBase
    {
        private Button mBuyBtn;
        private CText mName;
        private CText mTips;
        private CText mPrice;
        private CText mLeftDay;
        private GameObject mRecommend;

        public override void Init()
        {
            mBuyBtn = GetChild<Button>("BuyBtn");
            mName = GetChild<CText>("Name");
            mTips = GetChild<CText>("Tips");
            mPrice = GetChild<CText>("BuyBtn/Price");
            mLeftDay = GetChild<CText>("LeftDay");
            mRecommend = GetChild("Recommend");
            if (mBuyBtn != null)
            {
                mBuyBtn.onClick.AddListener(OnClickBuy);
            }
        }

        public override void SetData(object value)
        {
            // The base stores the value first, so OnClickBuy sends it even when it isn't a
            // PaymentConfigData; in that case the texts below are left unchanged.
            base.SetData(value);
            PaymentConfigData data = value as PaymentConfigData;
            if (data == null)
            {
                return;
            }
            if (mName != null)
            {
                mName.text = API.Text.GetUIString(data.Name);
            }
            if (mTips != null)
            {
                // An empty or null Tips key shows nothing instead of being looked up.
                mTips.text = string.IsNullOrEmpty(data.Tips) ? string.Empty : API.Text.GetUIString(data.Tips);
            }
            if (mPrice != null)
            {
                mPrice.text = LaunchInfo.bSteam ? data.GetSteamShowPrice() : data.ShowPrice;
            }
            if (mLeftDay != null)
            {
                // The days-left label shows only for a bought card with days remaining, but its
                // text is written either way, e.g. "0" while hidden.
                mLeftDay.gameObject.SetActive(data.IsBuy && data.LeftDay > 0);
                mLeftDay.text = data.LeftDay.ToString();
            }
            if (mRecommend != null)
            {
                mRecommend.SetActive(data.Recommond);
            }
        }

        private void OnClickBuy()
        {
            // Nothing is sent until SetData has stored a value.
            object data = GetData();
            if (data == null)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(data);
            DispatchEvent(new UIEvent((int)EventDefine.ClickSubview, varStore));
        }

        public override void Destroy()
        {
            if (mBuyBtn != null)
            {
                mBuyBtn.onClick.RemoveListener(OnClickBuy);
            }
            base.Destroy();
        }
    }
}
