/*
 * Panel where a hero picks an assist job (officer, merchant or explorer) and learns it or switches
 * to it. OnShow takes the General from the passed VarStore, fills the job scroll with
 * AssistJobChoiceCell rows and evaluates the officer job. Each cell click comes back as
 * ON_CHOICE_ASSIST_JOB and re-runs the evaluation for the picked job. The evaluation colours the
 * copper and policy costs, checks the age and busy conditions, and binds the bottom button to
 * either learning or switching. That button dispatches ON_LEARN_ASSIST_JOB or ON_SWITCH_PROFESSION
 * with the chosen job type and then requests the panel's close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Civilization.Core.Event;
using Civilization.Core.Var;

using Civilization.GameLogic.Service;

using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.UI
{
    public class AssistLearnPanel : Civilization.Core.Interface.IPanel
    {
        /// <summary>
        /// ON_CHOICE_ASSIST_JOB is raised by the job cells. The learn and switch IDs go to the
        /// panel's listeners with the job type in slot 0.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 1000;
        public const int ON_CHOICE_ASSIST_JOB = 2001;
        public const int ON_LEARN_ASSIST_JOB = 2002;
        public const int ON_SWITCH_PROFESSION = 2003;
        private Button mBtnClose;
        private Button mBtnBg;

        private CButton mLearnBtn;
        private CText mLearnText;

        private LoopVerticalScrollRect profeScroll;

        //需求资源
        CText mCostText;

        //所需政策
        CText mPolicyText;

        //行动条件描述
        CText mTipText;

        Civilization.GameLogic.ServerData.General mGeneral;
        /// <summary>
        /// Job currently chosen in the scroll, read by both click handlers. It defaults to officer,
        /// matching the initial evaluation in OnShow.
        /// </summary>
        HeroAssistDef.AssistJobType massistJobType = HeroAssistDef.AssistJobType.AJT_OFFICER;
        public AssistLearnPanel()
            : base("AssistLearnPanel", true)
        {

        }

        public override void OnStart()
        {
            mBtnClose = GetChild<Button>("Area/G/Top/Close");
            mBtnClose.onClick.AddListener(OnClickCloseHandler);

            mBtnBg = GetChild<Button>("Mask");
            mBtnBg.onClick.AddListener(OnClickCloseHandler);

            profeScroll = GetChild<LoopVerticalScrollRect>("Area/G/Top/ProfessionScroll");
            // Cells raise ON_CHOICE_ASSIST_JOB with the job type in slot 0 and their row index in
            // slot 1.
            profeScroll.AddEventListener(ON_CHOICE_ASSIST_JOB, OnChoiceAssistJob);
            profeScroll.SetCellClass<AssistJobChoiceCell>();

            mLearnBtn = GetChild<CButton>("Area/G/Bottom/LearnBtn");
            mLearnText = GetChild<CText>("Area/G/Bottom/LearnBtn/Text");

            mCostText = GetChild<CText>("Area/G/Mid/Cost");
            mPolicyText = GetChild<CText>("Area/G/Mid/PolicyValue");
            mTipText = GetChild<CText>("Area/G/Bottom/Tips");
        }

        void OnChoiceAssistJob(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null == uiEvent || null == uiEvent.data)
            {
                return;
            }

            // The job is evaluated first; then the selection moves and the cells refresh so the
            // highlighted row matches. ForceUpdateCanvases applies the layout within the same
            // frame.
            this.OnChoiceAssistJob((HeroAssistDef.AssistJobType)uiEvent.data.GetInt(0));
            int index = uiEvent.data.GetInt(1);
            this.profeScroll.SelectedIndex = index;
            this.profeScroll.RefreshCells();
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// Without a General, nothing is updated. The button is disabled first and only re-enabled
        /// by the last two branches, so it stays disabled when either service or the serializer is
        /// missing.
        /// </summary>
        private void OnChoiceAssistJob(Civilization.GameLogic.Define.HeroAssistDef.AssistJobType assistJobType)
        {
            if (null == mGeneral)
            {
                return;
            }
            massistJobType = assistJobType;
            mLearnBtn.interactable = false;

            CapitalService capitalsevice = API.DataService.Get<CapitalService>();

            // 政策消耗
            DHeroOfficerExpSer iniSer = API.Serial.GetXmlSerializer<DHeroOfficerExpSer>();
            if (null != iniSer && null != capitalsevice)
            {
                bool bCanHire = true; // 是否能担任
                DHeroOfficerExpInfo hearoInfo = iniSer.GetData();
                DHeroOfficerExpInfo.AssistPolicyCondition assistinfo = iniSer.GetAssistCond((int)assistJobType);
                if (null != hearoInfo && null != assistinfo)
                {
                    mPolicyText.gameObject.SetActive(true);
                    mCostText.gameObject.SetActive(true);
                    // The text shows needed versus owned copper and turns red when copper is
                    // short, which also clears bCanHire.
                    if (assistinfo.NeedCoppre > capitalsevice.Copprer)
                    {
                        mCostText.text = API.Text.GetUIString("UIChooseArmy11", API.Text.GetUIString("StaticsFontColorRed", API.Text.GetUIString("UICollect4", API.Tools.CurrencyToString(assistinfo.NeedCoppre), API.Tools.CurrencyToString(capitalsevice.Copprer))));
                        bCanHire = false;
                    }
                    else
                    {
                        mCostText.text = API.Text.GetUIString("UIChooseArmy11", API.Text.GetUIString("StaticsFontColorGreen", API.Text.GetUIString("UICollect4", API.Tools.CurrencyToString(assistinfo.NeedCoppre), API.Tools.CurrencyToString(capitalsevice.Copprer))));
                    }

                    // 政策值消耗
                    if (mGeneral.Policy < assistinfo.NeedPolicy)
                    {
                        // Policy is floored only for display. For example, Policy 49.7 against
                        // NeedPolicy 50 is short and shows 50 and 49 in red.
                        mPolicyText.text = API.Text.GetUIString("UI_LearnGP_02", API.Text.GetUIString("StaticsFontColorRed", API.Text.GetUIString("UICollect4", assistinfo.NeedPolicy, Mathf.FloorToInt(mGeneral.Policy))));
                        bCanHire = false;
                    }
                    else
                    {
                        mPolicyText.text = API.Text.GetUIString("UI_LearnGP_02", API.Text.GetUIString("StaticsFontColorGreen", API.Text.GetUIString("UICollect4", assistinfo.NeedPolicy, Mathf.FloorToInt(mGeneral.Policy))));
                    }
                }
                else
                {
                    mPolicyText.gameObject.SetActive(false);
                    mCostText.gameObject.SetActive(false);
                }


                // 时代条件判断
                WorldTrendDataService worldTrendSer = API.DataService.Get<WorldTrendDataService>();
                // Branch order matters: the explorer age check wins over the busy check, which
                // wins over the learn and switch modes. The explorer job needs a world age of at
                // least Renaissance, and the tip names that age.
                if (assistJobType == HeroAssistDef.AssistJobType.AJT_EXPLORER && null != worldTrendSer && ((WorldDef.AgeIDEnum)worldTrendSer.CurAgeId < WorldDef.AgeIDEnum.Renaissance))
                {
                    bCanHire = false;
                    mLearnBtn.interactable = bCanHire;
                    string strTreadName = worldTrendSer.GetTrendName((int)WorldDef.AgeIDEnum.Renaissance);
                    mTipText.text = API.Text.GetUIString("UI_Ruins_05", strTreadName);
                }
                else if (mGeneral.SumState != HeroAssistDef.SumState.SS_NONE)
                {
                    bCanHire = false;
                    mLearnBtn.interactable = bCanHire;
                    mTipText.text = API.Text.GetSysString("aj_hero_busy2");
                }
                else if (mGeneral.AssistJob == HeroAssistDef.AssistJobType.AJT_NONE)
                {
                    mLearnBtn.interactable = bCanHire;
                    mLearnText.text = API.Text.GetUIString("UI_FreeTalent_09");
                    mTipText.text = API.Text.GetUIString("UI_Choose_career");
                    // Listeners are replaced so that the button runs only the handler for the
                    // current mode.
                    mLearnBtn.onClick.RemoveAllListeners();
                    mLearnBtn.onClick.AddListener(OnClickLearn);
                }
                else
                {
                    mTipText.text = API.Text.GetUIString("UI_HeroGP_09");
                    // Switching is allowed only to a job different from the one the General
                    // already holds.
                    mLearnBtn.interactable = bCanHire && mGeneral.AssistJob != massistJobType;
                    mLearnText.text = API.Text.GetUIString("UI_HeroGP_07");
                    mLearnBtn.onClick.RemoveAllListeners();
                    mLearnBtn.onClick.AddListener(OnClickSwitchCarrier);
                }
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            // The General is read from slot 1 of the passed store.
            if (null != varStore && varStore.GetCount() >= 1)
            {
                mGeneral = varStore.GetObject(1) as Civilization.GameLogic.ServerData.General;
            }

            // AFTER_SHOW_PANEL is sent before the scroll is filled and the initial job is
            // evaluated.
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL, null));
            UpdateJobScroll();
            OnChoiceAssistJob(HeroAssistDef.AssistJobType.AJT_OFFICER);
        }

        public void UpdateJobScroll()
        {
            // Rows are fixed in this order, so index 0 is officer, matching the evaluation OnShow
            // runs right after.
            List<AssistJobChoiceCellData> tcInfo = new List<AssistJobChoiceCellData>();
            tcInfo.Add(new AssistJobChoiceCellData(HeroAssistDef.AssistJobType.AJT_OFFICER));
            tcInfo.Add(new AssistJobChoiceCellData(HeroAssistDef.AssistJobType.AJT_MERCHANT));
            tcInfo.Add(new AssistJobChoiceCellData(HeroAssistDef.AssistJobType.AJT_EXPLORER));
            profeScroll.ClearCells();
            profeScroll.SetObjectsToFill(new ArrayList(tcInfo));
            profeScroll.RefreshCells();
            profeScroll.SelectedIndex = 0;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Sends the chosen job type, then asks for the panel to close.
        /// </summary>
        void OnClickLearn()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)massistJobType);
            DispatchEvent(new UIEvent(ON_LEARN_ASSIST_JOB, varStore));
            OnClickCloseHandler();
        }

        /// <summary>
        /// Same payload as OnClickLearn, under the switch event ID, followed by the close request.
        /// </summary>
        void OnClickSwitchCarrier()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)massistJobType);
            DispatchEvent(new UIEvent(ON_SWITCH_PROFESSION, varStore));
            OnClickCloseHandler();
        }

        public override void OnDestroy()
        {
            if (null != mBtnClose)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }


            if (null != mBtnBg)
            {
                mBtnBg.onClick.RemoveListener(OnClickCloseHandler);
                mBtnBg = null;
            }

            if (null != mLearnBtn)
            {
                mLearnBtn.onClick.RemoveListener(this.OnClickLearn);
                mLearnBtn = null;
            }

            if (null != profeScroll)
            {
                profeScroll.ClearCells();
                profeScroll.RemoveEventListeners();
                profeScroll = null;
            }

            base.OnDestroy();
        }

        void OnClickCloseHandler()
        {
            this.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }

    /// <summary>
    /// Row payload for AssistJobChoiceCell, carrying only the job type.
    /// </summary>
    public class AssistJobChoiceCellData
    {
        public AssistJobChoiceCellData(HeroAssistDef.AssistJobType assistJobT)
        {
            this.assistJobType = assistJobT;
        }

        public HeroAssistDef.AssistJobType assistJobType { get; private set; }
    }
}
