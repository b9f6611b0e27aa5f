/*
 * Confirmation dialog for throwing a stone at a map coordinate. OnShow reads six values by
 * position from the VarStore: x, y, alliance order count, cooldown, maximum count and tower level.
 * It then sets the description, order-count and cooldown texts. While a cooldown runs, the OK
 * button is disabled and a named count timer ticks OnThrowToneTimerHandler, which re-enables the
 * button at the end if orders remain. OK sends the stored coordinates to the server and closes the
 * dialog through the UI service; cancel and close only close it.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ThrowToneTipsPanel : IPanel
    {
        public const int ShowedEventID = 2000;

        CButton mCloseBtn;
        CButton mCancelBtn;
        CButton mOkBtn;
        CText mOkText;             // 确定按钮文本
        CText mDescTxt;            // 描述
        CText mAlliTxt;            // 联盟次数
        CText mCDTxt;              // 投送时间

        int mnDatax;
        int mnDatay;
        int mnallOrderCount;  // 联盟投送次数
        int mthrowTonebuildLv;  // 投射塔等级


        /// <summary>
        /// A fixed timer name shared by OnShow, the tick handler and OnDestroy.
        /// </summary>
        string ThrowToneTimeHandler = "ThrowToneTimeHandler";

        public ThrowToneTipsPanel() : base("TrhowToneTipsPanel", true)
        {

        }

        public override void OnStart()
        {
            mCancelBtn = this.GetChild<CButton>("cancel");
            if (null != mCancelBtn)
            {
                // Cancel and Close share one handler, and each closes the panel the same way.
                mCancelBtn.onClick.AddListener(CancelBtnClick);
            }
            mCloseBtn = this.GetChild<CButton>("Close");
            if (null != mCloseBtn)
            {
                mCloseBtn.onClick.AddListener(CancelBtnClick);
            }
            mOkBtn = this.GetChild<CButton>("sure");
            mOkBtn.onClick.AddListener(OkBtnClick);
            mOkText = this.GetChild<CText>("sure/Lable");
            mDescTxt = this.GetChild<CText>("Desc");
            mAlliTxt = this.GetChild<CText>("AllianceOrder");
            mCDTxt = this.GetChild<CText>("CDTime");
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            if (null != varStore)
            {
                // These indexes 0 to 5 must match the order in which the sender filled the store.
                mnDatax = varStore.GetInt(0);
                mnDatay = varStore.GetInt(1);
                mnallOrderCount = varStore.GetInt(2);
                long lCDTime = varStore.GetInt64(3);
                int nCountMax = varStore.GetInt(4);
                mthrowTonebuildLv = varStore.GetInt(5);
                // With a built tower and a positive maximum, the description includes the maximum
                // and the order count is shown. Otherwise a different text is used at font size
                // 22, and the order count is hidden.
                if (mthrowTonebuildLv > 0 && nCountMax > 0)
                {
                    mDescTxt.text = API.Text.GetUIString("UIThrowTone01",nCountMax);
                    mAlliTxt.gameObject.SetActive(true);
                }
                else
                {
                    mDescTxt.text = API.Text.GetUIString("UIThrowTone03");
                    mDescTxt.fontSize = 22;
                    mAlliTxt.gameObject.SetActive(false);
                }
                mAlliTxt.text = API.Text.GetUIString("UI_AllianceOrderAmount01", mnallOrderCount.ToString());
                // Zero remaining alliance orders turns the count red.
                mAlliTxt.color = mnallOrderCount > 0 ? Color.white : Color.red;
                if(lCDTime > 0)
                {
                    // Calls the tick handler once directly, so the cooldown text appears at once
                    // instead of after the first tick.
                    OnThrowToneTimerHandler((int)lCDTime, null);  
                    mOkBtn.interactable = false;
                    // Any countdown still running from an earlier show is destroyed before the new
                    // one starts.
                    if (Helper.Timer.IsHaveTimer(ThrowToneTimeHandler))
                    {
                        Helper.Timer.DestroyTimer(ThrowToneTimeHandler);
                    }
                    Helper.Timer.CreateCountTimer(ThrowToneTimeHandler, lCDTime, OnThrowToneTimerHandler);
                }
                else
                {
                    mCDTxt.text = " ";
                    // With no cooldown, the button is usable only when at least one alliance order
                    // remains.
                    mOkBtn.interactable = mnallOrderCount > 0;
                }

            }
        }

        private void OnThrowToneTimerHandler(int iCount, VarStore varStore)
        {
            if (null == mCDTxt)
            {
                return;
            }
            // A count of 1 or less counts as finished: the text becomes a single space, and the
            // button is enabled only if orders remain.
            if (iCount <= 1)
            {
                mCDTxt.text = " ";
                mOkBtn.interactable = mnallOrderCount > 0;
            }
            else
            {
                // For example, 3725 seconds is 0 days, 1 hour, 2 minutes and 5 seconds, so the
                // hours branch picks TimeType6 with 1 and 2. Under one minute, only seconds are
                // shown.
                System.TimeSpan ts = new System.TimeSpan(0, 0, System.Convert.ToInt32(iCount));
                string strRe = string.Empty;
                if (ts.Days > 0)
                {
                    strRe = API.Text.GetUIString("TimeType4", ts.Days, ts.Hours);
                }
                else if (ts.Hours > 0)
                {
                    strRe = API.Text.GetUIString("TimeType6", ts.Hours, ts.Minutes);
                }
                else if (ts.Hours == 0 && ts.Minutes > 0)
                {
                    strRe = API.Text.GetUIString("TimeType2", ts.Minutes, ts.Seconds);
                }
                else if (ts.Hours == 0 && ts.Minutes==0 && ts.Seconds>0)
                {
                    strRe = API.Text.GetUIString("TimeType3", ts.Seconds);
                }
                // The chosen duration text is wrapped in the UIRedeployCD format.
                mCDTxt.text = API.Text.GetUIString("UIRedeployCD", strRe);
            }
        }

        private void CancelBtnClick()
        {
            API.UIService.Close<ThrowToneTipsPanelSvr>();
        }

        private void OkBtnClick()
        {
            VarStore store = VarStore.CreateVarStore();
            // Only the coordinates are sent, x first and then y.
            store.AddInt(mnDatax);
            store.AddInt(mnDatay);
            Helper.Net.SendCustom((int)CEvent.ClientPlayerRequestCSBuildThrowStone, store);
            API.UIService.Close<ThrowToneTipsPanelSvr>();
        }



        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // The timer is removed first so it cannot tick into the destroyed panel.
            if (Helper.Timer.IsHaveTimer(ThrowToneTimeHandler))
            {
                Helper.Timer.DestroyTimer(ThrowToneTimeHandler);
            }
            if (null != mCancelBtn)
            {
                mCancelBtn.onClick.RemoveAllListeners();
            }
            if (null != mCloseBtn)
            {
                mCloseBtn.onClick.RemoveAllListeners();
                mCloseBtn = null;
            }
            if (null != mOkBtn)
            {
                mOkBtn.onClick.RemoveListener(OkBtnClick);
            }

            base.OnDestroy();
        }
    }
}
