/*
 * Shows the assist panel for hero officers and their dispatch events. It lists the officer posts,
 * the chat for the selected hero, that hero's event choices or pending gift, and the city's
 * capital figures. Selection arrives as bubbled events from the profession list cells or through
 * RefreshSelect; each path stores the hero position in mSelHeroPos before rebuilding the event and
 * chat views. Data-change events and record callbacks restart one shared 0.2-second timer, so
 * bursts of updates for the selected hero collapse into a single DelayUpdateUI rebuild. Player
 * actions go to the server as custom messages, and OnDestroy undoes every listener and the timer
 * that OnStart or the events set up.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Civilization.Core.Net;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Expects OnStart to run before any update method, because those methods dereference the child
    /// widgets it looks up without null checks.
    /// </summary>
    public class AssistInteractPanel : IPanel
    {
        /// <summary>
        /// UI event ids. AFTER_SHOW_PANEL is dispatched from OnShow; OFFICER_CHOICE and ON_INTERACT
        /// are the ids the profession list cells bubble up and OnStart subscribes to.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 1000;
        public const int OFFICER_CHOICE = 1001;
        public const int ON_INTERACT = 1002;

        /// <summary>
        /// One name shared by both change handlers, so a change from either source cancels and
        /// restarts the same pending refresh instead of queuing a second one.
        /// </summary>
        private const string HeroAssistPropChangeTimer = "HeroAssistPropChangeTimer";

        /// <summary>
        /// Position of the hero whose events and chat are shown. It must be set before
        /// UpdateEventUI runs, because the AJS_NONE cells are built with this field rather than
        /// with the method's argument.
        /// </summary>
        private int mSelHeroPos;
        private RawImage mMask;
        private CRawImage bgImg;
        private CRawImage stableImg;
        private CRawImage boomImg;
        private CText mCopperAmount;
        private CText mSilverAmount;
        private CText mStableAmount;
        private CText mBoomAmount;
        private CButton mProsperityBtn;
        private CButton mSafeBtn;
        private Button mSilverBtn;
        private Button mInterBtnClose;
        private CButton mGetItemBtn;
        private CText mGetItemTxt;
        private CText mProfessionCountTxt;
        private LoopVerticalScrollRect mChatScroll;
        private LoopVerticalScrollRect mProfessionScroll;
        private LoopHorizontalScrollRect mItemScroll;
        private GameObject mObtainObj;
        private LoopVerticalScrollRect mInteractScroll;

        /// <summary>
        /// Passes the panel's resource name and a flag to the base panel.
        /// </summary>
        public AssistInteractPanel() : base("AssistInteractPanel", true)
        {

        }

        /// <summary>
        /// Looks up the child widgets and wires their handlers. Every subscription made here has a
        /// matching removal in OnDestroy, so a new listener added here needs one added there too.
        /// </summary>
        public override void OnStart()
        {
            mStableAmount = GetChild<CText>("Capital/Safe/Text");
            mBoomAmount = GetChild<CText>("Capital/Prosperity/Text");
            mCopperAmount = GetChild<CText>("Capital/Copper/Text");
            mSilverAmount = GetChild<CText>("Capital/Silver/Text");

            mInterBtnClose = GetChild<Button>("UIFrame/btnClose");
            mInterBtnClose.onClick.AddListener(OnClickCloseHandler);

            // Cell classes must be set before any SetObjectsToFill, since each scroll builds its
            // cells from that class.
            mChatScroll = GetChild<LoopVerticalScrollRect>("ChatScroll");
            mChatScroll.SetCellClass<FakeChatCell>();

            mProfessionCountTxt = GetChild<CText>("Profession/Count");
            mProfessionScroll = GetChild<LoopVerticalScrollRect>("ProfessionScroll");
            mProfessionScroll.SetCellClass<AssistChoiceInterCell>();
            // Both ids are bubbled up from AssistChoiceInterCell instances inside the profession
            // list.
            mProfessionScroll.AddEventListener(OFFICER_CHOICE, OnChoiceOfficer);
            mProfessionScroll.AddEventListener(ON_INTERACT, OnAssistInteract);

            // The prosperity and stability backgrounds share one handler that shows both values in
            // a message box.
            mProsperityBtn = GetChild<CButton>("Capital/Prosperity/Bg");
            mProsperityBtn.onClick.AddListener(OnDesBtn);

            mSafeBtn = GetChild<CButton>("Capital/Safe/Bg");
            mSafeBtn.onClick.AddListener(OnDesBtn);

            mItemScroll = GetChild<LoopHorizontalScrollRect>("Actions/ObtainItems/ItemScroll");
            mItemScroll.SetCellClass<PropItemCellClass2>();
            mInteractScroll = GetChild<LoopVerticalScrollRect>("Actions/InteractScroll");
            mInteractScroll.SetCellClass<AssistInterCell>();
            // The interaction list raises a choice event, sent straight to the server, and a
            // claim-gift event, which uses the event overload of OnObtainGift.
            mInteractScroll.AddEventListener(AssistInterCell.ONCLICK_ASSISTINTER, OnSelectAssistInter);
            mInteractScroll.AddEventListener(AssistInterCell.ONCLICK_OBTAIN_GIFT, OnObtainGift);

            // The silver add button is optional in the layout, so it is only wired when found.
            mSilverBtn = GetChild<Button>("Capital/Silver/Add (4)");
            if (mSilverBtn != null)
            {
                mSilverBtn.onClick.AddListener(OnSliverBtnClick);
            }

            // The officer record callback is only registered if the assist data service is already
            // running when the panel starts; otherwise profession changes reach the panel only
            // through the timer refresh.
            if (API.DataService.StateRunning<HeroAssistDataService>())
            {
                API.DataService.Get<HeroAssistDataService>().mHeroOfficerRecord.RegistCallback(OnHeroOfficerRecordChange);
            }

            // Both global events are routed to handlers that filter on the selected hero and
            // debounce through the shared timer.
            API.Event.Add(EventDefine.Reserved_Message_Define_1, OnHeroAssitInteractDataChange);
            API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);

            mMask = GetChild<RawImage>("UIFrame/Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            bgImg = GetChild<CRawImage>("UIFrame/Background");
            // Empty paths make SetBGImg fall back to the default office background for the current
            // city style.
            SetBGImg(string.Empty, string.Empty);
            stableImg = GetChild<CRawImage>("Capital/Safe/Icon");
            if (stableImg != null)
            {
                API.UITools.SetRawImage(stableImg, ResourceDefine.ItemIcon, "Safe");
            }

            boomImg = GetChild<CRawImage>("Capital/Prosperity/Icon");
            if (boomImg != null)
            {
                API.UITools.SetRawImage(boomImg, ResourceDefine.ItemIcon, "Prosperity");
            }

            // The claim button uses the parameterless OnObtainGift, which shows the award popup
            // locally before sending the claim.
            mGetItemBtn = GetChild<CButton>("Actions/ObtainItems/GetItemBtn");
            if (mGetItemBtn != null)
            {
                mGetItemBtn.onClick.AddListener(OnObtainGift);
            }

            mGetItemTxt = GetChild<CText>("Actions/ObtainItems/GetItemBtn/Text");
            mObtainObj = GetChild("Actions/ObtainItems");
        }

        /// <summary>
        /// Opens the shop only when the game config entry OpenPayPanel is exactly "1"; any other
        /// value, including empty, leaves the click with no effect.
        /// </summary>
        private void OnSliverBtnClick()
        {
            String ac = API.Text.GetGameConfigString("OpenPayPanel");
            if (ac == "1")
            {
                API.UIService.Open<ShopPanelService>();
            }
        }

        /// <summary>
        /// Picks the background by city style: style 1 uses the china path, any other style uses
        /// the europe path, and an empty path falls back to the fixed default name for that style.
        /// Example: style 1 with china empty loads ChineseOffice.
        /// </summary>
        private void SetBGImg(string europe, string china)
        {
            if (bgImg != null)
            {
                if (API.Role.InnerCityStyle == 1)
                {
                    if (string.IsNullOrEmpty(china))
                    {
                        API.UITools.SetRawImage(bgImg, ResourceDefine.BackgroundPath, "ChineseOffice");
                    }
                    else
                    {
                        API.UITools.SetRawImage(bgImg, ResourceDefine.BackgroundPath, china);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(europe))
                    {
                        API.UITools.SetRawImage(bgImg, ResourceDefine.BackgroundPath, "EuropeanOffice");
                    }
                    else
                    {
                        API.UITools.SetRawImage(bgImg, ResourceDefine.BackgroundPath, europe);
                    }
                }
            }
        }

        /// <summary>
        /// 详情按钮
        /// </summary>
        public void OnDesBtn()
        {
            // Both values come from the role, not the capital service, and are formatted with the
            // same currency formatter the capital labels use.
            var strBoom = API.Tools.CurrencyToString(API.Role.CityBoom);
            var strStable = API.Tools.CurrencyToString(API.Role.CityStable);

            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_HeroGPInter19", strBoom, strStable));
        }

        /// <summary>
        /// Dispatches AFTER_SHOW_PANEL before filling the list, then rebuilds the profession list
        /// with refill so it scrolls back to its start on each show.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL, null));

            UpdateProfessionUI(true);
        }

        /// <summary>
        /// Public entry point for choosing a hero from outside; stores the position first so
        /// UpdateEventUI builds AJS_NONE cells for this hero.
        /// </summary>
        public void RefreshSelect(int heroPos)
        {
            mSelHeroPos = heroPos;
            UpdateEventUI(heroPos);
            UpdateChatUI(heroPos);
        }

        /// <summary>
        /// Rebuilds the chat for the hero at heroPos. The list is cleared first, so any early
        /// return leaves the chat empty, and the capital labels are only refreshed when the method
        /// reaches its end.
        /// </summary>
        public void UpdateChatUI(int heroPos)
        {
            mChatScroll.ClearCells(false);

            var DAJEventDataSer = API.Serial.GetXmlSerializer<DAJEventSer>();
            // Without the general service or the event table there is nothing to show, and the
            // background is left as it was.
            if (!API.DataService.StateRunning<GeneralInfoService>() || DAJEventDataSer == null)
            {
                return;
            }
            var generalInfoService = API.DataService.Get<GeneralInfoService>();
            var general = generalInfoService.GetGeneralByPos(heroPos);
            if (general == null)
            {
                SetBGImg(string.Empty, string.Empty);
                return;
            }
            // Every chat line for this hero uses the same hero path.
            var heroPath = API.UITools.GetHeroPath(general.strID);
            var fakeChatDataList = new List<FakeChatData>();

            //武府名人对话
            var assistJob = general.AssistJob;
            var officerType = general.CurOfficer;
            // The officer table supplies an opening line keyed by the hero's assist job and
            // current officer; an empty entry adds no line.
            var dataSet = API.Serial.GetXmlSerializer<DHeroOfficerExpSer>();
            if (dataSet != null)
            {
                var content = dataSet.GetFirstChat((int)assistJob, (int)officerType);
                if (!string.IsNullOrEmpty(content))
                {
                    fakeChatDataList.Add(new FakeChatData(API.Text.GetUIString(content), true, heroPath, 20, false));
                }
            }

            // The event looked up by the hero's current event id decides the background; with no
            // match the defaults are used and no state-specific lines are added.
            var dAJEventInfo = DAJEventDataSer.Get(general.CurEventID);
            if (dAJEventInfo == null)
            {
                SetBGImg(string.Empty, string.Empty);
            }
            else
            {
                SetBGImg(dAJEventInfo.ErupoeBG, dAJEventInfo.ChinaBG);

                // Only the accepted and finished-waiting-for-gift states add lines. Any state
                // outside the three listed cases also hides the interaction list and the obtain
                // area.
                switch (general.AJState)
                {
                    case General.AJStateEnum.AJS_ACCEPT:
                    {
                        if (dAJEventInfo == null)
                        {
                            return;
                        }
                        // Accepted: one line naming the event and one naming the event with its
                        // formatted duration.
                        fakeChatDataList.Add(new FakeChatData(API.Text.GetUIString("UI_HeroGPInter10", API.Text.GetUIString(dAJEventInfo.Desc)), false, heroPath));
                        fakeChatDataList.Add(new FakeChatData(API.Text.GetUIString("UI_HeroGPInter15", API.Text.GetUIString(dAJEventInfo.Desc), API.UITools.GetTimeContent2( dAJEventInfo.NeedTime)), true, heroPath, 20, true));
                    }
                        break;
                    case General.AJStateEnum.AJS_NONE:
                        break;
                    case General.AJStateEnum.AJS_OVER_WAITGIFT:
                    {
                        if (dAJEventInfo == null)
                        {
                            return;
                        }
                        // Finished: repeats the two event lines, then builds one summary line from
                        // the rewards.
                        var suitName = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", general.nCharacterSuitID));
                        var professName = API.Text.GetNameString(general.CurOfficer.ToString());
                        fakeChatDataList.Add(new FakeChatData(API.Text.GetUIString("UI_HeroGPInter10",API.Text.GetUIString(dAJEventInfo.Desc)), false, heroPath));
                        fakeChatDataList.Add(new FakeChatData(API.Text.GetUIString("UI_HeroGPInter15",API.Text.GetUIString(dAJEventInfo.Desc),API.UITools.GetTimeContent2( dAJEventInfo.NeedTime)), true, heroPath, 30, true));
                        // The summary starts with hero exp and assist exp; prosperity and
                        // stability text is added only when the change is non-zero, with separate
                        // strings for gains and losses. Example: boom +5 and stable 0 adds only
                        // the UI_HeroGPInter20 piece.
                        var content = API.Text.GetUIString("UI_HeroGPInter12",general.AJAddHeroExp.ToString(),API.Text.GetUIString("UI_HeroGP_04"),general.AJAddAJExp.ToString());
                        if (general.AJAddCityBoom > 0)
                        {
                            content = API.StringHelper.StringBuilder(content,API.Text.GetUIString("UI_HeroGPInter20", general.AJAddCityBoom.ToString()));
                        }
                        else if (general.AJAddCityBoom < 0)
                        {
                            content = API.StringHelper.StringBuilder(content,API.Text.GetUIString("UI_HeroGPInter21", general.AJAddCityBoom.ToString()));
                        }

                        if (general.AJAddCityStable > 0)
                        {
                            content = API.StringHelper.StringBuilder(content,API.Text.GetUIString("UI_HeroGPInter22", general.AJAddCityStable.ToString()));
                        }
                        else if (general.AJAddCityStable < 0)
                        {
                            content = API.StringHelper.StringBuilder(content, API.Text.GetUIString("UI_HeroGPInter23", general.AJAddCityStable.ToString()));
                        }

                        // The server's end-info key is localised first; if it gives nothing, a
                        // generic text built from the event description is used instead. The final
                        // line is that text, then the reward summary, then a closing string.
                        var txt = API.Text.GetUIString(general.AJEndInfo);
                        if (string.IsNullOrEmpty(txt))
                        {
                            txt = API.Text.GetUIString("UI_HeroGPInter25",API.Text.GetUIString(dAJEventInfo.Desc));
                        }
                        content = API.StringHelper.StringBuilder(txt, content,API.Text.GetUIString("UI_HeroGPInter24"));

                        fakeChatDataList.Add(new FakeChatData(content, true, heroPath, 5, true));
                    }
                        break;
                    default:
                        mInteractScroll.gameObject.SetActive(false);
                        mObtainObj.SetActive(false);
                        break;
                }
            }

            // Filled from the end so the newest line is visible.
            mChatScroll.SetObjectsToFill(new ArrayList(fakeChatDataList));
            mChatScroll.RefillCellsFromEnd();
            UpdateCapital();
        }

        /// <summary>
        /// Copper and silver are only updated while the capital service runs, so they keep their
        /// old text otherwise; prosperity and stability always come from the role.
        /// </summary>
        void UpdateCapital()
        {
            if (API.DataService.StateRunning<CapitalService>())
            {
                var capitalService = API.DataService.Get<CapitalService>();
                if (capitalService != null)
                {
                    mCopperAmount.text = API.Tools.CurrencyToString(capitalService.Copprer);
                    mSilverAmount.text = capitalService.Silver.ToString();
                }
            }
            mBoomAmount.text = API.Tools.CurrencyToString(API.Role.CityBoom);
            mStableAmount.text = API.Tools.CurrencyToString(API.Role.CityStable);
        }

        /// <summary>
        /// Resets the obtain area and both action lists, asks the assist service for this hero's
        /// event record, then shows either the interaction list or the obtain area by the hero's
        /// state. A missing service or hero leaves both hidden or empty.
        /// </summary>
        public void UpdateEventUI(int heroPos)
        {
            mObtainObj.SetActive(false);
            mItemScroll.ClearCells(false);
            mInteractScroll.ClearCells(false);
            var generalInfoService = API.DataService.Get<GeneralInfoService>();
            var heroAssistDataService = API.DataService.Get<HeroAssistDataService>();
            if (generalInfoService == null || heroAssistDataService == null)
            {
                return;
            }
            heroAssistDataService.QueryHeroAJRecordData(heroPos);
            var general = generalInfoService.GetGeneralByPos(heroPos);
            if (general == null)
            {
                return;
            }

            // States other than these three leave the interaction list cleared but with its
            // visibility unchanged.
            switch (general.AJState)
            {
                case General.AJStateEnum.AJS_ACCEPT:
                        mInteractScroll.ClearCells(false);
                        mInteractScroll.gameObject.SetActive(true);
                        mObtainObj.SetActive(false);
                    break;
                case General.AJStateEnum.AJS_OVER_WAITGIFT:
                    mInteractScroll.ClearCells(false);
                    mInteractScroll.gameObject.SetActive(false);
                    mObtainObj.SetActive(true);
                    // The gift string is parsed into item cells and the claim button is shown. Its
                    // text reads UIEnsure when parsing yields no items, for example when the
                    // string holds only separators.
                    if (!string.IsNullOrEmpty(general.AJGiftInfo))
                    {
                        var itemInfos = ParseGiftInfo(general.AJGiftInfo);
                        mItemScroll.ClearCells(false);
                        mItemScroll.SetObjectsToFill(new ArrayList(itemInfos));
                        mItemScroll.RefreshCells();
                        mGetItemBtn.gameObject.SetActive(true);
                        mGetItemTxt.text = API.Text.GetUIString(itemInfos.Count == 0 ? "UIEnsure" : "UI_HeroGPInter08");
                    }
                    else
                    {
                        // With no gift string the claim button's visibility is left as is and only
                        // its text changes to UIEnsure.
                        mItemScroll.ClearCells(false);
                        mGetItemTxt.text = API.Text.GetUIString("UIEnsure");
                    }
                    break;
                case General.AJStateEnum.AJS_NONE:
                    // Each event record becomes one cell holding the selected hero position, the
                    // record row and the event id; the cell bubbles this data back when chosen.
                    var eventRecords = heroAssistDataService.GetAssistEventData(heroPos);
                    var assistInterCellDatas = new List<AssistInterCellData>();
                    for (int i = 0; i < eventRecords.Count; i++)
                    {
                        assistInterCellDatas.Add(new AssistInterCellData(mSelHeroPos, eventRecords[i].row, eventRecords[i].eventID));
                    }
                    mInteractScroll.ClearCells(false);
                    mInteractScroll.SetObjectsToFill(new ArrayList(assistInterCellDatas));
                    mInteractScroll.RefreshCells();
                    mInteractScroll.gameObject.SetActive(true);
                    mObtainObj.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Splits the gift string on ';' and each part on ',' and makes one ItemInfo from each
        /// non-empty piece, with no merging. Example: "a:2,b:1;a:3" gives three items, while the
        /// award popup built in OnObtainGift shows a as 5.
        /// </summary>
        private List<ItemInfo> ParseGiftInfo(string ajGiftInfo)
        {
            var ret = new List<ItemInfo>();
            var kvs = ajGiftInfo.Split(';');

            for (var j = 0; j < kvs.Length; j++)
            {
                var kv = kvs[j].Split(',');
                for (var i = 0; i < kv.Length; i++)
                {
                    if (!string.IsNullOrEmpty(kv[i]))
                    {
                        ret.Add(new ItemInfo(kv[i]));
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds the officer list from the assist service's officer record: one cell per record,
        /// with the general when a hero sits in that post. The count label shows occupied posts
        /// against open posts. refillCells also resets the scroll, which only OnShow asks for.
        /// </summary>
        public void UpdateProfessionUI(bool refillCells = false)
        {
            var heroAssistDataService = API.DataService.Get<HeroAssistDataService>();
            var generalInfoService = API.DataService.Get<GeneralInfoService>();
            if (heroAssistDataService == null || generalInfoService == null)
            {
                return;
            }
            var heroOfficerRecord = heroAssistDataService.mHeroOfficerRecord;
            if (heroOfficerRecord == null || heroOfficerRecord.Data == null)
            {
               return;
            }

            var data = heroOfficerRecord.Data;
            var assistChoiceCellData = new List<AssistChoiceCellData>();
            // A post counts as occupied whenever HeroPos is not 0, whether or not it is open, so
            // the first number can exceed the second.
            var challengedCount = 0;
            var openedCount = 0;
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i].IsOpen == 1)
                {
                    openedCount++;
                }
                if (data[i].HeroPos == 0)
                {
                    assistChoiceCellData.Add(new AssistChoiceCellData(null, data[i].OfficerType, data[i].IsOpen == 1));
                }
                else
                {
                    challengedCount++;
                    var general = generalInfoService.GetGeneralByPos(data[i].HeroPos);
                    assistChoiceCellData.Add(new AssistChoiceCellData(general, data[i].OfficerType, data[i].IsOpen == 1));
                }
            }
            // Sorted by the city level each post needs, lowest first. List.Sort is not stable, so
            // posts needing the same level can change order between rebuilds.
            assistChoiceCellData.Sort(SortProfessionList);
            if (mProfessionCountTxt != null)
            {
                mProfessionCountTxt.text = API.Text.GetUIString("UI_DailyActivity_10", challengedCount, openedCount);
            }

            if (mProfessionScroll != null)
            {
                mProfessionScroll.SetObjectsToFill(new ArrayList(assistChoiceCellData));
                mProfessionScroll.RefreshCells();
                if (refillCells)
                {
                    mProfessionScroll.RefillCells();
                }

                // Forces layout now so the refreshed cells get their sizes in this frame.
                Canvas.ForceUpdateCanvases();
            }
            UpdateCapital();
        }

        /// <summary>
        /// Comparison for the officer list: returns -1 when the left post needs a lower city level
        /// than the right, 1 when higher, else 0. With a null cell or no table every pair compares
        /// equal.
        /// </summary>
        int SortProfessionList(AssistChoiceCellData l, AssistChoiceCellData r)
        {
            var dataSet = API.Serial.GetXmlSerializer<DHeroOfficerExpSer>();
            if (l == null || r == null || dataSet == null)
            {
                return 0;
            }
            var rLimit = dataSet.GetNeedCityLevel((int)l.ChoiceOfficerType);
            var lLimit = dataSet.GetNeedCityLevel((int)r.ChoiceOfficerType);
            if (rLimit < lLimit)
            {
                return -1;
            }
            if (rLimit > lLimit)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Any change to the officer record, of any mode or row, rebuilds the whole officer list
        /// without refilling.
        /// </summary>
        private void OnHeroOfficerRecordChange(RecordMode mode, Record<HeroOfficerData> record, HeroOfficerData item, int row)
        {
            UpdateProfessionUI();
        }

        /// <summary>
        /// Reacts only to update-view events whose general (index 1 of the event data, view mode at
        /// index 0) is the selected hero, and then restarts the shared timer.
        /// </summary>
        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            var @var = oEvent.data;
            if (@var != null)
            {
                var viewMode = (ViewMode)@var.GetInt(0);
                if (viewMode == ViewMode.UPDATEVIEWOBJ)
                {
                    var general = @var.GetObject(1) as General;
                    if (general != null && general.objIndex == mSelHeroPos)
                    {
                        if (Helper.Timer.IsHaveTimer(HeroAssistPropChangeTimer))
                        {
                            Helper.Timer.DestroyTimer(HeroAssistPropChangeTimer);
                        }
                        // Destroying and recreating the timer restarts the 0.2-second wait, so
                        // several changes inside that window give one rebuild.
                        Helper.Timer.CreateNormalTimer(HeroAssistPropChangeTimer, 0.2f, DelayUpdateUI);
                    }
                }
            }
        }

        /// <summary>
        /// Debounced rebuild of event, chat and officer views for the stored position.
        /// </summary>
        void DelayUpdateUI(VarStore @var)
        {
            UpdateEventUI(mSelHeroPos);
            UpdateChatUI(mSelHeroPos);
            UpdateProfessionUI();
        }

        /// <summary>
        /// The event data carries the hero position at index 0; only the selected hero triggers the
        /// debounced rebuild.
        /// </summary>
        private void OnHeroAssitInteractDataChange(ObjectEvent oEvent)
        {
            var data = oEvent.data;
            if (data != null)
            {
                var heroPos = data.GetInt(0);
                if (heroPos == mSelHeroPos)
                {
                    if (Helper.Timer.IsHaveTimer(HeroAssistPropChangeTimer))
                    {
                        Helper.Timer.DestroyTimer(HeroAssistPropChangeTimer);
                    }
                    Helper.Timer.CreateNormalTimer(HeroAssistPropChangeTimer, 0.2f, DelayUpdateUI);
                }
            }
        }

        /// <summary>
        /// Bubbled from an officer cell when its hero is chosen. The data holds the hero position
        /// at index 0 and the list index to select at index 2; the position is stored before the
        /// views are rebuilt.
        /// </summary>
        private void OnAssistInteract(BubbleEventBase bEvent)
        {
            var uiEvent = bEvent as UIEvent;
            if (uiEvent == null || uiEvent.data == null)
            {
                return;
            }
            var heroPos = uiEvent.data.GetInt(0);
            mSelHeroPos = heroPos;
            var officerType = (HeroAssistDef.OfficerType)uiEvent.data.GetInt(1);
            var selectIndex = uiEvent.data.GetInt(2);
            var heroAssistDataService = API.DataService.Get<HeroAssistDataService>();
            if (heroAssistDataService == null)
            {
                return;
            }
            heroAssistDataService.QueryHeroAJRecordData(heroPos);
            UpdateEventUI(heroPos);
            UpdateChatUI(heroPos);
            // Reapplying the selection and refreshing makes the cells redraw their highlight.
            mProfessionScroll.SelectedIndex = selectIndex;
            mProfessionScroll.RefreshCells();
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// Bubbled from an officer cell. The data holds the cell index at 0, the index to keep
        /// selected at 2, the hero position at 3 and whether the post is open at 4. The hero's
        /// views are rebuilt either way, but the choice panel opens only for an open post and
        /// receives the whole event data.
        /// </summary>
        private void OnChoiceOfficer(BubbleEventBase bEvent)
        {
            var uiEvent = bEvent as UIEvent;
            if (uiEvent == null || uiEvent.data == null)
            {
                return;
            }
            var index = uiEvent.data.GetInt(0);
            var preIndex = uiEvent.data.GetInt(2);
            var heroPos = uiEvent.data.GetInt(3);
            var isOpen = uiEvent.data.GetBool(4);
            mSelHeroPos = heroPos;
            UpdateEventUI(heroPos);
            UpdateChatUI(heroPos);
            mProfessionScroll.SelectedIndex = preIndex;
            mProfessionScroll.RefreshCells();
            if (isOpen)
            {
                API.UIService.Open<AssistChoicePanelService>(uiEvent.data);
            }
        }

        /// <summary>
        /// 点击领取事件派遣奖励 
        /// </summary>
        private void OnObtainGift()
        {
            var generalInfoService = API.DataService.Get<GeneralInfoService>();
            var general = generalInfoService.GetGeneralByPos(mSelHeroPos);
            // The award popup is only local display. A piece without ':' is skipped, and the
            // counts of a key that appears twice are added together.
            if (general != null && !string.IsNullOrEmpty(general.AJGiftInfo))
            {
                // Only pieces of the form key:count are read; parsing stops at the first two ':'
                // fields and the count goes through IntParse.
                var item = new Dictionary<string, int>();
                var kvs = general.AJGiftInfo.Split(';');
                for (var j = 0; j < kvs.Length; j++)
                {
                    if (!string.IsNullOrEmpty(kvs[j]))
                    {
                        var kv = kvs[j].Split(',');
                        for (var i = 0; i < kv.Length; i++)
                        {
                            var rkv = kv[i].Split(':');
                            if (rkv.Length >= 2)
                            {
                                item[rkv[0]] = (item.ContainsKey(rkv[0]) ? item[rkv[0]] : 0) + API.Tools.IntParse(rkv[1]);
                            }
                        }
                    }
                }
                API.CommonUI.ShowAwardPanel(item);
            }

            // The claim is sent for the stored position even when no hero or gift string was
            // found, so the server still receives the request.
            var msgBody_0 = VarStore.CreateVarStore();
            msgBody_0.AddInt(mSelHeroPos);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_DRAW_AJEVENT_GIFT, msgBody_0);
        }

        /// <summary>
        /// Forwards the interaction cell's event data to the server unchanged, as the process-event
        /// message.
        /// </summary>
        private void OnSelectAssistInter(BubbleEventBase bEvent)
        {
            var uiEvent = bEvent as UIEvent;
            if (uiEvent == null || uiEvent.data == null)
            {
                return;
            }
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PROC_EVENT, uiEvent.data);
        }

        /// <summary>
        /// Claim raised from an interaction cell: the cell's data goes to the server as is, without
        /// the local award popup the button path shows.
        /// </summary>
        private void OnObtainGift(BubbleEventBase bEvent)
        {
            var uiEvent = bEvent as UIEvent;
            if (uiEvent == null || uiEvent.data == null)
            {
                return;
            }
            var heroPos = uiEvent.data.GetInt(0);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_DRAW_AJEVENT_GIFT, uiEvent.data);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        void OnClickShowPropDetail()
        {

        }

        /// <summary>
        /// Removes what OnStart and the event handlers added, in any order, since each step stands
        /// alone. The officer record callback is only unregistered while the assist service runs.
        /// </summary>
        public override void OnDestroy()
        {
            if (mInterBtnClose != null)
            {
                mInterBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mInterBtnClose = null;
            }

            // Listeners are removed before clearing the cells so no cell event reaches this panel
            // during teardown.
            if (mChatScroll != null)
            {
                mChatScroll.RemoveEventListeners();
                mChatScroll.ClearCells();
                mChatScroll = null;
            }

            if (mProfessionScroll != null)
            {
                mProfessionScroll.RemoveEventListeners();
                mProfessionScroll.ClearCells();
                mProfessionScroll = null;
            }

            if (mItemScroll != null)
            {
                mItemScroll.RemoveEventListeners();
                mItemScroll.ClearCells();
                mItemScroll = null;
            }

            if (mInteractScroll != null)
            {
                mInteractScroll.RemoveEventListeners();
                mInteractScroll.ClearCells();
                mInteractScroll = null;
            }

            if (mProsperityBtn != null)
            {
                mProsperityBtn.onClick.RemoveAllListeners();
                mProsperityBtn = null;
            }

            if (mSafeBtn != null)
            {
                mSafeBtn.onClick.RemoveAllListeners();
                mSafeBtn = null;
            }

            if (API.DataService.StateRunning<HeroAssistDataService>())
            {
                API.DataService.Get<HeroAssistDataService>().mHeroOfficerRecord.UnRegistCallback(OnHeroOfficerRecordChange);
            }

            if (mGetItemBtn != null)
            {
                mGetItemBtn.onClick.RemoveListener(OnObtainGift);
                mGetItemBtn = null;
            }

            if (mSilverBtn != null)
            {
                mSilverBtn.onClick.RemoveListener(OnSliverBtnClick);
                mSilverBtn = null;
            }

            API.Event.Remove(EventDefine.Reserved_Message_Define_1, OnHeroAssitInteractDataChange);
            API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
            // A pending refresh timer is destroyed so DelayUpdateUI cannot run on the nulled
            // widgets after destruction.
            if (Helper.Timer.IsHaveTimer(HeroAssistPropChangeTimer))
            {
                Helper.Timer.DestroyTimer(HeroAssistPropChangeTimer);
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Bubbles a close request to whatever owns the panel rather than hiding the panel itself.
        /// </summary>
        private void OnClickCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }
}
