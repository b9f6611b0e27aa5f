/*
 * Runs first-time phone binding. The user types a number and requests a code through the SDK, then
 * submits the number and code to the same SDK call to bind. A successful request starts a named
 * countdown timer that keeps the request button disabled and shows the remaining count. The count
 * lives in a static field, so a rebuilt subpanel resumes it in OnStart. On a successful bind the
 * code records the number on the main panel service if that service is running, sends the
 * phone-bind message and closes the binding panel.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Define;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class FirstBindSubPanel : ISubUI
    {
        /// <summary>
        /// Static, so the typed number outlives this instance; OnStart restores it and every edit
        /// copies the field's text back into it.
        /// </summary>
        private static string mPhoneNum = string.Empty;

        private CInputField mphoneNum;
        private CInputField mvalidateNum;
        private CButton mGetValidate;
        private CText mGetValidateBtnText;
        private CButton mValidate;

        public FirstBindSubPanel(GameObject obj) : base(obj)
        {

        }

        public override void OnStart()
        {
            base.OnStart();
            mphoneNum = this.GetChild<CInputField>("CInputPhoneNumField");
            if (mphoneNum != null) mphoneNum.text = mPhoneNum;
            mphoneNum.onValueChanged.AddListener((string val) =>
            {
                mPhoneNum = mphoneNum.text;
            });
            mvalidateNum = this.GetChild<CInputField>("CInputValidateNumField");
            mGetValidate = this.GetChild<CButton>("CGetValidateNumButton");
            if (mGetValidate != null)
            {
                mGetValidate.onClick.AddListener(GetValidateBtnClick);
            }
            mGetValidateBtnText = this.GetChild<CText>("CGetValidateNumButton/Text");
            mValidate = this.GetChild<CButton>("CValidateButton");
            if (mValidate != null)
            {
                mValidate.onClick.AddListener(ValidateBtnClick);
            }
            // mCount goes back to 60 when a countdown ends, so a lower value means one was still
            // running. For example, with mCount at 42 the label and the timer restart from 42.
            if (FirstBindSubPanel.mCount < 60)
            {
                FreshValidateBtnState();
            }

        }
        public override void Open(VarStore store)
        {
            base.Open(store);
        }

        #region 获取验证码按钮点击事件
        private void GetValidateBtnClick()
        {
            // An empty number shows a prompt and skips the SDK call, leaving the button enabled.
            if (string.IsNullOrEmpty(mphoneNum.text))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel012"), SystemType.Text);
                return;
            }
            if (mGetValidate != null)
            {
                // The button is disabled before the SDK call so it cannot be clicked twice. Only
                // on code 1 does the countdown take over; on other results it is enabled again.
                mGetValidate.enabled = false;
            }
            /***首绑定工具GrabMobile***/
            int code = Civilization.Core.Helpers.Helper.Sdk.Aided.RepeatPhoneNumberFbiSendAndValidateBindingMobileWith(mphoneNum.text, string.Empty);
            // Code 1 starts the countdown and -1 has its own message. Any other code shows a
            // system string looked up from "ErrorCode" combined with the code.
            if (code == 1)
            {
                FreshValidateBtnState();
            }
            else if (code == -1)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel014"), SystemType.Text, false);
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString(API.StringHelper.StringBuilder("ErrorCode", code)), SystemType.Text);
            }
            if (code != 1 && mGetValidate != null) mGetValidate.enabled = true;
        }
        #endregion
        #region 验证按钮点击事件
        private void ValidateBtnClick()
        {
            // Both fields must be non-empty. The number and the code then go to the same SDK call
            // used for the request, this time with the code as the second argument.
            if (string.IsNullOrEmpty(mphoneNum.text))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel012"), SystemType.Text);
                return;
            }
            if (string.IsNullOrEmpty(mvalidateNum.text))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel010"), SystemType.Text, false);
                return;
            }
            /***首绑定工具ValidateBinding***/
            int code = Civilization.Core.Helpers.Helper.Sdk.Aided.RepeatPhoneNumberFbiSendAndValidateBindingMobileWith(mphoneNum.text, mvalidateNum.text);
            if (code == 1)
            {
                // The main panel service gets the new number only while it is running.
                if (API.UIService.StateRunning<Service.MainPanelService>())
                {
                    API.UIService.Get<Service.MainPanelService>().Mobile = mphoneNum.text;
                }
                // The bind message carries a single int, 1.
                VarStore data = VarStore.CreateVarStore();
                data.AddInt(1);
                //发送协议
                Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PHONE_BIND, data);
                
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel016"), SystemType.Text, false);
                //关闭界面
                API.UIService.Close<Service.BindPhonePanelService>();
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel015"), SystemType.Text);
            }
        }
        #endregion
        #region 销毁方法
        /// <summary>
        /// This method does not destroy the countdown timer, so mCount can keep changing after the
        /// subpanel is gone, which lets OnStart resume it.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            mphoneNum = null;
            mvalidateNum = null;
            if (mGetValidate != null)
            {
                mGetValidate.onClick.RemoveAllListeners();
                mGetValidate = null;
            }
            if (mValidate != null)
            {
                mValidate.onClick.RemoveAllListeners();
                mValidate = null;
            }
        }
        #endregion
        #region 点击获取验证码更换按钮
        /// <summary>
        /// Disables the button while mCount is above zero and shows the count. The old timer with
        /// the same name is destroyed first so callbacks never stack. Each tick stores its count;
        /// at 0 the label switches to BindPhonePanel005, the button is enabled and mCount resets to
        /// 60.
        /// </summary>
        private void FreshValidateBtnState()
        {
            if (mGetValidate != null)
            {
                if (mCount > 0)
                {
                    mGetValidate.enabled = false;
                }
                else
                {
                    mGetValidate.enabled = true;
                }
            }
            mGetValidateBtnText.text = API.Text.GetUIString("BindPhonePanel011", mCount);
            Civilization.Core.Helpers.Helper.Timer.DestroyTimer("FreshValidateBtnState");
            Civilization.Core.Helpers.Helper.Timer.CreateCountTimer("FreshValidateBtnState", mCount, (count, varstore) =>
            {
                mCount = count;
                if (count == 0)
                {
                    if (mGetValidateBtnText != null)
                    {
                        mGetValidateBtnText.text = API.Text.GetUIString("BindPhonePanel005");
                    }
                    if (mGetValidate != null)
                    {
                        mGetValidate.enabled = true;
                    }
                    mCount = 60;
                }
                else
                {
                    if (mGetValidateBtnText != null)
                    {
                        mGetValidateBtnText.text = API.Text.GetUIString("BindPhonePanel011", count);
                    }
                }
            });
        }
        #endregion
        /// <summary>
        /// Shared by all instances and separate from NextBindSubPanel.mCount, and each uses its own
        /// timer name, so the two cooldowns are independent.
        /// </summary>
        public static int mCount = 60;
    }
}
