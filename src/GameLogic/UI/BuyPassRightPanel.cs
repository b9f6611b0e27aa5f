/*
 * Runs a dialog with content and remark texts, Yes and No buttons, and two close buttons.
 * ShowReplace and ShowBuyPass show a prompt with both choices and stop any running countdown.
 * ShowBuyInfo hides the choices and starts a named count timer whose ticks rewrite the content
 * with the time left. Yes dispatches BUYPASSRIGHT, and the other three buttons dispatch the close
 * event. OnStart has to run before the Show methods so the widget fields are set, and OnDestroy
 * stops the timer and removes the listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.Event;
using Civilization.Core.Timer;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class BuyPassRightPanel : IPanel
    {
        private Button mCloseBtn;
        private Button mYes;
        private Button mNo;
        private Button mClose;
        private CText mcontent;
        private CText mRemark;

        /// <summary>
        /// Timer name shared by all the Show methods, so each one can find and stop the countdown
        /// started by ShowBuyInfo.
        /// </summary>
        private const string BUYPASSRIGHTTIME = "BuyPassRightTime";
        /// <summary>
        /// UI event id dispatched by Yes, letting listeners tell a purchase apart from a close.
        /// </summary>
        public const int BUYPASSRIGHT = 1001;
        public BuyPassRightPanel() : base("BuyPassRightPanel", true) { }

        public override void OnStart()
        {
            // These child paths must exist in the panel prefab; each result is used at once
            // without a null check.
            mCloseBtn = this.GetChild<Button>("hideNode/Bg/CloseBtn");
            mCloseBtn.onClick.AddListener(OnClickCloseBtnHandler);

            mYes = this.GetChild<Button>("hideNode/Bg/Yes");
            mYes.onClick.AddListener(OnClickYesHandler);

            mNo = this.GetChild<Button>("hideNode/Bg/No");
            mNo.onClick.AddListener(OnClickNoHandler);

            mClose = this.GetChild<Button>("hideNode/Bg/Close");
            mClose.onClick.AddListener(OnClickCloseHandler);

            mcontent = this.GetChild<CText>("hideNode/Bg/content");
            mRemark = this.GetChild<CText>("hideNode/Bg/remark");
        }

        /// <summary>
        /// Shows texts 04 and 05 with both choices and hides the Close button.
        /// </summary>
        public void ShowReplace()
        {
            if (mcontent != null)
            {
                mcontent.text = API.Text.GetUIString("UIBuyPassRight04");
            }

            if (mRemark != null)
            {
                mRemark.text = API.Text.GetUIString("UIBuyPassRight05");
            }

            // Stops the countdown first so a timer tick cannot overwrite the new content text.
            ShowChoices();

            if (mClose != null)
            {
                mClose.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Formats gold and name into text 02 in that order; the remark gets only the name.
        /// </summary>
        public void ShowBuyPass(string name, long gold)
        {
            if (mcontent != null)
            {
                mcontent.text = API.Text.GetUIString("UIBuyPassRight02", gold, name);
            }

            if (mRemark != null)
            {
                mRemark.text = API.Text.GetUIString("UIBuyPassRight03", name);
            }

            ShowChoices();

            if (mClose != null)
            {
                mClose.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A prompt stops the countdown of ShowBuyInfo and shows both choice buttons again.
        /// </summary>
        private void ShowChoices()
        {
            if (Helper.Timer.IsHaveTimer(BUYPASSRIGHTTIME))
            {
                Helper.Timer.DestroyTimer(BUYPASSRIGHTTIME);
            }

            if (mYes != null)
            {
                mYes.gameObject.SetActive(true);
            }

            if (mNo != null)
            {
                mNo.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The timer is created only when the content text exists, because each tick writes into
        /// it; the name travels in the VarStore passed to every tick. Any earlier timer under the
        /// name is destroyed first, so only one countdown runs.
        /// </summary>
        public void ShowBuyInfo(string name, long time)
        {
            if (mcontent != null)
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddString(name);
                if (Helper.Timer.IsHaveTimer(BUYPASSRIGHTTIME))
                {
                    Helper.Timer.DestroyTimer(BUYPASSRIGHTTIME);
                }
                Helper.Timer.CreateCountTimer(BUYPASSRIGHTTIME, time, OnBuyPassRightTimer, var, false);
            }

            if (mRemark != null)
            {
                mRemark.text = API.Text.GetUIString("UIBuyPassRight07", name);
            }

            // Used without null checks, so ShowBuyInfo needs OnStart to have run.
            mYes.gameObject.SetActive(false);
            mNo.gameObject.SetActive(false);
        }

        /// <summary>
        /// The count is treated as seconds from midnight of a default DateTime: 3725 shows
        /// 01:02:05. Only hours, minutes and seconds are shown, so 90000 displays as 01:00:00.
        /// </summary>
        private void OnBuyPassRightTimer(int iCount, VarStore varStore)
        {
            if (mcontent != null && varStore != null)
            {
                string name = varStore.GetString(0);
                System.DateTime datetime = new System.DateTime().AddSeconds(iCount);

                string str = API.StringHelper.StringBuilder(datetime.Hour.ToString("00"), ":", datetime.Minute.ToString("00"), ":", datetime.Second.ToString("00"));
                mcontent.text = API.Text.GetUIString("UIBuyPassRight06", name, str);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// The timer is stopped first so no tick writes into the text after the panel is gone;
        /// listeners are then removed and the fields set to null.
        /// </summary>
        public override void OnDestroy()
        {
            if (Helper.Timer.IsHaveTimer(BUYPASSRIGHTTIME))
            {
                Helper.Timer.DestroyTimer(BUYPASSRIGHTTIME);
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseBtnHandler);
                mCloseBtn = null;
            }

            if (mYes != null)
            {
                mYes.onClick.RemoveListener(OnClickYesHandler);
                mYes = null;
            }

            if (mNo != null)
            {
                mNo.onClick.RemoveListener(OnClickNoHandler);
                mNo = null;
            }

            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// CloseBtn, No and Close all dispatch the same close event.
        /// </summary>
        private void OnClickCloseBtnHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        /// <summary>
        /// Only Yes dispatches BUYPASSRIGHT.
        /// </summary>
        private void OnClickYesHandler()
        {
            DispatchEvent(new UIEvent(BUYPASSRIGHT));
        }

        private void OnClickNoHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        private void OnClickCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }
    }
}
