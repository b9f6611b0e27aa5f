/*
 * A scroll list cell that shows one limited-shop entry: its name, time window, description,
 * recommend badge, and an original and a discounted price. Init looks up the child widgets once,
 * sets their starting visibility and attaches the click handlers. SetData fills the widgets from a
 * LimitShopData object. A click on the buy button or the item icon does not act directly. It
 * bubbles an event carrying the cell's data object, and the listening parent tells the two apart
 * by event id. Destroy detaches both handlers before dropping the widget references.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 限制购买商店入口条目
    /// </summary>
    public class OperateActivityLoopScrollItem : ScrollCellBase
    {
        /// <summary>
        /// The two event ids are how a listener tells a buy click from an icon click; both carry
        /// the same payload.
        /// </summary>
        public const int OperateActivityLoopScrollItemBuyClick = 20001;
        public const int OperateActivityLoopScrollItemIconClick = 20002;

        private CText m_TxtTitle;
        private CText m_TxtLimitTime;
        private CText m_TxtDesc;
        private CText m_TxtIsTotlePay;

        private CRawImage m_RawCommond;
        private CRawImage m_RawLimitType;

        private CButton m_BuyBtn;
        private CImage m_Daimond;
        private CRawImage m_Money;

        private CText m_OriPrice;
        private CText m_NowPrice;
        private CText m_TxtMoney;

        private CImage m_CImage;
        private CButton m_Icon;

        public OperateActivityLoopScrollItem()
        {

        }

        public override void Init()
        {
            m_TxtTitle = this.GetChild<CText>("txtTitle");
            m_TxtLimitTime = this.GetChild<CText>("txtLimitTime");
            m_TxtDesc = this.GetChild<CText>("txtDesc");
            m_TxtIsTotlePay = this.GetChild<CText>("txtIsTotalpay");

            m_RawCommond = this.GetChild<CRawImage>("RawCommond");
            if (m_RawCommond != null)
            {
                // The recommend badge gets its texture once here; SetData only toggles whether it
                // is visible.
                API.UITools.SetRawImage(m_RawCommond, ResourceDefine.LanguageTexPath, "UI_Recharge_03", "default", false, null);
            }
            m_RawLimitType = this.GetChild<CRawImage>("RawLimitType");
            if(m_RawLimitType != null)
            {
                // The buy button starts with the diamond price shown and the money label hidden;
                // SetData never changes these, so every entry shows the diamond prices.
                m_RawLimitType.gameObject.SetActive(false);
            }

            m_BuyBtn = this.GetChild<CButton>("BtnBuy");
            if(m_BuyBtn != null)
            {
                m_BuyBtn.onClick.AddListener(BuyBtnClick);
            }
            m_Daimond = this.GetChild<CImage>("BtnBuy/imgDaimond");
            if (m_Daimond != null)
            {
                m_Daimond.gameObject.SetActive(true);
            }
            m_Money = this.GetChild<CRawImage>("BtnBuy/texMoney");
            if (m_Money != null)
            {
                m_Money.gameObject.SetActive(false);
            }
            m_OriPrice = this.GetChild<CText>("BtnBuy/imgDaimond/txtOriPrice");
            m_NowPrice = this.GetChild<CText>("BtnBuy/imgDaimond/txtNowPrice");
            m_TxtMoney = this.GetChild<CText>("BtnBuy/texMoney/txtMoney");

            m_CImage = this.GetChild<CImage>("Items/CImage");
            //物品详情
            m_Icon = this.GetChild<CButton>("Items/imgBg");
            if(m_Icon != null)
            {
                m_Icon.onClick.AddListener(HeadIconClick);
            }
        }

        public override void SetData(object value)
        {
            // The base call runs first so that GetData in the click handlers returns this value; a
            // value that is not LimitShopData updates only the base data, and the widgets keep
            // their earlier text.
            base.SetData(value);

            LimitShopData info = value as LimitShopData;
            if(info != null)
            {
                if (m_TxtTitle != null)
                {
                    m_TxtTitle.text = info.Name;
                }
                if (m_TxtLimitTime != null)
                {
                    m_TxtLimitTime.text = API.Text.GetUIString("UI_LimitShop_03", info.BeginTime, info.EndTime);
                }
                if (m_TxtDesc != null)
                {
                    m_TxtDesc.text = info.ItemDesc;
                }
                if (m_TxtIsTotlePay != null)
                {
                    // The total-pay label is hidden on every fill, whatever the data holds.
                    m_TxtIsTotlePay.gameObject.SetActive(false);
                }
                if (m_RawCommond != null)
                {
                    m_RawCommond.gameObject.SetActive(info.Recommend);
                }
                if (m_OriPrice != null)
                {
                    m_OriPrice.text = info.Price.ToString();
                }
                if (m_NowPrice != null)
                {
                    // DisCount is applied as a percentage, and the multiplication comes before the
                    // division: a Price of 300 with DisCount 80 gives 300 * 80 / 100 = 240.
                    m_NowPrice.text =(info.Price * info.DisCount / 100).ToString();
                }
            }
        }

        public override void Destroy()
        {
            m_TxtTitle = null;
            m_TxtLimitTime = null;
            m_TxtDesc = null;
            m_TxtIsTotlePay = null;

            m_RawCommond = null;
            m_RawLimitType = null;
            m_Daimond = null;
            m_Money = null;

            m_OriPrice = null;
            m_NowPrice = null;
            m_TxtMoney = null;

            m_CImage = null;

            if (m_BuyBtn != null)
            {
                // Listeners are removed before the references are cleared, so the buttons no
                // longer call back into this cell.
                m_BuyBtn.onClick.RemoveListener(BuyBtnClick);
                m_BuyBtn = null;
            }
            if (m_Icon != null)
            {
                m_Icon.onClick.RemoveListener(HeadIconClick);
                m_Icon = null;
            }

            base.Destroy();
        }

        /// <summary>
        /// 购买按钮
        /// </summary>
        private void BuyBtnClick()
        {
            VarStore mArgs = VarStore.CreateVarStore();
            // Slot 0 of the payload holds the cell's current data object, which a listener reads
            // back with GetObject(0).
            mArgs.AddObject(GetData());

            BubbleEvent mEvent = new BubbleEvent(
                OperateActivityLoopScrollItemBuyClick,//事件分类（按钮）
                mArgs);//所携带的参数
            DispatchEvent(mEvent);
        }

        /// <summary>
        /// 物品头像按钮
        /// </summary>
        private void HeadIconClick() {
            VarStore mArgs = VarStore.CreateVarStore();
            mArgs.AddObject(GetData());

            BubbleEvent mEvent = new BubbleEvent(
                OperateActivityLoopScrollItemIconClick,//事件分类（按钮）
                mArgs);//所携带的参数
            // The event bubbles up to listeners on the scroll rect, like the buy click, but with
            // the icon event id.
            DispatchEvent(mEvent);
        }
    }
}
