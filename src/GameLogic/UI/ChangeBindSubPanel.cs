/*
 * Runs a two-step flow for moving an account's bound mobile number. Step one confirms the old
 * number with a code, and step two sends a code to a new number and submits the change. OnStart
 * looks up the controls under Step1 and Step2 and wires the four buttons, and Open switches to
 * step one and shows the old number taken from the store. Each code request goes through the SDK
 * helper; a reply with msgcode 1 starts a named count timer that keeps the matching get-code
 * button disabled and rewrites its label with the remaining count. The two counters are static, so
 * a countdown outlives this instance and is picked up by the next OnStart.
 */
using System;
using Civilization.Core.Event;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI{
    /// <summary>
    /// Account sub.
    /// </summary>
	public class ChangeBindSubPanel : ISubUI{
        /// <summary>
        /// count .
        /// </summary>
        private static int mCount = 60;
        /// <summary>
        /// count2.
        /// </summary>
        private static int mCount2 = 60;

        
        
        
        #region  Fields
        /// <summary>
        /// The m old phone number.
        /// </summary>
        private CText mOnePhoneNum;

        /// <summary>
        /// The m validate number.
        /// </summary>
        private CInputField mOneValidateNum;

        /// <summary>
        /// The m validate button.
        /// </summary>
        private CButton mOneValidateBtn;

        /// <summary>
        /// The m get validate button.
        /// </summary>
        private CButton mOneGetValidateBtn;
        /// <summary>
        /// 获取验证码的文字描述.
        /// </summary>
        private CText mGetValidateBtnText;

        /// <summary>
        /// The m new phone number.
        /// </summary>
        private CInputField mTwoPhoneNum;

        /// <summary>
        /// The m validate number2.
        /// </summary>
        private CInputField mTwoValidateNum;

        /// <summary>
        /// The m get validate button2.
        /// </summary>
        private CButton mTwoGetValidateBtn;

        /// <summary>
        /// 获取验证码的文字描述2.
        /// </summary>
        private CText mTwoGetValidateBtnText;

        /// <summary>
        /// The m validate button2.
        /// </summary>
        private CButton mTwoValidateBtn;
        #endregion

        /// <summary>
        /// The step view1.
        /// </summary>
        private GameObject mStepObj1;
        /// <summary>
        /// The step view2.
        /// </summary>
        private GameObject mStepObj2;

		/// <summary>
		/// Changes bind sub panel state.
		/// </summary>
		private enum ChangeBindSubPanelState{
			/// <summary>
			/// None is the default value of mState, so the first SetPanelState(Step1) call from
			/// Open is not skipped by the equality check.
			/// </summary>
			None = 0,
			Step1,
			Step2

		}
		/// <summary>
		/// The m state.
		/// </summary>
		private ChangeBindSubPanelState mState;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Civilization.GameLogic.UI.ChangeBindSubPanel"/> class.
		/// </summary>
		/// <param name="obj">Object.</param>
		public ChangeBindSubPanel (GameObject obj): base(obj){
		}


        /// <summary>
        /// When start
        /// </summary>
        public override void OnStart (){
			base.OnStart ();

            // Paths are relative to this sub UI's root object; each button gets its listener only
            // if it was found.
            mOnePhoneNum = GetChild<CText>("Step1/PhoneNumBg/Text");
            mOneValidateNum = GetChild<CInputField>("Step1/CInputValidateNumField");
            mOneValidateBtn = GetChild<CButton>("Step1/CValidateButton");
            if (mOneValidateBtn != null) mOneValidateBtn.onClick.AddListener(OneValidateBtnClick);
            mOneGetValidateBtn = GetChild<CButton>("Step1/CGetValidateNumButton");
            if (mOneGetValidateBtn != null) mOneGetValidateBtn.onClick.AddListener(OneGetValidateBtnClick);
            mGetValidateBtnText = GetChild<CText>("Step1/CGetValidateNumButton/Text");

            mTwoPhoneNum = GetChild<CInputField>("Step2/CInputPhoneNumField");
            mTwoValidateNum = GetChild<CInputField>("Step2/CInputValidateNumField");
            mTwoGetValidateBtn = GetChild<CButton>("Step2/CGetValidateNumButton");
            if (mTwoGetValidateBtn != null) mTwoGetValidateBtn.onClick.AddListener(TwoGetValidateBtnClick);
            mTwoGetValidateBtnText = GetChild<CText>("Step2/CGetValidateNumButton/Text");
            mTwoValidateBtn = GetChild<CButton>("Step2/CValidateButton");
            if (mTwoValidateBtn != null) mTwoValidateBtn.onClick.AddListener(TwoValidateBtnClick);

            // The two step roots are what SetPanelState toggles; either may be null, and then that
            // side is simply not shown or hidden.
            mStepObj1 = GetChild("Step1");
            mStepObj2 = GetChild("Step2");

            // These checks must come after the lookups above, because the refresh methods write to
            // the label fields. Since mCount and mCount2 are static, a countdown from an earlier
            // instance can still be below 60 here. For example, with mCount at 42 this call
            // disables the step one button, shows the label for 42 and restarts the timer from 42.
            if (mCount < 60){
                FreshOneValidateBtnState();
            }
            if (mCount2 < 60) {
                FreshOneValidateBtnState2();
            }
		}
		/// <summary>
		/// When open
		/// </summary>
		/// <param name="store">Store.</param>
		public override void Open (VarStore store){
			base.Open (store);
            // Open always starts at step one, so any step two input is hidden until the old number
            // is confirmed again.
            SetPanelState(ChangeBindSubPanelState.Step1);
            // Slot 0 of the store holds the old phone number. If it is missing or empty, the label
            // keeps its current text, and the step one buttons then refuse with BindPhonePanel013
            // when that text is empty.
            if (store != null && !string.IsNullOrEmpty(store.GetString(0)) && mOnePhoneNum != null){
                mOnePhoneNum.text = store.GetString(0);
            }
		}
		#region  button
        /// <summary>
        /// 验证旧手机点击.
        /// </summary>
        private void OneValidateBtnClick(){
            // The old number is read from the label, not from an input field, so it is whatever
            // Open placed there.
            if (mOnePhoneNum == null || string.IsNullOrEmpty(mOnePhoneNum.text)) {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel013"), SystemType.Text, false);
                return;
            }
            if (string.IsNullOrEmpty(mOneValidateNum.text)){
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel010"), SystemType.Text, false);
                return;
            }
            // Sends the old number and the typed code. The callback compares msgcode with 1:
            // success moves to step two, and any other code shows the server's message. A null
            // reply does nothing, so the panel stays on step one with no message.
            Helper.Sdk.Aided.BindMobileChangeCheckCodeWithCallBack(mOnePhoneNum.text, mOneValidateNum.text, delegate(JsonData info){
                if (info != null){
                    string msg = (string)info["message"];
                    int msgCode = (int)info["msgcode"];
                    if (msgCode == 1){
                        SetPanelState(ChangeBindSubPanelState.Step2);
                    }else{
                        API.CommonUI.ShowSystemText(msg, SystemType.Text, false);
                    }
                }
            });

        }
        /// <summary>
        /// 获取验证码1点击
        /// </summary>
        private void OneGetValidateBtnClick(){
            if (mOnePhoneNum == null || string.IsNullOrEmpty(mOnePhoneNum.text)){
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel013"), SystemType.Text, false);
                return;
            }
            if (mOneGetValidateBtn != null){
                // The button is disabled before the request so it cannot be tapped twice while
                // waiting; it is turned back on when the reply arrives, and a successful send
                // disables it again through FreshOneValidateBtnState.
                mOneGetValidateBtn.enabled = false;
            }
            // Asks the SDK to send a code to the old number; only a msgcode of 1 starts the step
            // one countdown.
            Helper.Sdk.Aided.BindMobileChangeSendOldWithCallBack(mOnePhoneNum.text, delegate(JsonData info){
                if (mOneGetValidateBtn != null) mOneGetValidateBtn.enabled = true;
                if (info != null){
                    string msg = (string)info["message"];
                    int msgCode = (int)info["msgcode"];
                    if (msgCode == 1){
                        FreshOneValidateBtnState();
                    }else{
                        API.CommonUI.ShowSystemText(msg, SystemType.Text, false);
                    }
                }
            });
        }

        /// <summary>
        /// 提交验证按钮点击.
        /// </summary>
        private void TwoValidateBtnClick(){
            // On step two the new number comes from an input field, so an empty field stops here
            // with BindPhonePanel012.
            if (string.IsNullOrEmpty(mTwoPhoneNum.text)){
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel012"), SystemType.Text, false);
                return;
            }
            if (string.IsNullOrEmpty(mTwoValidateNum.text)){
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel010"), SystemType.Text, false);
                return;
            }
            // The account id is sent as a string together with the new number and its code.
            Helper.Sdk.Aided.BindMobileChangeWithCallBack(API.Role.AccountID.ToString(), mTwoPhoneNum.text, mTwoValidateNum.text, delegate(JsonData info){
                if (info != null){
                    string msg = (string)info["message"];
                    int msgCode = (int)info["msgcode"];
                    if (msgCode == 1){
                        // The main panel's Mobile is updated only while that service is running;
                        // otherwise there is no live copy to refresh.
                        if (API.UIService.StateRunning<MainPanelService>()) {
                            API.UIService.Get<MainPanelService>().Mobile = mTwoPhoneNum.text;
                        }
                        // Closing the bind phone panel ends the flow, and the success text
                        // BindPhonePanel018 is shown after it closes.
                        API.UIService.Close<BindPhonePanelService>();
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel018"), SystemType.Text, false);
                    }else{
                        API.CommonUI.ShowSystemText(msg, SystemType.Text, false);
                    }
                    
                }
            });
        }

        /// <summary>
        /// 获取验证码2点击.
        /// </summary>
        private void TwoGetValidateBtnClick(){
            if (string.IsNullOrEmpty(mTwoPhoneNum.text)){
                API.CommonUI.ShowSystemText(API.Text.GetUIString("BindPhonePanel012"), SystemType.Text, false);
                return;
            }
            if(mTwoGetValidateBtn != null){
                // Same rule as step 1: the button is turned back on when the reply arrives, and a
                // successful send disables it again by starting the countdown.
                mTwoGetValidateBtn.enabled = false;
            }
            // Sends a code to the typed new number; msgcode 1 starts the second countdown, and any
            // other code shows the server's message.
            Helper.Sdk.Aided.BindMobileChangeSendNewWithCallBack(mTwoPhoneNum.text, delegate(JsonData info){
                if (mTwoGetValidateBtn != null) mTwoGetValidateBtn.enabled = true;
                if (info != null){
                    string msg = (string)info["message"];
                    int msgCode = (int)info["msgcode"];
                    if (msgCode == 1){
                        FreshOneValidateBtnState2();
                    }else{
                        API.CommonUI.ShowSystemText(msg, SystemType.Text, false);
                    }
                }
            });
        }
        #endregion
        #region  lifecircle
        /// <summary>
        /// When destroy.
        /// </summary>
        public override void OnDestroy (){
			// Drops every control reference and removes all listeners from the four buttons.
			base.OnDestroy ();
            mOnePhoneNum = null;
            mOneValidateNum = null;
            if (mOneValidateBtn != null){
                mOneValidateBtn.onClick.RemoveAllListeners();
                mOneValidateBtn = null;
            }
            if (mOneGetValidateBtn != null){
                mOneGetValidateBtn.onClick.RemoveAllListeners();
                mOneGetValidateBtn = null;
            }

            mTwoPhoneNum = null;
            mTwoValidateNum = null;
            if (mTwoGetValidateBtn != null){
                mTwoGetValidateBtn.onClick.RemoveAllListeners();
                mTwoGetValidateBtn = null;
            }
            if (mTwoValidateBtn != null){
                mTwoValidateBtn.onClick.RemoveAllListeners();
                mTwoValidateBtn = null;
            }
        }
        #endregion
        /// <summary>
        /// 设置界面的状态.
        /// </summary>
        /// <param name="state">State.</param>
        private void SetPanelState(ChangeBindSubPanelState state){
            // A call with the current state returns at once, so the step objects are only toggled
            // on a real change.
            if (mState == state) return;
            mState = state;
            switch (mState){
                case ChangeBindSubPanelState.None:
                    break;
                // Step one shows Step1 and hides Step2, and step two does the reverse, so when
                // both objects exist exactly one of them is visible.
                case ChangeBindSubPanelState.Step1:
                    {
                        if (mStepObj1 != null){
                            mStepObj1.gameObject.SetActive(true);
                        }
                        if (mStepObj2 != null){
                            mStepObj2.gameObject.SetActive(false);
                        }
                        break;
                    }
                case ChangeBindSubPanelState.Step2:
                    {
                        if (mStepObj1 != null){
                            mStepObj1.gameObject.SetActive(false);
                        }
                        if (mStepObj2 != null){
                            mStepObj2.gameObject.SetActive(true);
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// 刷新验证按钮状态.
        /// </summary>
        private void FreshOneValidateBtnState(){
            if (mOneGetValidateBtn != null){
                // The button is enabled only when mCount is 0 or below; after a fresh send mCount
                // is 60, so the button turns off.
                if (mCount > 0){
                    mOneGetValidateBtn.enabled = false;
                }else{
                    mOneGetValidateBtn.enabled = true;
                }
            }
            // The label shows BindPhonePanel011 formatted with the current count before the first
            // tick arrives.
            mGetValidateBtnText.text = API.Text.GetUIString("BindPhonePanel011", mCount);
            
            // Destroying the named timer first leaves at most one timer with this name, so a
            // resend or a resume does not leave a second callback writing mCount.
            Helper.Timer.DestroyTimer("FreshOneValidateBtnState");
            // Each tick stores count in the static mCount, which lets a reopened panel resume.
            // When count reaches 0, the label switches to BindPhonePanel005 and the button is
            // re-enabled.
            Helper.Timer.CreateCountTimer("FreshOneValidateBtnState", mCount, delegate(int count, VarStore varstore){
                mCount = count;
                if (count == 0){
                    if (mGetValidateBtnText != null){
                        mGetValidateBtnText.text = API.Text.GetUIString("BindPhonePanel005");                        
                    }
                    if (mOneGetValidateBtn != null){
                        mOneGetValidateBtn.enabled = true;
                    }
                    // Resetting to 60 marks the countdown as idle, so the next OnStart check
                    // (mCount < 60) does not restart it.
                    mCount = 60;
                }else{
                    if (mGetValidateBtnText != null){
                        mGetValidateBtnText.text = API.Text.GetUIString("BindPhonePanel011", count);
                    }
                }
            });
        }
        /// <summary>
        /// 刷新验证按钮状态2.
        /// </summary>
        private void FreshOneValidateBtnState2(){
            // Same logic as FreshOneValidateBtnState, but for the step two button and label, using
            // mCount2 and the timer named FreshOneValidateBtnState2.
            if (mTwoGetValidateBtn != null){
                if (mCount2 > 0){
                    mTwoGetValidateBtn.enabled = false;
                }else{
                    mTwoGetValidateBtn.enabled = true;
                }
            }
            mTwoGetValidateBtnText.text = API.Text.GetUIString("BindPhonePanel011", mCount2);
            
            Helper.Timer.DestroyTimer("FreshOneValidateBtnState2");
            // The step two countdown mirrors step one: each tick is stored in mCount2, and at 0
            // the label shows BindPhonePanel005, the button is re-enabled and mCount2 goes back to
            // 60.
            Helper.Timer.CreateCountTimer("FreshOneValidateBtnState2", mCount2, delegate(int count, VarStore varstore){
                mCount2 = count;
                if (count == 0){
                    if (mTwoGetValidateBtnText != null){
                        mTwoGetValidateBtnText.text = API.Text.GetUIString("BindPhonePanel005");                        
                    }
                    if (mTwoGetValidateBtn != null){
                        mTwoGetValidateBtn.enabled = true;
                    }
                    mCount2 = 60;
                }else{
                    if (mTwoGetValidateBtnText != null){
                        mTwoGetValidateBtnText.text = API.Text.GetUIString("BindPhonePanel011", count);
                    }
                }
            });
        }
    }
}
