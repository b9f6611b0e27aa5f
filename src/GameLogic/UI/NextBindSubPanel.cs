/*
 * Runs rebinding for a number that is already bound. The number is shown as a label filled from
 * the store given to Open, the user requests a code for it, and then submits the code through the
 * SDK to confirm. The change button shows a notice and bubbles NextBindSubPanelChangeBtnClick with
 * that same store, which the host panel turns into the change view. The code request keeps its own
 * static countdown and timer name and resumes in OnStart.
 */
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Lanuch.SystemText;
using Civilization.Core.Timer;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class NextBindSubPanel : ISubUI
    {
        /// <summary>
        /// Idle value is 60. While a countdown runs it holds the last count the timer reported, and
        /// it is shared by all instances.
        /// </summary>
        public static int mCount = 60;

        /// <summary>
        /// Event id that BindPhonePanel subscribes to through this constant.
        /// </summary>
        public const int NextBindSubPanelChangeBtnClick = 30001;

        private CText mPhoneNum;
        private CInputField mValidateNum;
        private CButton mChangeBtn;
        private CButton mGetValidateBtn;
        private CText mGetValidateBtnText;
        private CButton mValidateBtn;
        /// <summary>
        /// The store passed to the latest Open, forwarded unchanged with the change event.
        /// </summary>
        private VarStore temp;

        public NextBindSubPanel(GameObject obj) : base(obj)
        {

        }

        public override void OnStart()
        {
            base.OnStart();
            mPhoneNum = this.GetChild<CText>("PhoneNumBg/Text");
            mValidateNum = this.GetChild<CInputField>("CInputValidateNumField");

            mChangeBtn = this.GetChild<CButton>("CChangePhoneNumButton");
            if (mChangeBtn != null)
            {
                mChangeBtn.onClick.AddListener(ChangeBtnClick);
            }

            mGetValidateBtn = this.GetChild<CButton>("CGetValidateNumButton");
            if (mGetValidateBtn != null)
            {
                mGetValidateBtn.onClick.AddListener(GetValidateBtn);
            }
            mGetValidateBtnText = this.GetChild<CText>("CGetValidateNumButton/Text");

            mValidateBtn = this.GetChild<CButton>("CValidateButton");
            if (mValidateBtn != null)
            {
                mValidateBtn.onClick.AddListener(ValidateBtn);
            }

            // A count below 60 means a countdown was still running, so it restarts from that
            // value.
            if (NextBindSubPanel.mCount < 60)
            {
                FreshValidateBtnState();
            }
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
            temp = store;
            if (store != null)
            {
                // Index 0 holds the phone number; an empty value or a missing label leaves the
                // text as it was.
                string phonenum = store.GetString(0);
                if (!string.IsNullOrEmpty(phonenum) && mPhoneNum != null)
                {
                    mPhoneNum.text = phonenum;
                }
            }
        }

        /// <summary>
        /// The notice box gets no callbacks, so the switch to the change view happens at once
        /// rather than after the user confirms.
        /// </summary>
        private void ChangeBtnClick()
        {
            string _tip = API.Text.GetUIString("BindPhonePanel020");
            API.CommonUI.ShowMsgBox(_tip, MessageBoxType.OK, null, null, null, null);

            BubbleEvent Event = new BubbleEvent(NextBindSubPanelChangeBtnClick, temp);
            DispatchEvent(Event);
        }

        private void GetValidateBtn() 
        {
            // The check reads the displayed label, which only Open fills, so the prompt appears
            // when no number was passed in.
            if (string.IsNullOrEmpty(mPhoneNum.text))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel013"), SystemType.Text);
                return;
            }
            if (mGetValidateBtn != null)
            {
                // The button is disabled before the SDK call. Only code 1 starts the countdown
                // that enables it again; other results enable it at once.
                mGetValidateBtn.enabled = false;
            }
            /***二绑定工具SmsBinding***/
            int code = Civilization.Core.Helpers.Helper.Sdk.Aided.RepeatPhoneNumberBindingSendWith(mPhoneNum.text);
            if (code != 1 && mGetValidateBtn != null)
            {
                mGetValidateBtn.enabled = true;
            }
            // Code 1 starts the countdown and -1 has its own message. Other codes show a system
            // string looked up from "ErrorCode" combined with the code.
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
        }
        #region 点击获取验证码更换按钮
        /// <summary>
        /// Destroying the timer by name first keeps one "NextBindSubPanelGetValidate" timer alive.
        /// Nonzero counts are shown through BindPhonePanel011. At 0 the label becomes
        /// BindPhonePanel005, the button is enabled and mCount returns to 60.
        /// </summary>
        private void FreshValidateBtnState()
        {
            if (mGetValidateBtn != null)
            {
                if (mCount > 0)
                {
                    mGetValidateBtn.enabled = false;
                }
                else
                {
                    mGetValidateBtn.enabled = true;
                }
            }
            mGetValidateBtnText.text = API.Text.GetUIString("BindPhonePanel011", mCount);
            Civilization.Core.Helpers.Helper.Timer.DestroyTimer("NextBindSubPanelGetValidate");
            Civilization.Core.Helpers.Helper.Timer.CreateCountTimer("NextBindSubPanelGetValidate", mCount, (count, varstore)=>
            {
                mCount = count;
                if (count == 0)
                {
                    if (mGetValidateBtnText != null)
                    {
                        mGetValidateBtnText.text = API.Text.GetUIString("BindPhonePanel005");
                    }
                    if (mGetValidateBtn != null)
                    {
                        mGetValidateBtn.enabled = true;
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
        /// Needs a shown number and a typed code, and the SDK validate call confirms the pair. On
        /// code 1 it sends the phone-bind message with int 1, shows BindPhonePanel017 and closes
        /// the binding panel; any other code shows BindPhonePanel015.
        /// </summary>
        private void ValidateBtn()
        {
            if (string.IsNullOrEmpty(mPhoneNum.text))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel013"), SystemType.Text);
                return;
            }
            if (string.IsNullOrEmpty(mValidateNum.text))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel010"), SystemType.Text, false);
                return;
            }
            /***二绑定工具ValidateBinding***/
            int code = Civilization.Core.Helpers.Helper.Sdk.Aided.RepeatPhoneNumberBindingValideWith(mPhoneNum.text, mValidateNum.text);

            if (code == 1)
            {
                VarStore data = VarStore.CreateVarStore();
                data.AddInt(1);
                //发送协议
                Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PHONE_BIND, data);
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel017"), SystemType.Text, false);
                //关闭界面
                API.UIService.Close<Service.BindPhonePanelService>();
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel015"), SystemType.Text);
            }
        }
        #region 销毁方法
        /// <summary>
        /// Removes the listeners on all three buttons. The countdown timer is left running so
        /// mCount can carry over to the next instance.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            mPhoneNum = null;
            mValidateNum = null;

            if (mChangeBtn != null)
            {
                mChangeBtn.onClick.RemoveAllListeners();
                mChangeBtn = null;
            }
            if (mGetValidateBtn != null)
            {
                mGetValidateBtn.onClick.RemoveAllListeners();
                mGetValidateBtn = null;
            }
            if (mValidateBtn != null)
            {
                mValidateBtn.onClick.RemoveAllListeners();
                mValidateBtn = null;
            }
        }
        #endregion
    }
}
