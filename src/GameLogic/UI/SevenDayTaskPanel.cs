/*
 * Drives the seven-day login reward panel: day toggles choose which day's rewards fill a recycling
 * vertical scroll list, seven head icons show each day's hero, and a large photo shows either the
 * day 3 or the day 7 hero. Reward data arrives only through OnShow's VarStore or FreshPanel.
 * Toggle, cell and button input is turned into UI events (10001 to 10004 and 99001) that the panel
 * dispatches upward to its owner. OnStart must run first, because it resolves the child widgets
 * and registers the listeners that OnDestroy later removes. Red points on the three activity
 * buttons follow the global red-point event and the monthly login count.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Event;
    using Civilization.Core.Interface;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Delegate;
    using Civilization.GameLogic.Service;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;
    using Civilization.Lanuch.Serializer;
    using System.Collections.Generic;
    using System.Collections;
    using System;
    using Civilization.GameLogic.Event;
    using Civilization.GameLogic.RedPoint;
    using Civilization.Launch.Event;
    using Civilization.GameLogic.Model;
    using Civilization.GameLogic.ServerData;
    using Civilization.Launch.Delegate;

    /// <summary>
    /// The selected day is kept as a 0-based toggle index, while reward data and hero IDs are keyed
    /// by 1-based day numbers, so a plus or minus one appears wherever the two meet.
    /// </summary>
    public class SevenDayTaskPanel : IPanel
    {
        /// <summary>
        /// Number of day slots. It sizes the head icon and hero button arrays, and InitHeadIcon and
        /// OnClickHeroItem require exactly this many hero IDs.
        /// </summary>
        public const int SENVEN = 7;
        /// <summary>
        /// Last monthly login count on which the seven-day activity button stays visible. It comes
        /// from the SevenDayTime game config and falls back to 7 when the value parses to 0.
        /// </summary>
        private int SevenDayTime;
        CRawImage mBg;
        private CButton mClose;
        private CustomToggleGroup mToggleGroup;
        private LoopVerticalScrollRect mLoopVerticalScrollRect;
        private CImage[] mHeroHeadIcons;
        private CButton[] mHeroBtns;
        private RawImage mBgTex;
        private RawImage mTitle;
        private RawImage mShowHero;
        private CText TimeCount;
        /// <summary>
        /// Empty-list tip, switched on and off through ShowTips.
        /// </summary>
        private GameObject mTips;
        private CRawImage mTips1;
        private CRawImage mTips2;

        private GameObject mDay3HeroTipGo;
        private GameObject mDay7HeroTipGo;

        private CText mDay3HeroNameTxt;
        private CText mDay7HeroNameTxt;

        /// <summary>
        /// Circle effects around the day 3 and day 7 heroes. ShowSevenHeroImg raises their sorting
        /// order and ScreenAdaption rescales them.
        /// </summary>
        private Renderer mDay3HeroEffectRenderer;
        private Renderer mDay7HeroEffectRenderer;

        private CRawImage msevenBG0;
        private CRawImage msevenBG;
        private CRawImage msevenBG2;
        private CRawImage msevenBG3;

        private CRawImage mShowHeroBG;
        private CRawImage mShowHeroBG2;

        private CButton mArmyActivityBtn;
        private CButton mSevenActivityBtn;
        private CButton mHeroActivityBtn;
        private GameObject mArmyRedPointObj;
        private GameObject mChallengeRedPointObj;
        private GameObject mSevenLoginEffect;

        /// <summary>
        /// Event ids shared with the scroll list's cells. Cells raise ONSUBMIT and ONSELECT, and
        /// the scroll rect delivers them to this panel, which dispatches them again upward.
        /// </summary>
        public const int ONSUBMIT = 10001;
        public const int ONSELECT = 10002;
        public const int ONSHOWHERO = 10003;
        public const int ONSHOWAWARDHERO = 10004;

        /// <summary>
        /// The panel's events as its service listens for them (by uint).
        /// </summary>
        public enum SevenDayTaskPanelEvent : uint
        {
            /// <summary>
            /// Close has its own id. The other members alias the int constants, so a listener added
            /// through the uint overloads receives the same events the panel dispatches by int.
            /// </summary>
            Close = 99001,
            Submit = ONSUBMIT,
            Select = ONSELECT,
            OpenSoldierHeroCard = ONSHOWHERO,
            OpenHeroCard = ONSHOWAWARDHERO,
        }

        /// <summary>
        /// Lets callers pass SevenDayTaskPanelEvent values directly. It casts the value to int and
        /// forwards it to the int-based listener method.
        /// </summary>
        public void AddEventListener(uint type, Civilization.Launch.Delegate.OnBubbleEventHandler function)
        {
            AddEventListener((int)type, function);
        }

        public void RemoveEventListener(uint type, Civilization.Launch.Delegate.OnBubbleEventHandler function)
        {
            RemoveEventListener((int)type, function);
        }

        /// <summary>
        /// Toggle index (day minus one) of the last day loaded through FreshPanel. It is -1 until
        /// then, and it is used to snap the toggles back when a day cannot be shown.
        /// </summary>
        private int LastIndex = -1;
        /// <summary>
        /// Hero IDs with index 0 for day 1. OnShow replaces the whole list from its VarStore, and
        /// it becomes null if that slot holds another type.
        /// </summary>
        private List<string> mSevenHeroStrIDArr = new List<string>();
        /// <summary>
        /// Reward rows keyed by 1-based day number.
        /// </summary>
        private Dictionary<int, List<SenvenDayInfo>> mSevenLoginDataDic = new Dictionary<int, List<SenvenDayInfo>>();
        private string mSevenHeroID = string.Empty;
        private string mThreeHeroID = string.Empty;

        private Button mShowHeroBGBtn;
        /// <summary>
        /// Hero whose full-size photo is displayed and whose card opens when the photo is clicked.
        /// ShowSevenHeroImg sets it to the day 3 or the day 7 hero.
        /// </summary>
        private string mShowImgHeroID;

        public SevenDayTaskPanel() : base("SevenDayTaskPanel", true)
        {

        }

        public override void OnStart()
        {
            // The background is styled only when the child exists.
            mBg = GetChild<CRawImage>("Bg");

            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            this.mClose = this.GetChild<CButton>("UIFrame/Close");
            this.mClose.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClickCloseHandler));

            this.mToggleGroup = this.GetChild<CustomToggleGroup>("MainPart/ToggleGroup");
            // Register passes toggle selections to OnSelectHandler as a 0-based index.
            this.mToggleGroup.Register(this.OnSelectHandler);

            this.mLoopVerticalScrollRect = this.GetChild<LoopVerticalScrollRect>("MainPart/LoopVerticalScrollRect");
            if (this.mLoopVerticalScrollRect != null)
            {
                // Cells are SevenItemCell. Their drag and scroll events come back to this scroll
                // rect through the handlers at the end of the class, and their submit and select
                // events are relayed upward.
                mLoopVerticalScrollRect.SetCellClass<SevenItemCell>();
                mLoopVerticalScrollRect.AddEventListener(SevenItemCell.OnBeginDragEventID, OnBeginDragEvent);
                mLoopVerticalScrollRect.AddEventListener(SevenItemCell.OnEndDragEventID, OnEndDragEvent);
                mLoopVerticalScrollRect.AddEventListener(SevenItemCell.OnDragEventID, OnDragEvent);
                mLoopVerticalScrollRect.AddEventListener(SevenItemCell.OnScrollEventID, OnScrollEvent);
                mLoopVerticalScrollRect.AddEventListener(ONSUBMIT, OnSubmitTask);
                mLoopVerticalScrollRect.AddEventListener(ONSELECT, ShowHeoItem);
            }

            mHeroHeadIcons = new CImage[SENVEN];
            mHeroBtns = new CButton[SENVEN];
            for (int i = 0; i < SENVEN; i++)
            {
                mHeroHeadIcons[i] = this.GetChild<CImage>("UIFrame/RawImage/imgTips" + (i + 1).ToString() + "/Hero" + (i + 1).ToString() + "/BG/Head");
                mHeroBtns[i] = this.GetChild<CButton>("UIFrame/RawImage/imgTips" + (i + 1).ToString() + "/Hero" + (i + 1).ToString() + "/Frame");
                // nIndex is a new variable on each iteration. A for-loop counter captured directly
                // is shared by every lambda, so all seven buttons would report index 7 after the
                // loop.
                int nIndex = i;
                mHeroBtns[i].onClick.AddListener(() =>
                {
                    OnClickHeroItem(nIndex);
                });
            }

            mDay3HeroTipGo = GetChild("UIFrame1/HeroDayTip/Day3");
            mDay7HeroTipGo = GetChild("UIFrame1/HeroDayTip/Day7");
            mDay3HeroNameTxt = this.GetChild<CText>("UIFrame1/HeroDayTip/Day3/Day3Name");
            mDay7HeroNameTxt = this.GetChild<CText>("UIFrame1/HeroDayTip/Day7/Day7Name");
            mDay3HeroEffectRenderer = this.GetChild<Renderer>("UIFrame/RawImage/imgTips3/Hero3/LoopCircle5Stars");
            mDay7HeroEffectRenderer = this.GetChild<Renderer>("UIFrame/RawImage/imgTips7/Hero7/LoopCircle5Stars");
            this.TimeCount = this.GetChild<CText>("UIFrame/TimeCount");
            mTitle = this.GetChild<RawImage>("UIFrame/Mask/TitleRawImage");

            if (mTitle != null)
            {
                API.UITools.SetRawImage(mTitle, ResourceDefine.ChinaActivityTexPath, "ActivityTitle2");
            }

            mShowHero = GetChild<RawImage>("UIFrame/RawImage");
            mTips = GetChild("MainPart/Tips");

            msevenBG0 = this.GetChild<CRawImage>("UIFrame1/CBgRawImage0");
            if (msevenBG0 != null)
                API.UITools.SetRawImage(msevenBG0, ResourceDefine.BackgroundPath, "SevenBg");

            msevenBG = this.GetChild<CRawImage>("MainPart/CBgRawImage");
            if (msevenBG != null)
                API.UITools.SetRawImage(msevenBG, ResourceDefine.BackgroundPath, "SevenBg");

            msevenBG2 = this.GetChild<CRawImage>("UIFrame1/CBgRawImage2");
            if (msevenBG2 != null)
                API.UITools.SetRawImage(msevenBG2, ResourceDefine.BackgroundPath, "SevenBg");

            msevenBG3 = this.GetChild<CRawImage>("MainPart/CBgRawImage3");
            if (msevenBG3 != null)
                API.UITools.SetRawImage(msevenBG3, ResourceDefine.BackgroundPath, "SevenBg");

            mShowHeroBG = this.GetChild<CRawImage>("UIFrame1/CHeroPhotoImage");
            mShowHeroBG2 = this.GetChild<CRawImage>("UIFrame1/CHeroPhotoImage2");

            // Same child as mShowHeroBG, fetched as a Button so that clicking the photo opens the
            // hero card.
            mShowHeroBGBtn = this.GetChild<Button>("UIFrame1/CHeroPhotoImage");
            if (mShowHeroBGBtn != null)
            {
                mShowHeroBGBtn.onClick.AddListener(OnHeroPhotoImageBtnClick);
            }

            mTips1 = this.GetChild<CRawImage>("UIFrame1/imgTips1");
            API.UITools.SetRawImage(mTips1, ResourceDefine.LanguageTexPath, "UI_LoginAcitity_02", "default", true);

            mTips2 = this.GetChild<CRawImage>("UIFrame1/imgTips2");
            API.UITools.SetRawImage(mTips2, ResourceDefine.LanguageTexPath, "UI_SevenDay_01", "default", true);

            mArmyActivityBtn = this.GetChild<CButton>("ArmyActivityBtn");
            if (mArmyActivityBtn != null)
            {
                mArmyActivityBtn.onClick.AddListener(OnArmyActivityBtnClick);
            }

            mSevenActivityBtn = this.GetChild<CButton>("UIFrame/SevenActivityBtn");
            if (mSevenActivityBtn != null)
            {
                mSevenActivityBtn.onClick.AddListener(OnSevenActivityBtnClick);
            }

            mHeroActivityBtn = this.GetChild<CButton>("HeroActivityBtn");
            if (mHeroActivityBtn != null)
            {
                mHeroActivityBtn.onClick.AddListener(OnHeroActivityBtnClick);
            }

            mArmyRedPointObj = this.GetChild("ArmyActivityBtn/RedPoint");
            mChallengeRedPointObj = this.GetChild("HeroActivityBtn/RedPoint");
            mSevenLoginEffect = this.GetChild("UIFrame/SevenActivityBtn/RedPoint");
            // Red points start from the current red-point state and then follow OnRedPointChange
            // until OnDestroy removes the listener.
            API.Event.Add(Civilization.Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);
            bool bResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_TROOPSREDPOINT, ref bResult);
            if (mArmyRedPointObj != null)
            {
                mArmyRedPointObj.SetActive(bResult);
            }

            bool bResult1 = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_CHALLENGEREDPOINT, ref bResult1);
            if (mChallengeRedPointObj != null)
            {
                mChallengeRedPointObj.SetActive(bResult1);
            }

            bool bSevenDayTask = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_SENVENLOGIN, ref bSevenDayTask);
            // When the red-point system reports false for the seven-day login, TaskDataService is
            // asked directly, but only while that service is running. OnRedPointChange applies the
            // same fallback.
            if (!bSevenDayTask && API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService tds = API.DataService.Get<TaskDataService>();
                if (tds != null)
                {
                    bSevenDayTask = tds.GetSevenLoginRedPoint();
                }
            }
            if (mSevenLoginEffect != null)
            {
                mSevenLoginEffect.SetActive(bSevenDayTask);
            }

            // A value that parses to 0 is replaced by the default of seven days.
            SevenDayTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("SevenDayTime"), 0);
            if (SevenDayTime == 0)
            {
                SevenDayTime = 7;
            }
            if (mSevenActivityBtn != null)
            {
                // Example: with SevenDayTime 7, login counts 1 through 7 show the button and 8
                // hides it. OnLoginCountChange reapplies this rule whenever the bound property
                // changes.
                mSevenActivityBtn.gameObject.SetActive(API.Role.MonthlyLoginCount <= SevenDayTime);
            }

            API.Role.BindProp("MonthlyLoginCount", OnLoginCountChange);

            // Screen change notifications rescale the hero effects through ScreenAdaption.
            API.Event.Add(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_9, OnScreenChanged);
        }

        /// <summary>
        /// Opens the hero card for the hero currently shown in the big photo. Nothing opens when
        /// that ID has no HeroInfo. The VarStore carries the General object first and the int 3
        /// second.
        /// </summary>
        private void OnHeroPhotoImageBtnClick()
        {
            HeroSerializer serial = API.Serial.GetSerializer<HeroSerializer>();
            HeroInfo info = serial.GetHeroInfoByHeroId(mShowImgHeroID);
            if (info != null)
            {
                General mHero = new General(info, true, 1, 0);
                VarStore vs = VarStore.CreateVarStore();
                vs.AddObject(mHero);
                vs.AddInt(3);
                API.UIService.Open<NewHeroCardInfoPanelSvr>(vs);
            }
        }

        private void OnLoginCountChange()
        {
            mSevenActivityBtn.gameObject.SetActive(API.Role.MonthlyLoginCount <= SevenDayTime);
        }

        /// <summary>
        /// The event data holds the red-point type as an int in slot 0 and the visibility flag in
        /// slot 1. An empty payload is ignored, and any type other than the three handled here
        /// leaves the panel unchanged.
        /// </summary>
        private void OnRedPointChange(ObjectEvent oEvent)
        {
            if (oEvent == null)
            {
                return;
            }

            if (oEvent.data.GetCount() <= 0)
            {
                return;
            }

            RedPointType redType = (RedPointType)oEvent.data.GetInt(0);
            bool bShow = oEvent.data.GetBool(1);
            switch (redType)
            {
                case RedPointType.RED_TYPE_TROOPSREDPOINT:
                    if(mArmyRedPointObj!= null)
                    {
                        mArmyRedPointObj.SetActive(bShow);
                    }
                    break;
                case RedPointType.RED_TYPE_CHALLENGEREDPOINT:
                    if (mChallengeRedPointObj != null)
                    {
                        mChallengeRedPointObj.SetActive(bShow);
                    }
                    break;
                case RedPointType.RED_TYPE_SENVENLOGIN:
                    if(!bShow && API.DataService.StateRunning<TaskDataService>())
                    {
                        TaskDataService tds = API.DataService.Get<TaskDataService>();
                        if (tds != null)
                        {
                            bShow = tds.GetSevenLoginRedPoint();
                        }
                    }
                    if (mSevenLoginEffect != null)
                    {
                        mSevenLoginEffect.SetActive(bShow);
                    }
                    break;
            }
        }

        /// <summary>
        /// Closing a running instance before Open reopens the activity panel from scratch instead
        /// of leaving the existing one in place. The next two handlers follow the same pattern.
        /// </summary>
        private void OnArmyActivityBtnClick()
        {
            if (API.UIService.HasRunningService(typeof(ArmyCntActivityService)))
            {
                API.UIService.Close<ArmyCntActivityService>();
            }
            API.UIService.Open<ArmyCntActivityService>();
        }

        private void OnSevenActivityBtnClick()
        {
            if (API.UIService.HasRunningService(typeof(SevenDayTaskPanelService)))
            {
                API.UIService.Close<SevenDayTaskPanelService>();
            }
            API.UIService.Open<SevenDayTaskPanelService>();
        }

        private void OnHeroActivityBtnClick()
        {
            if (API.UIService.HasRunningService(typeof(HeroChallengeRewardPanelService)))
            {
                API.UIService.Close<HeroChallengeRewardPanelService>();
            }
            API.UIService.Open<HeroChallengeRewardPanelService>();
        }

        /// <summary>
        /// Converts the 0-based toggle index into a 1-based day number. For example, the third
        /// toggle (index 2) dispatches ONSELECT with day 3.
        /// </summary>
        private void OnSelectHandler(int index)
        {
            VarStore param1 = VarStore.CreateVarStore();
            param1.AddInt(index + 1);
            DispatchEvent(new UIEvent(ONSELECT, param1));
        }

        /// <summary>
        /// Dispatches only when all seven hero IDs are known. The ONSHOWHERO payload is the clicked
        /// day's hero ID.
        /// </summary>
        private void OnClickHeroItem(int index)
        {
            if (mSevenHeroStrIDArr != null && mSevenHeroStrIDArr.Count == SENVEN && index < mSevenHeroStrIDArr.Count)
            {
                VarStore param1 = VarStore.CreateVarStore();
                param1.AddString(mSevenHeroStrIDArr[index]);
                DispatchEvent(new UIEvent(ONSHOWHERO, param1));
            }
        }

        /// <summary>
        /// A cell's ONSELECT reaches here through the scroll rect and is dispatched again, with the
        /// same data, as ONSHOWAWARDHERO. This keeps it separate from the day-selection ONSELECT
        /// that the panel raises itself.
        /// </summary>
        private void ShowHeoItem(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent bEvent1 = bEvent as BubbleEvent;
                if (bEvent1 != null)
                {
                    DispatchEvent(new BubbleEvent(ONSHOWAWARDHERO, bEvent1.data));
                }
            }
        }

        /// <summary>
        /// Passes a cell's submit payload upward, then updates the empty-list tip from the scroll
        /// content's current child count. The tip update runs even when the event is not a UIEvent.
        /// </summary>
        private void OnSubmitTask(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent bEvent1 = bEvent as UIEvent;
                if (bEvent1 != null)
                {
                    DispatchEvent(new UIEvent(ONSUBMIT, bEvent1.data));
                }
            }
            CheckChild();
        }

        /// <summary>
        /// Refuses a day beyond the player's monthly login count by restoring LastIndex. For
        /// example, with 2 logins, toggle index 2 (day 3) is refused and the selection goes back.
        /// </summary>
        private void OnToggleGroupChange(CToggle arg0)
        {
            if (arg0 != null && arg0.isOn)
            {
                if (arg0.ToggleIndex + 1 > API.Role.MonthlyLoginCount)
                {
                    SetIndex(LastIndex);
                }
                else
                {
                    VarStore param1 = VarStore.CreateVarStore();
                    param1.AddInt(arg0.ToggleIndex + 1);
                    DispatchEvent(new UIEvent(ONSELECT, param1));
                }
            }
        }

        /// <summary>
        /// Returns -1 when the toggle group is missing.
        /// </summary>
        public int GetCurrentIndex()
        {
            if (mToggleGroup != null)
            {
                return mToggleGroup.CurentIndex;
            }
            return -1;
        }

        private void SetIndex(int index)
        {
            if (mToggleGroup != null)
            {
                mToggleGroup.SetIndex(index);
            }
        }

        /// <summary>
        /// Base OnShow is given null and the VarStore is read here. Slot 0 holds the day to open,
        /// slot 1 the day-to-rewards dictionary, slot 2 the hero ID list and slot 3 the per-day
        /// red-point flags.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);

            // Read again from the config, with the same default of 7 as in OnStart.
            int SevenTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("SevenDayTime"), 0);
            if (SevenTime == 0)
            {
                SevenTime = 7;
            }

            if (mToggleGroup != null)
            {
                // Limits the selectable toggles to the monthly login count.
                mToggleGroup.SetLimtCount(API.Role.MonthlyLoginCount);
            }

            // The deadline is the role creation time plus SevenTime days in seconds. With 7 days
            // that adds 604800 seconds, and the result is shown in server time.
            long lNum = API.Role.RoleCreateTime + SevenTime * 86400;
            DateTime dt = API.GameTime.ConvertSecsToServerDataTime(lNum);
            TimeCount.text = API.Text.GetUIString("UI_SevenTask_08", dt.ToString("yyyy/MM/dd-HH:mm:ss"));

            if (varStore != null && varStore.GetCount() > 0)
            {
                // The list is cleared before it is replaced. A slot that fails its cast leaves a
                // null, and the helpers below return early on null.
                mSevenHeroStrIDArr.Clear();
                int day = varStore.GetInt(0);
                mSevenLoginDataDic = varStore.GetObject(1) as Dictionary<int, List<SenvenDayInfo>>;
                mSevenHeroStrIDArr = varStore.GetObject(2) as List<string>;
                List<bool> taskstate = varStore.GetObject(3) as List<bool>;
                if (mSevenLoginDataDic != null && mSevenLoginDataDic.ContainsKey(day))
                {
                    List<SenvenDayInfo> silist = mSevenLoginDataDic[day];
                    FreshPanel(silist);
                }
                // Converts the day number back into a 0-based toggle index.
                SetIndex(day - 1);
                InitHeadIcon(mSevenHeroStrIDArr);
                UpdateTaskStateRedPoint(taskstate);
            }

            // Runs even without a VarStore, reusing the hero list and reward data from the
            // previous show or FreshPanel call.
            ShowSevenHeroImg();
            ScreenAdaption();
        }

        /// <summary>
        /// Chooses the big photo. It shows day 7's hero by default, or day 3's hero while any
        /// unclaimed day 3 reward expands to an item whose HeroInfo has ItemType 0. It needs at
        /// least seven hero IDs and the reward dictionary, and otherwise changes nothing.
        /// </summary>
        public void ShowSevenHeroImg()
        {
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSerializer == null || mSevenHeroStrIDArr == null || mSevenHeroStrIDArr.Count < 7 || mSevenLoginDataDic == null)
            {
                return;
            }
            // Index 6 is day 7 and index 2 is day 3.
            mSevenHeroID = mSevenHeroStrIDArr[6];
            mThreeHeroID = mSevenHeroStrIDArr[2];
            mShowImgHeroID = mSevenHeroID;
            bool isAllHero = true;
            if (mSevenLoginDataDic.ContainsKey(3))
            {
                var day3List = mSevenLoginDataDic[3];
                if (day3List != null)
                {
                    for (int i = 0; i < day3List.Count; i++)
                    {
                        // Only rewards that are not yet claimed and have an award ID are expanded
                        // into item cells through GetAward, one award ID at a time.
                        if (day3List[i].AwardState != GetAwardState.ACT_AWARD_STATE_GOT && !string.IsNullOrEmpty(day3List[i].AwardID))
                        {
                            List<string> strIDArray = new List<string>();
                            strIDArray.Add(day3List[i].AwardID);
                            List<AwardItemCellData> datas = new List<AwardItemCellData>();
                            API.CommonUI.GetAward(strIDArray, ref datas);
                            for (int j = 0; j < datas.Count; j++)
                            {
                                var heroInfo = heroSerializer.GetHeroInfoByHeroId(datas[j].strID);
                                //如奖品中有英雄，就说没领完
                                if (heroInfo != null && heroInfo.ItemType == 0)
                                {
                                    isAllHero = false;
                                    // Break leaves only the inner loop. The outer loop keeps
                                    // scanning, which cannot change the result once the flag is
                                    // false.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (isAllHero)
            {
                mShowImgHeroID = mSevenHeroID;
            }
            else
            {
                mShowImgHeroID = mThreeHeroID;
            }

            if (mDay3HeroTipGo != null)
            {
                // The day 3 tip appears only while its hero is still unclaimed. The day 7 tip is
                // switched on whenever this point is reached.
                mDay3HeroTipGo.SetActive(!isAllHero);
            }
            if (mDay7HeroTipGo != null)
            {
                mDay7HeroTipGo.SetActive(true);
            }

            if (!string.IsNullOrEmpty(mShowImgHeroID))
            {
                HeroInfo info = heroSerializer.GetHeroInfoByHeroId(mShowImgHeroID);
                if (mShowHeroBG != null)
                {
                    API.UITools.SetRawImage(mShowHeroBG, ResourceDefine.Hero2048PhotoPath, API.UITools.Get2048HeroPath(mShowImgHeroID));
                }
                if (mShowHeroBG2 != null)
                {
                    API.UITools.SetRawImage(mShowHeroBG2, ResourceDefine.Hero2048PhotoPath, API.UITools.Get2048HeroPath(mShowImgHeroID));
                }
            }

            if (!string.IsNullOrEmpty(mSevenHeroID))
            {
                HeroInfo info = heroSerializer.GetHeroInfoByHeroId(mSevenHeroID);
                if (mDay7HeroNameTxt != null && info != null)
                {
                    // The name comes from the HeroSuit_ text key built from the hero's
                    // CharacterSuitID.
                    mDay7HeroNameTxt.text = API.Text.GetNameString("HeroSuit_" + info.CharacterSuitID);
                }
            }

            if (!string.IsNullOrEmpty(mThreeHeroID))
            {
                HeroInfo info = heroSerializer.GetHeroInfoByHeroId(mThreeHeroID);
                if (mDay3HeroNameTxt != null && info != null)
                {
                    mDay3HeroNameTxt.text = API.Text.GetNameString("HeroSuit_" + info.CharacterSuitID);
                }
            }

            if (mDay3HeroEffectRenderer != null)
            {
                // The effects sort one above the panel's depth so they draw over it.
                mDay3HeroEffectRenderer.sortingOrder = this.Deep + 1;
            }
            if (mDay7HeroEffectRenderer != null)
            {
                mDay7HeroEffectRenderer.sortingOrder = this.Deep + 1;
            }
        }

        /// <summary>
        /// Shows the empty-list tip when the scroll content has no children.
        /// </summary>
        private void CheckChild()
        {
            int count = mLoopVerticalScrollRect.content.childCount;
            if (count != 0)
            {
                ShowTips(false);
            }
            else
            {
                ShowTips(true);
            }
        }

        /// <summary>
        /// Flags map one to one onto toggle indices, so flag 0 is day 1. A null or empty list
        /// clears every toggle's red point through SetAllFlase.
        /// </summary>
        public void UpdateTaskStateRedPoint(List<bool> redPoint)
        {
            if (mToggleGroup != null)
            {
                if (redPoint != null && redPoint.Count > 0)
                {
                    for (int i = 0; i < redPoint.Count; i++)
                    {
                        mToggleGroup.SetRedPoint(i, redPoint[i]);
                    }
                }
                else
                {
                    mToggleGroup.SetAllFlase();
                }
            }
        }

        private void ShowTips(bool isShow)
        {
            mTips.SetActive(isShow);
        }

        /// <summary>
        /// Requires exactly seven IDs. Any other count leaves the icons as they were.
        /// </summary>
        private void InitHeadIcon(List<string> mSevenHeroStrIDArr)
        {
            if (mSevenHeroStrIDArr == null)
            {
                return;
            }
            if (mSevenHeroStrIDArr.Count == SENVEN)
            {
                for (int i = 0; i < SENVEN; i++)
                {
                    SetHeroIcon(mHeroHeadIcons[i], mSevenHeroStrIDArr[i]);
                }
            }
        }

        /// <summary>
        /// The head sprite is the Avatar sprite from an atlas named after the hero ID. A missing
        /// atlas or an empty ID leaves the image unchanged.
        /// </summary>
        private void SetHeroIcon(CImage image, string HeroID)
        {
            if (image != null && !string.IsNullOrEmpty(HeroID))
            {
                TextureAtlas atlas = AtlasManager.Instance.GetTextureAtlas(HeroID);
                if (atlas != null)
                {
                    image.overrideSprite = atlas.GetSprite("Avatar");
                }
            }
        }

        /// <summary>
        /// Handles a result for a day. On success it stores the dictionary when one is given, shows
        /// dayIndex's rows and records dayIndex - 1 as LastIndex. On failure it moves the toggles
        /// back to LastIndex. In both cases the hero photo is re-evaluated, because the reward
        /// states in the dictionary decide which hero is shown.
        /// </summary>
        public void FreshPanel(bool result, int dayIndex, Dictionary<int, List<SenvenDayInfo>> sevenDayInfoDic)
        {
            if (sevenDayInfoDic != null)
            {
                mSevenLoginDataDic = sevenDayInfoDic;
            }
            if (result)
            {
                List<SenvenDayInfo> list = null;
                if (sevenDayInfoDic != null && sevenDayInfoDic.ContainsKey(dayIndex))
                {
                    list = sevenDayInfoDic[dayIndex];
                }
                FreshPanel(list);
                LastIndex = dayIndex - 1;
            }
            else
            {
                SetIndex(LastIndex);
            }
            ShowSevenHeroImg();
        }

        /// <summary>
        /// Rebuilds the scroll list: it clears the cells, copies the rows into an ArrayList for the
        /// scroll rect, and runs RefillCells even for a null list so the old rows disappear. The
        /// tip shows for a null or empty list.
        /// </summary>
        private void FreshPanel(List<SenvenDayInfo> list)
        {
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.ClearCells();
                if (list != null)
                {
                    mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(list));
                }
                mLoopVerticalScrollRect.RefillCells();
            }
            if (list != null && list.Count != 0)
            {
                ShowTips(false);
            }
            else
            {
                ShowTips(true);
            }
        }

        private void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }

        /// <summary>
        /// Shrinks both effects in proportion on screens narrower than 16:9 and keeps the base 6.8
        /// scale otherwise. Example: at 4:3, 1.333 / 1.778 = 0.75, so each axis is scaled to 5.1.
        /// </summary>
        private void ScreenAdaption()
        {
            float nowRatio = (float)Screen.width / (float)Screen.height;
            if(mDay3HeroEffectRenderer != null && mDay7HeroEffectRenderer != null)
            {
                Vector3 orginalSize = new Vector3(6.8f, 6.8f, 6.8f);
                float designRatio = 16f / 9f;
                if (nowRatio < designRatio)
                {
                    Vector3 tempSize = orginalSize * (nowRatio / designRatio);
                    mDay3HeroEffectRenderer.transform.localScale = tempSize;
                    mDay7HeroEffectRenderer.transform.localScale = tempSize;
                }
                else
                {
                    mDay3HeroEffectRenderer.transform.localScale = orginalSize;
                    mDay7HeroEffectRenderer.transform.localScale = orginalSize;
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Undoes the registrations made in OnStart before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            if (this.mClose != null)
            {
                this.mClose.onClick.RemoveListener(this.OnClickCloseHandler);
                this.mClose = null;
            }

            if(mHeroBtns != null)
            {
                // The hero buttons hold lambdas, which cannot be removed by reference, so all of
                // their listeners are cleared instead.
                for (int i = 0; i < mHeroBtns.Length; i++)
                {
                    mHeroBtns[i].onClick.RemoveAllListeners();
                }
                mHeroBtns = null;
            }

            if (mLoopVerticalScrollRect != null)
            {
                this.mLoopVerticalScrollRect.RemoveEventListener(ONSUBMIT, OnSubmitTask);
                this.mLoopVerticalScrollRect.RemoveEventListener(ONSELECT, ShowHeoItem);
                this.mLoopVerticalScrollRect.RemoveEventListener(SevenItemCell.OnBeginDragEventID, OnBeginDragEvent);
                this.mLoopVerticalScrollRect.RemoveEventListener(SevenItemCell.OnEndDragEventID, OnEndDragEvent);
                this.mLoopVerticalScrollRect.RemoveEventListener(SevenItemCell.OnDragEventID, OnDragEvent);
                this.mLoopVerticalScrollRect.RemoveEventListener(SevenItemCell.OnScrollEventID, OnScrollEvent);
                mLoopVerticalScrollRect.ClearCells();
            }

            if (mArmyActivityBtn != null)
            {
                mArmyActivityBtn.onClick.RemoveListener(OnArmyActivityBtnClick);
            }

            if(mSevenActivityBtn != null)
            {
                mSevenActivityBtn.onClick.RemoveListener(OnSevenActivityBtnClick);
            }

            if (mHeroActivityBtn != null)
            {
                mHeroActivityBtn.onClick.RemoveListener(OnHeroActivityBtnClick);
            }

            // The global red-point listener and the login count binding added in OnStart are
            // removed here.
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);
            API.Role.UnBindProp("MonthlyLoginCount", OnLoginCountChange);

            if(mShowHeroBGBtn != null)
            {
                mShowHeroBGBtn.onClick.RemoveListener(OnHeroPhotoImageBtnClick);
            }

            base.OnDestroy();
        }

        private void OnClickCloseHandler()
        {
            DispatchEvent(new UIEvent((int)SevenDayTaskPanelEvent.Close, null));
        }

        /// <summary>
        /// Cells forward pointer events as BubbleEvents that carry the PointerEventData in slot 0.
        /// Passing it to the scroll rect's matching handler lets a drag that starts on a cell still
        /// move the list. The next three handlers do the same for end drag, drag and scroll.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            var evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                PointerEventData eventData = evt.data.GetObject(0) as PointerEventData;
                if(eventData != null && mLoopVerticalScrollRect != null)
                {
                    mLoopVerticalScrollRect.OnBeginDrag(eventData);
                }
            }
        }

        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            var evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                PointerEventData eventData = evt.data.GetObject(0) as PointerEventData;
                if (eventData != null && mLoopVerticalScrollRect != null)
                {
                    mLoopVerticalScrollRect.OnEndDrag(eventData);
                }
            }
        }

        public void OnDragEvent(BubbleEventBase bEvent)
        {
            var evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                PointerEventData eventData = evt.data.GetObject(0) as PointerEventData;
                if (eventData != null && mLoopVerticalScrollRect != null)
                {
                    mLoopVerticalScrollRect.OnDrag(eventData);
                }
            }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            var evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                PointerEventData eventData = evt.data.GetObject(0) as PointerEventData;
                if (eventData != null && mLoopVerticalScrollRect != null)
                {
                    mLoopVerticalScrollRect.OnScroll(eventData);
                }
            }
        }
    }
}
