/*
 * Edits two alliance options from an AllianceInfo passed to OnShow: the minimum player level for
 * join applications, and whether diplomacy is closed. OnStart binds the widgets and the slider
 * listener. OnShow hides the row of any option whose value is -1, then loads the toggles, the
 * slider range and the title. Moving the slider rewrites the title and the apply toggle. Nothing
 * is sent while the panel is open; OnDestroy packs the current toggle and slider state into one
 * guild custom message, then unhooks its listeners.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using LitJson;
using Civilization.Core.Event;
using UnityEngine.Events;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class AllianceSetting : IPanel
    {
        private Button mbtnClose;

        private GameObject mPlayerApplyGo;
        private GameObject mDiplomacyGo;

        private CToggle mPlayerApplyToggle;
        private CToggle mDiplomacyToggle;

        private Slider mPlayerApplySlider;

        private CText mPlayerApplyTitle;
        private CText mPlayerApplyLow;
        private CText mPlayerApplyMax;

        /// <summary>
        /// Kept between shows, so an OnShow with an empty or null VarStore redraws the last
        /// alliance received.
        /// </summary>
        private AllianceInfo mAllianceInfo; //联盟信息

        /// <summary>
        /// Lowest level offered on the slider; ApplyLevelLimitTop gives the upper end.
        /// </summary>
        private const int ApplyLevelLimitLow = 1;


        public AllianceSetting() : base("AllianceSetting")
        {
        }

        public override void OnStart()
        {
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            if (mbtnClose != null)
            {
                mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            }
            mPlayerApplyGo = GetChild("Setting/Item1");
            mDiplomacyGo = GetChild("Setting/Item2");

            mPlayerApplyToggle = GetChild<CToggle>("Setting/Item1/CToggle");
            mDiplomacyToggle = GetChild<CToggle>("Setting/Item2/CToggle");

            mPlayerApplySlider = GetChild<Slider>("Setting/Item1/Slider");

            // Unlike the close button, the slider is used without a null check, so the prefab must
            // contain Setting/Item1/Slider.
            mPlayerApplySlider.onValueChanged.AddListener(OnPlayerApplySliderHandler);

            mPlayerApplyTitle = GetChild<CText>("Setting/Item1/CToggle/Label");
            mPlayerApplyLow = GetChild<CText>("Setting/Item1/Slider/Low");
            mPlayerApplyMax = GetChild<CText>("Setting/Item1/Slider/Limit");
        }

        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));   //CLOSE事件
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            if (varStore != null && varStore.GetCount() > 0)
            {
                // Only the first stored object is read; if it is not an AllianceInfo, the field
                // becomes null and nothing below is refreshed.
                mAllianceInfo = varStore.GetObject(0) as AllianceInfo;
            }

            if (mAllianceInfo != null)
            {
                // A value of -1 hides that option's row; a PlayerApplyLv of 0 starts the apply
                // toggle off.
                mPlayerApplyGo.gameObject.SetActive(mAllianceInfo.PlayerApplyLv != -1);
                mDiplomacyGo.gameObject.SetActive(mAllianceInfo.CloseDiplomacy != -1);

                mPlayerApplyToggle.isOn = mAllianceInfo.PlayerApplyLv != 0;
                mPlayerApplyLow.text = ApplyLevelLimitLow.ToString();
                mPlayerApplyMax.text = ApplyLevelLimitTop.ToString();
                mPlayerApplySlider.minValue = ApplyLevelLimitLow;
                mPlayerApplySlider.maxValue = ApplyLevelLimitTop;
                // Unity's Slider clamps the value to the range set just above, so a level of 0 or
                // -1 sits at 1; a changed value also raises onValueChanged, which runs
                // OnPlayerApplySliderHandler.
                mPlayerApplySlider.value = mAllianceInfo.PlayerApplyLv;

                mDiplomacyToggle.isOn = mAllianceInfo.CloseDiplomacy == 1;
                // Set after the slider, so this text is the one that stays; levels under 1 are
                // shown as 1 to match the clamped slider, e.g. 0 displays as 1.
                mPlayerApplyTitle.text = API.Text.GetUIString("UIAllianceSetting01", mAllianceInfo.PlayerApplyLv < ApplyLevelLimitLow
                        ? ApplyLevelLimitLow : mAllianceInfo.PlayerApplyLv);
            }
        }

        private void OnPlayerApplySliderHandler(float v)
        {
            // The slider's float is truncated to a whole level, e.g. 7.0 gives 7.
            var t = (int)v;
            mPlayerApplyTitle.text = API.Text.GetUIString("UIAllianceSetting01", t.ToString());

            // A slider at the lowest level, 1, switches the toggle off; any higher level switches
            // it on.
            mPlayerApplyToggle.isOn = t > ApplyLevelLimitLow;
        }

        /// <summary>
        /// Writes three ints in order: the leading 66, then the level, then the diplomacy flag. The
        /// level is the slider value when the apply toggle is on, otherwise 0. The flag is 1 when
        /// the diplomacy toggle is on, otherwise 0. With the apply toggle on and the slider at 12,
        /// the message is 66, 12 and the flag.
        /// </summary>
        private void SendMsg2S()
        {
            VarStore aVar = VarStore.CreateVarStore();
            aVar.AddInt(66);
            aVar.AddInt(mPlayerApplyToggle.isOn ? (int)mPlayerApplySlider.value : 0);
            aVar.AddInt(mDiplomacyToggle.isOn ? 1 : 0);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, aVar);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Sent first, while the toggles and slider are still referenced; the fields are nulled
            // below.
            SendMsg2S();

            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if (mPlayerApplySlider != null)
            {
                mPlayerApplySlider.onValueChanged.RemoveListener(OnPlayerApplySliderHandler);
                mPlayerApplySlider = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// 取当前时代允许的申请等级上限
        /// </summary>
        private int ApplyLevelLimitTop
        {
            get
            {
                // Looks up the era-region row for the current age and parses its Level as the cap;
                // if the service, the serializer or the row is missing, the cap falls back to 20.
                var ser = API.DataService.Get<WorldTrendDataService>();
                var xmlSer = API.Serial.GetXmlSerializer<DEraRegionSer>(string.Empty);
                if (xmlSer != null && ser != null)
                {
                    var curId = (int)ser.CurAgeId;
                    var info = xmlSer.GetEraRegionInfoByEra(curId);
                    if (info != null)
                    {
                        return API.Tools.IntParse(info.Level);
                    }
                }
                return 20;
            }
        }
    }
}
