/*
 * Shows the remaining auto-assist time and its price, and starts the payment when the button is
 * pressed. OnStart caches the child widgets and binds a role property to OnAssistPropChange. Open
 * calls that same method, so the text is current each time the panel is shown. OnDestroy removes
 * the button listener and the binding. The price label and the click both look up the payment
 * entry named by AssistItem.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using UnityEngine.UI.Extends;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Launch;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class AutoAssistPanel : ISubUI
    {
        /// <summary>
        /// Payment config key shared by the price label and OnClick, so the price shown and the
        /// item charged come from the same entry.
        /// </summary>
        const string AssistItem = "AutoAssist";
        private CButton mBtnGet;
        private CText mDayTxt;
        private CText mPriceTxt;
        
        public AutoAssistPanel(GameObject go) : base(go) { }

        public override void OnStart()
        {
            base.OnStart();
            mBtnGet = GetChild<CButton>("BtnGet");
            if (mBtnGet != null)
            {
                mBtnGet.onClick.AddListener(OnClick);
            }
            mDayTxt = GetChild<CText>("Day");
            mPriceTxt = GetChild<CText>("BtnGet/Text");
            CRawImage mBg = GetChild<CRawImage>("TitleBg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.ChinaActivityTexPath,"WelfareTitle");
            }

            // Reruns the display whenever the property changes. It must stay paired with the
            // UnBindProp call in OnDestroy, using the same name and handler.
            API.Role.BindProp("AutoDefendEndDate", OnAssistPropChange);
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
            //设置托管剩余时间
            OnAssistPropChange();
            
        }


        void OnAssistPropChange()
        {
            //设置自动防御结束时间
            long end = API.Role.AutoAssistEndDate - API.GameTime.GetServerTimestamp;
            // end is the number of seconds left, split into whole days and leftover hours. For
            // example, 90000 s gives 25 h, which is day 1 and mod 1, so the day-and-hour text is
            // used. 172800 s gives day 2 and mod 0, so the days-only text is used. Anything under
            // an hour, such as 3599 s, also reaches the days-only text, with 0 days.
            if (end > 0)
            {
                long hour = end / 3600;
                long day = hour / 24;
                long mod = hour % 24;
                if (mod == 0)
                {
                    mDayTxt.text = API.Text.GetUIString("FortTimeRemaining", API.Text.GetUIString("TimeType5", day));
                }
                else
                {
                    mDayTxt.text = API.Text.GetUIString("FortTimeRemaining", API.Text.GetUIString("TimeType4", day, mod));
                }
                mDayTxt.gameObject.SetActive(true);
            }
            else
            {
                // An end date that has passed or is unset hides the line.
                mDayTxt.gameObject.SetActive(false);
            }
            //设置自动防御的价格
            PaymentConfigData paymentConfigData = Helper.shopHelper.GetPaymentConfigData(AssistItem);
            if (paymentConfigData != null)
            {
                // Steam builds show GetSteamShowPrice and other builds show ShowPrice. With no
                // config entry the label keeps its previous text.
                if (LaunchInfo.bSteam)
                {
                    mPriceTxt.text = paymentConfigData.GetSteamShowPrice();
                }
                else
                {
                    mPriceTxt.text = paymentConfigData.ShowPrice;
                }
            }
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            if (mBtnGet != null)
            {
                mBtnGet.onClick.RemoveListener(OnClick);
                mBtnGet = null;
            }

            API.Role.UnBindProp("AutoDefendEndDate", OnAssistPropChange);
            base.OnDestroy();
        }

        void OnClick()
        {
            PaymentConfigData paymentConfigData = Helper.shopHelper.GetPaymentConfigData(AssistItem);
            if (paymentConfigData != null)
            {
                GamePay.PayResult result = Helper.Sdk.Gamepay.Pay(paymentConfigData);
            }
        }
    }
}
