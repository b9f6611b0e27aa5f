/*
 * Dialog for donating "AllianceOrder" items. A slider picks a fraction of the items held, the text
 * shows the resulting whole number, and confirming sends a use-item request for that amount. After
 * confirming, the panel closes itself, and a timer asks for fresh guild info one second later if
 * the alliance panel is still running. The amount sent is parsed back from the text, not read from
 * the slider, so the text is what counts.
 */
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Define;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class AllianceDonateBoxPanel : IPanel
    {
        CButton mConfirmBtn;
        CButton mCancelBtn;
        CText mNumText;
        Slider mSlider;
        CRawImage mRawImage;
        CButton mCloseBtn;

        public AllianceDonateBoxPanel()
            :base("AllianceDonateBoxPanel", true)
        {

        }

        public override void OnStart()
        {
            base.OnStart();

            mConfirmBtn = GetChild<CButton>("sure");
            if (mConfirmBtn != null)
            {
                mConfirmBtn.onClick.AddListener(ConfirmBtnClick);
            }

            mCancelBtn = GetChild<CButton>("cancel");
            if (mCancelBtn != null)
            {
                mCancelBtn.onClick.AddListener(CancelBtnClick);
            }

            mSlider = GetChild<Slider>("NumSlider");
            if (mSlider != null)
            {
                mSlider.onValueChanged.AddListener(OnSliderHanlder);
            }

            mNumText = GetChild<CText>("CNumText");
            mRawImage = GetChild<CRawImage>("RawImage");
            if (mRawImage != null)
            {
                API.UITools.SetRawImage(mRawImage, GameLogic.Define.ResourceDefine.ItemIcon, "AllianceOrder");
            }

            mCloseBtn = GetChild<CButton>("Close");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(CancelBtnClick);
            }
            // Fills the text as if the slider were at 1 (all items held), whatever value the
            // slider itself starts with.
            OnSliderHanlder(Mathf.Floor(1f));
        }

        /// <summary>
        /// volume is the slider value; the product is truncated toward zero, for example 7 items at
        /// 0.5 gives 3.5, shown as "3".
        /// </summary>
        private void OnSliderHanlder(float volume)
        {
            MaterialInfoService theService = API.DataService.Get<MaterialInfoService>();
            if (theService != null && mNumText != null)
            {
                int elementCount = theService.GetMaterialCardCount("AllianceOrder");
                mNumText.text = ((int)(elementCount * volume)).ToString();
            }
        }

        private void ConfirmBtnClick()
        {
            if (mNumText != null)
            {
                int theNum = API.StringHelper.IntParse(mNumText.text);
                int elementCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount("AllianceOrder");
                // The count is fetched again here, so a holding that dropped after the slider
                // moved is caught. No items, or fewer than the text asks for, shows a message and
                // closes without sending.
                if (elementCount == 0 || elementCount < theNum)
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetSysString("war_insufficient_amount"),
                        MessageBoxType.OK, null, null, null, null);
                    API.UIService.Close<AllianceDonateBoxPanelService>();
                    return;
                }

                MaterialInfoService infoService = API.DataService.Get<MaterialInfoService>();
                if (infoService != null)
                {
                    infoService.SendUseItem("AllianceOrder", theNum);
                }

                //延迟
                Helper.Timer.CreateNormalTimer(
                    "DelayRequestGuildTimer",
                    1f,
                    this.DelayRequestGuildTimer);
                API.UIService.Close<AllianceDonateBoxPanelService>();
            }
        }

        private void DelayRequestGuildTimer(VarStore store)
        {
            // Nothing is sent when the alliance panel is not running.
            if (API.UIService.StateRunning<AlliancePanelService>())
            {
                var str = VarStore.CreateVarStore();
                str.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_QUERY_INFO);
                // Unlike the diplomacy panel's requests, this query goes straight to the network
                // instead of being dispatched as a UI event.
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, str);
            }
        }

        private void CancelBtnClick()
        {
            API.UIService.Close<AllianceDonateBoxPanelService>();
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // The base teardown runs first; listener removal happens after it.
            base.OnDestroy();
            if (mConfirmBtn != null)
            {
                mConfirmBtn.onClick.RemoveAllListeners();
                mConfirmBtn = null;
            }

            if (mCancelBtn != null)
            {
                mCancelBtn.onClick.RemoveAllListeners();
            }

            if (mSlider != null)
            {
                mSlider.onValueChanged.RemoveAllListeners();
                mSlider = null;
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveAllListeners();
                mCloseBtn = null;
            }

            mNumText = null;
            mRawImage = null;
        }
    }
}
