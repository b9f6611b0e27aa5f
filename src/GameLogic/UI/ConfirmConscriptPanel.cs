/*
 * A confirmation dialog for a group conscription. OnShow first draws it with unknown values, shown
 * as "?", with confirm disabled. It then dispatches AFTER_SHOW_PANEL so a listener can fetch the
 * real numbers and call UpdateUI. Confirming queues a refresh of the fort-preparation service,
 * then dispatches ConfirmConscriptEvent and CLOSE in that order. Cancel and the close button both
 * just dispatch CLOSE.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.UI
{
    public class ConfirmConscriptPanel : IPanel
    {
        public const int ConfirmConscriptEvent = 1001;

        public const int AFTER_SHOW_PANEL = 1002;

        private CText mContentText;
        private CText mAllianceOrderTxt;
        private CButton mConfirmBtn;
        private CButton mCloseBtn;
        private CButton mCancelBtn;

        public ConfirmConscriptPanel()
            : base("ConfirmConscriptPanel", true)
        {

        }

        public override void OnStart()
        {
            mAllianceOrderTxt = this.GetChild<CText>("AllianceOrderTxt");
            mContentText = this.GetChild<CText>("Content");
            mConfirmBtn = this.GetChild<CButton>("sure");
            mConfirmBtn.onClick.AddListener(this.OnConfirmConscript);

            mCancelBtn = this.GetChild<CButton>("cancel");
            mCancelBtn.onClick.AddListener(this.OnClickClose);

            mCloseBtn = this.GetChild<CButton>("Close");
            mCloseBtn.onClick.AddListener(this.OnClickClose);

        }
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            // Called with the defaults -1/-1, so the dialog never shows stale numbers from an
            // earlier opening.
            UpdateUI();

            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL));
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        /// <param name="nNeedRecruitCount">需要征集的数量，-1代表无效</param>
        /// <param name="nGuildOrderAmount">联盟集结数量，-1代表无效</param>
        public void UpdateUI(int nNeedRecruitCount = -1, int nGuildOrderAmount = -1)
        {
            // A negative count shows "?" in place of the number.
            mContentText.text = API.Text.GetUIString("UI_GroupConscript01",
            nNeedRecruitCount >= 0 ? nNeedRecruitCount.ToString() : "?");

            // A value of 0 or a negative value picks the red style and a positive value picks
            // green. For example, 5 renders green "5" and 0 renders red "0".
            string nGuildOrderAmountTxt = API.Text.GetUIString(
            nGuildOrderAmount > 0 ? "StaticsFontColorGreen" : "StaticsFontColorRed",
            nGuildOrderAmount);
            // The -1 sentinel overrides the red number with a red "?". Other negative values still
            // show as numbers.
            if (nGuildOrderAmount == -1)
            {
                nGuildOrderAmountTxt = API.Text.GetUIString("StaticsFontColorRed", "?");
            }
            mAllianceOrderTxt.text = API.Text.GetUIString("UI_AllianceOrderAmount01", nGuildOrderAmountTxt);

            // Both values must be positive. For example, (3, 0) disables confirm and (3, 2)
            // enables it, so the defaults always leave it disabled.
            mConfirmBtn.interactable = nNeedRecruitCount > 0 && nGuildOrderAmount > 0;
        }

        private void OnConfirmConscript()
        {
            // 刷新炮车筹备界面
            API.NextFrame.Add(15, delegate (VarStore args)
            {
                if (API.UIService.StateRunning<ChooseFortPanelService>())
                {
                    API.UIService.Get<ChooseFortPanelService>().QueryAllFortInfo();
                }
            });

            // The confirm event goes out before CLOSE, so listeners act on it while the panel is
            // still open.
            DispatchEvent(new UIEvent(ConfirmConscriptEvent));
            DispatchEvent(new UIEvent(EUIEventType.CLOSE));
        }

        private void OnClickClose()
        {
            DispatchEvent(new UIEvent(EUIEventType.CLOSE));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mConfirmBtn != null)
            {
                mConfirmBtn.onClick.RemoveListener(this.OnConfirmConscript);
                mConfirmBtn = null;
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }

            if (mCancelBtn != null)
            {
                mCancelBtn.onClick.RemoveListener(OnClickClose);
                mCancelBtn = null;
            }
            base.OnDestroy();
        }
    }
}
