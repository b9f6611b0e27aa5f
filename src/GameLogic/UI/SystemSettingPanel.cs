/*
 * Runs the system settings panel: OnStart looks up the child widgets by path and hooks each
 * toggle, slider or toggle group to a handler that writes the new value into a property of
 * API.Setting. OnShow pushes the stored settings back into the widgets (InitUI), sets which
 * language, notice, logout, repair and account controls are visible (SetLanguageItem, InitRepair),
 * and then selects the Game page. Tab switching goes through the TabState property, which
 * activates one sub-view from the mSubViewGo dictionary built at the end of OnStart. Cells in the
 * repair list raise bubble events that open confirmation boxes and then reset local data or send
 * server messages. The close, repair and record buttons only dispatch UIEvents for the panel's
 * owner. OnDestroy detaches listeners and drops references.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Event;
    using Civilization.Core.Helpers;
    using Civilization.Core.Interface;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Manager;
    using Civilization.GameLogic.SystemSetting;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.Launch;
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using Civilization.Launch.Helpers;
    using Civilization.Launch.Language;
    using Civilization.Launch.Utils;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;

    /// <summary>
    /// Panel lifecycle comes from IPanel: OnStart runs first and fills every field below, OnShow
    /// runs on each display, and OnDestroy releases what OnStart wired. The handlers in between are
    /// only reached through the listeners OnStart registers.
    /// </summary>
    public class SystemSettingPanel : IPanel
    {
        /// <summary>
        /// Event id sent by OnClickBtnRepairHandler; the panel never reacts to it itself, so the
        /// work is done by whoever listens to this panel's UIEvents.
        /// </summary>
        public const int REPAIR_GAME_DATA = 30001;
        /// <summary>
        /// Event id sent by OnVideoRecordClickHandler with null data; like REPAIR_GAME_DATA it is
        /// only dispatched here, never handled.
        /// </summary>
        public const int REPLAYKIT_SWITCH = 30002;

        /// <summary>
        /// Close button in the frame; it shares OnClickBtnCloseHandler with the mask button below.
        /// </summary>
        private CButton mbtnClose;
        /// <summary>
        /// Full-panel mask of plain Button type, so a click outside the frame closes the panel in
        /// the same way as mbtnClose.
        /// </summary>
        protected Button mMaskBtn;
        private CButton mbtnLogOut;
        private CButton mbtnRepair;
        private CToggle mTroggleSound;
        private Slider mSoundSlider;
        private CToggle mTroggleMusic;
        private Slider mMusicSlider;


        /// <summary>
        /// Chat level slider; its minimum, maximum and value are filled in InitUI from
        /// API.Setting.ChatLevelLimitLow, ChatLevelLimitTop and ChatLevelLimit, and the two CText
        /// fields after the title show those bounds.
        /// </summary>
        private Slider mSliderChat;
        private CText mTextChatTitle;
        private CText mTextChatLimit;
        private CText mTextChatLow;
        private CToggle mToggleShowDiscord;
        private CToggle mToggleReportPreview;
        private CToggle mTroggleShowMarchStyle;
        /// <summary>
        /// Toggle group whose ToggleIndex is cast straight to
        /// SystemSettingManager.ArmyLightingEnum, so the order of toggles in the group must match
        /// the enum's numeric values.
        /// </summary>
        private CToggleGroup mToggleArmyLighting;
        private CToggle mTroggleAreaLine;
        /// <summary>
        /// Row for the world scene name option; OnStart shows it only when LaunchInfo.bGM is set,
        /// though its toggle is still wired in every build.
        /// </summary>
        private GameObject mToggleWorldSceneNameObj;
        private CToggle mToggleWorldSceneName;
        /// <summary>
        /// March setting row; hidden on Windows builds and shown on every other platform by
        /// OnStart.
        /// </summary>
        private GameObject mMarchSettingObj;
        private CText mMarchTitle;
        private Slider mMarchSlider;
        private CText mMarchLow;
        private CText mMarchLimit;

        /// <summary>
        /// Battle alert slider; its bounds and label are written as percentages in InitUI, and
        /// every change also sends an event through API.Event.
        /// </summary>
        private Slider mSliderBattleAlert;
        private CText mTextBattleAlertLow;
        private CText mTextBattleAlertLimit;
        private CText mTextBattleAlertTitle;

        /// <summary>
        /// Battle effect slider; its low, max and title labels are turned from stage numbers into
        /// text by ConvertStageIntToStr.
        /// </summary>
        private Slider mSliderBattleEffectSetting;
        private CText mTextBattleEffectSettingLow;
        private CText mTextBattleEffectSettingMax;
        private CText mTextBattleEffectSettingTitle;
        /// <summary>
        /// Toggle group that writes the same API.Setting.BattleEffectSetting as the slider above;
        /// neither control updates the other when one of them changes.
        /// </summary>
        private CToggleGroup mToggleBattleEffect;

        private CToggle mToggleShowSmallArmyItem;
        private CToggle mTroggleNotice;
        private GameObject mNoticeObj;
        private CToggle mToggleMainSceneFog;
        private CToggle mToggleFightSceneLighting;
        private CToggle mToggleViewDistance;
        /// <summary>
        /// Container of the outer view distance toggle; OnStart hides it, so that toggle is wired
        /// and synced but not visible.
        /// </summary>
        private GameObject mViewDistance;
        private CToggle mInnerToggleViewDistance;
        private GameObject mInnerViewDistance;
        private CToggle mBattleOverview45Toggle;
        /// <summary>
        /// Full screen row, shown only on Windows builds; its toggle is the only control whose
        /// handler also changes the real screen mode.
        /// </summary>
        private GameObject mFullScreenObj;
        private CToggle mFullScreen;
        private CText mFullScreenText;
        /// <summary>
        /// Graphic quality toggle group; indices 1 to 3 map to GameGraphicQuality values in
        /// OnToggleGroupHandler, and InitUI selects by the enum's int value, so both numberings
        /// must line up.
        /// </summary>
        private CToggleGroup mCToggleGroup;

        private GameObject mChooseLanguage;
        private CButton mLanguageBtn;
        private GameObject mLanguageBtnGo;
        private CText mLanguageBtnTex;
        private GameObject mLanguageUIGo;
        /// <summary>
        /// Wrapper built over the ChooseLanguage object when that object exists; it stays null
        /// otherwise, and OnChooseLanguageHanlder and OnDestroy check for that.
        /// </summary>
        private LanguageSetSubUI mLanguageSubUI;


        //视频录制
        private CButton m_btnRecord;
        /// <summary>
        /// Label of the record button; OnVideoRecordClickHandler rewrites it from
        /// API.CommonUI.RecordState on each click.
        /// </summary>
        private CText m_txtRecord;
        /// <summary>
        /// Row of the record button; OnStart shows it only when the SDK reports ReplayKit support.
        /// </summary>
        private GameObject m_videoRecrod;

        //账户面板
        private GameObject m_account;
        /// <summary>
        /// Looked up and wired only when the account info block is shown in OnStart, so it stays
        /// null on other platforms and channels; OnDestroy checks it before removing its listener.
        /// </summary>
        private CButton m_btnShowAccount;

        //游戏修复
        private LoopVerticalScrollRect mRepairScroll;
        /// <summary>
        /// Tab bar whose ToggleIndex is cast directly to Tab, so toggle k must sit in the slot of
        /// the Tab value k: index 1 gives Game, 2 View, 3 Repair, 4 AccountSet and 5 Notice.
        /// </summary>
        private CToggleGroup mTabToggleGroup;
        /// <summary>
        /// Repair tab, hidden by InitRepair on the login scene together with the account tab.
        /// </summary>
        private CToggle mRepairToggle;
        private CToggle mDeactiveteAccountToggle;
        /// <summary>
        /// Notice tab, which InitRepair shows only on UWP or editor builds outside the login scene
        /// when notice data exists.
        /// </summary>
        private CToggle mNoticeToggle;
        /// <summary>
        /// Deactivate account button; OnStart makes it visible only on iPhone builds.
        /// </summary>
        private CButton mDeactiveteAccount;
        private CText mRoleName;
        private CText mAccount;
        private CButton mContactus;

        private CRawImage mBgTex;

        //推送用的
        private CToggle mCityBuildQueueNotice;  //0主城建筑队列推送建造完成消息
        private CToggle mOfficialNotice;        //1官邸领取体力推送消息
        private CToggle mAllianceEmail;         //2联盟邮件推送消息，广播
        private CToggle mCastleTreasureNotice;  //3领主宝箱，遗迹被侵入，宝箱在建造中
        private CToggle mMainSubBuildBeAttack;  //4主城且子建筑被攻击
        private CToggle mVilliageDockFerryNotice;   //5村庄、港口、渡口被攻击,除我之外全部村庄信息
        private CToggle mTerritoryNotice;       //6领地信息被攻击，敌人飞向（自领地消息），粮田、铁矿坑、钢铁厂、恶魔工厂、油井、边疆哨卡等等辐射领地全部消息
        private CToggle mCastleNotice;          //7领主城堡被攻击
        private CToggle mAllianceMemberNotice;  //8联盟成员遇袭

        /// <summary>
        /// Wrapper over the NoticeSetting object; the same object is also the sub-view for
        /// Tab.Notice in mSubViewGo.
        /// </summary>
        private NoticeSetSubUI mNoticeSetSubUI;
        /// <summary>
        /// None has value 0 and is never a key in mSubViewGo, so setting TabState to None would
        /// hide every page.
        /// </summary>
        private enum Tab { None, Game, View, Repair, AccountSet, Notice }
        /// <summary>
        /// Maps each tab to its page object; built at the end of OnStart and set to null in
        /// OnDestroy, and the TabState setter does nothing while it is null.
        /// </summary>
        private Dictionary<Tab, GameObject> mSubViewGo;
        /// <summary>
        /// Starts at None so that OnShow's first assignment of Tab.Game differs from the current
        /// value and actually activates the Game page.
        /// </summary>
        private Tab mTabState = Tab.None;

        /// <summary>
        /// Switching tabs shows exactly the page whose key equals the new value and hides all
        /// others; for example, setting View deactivates GameSetting, GameRepair, AccountSetting
        /// and NoticeSetting and activates ViewSetting.
        /// </summary>
        private Tab TabState
        {
            get { return mTabState; }
            set
            {
                // Setting the current value again is skipped, so the pages are not reactivated if
                // something else changed their active state in between.
                if(mTabState == value)
                {
                    return;
                }
                // This return comes before mTabState is updated, so a tab set before OnStart or
                // after OnDestroy leaves the stored tab as it was.
                if(mSubViewGo == null)
                {
                    return;
                }
                mTabState = value;
                foreach(var kv in mSubViewGo)
                {
                    kv.Value.SetActive(kv.Key == value);
                }
            }
        }

        /// <summary>
        /// Only passes the panel name and a flag to the base class; all widget lookup waits for
        /// OnStart.
        /// </summary>
        public SystemSettingPanel() : base("SystemSettingPanel", true)
        {

        }

        /// <summary>
        /// Every GetChild path is relative to the panel root. Lookups that are not null-checked
        /// assume the prefab contains that path, because a listener is added to the result straight
        /// away.
        /// </summary>
        public override void OnStart()
        {
            mbtnClose = this.GetChild<CButton>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(this.OnClickBtnCloseHandler);

            // Tapping the mask and pressing the close button do the same thing, so a click outside
            // the frame closes the panel.
            mMaskBtn = this.GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(this.OnClickBtnCloseHandler);

            mbtnLogOut = this.GetChild<CButton>("btnLogOut");
            mbtnLogOut.onClick.AddListener(this.OnClickBtnLogOutHandler);

            mbtnRepair = this.GetChild<CButton>("btnRepair");
            mbtnRepair.onClick.AddListener(this.OnClickBtnRepairHandler);

            m_account = GetChild("AccountSetting/ScrollView/Viewport/Content/AccountInfo");
            // The account info block is shown on iPhone, or on Android only when
            // Config.strChannelUniqueName is exactly one of the four listed channel names;
            // String.Equals compares ordinally, so case and spelling must match.
            if (LaunchInfo.bIPhone ||
                (LaunchInfo.bAndroid && (
                Civilization.Launch.Utils.Config.strChannelUniqueName.Equals("android_northAGoogle")
                || Civilization.Launch.Utils.Config.strChannelUniqueName.Equals("android_official_oversea")
                || Civilization.Launch.Utils.Config.strChannelUniqueName.Equals("android_official_oversea_myket")
                || Civilization.Launch.Utils.Config.strChannelUniqueName.Equals("android_official_oversea_cafebazaar"))))
            {
                m_account.SetActive(true);
                // The show button is fetched and wired only in this branch, which keeps it tied to
                // the block's visibility.
                m_btnShowAccount = this.GetChild<CButton>("AccountSetting/ScrollView/Viewport/Content/AccountInfo/btnShow");
                m_btnShowAccount.onClick.AddListener(this.OnShowAccountInfoHandler);
            }
            else
            {
                m_account.SetActive(false);
            }

            // The quality group reports the toggle that was switched on; the value it maps to is
            // decided in OnToggleGroupHandler.
            mCToggleGroup = this.GetChild<CToggleGroup>("ViewSetting/ScrollView/Viewport/Content/VideoQua/imgSelectQua");
            mCToggleGroup.OnNotifyToggleOnEvent.AddListener(OnToggleGroupHandler);

            mToggleWorldSceneNameObj = GetChild("GameSetting/ScrollView/Viewport/Content/WorldSceneName");
            // The null checks on this row, its toggle and the Discord toggle let the prefab leave
            // those rows out; the report preview toggle that follows has no such check.
            if (mToggleWorldSceneNameObj != null)
            {
                mToggleWorldSceneNameObj.SetActive(LaunchInfo.bGM);
            }

            mToggleWorldSceneName = this.GetChild<CToggle>("GameSetting/ScrollView/Viewport/Content/WorldSceneName/Toggle");
            if (mToggleWorldSceneName != null)
            {
                mToggleWorldSceneName.onValueChanged.AddListener(OnWorldSceneNameToggleHandler);
            }

            mToggleShowDiscord = this.GetChild<CToggle>("GameSetting/ScrollView/Viewport/Content/DiscordSetting/Toggle");
            if (mToggleShowDiscord != null)
            {
                mToggleShowDiscord.onValueChanged.AddListener(OnDiscordToggleHandler);
            }
            mToggleReportPreview = this.GetChild<CToggle>("GameSetting/ScrollView/Viewport/Content/ShowReportPreview/Toggle");
            mToggleReportPreview.onValueChanged.AddListener(OnReportPreviewToggleHandler);
            mTroggleSound = GetChild<CToggle>("GameSetting/ScrollView/Viewport/Content/Sound/TroggleSound");
            mTroggleSound.onValueChanged.AddListener(OnSoundToggleHandler);
            mSoundSlider = GetChild<Slider>("GameSetting/ScrollView/Viewport/Content/Sound/SoundSlider");
            mSoundSlider.onValueChanged.AddListener(OnSoundVolumeHanlder);

            mTroggleMusic = GetChild<CToggle>("GameSetting/ScrollView/Viewport/Content/Music/TroggleMusic");
            mTroggleMusic.onValueChanged.AddListener(OnMusicToggleHanlder);
            mMusicSlider = GetChild<Slider>("GameSetting/ScrollView/Viewport/Content/Music/MusicSlider");
            mMusicSlider.onValueChanged.AddListener(OnMusicVolumeHanlder);

            mTroggleNotice = GetChild<CToggle>("GameSetting/ScrollView/Viewport/Content/Notice/TroggleNotice");
            mTroggleNotice.onValueChanged.AddListener(OnNoticeHandler);
            // The notice row is always hidden here, but its toggle stays wired and InitUI still
            // syncs it with API.Setting.NoticeMessage.
            mNoticeObj = GetChild("GameSetting/ScrollView/Viewport/Content/Notice");
            mNoticeObj.gameObject.SetActive(false);
            // mLanguageUIGo later fetches the same ChooseLanguage path; both refer to the language
            // picker, which starts hidden.
            mChooseLanguage = GetChild("ChooseLanguage");
            mChooseLanguage.SetActive(false);

            m_btnRecord = this.GetChild<CButton>("GameSetting/ScrollView/Viewport/Content/VideoRecord/Button");
            m_btnRecord.onClick.AddListener(OnVideoRecordClickHandler);
            m_txtRecord = this.GetChild<CText>("GameSetting/ScrollView/Viewport/Content/VideoRecord/Button/txt");

            m_videoRecrod = GetChild("GameSetting/ScrollView/Viewport/Content/VideoRecord");

            // Only the chat widgets are fetched here; the slider's range, value and listener are
            // set in InitUI on each show.
            mSliderChat = GetChild<Slider>("GameSetting/ScrollView/Viewport/Content/Chat/ChatSlider");
            mTextChatTitle = GetChild<CText>("GameSetting/ScrollView/Viewport/Content/Chat/txtTitle");
            mTextChatLimit = GetChild<CText>("GameSetting/ScrollView/Viewport/Content/Chat/txtChatLimit");
            mTextChatLow = GetChild<CText>("GameSetting/ScrollView/Viewport/Content/Chat/txtChatLow");
            mToggleViewDistance = this.GetChild<CToggle>("ViewSetting/ScrollView/Viewport/Content/ViewDistance/TroggleViewDistance");
            mToggleViewDistance.onValueChanged.AddListener(this.OnViewDistanceHandler);

            mToggleShowSmallArmyItem = GetChild<CToggle>("ViewSetting/ScrollView/Viewport/Content/ShowSmallArmyItem/Troggle");
            mToggleShowSmallArmyItem.onValueChanged.AddListener(this.OnShowSmallArmyItemHandler);
            mToggleMainSceneFog = GetChild<CToggle>("ViewSetting/ScrollView/Viewport/Content/MainSceneFog/Toggle");
            mToggleMainSceneFog.onValueChanged.AddListener(this.OnMainSceneFogHandler);
            mToggleFightSceneLighting = GetChild<CToggle>("ViewSetting/ScrollView/Viewport/Content/FightSceneLighting/Toggle");
            mToggleFightSceneLighting.onValueChanged.AddListener(this.OnFightSceneLightingHandler);

            mViewDistance = GetChild("ViewSetting/ScrollView/Viewport/Content/ViewDistance");
            if (mViewDistance != null)
            {
                mViewDistance.gameObject.SetActive(false);
            }

            // The inner view distance, BattleOverview45 and full screen toggles take their initial
            // state here, once per panel creation; InitUI does not refresh them on later shows.
            mInnerToggleViewDistance = GetChild<CToggle>("ViewSetting/ScrollView/Viewport/Content/InnerViewDistance/TroggleViewDistance");
            mInnerToggleViewDistance.onValueChanged.AddListener(OnInnerViewDistanceHandler);
            mInnerToggleViewDistance.isOn = API.Setting.InnerViewDistance;

            mInnerViewDistance = GetChild("ViewSetting/ScrollView/Viewport/Content/InnerViewDistance");
            mMarchSettingObj = GetChild("ViewSetting/ScrollView/Viewport/Content/MarchSetting");
            // The null check covers only the row; the title, slider and labels under MarchSetting
            // are fetched from the same row right after without checks.
            if (mMarchSettingObj != null)
            {
                if (LaunchInfo.bWin)
                {
                    mMarchSettingObj.SetActive(false);
                }
                else
                {
                    mMarchSettingObj.SetActive(true);
                }

            }
            mMarchTitle = GetChild<CText>("ViewSetting/ScrollView/Viewport/Content/MarchSetting/txtTitle");
            mMarchSlider = GetChild<Slider>("ViewSetting/ScrollView/Viewport/Content/MarchSetting/Slider");
            mMarchLow = GetChild<CText>("ViewSetting/ScrollView/Viewport/Content/MarchSetting/Low");
            mMarchLimit = GetChild<CText>("ViewSetting/ScrollView/Viewport/Content/MarchSetting/Limit");

            // Only lookups here; InitUI sets this slider's bounds and listener.
            mSliderBattleAlert = GetChild<Slider>("ViewSetting/ScrollView/Viewport/Content/BattleAlert/Slider");
            mTextBattleAlertLow = GetChild<CText>("ViewSetting/ScrollView/Viewport/Content/BattleAlert/Low");
            mTextBattleAlertLimit = GetChild<CText>("ViewSetting/ScrollView/Viewport/Content/BattleAlert/Limit");
            mTextBattleAlertTitle = GetChild<CText>("ViewSetting/ScrollView/Viewport/Content/BattleAlert/txtTitle");

            mSliderBattleEffectSetting = GetChild<Slider>("ViewSetting/ScrollView/Viewport/Content/BattleEffectSetting/Slider");
            mTextBattleEffectSettingLow = GetChild<CText>("ViewSetting/ScrollView/Viewport/Content/BattleEffectSetting/Low");
            mTextBattleEffectSettingMax = GetChild<CText>("ViewSetting/ScrollView/Viewport/Content/BattleEffectSetting/Limit");
            mTextBattleEffectSettingTitle = GetChild<CText>("ViewSetting/ScrollView/Viewport/Content/BattleEffectSetting/txtTitle");

            mTroggleAreaLine = GetChild<CToggle>("GameSetting/ScrollView/Viewport/Content/AreaLine/TroggleAreaLine");
            mTroggleAreaLine.onValueChanged.AddListener(this.OnAreaLineHandler);

            mTroggleShowMarchStyle = GetChild<CToggle>("ViewSetting/ScrollView/Viewport/Content/SimpleMarchStyle/Troggle");
            mTroggleShowMarchStyle.onValueChanged.AddListener(OnMarchStyleHandler);

            mToggleArmyLighting = GetChild<CToggleGroup>("ViewSetting/ScrollView/Viewport/Content/ArmyLighting");
            mToggleArmyLighting.OnNotifyToggleOnEvent.AddListener(OnArmyLightingHandler);

            // 视频录制按钮
            if (Civilization.Core.Helpers.Helper.Sdk.ReplayKit.IsSupportReplayKit())
                m_videoRecrod.SetActive(true);
            else
                m_videoRecrod.SetActive(false);

            // Both this group and mSliderBattleEffectSetting write
            // API.Setting.BattleEffectSetting, one by toggle index and one by slider value.
            mToggleBattleEffect = GetChild<CToggleGroup>("ViewSetting/ScrollView/Viewport/Content/BattleEffectSettingToggle");
            mToggleBattleEffect.OnNotifyToggleOnEvent.AddListener(OnBattleEffectSettingToggleHandler);
            mBattleOverview45Toggle = this.GetChild<CToggle>("ViewSetting/ScrollView/Viewport/Content/BattleOverview45/Toggle");
            mBattleOverview45Toggle.onValueChanged.AddListener(OnBattleOverview45Handler);
            mBattleOverview45Toggle.isOn = API.Setting.BattleOverview45;

            mFullScreenObj = GetChild("ViewSetting/ScrollView/Viewport/Content/FullScreen");
            mFullScreen = GetChild<CToggle>("ViewSetting/ScrollView/Viewport/Content/FullScreen/Toggle");
            mFullScreen.onValueChanged.AddListener(OnFullScreenHandler);
            mFullScreen.isOn = API.Setting.FullScreen;
            // The label shows one UI string when full screen is on and another when it is off;
            // OnFullScreenHandler repeats the same choice after each change.
            mFullScreenText = GetChild<CText>("ViewSetting/ScrollView/Viewport/Content/FullScreen/Toggle/Text");
            if (mFullScreenText != null)
            {
                if (API.Setting.FullScreen)
                {
                    mFullScreenText.text = API.Text.GetUIString("UI_SystemSetting_44");
                }
                else
                {
                    mFullScreenText.text = API.Text.GetUIString("UI_SystemSetting_43");
                }
            }

            // Full screen only applies to Windows, matching OnFullScreenHandler, which ignores
            // input on other platforms.
            if (mFullScreenObj != null)
            {
                if (LaunchInfo.bWin)
                {
                    mFullScreenObj.SetActive(true);
                }
                else
                {
                    mFullScreenObj.SetActive(false);
                }
            }

            mLanguageBtnGo = GetChild("GameSetting/ScrollView/Viewport/Content/Language");
            if (mLanguageBtnGo != null)
            {
                // The language row starts hidden; SetLanguageItem decides on each show whether it
                // appears.
                mLanguageBtnGo.SetActive(false);
            }

            mLanguageUIGo = this.GetChild("ChooseLanguage");
            if (mLanguageUIGo != null)
            {
                // The sub-UI is created only if the picker object exists; if it does not, the
                // language button does nothing when clicked.
                this.mLanguageSubUI = new LanguageSetSubUI(mLanguageUIGo);
                mLanguageUIGo.gameObject.SetActive(false);
            }
            // This lookup is not null-checked, so the prefab must contain the change button even
            // when the row is hidden.
            mLanguageBtn = GetChild<CButton>("GameSetting/ScrollView/Viewport/Content/Language/btnChange");
            mLanguageBtn.onClick.AddListener(OnChooseLanguageHanlder);
            mLanguageBtnTex = GetChild<CText>("GameSetting/ScrollView/Viewport/Content/Language/btnChange/txtCurLanguage");

            mRepairScroll = GetChild<LoopVerticalScrollRect>("GameRepair/CondScroll");
            if (mRepairScroll != null)
            {
                // Each cell is a RepairPanelCell; a click bubbles RepairPanelCellEvent up to
                // OnRepairEventHandler. The list data is filled later by InitRepair.
                mRepairScroll.SetCellClass<RepairPanelCell>();
                mRepairScroll.AddEventListener(RepairPanelCell.RepairPanelCellEvent, OnRepairEventHandler);
            }
            mDeactiveteAccount = GetChild<CButton>("AccountSetting/ScrollView/Viewport/Content/Account/btnShow");
            if(mDeactiveteAccount != null)
            {
                mDeactiveteAccount.onClick.AddListener(OnDeactiveteAccountBtnClick);
                if(LaunchInfo.bIPhone)
                {
                    mDeactiveteAccount.gameObject.SetActive(true);
                }
                else
                {
                    mDeactiveteAccount.gameObject.SetActive(false);
                }
            }
            mRoleName = GetChild<CText>("AccountSetting/ScrollView/Viewport/Content/Account/RoleName");
            if(mRoleName != null)
            {
                // The role name and account strings are formatted once here from API.Role, so they
                // show the values current when the panel was created, not when it is shown.
                mRoleName.text = API.Text.GetUIString("DeactivateAccountPanel003", API.Role.Name);
            }
            mAccount = GetChild<CText>("AccountSetting/ScrollView/Viewport/Content/Account/Account");
            if(mAccount != null)
            {
                mAccount.text = API.Text.GetUIString("DeactivateAccountPanel004", API.Role.Account);
            }


            //主城建造时间通知
            mCityBuildQueueNotice = this.GetChild<CToggle>("NoticeSetting/ScrollView/Viewport/Content/CityBuildQueueNotice/Toggle");
            // Each push notice toggle is optional: a missing one is skipped here, in InitUI and in
            // OnDestroy, so the NoticeSetting page may omit rows.
            if (mCityBuildQueueNotice != null) mCityBuildQueueNotice.onValueChanged.AddListener(OnCityBuildQueueNoticeHandler);
            //官邸推送声明
            mOfficialNotice = this.GetChild<CToggle>("NoticeSetting/ScrollView/Viewport/Content/OfficialNotice/Toggle");
            if (mOfficialNotice != null) mOfficialNotice.onValueChanged.AddListener(OnOfficialNoticeHandler);
            //联盟邮件
            mAllianceEmail = this.GetChild<CToggle>("NoticeSetting/ScrollView/Viewport/Content/AllianceEmailNotice/Toggle");
            if (mAllianceEmail != null) mAllianceEmail.onValueChanged.AddListener(OnAllianceEmailHandler);
            //主城宝箱被攻击
            mCastleTreasureNotice = this.GetChild<CToggle>("NoticeSetting/ScrollView/Viewport/Content/CastleTreasureNotice/Toggle");
            if (mCastleTreasureNotice != null) mCastleTreasureNotice.onValueChanged.AddListener(OnCastleTreasureHandler);
            //主城且子建筑被攻击
            mMainSubBuildBeAttack = this.GetChild<CToggle>("NoticeSetting/ScrollView/Viewport/Content/CityBeAttackedNotice/Toggle");
            if (mMainSubBuildBeAttack != null) mMainSubBuildBeAttack.onValueChanged.AddListener(OnMainSubBuildBeAttackHandler);
            //村庄、港口、渡口被攻击
            mVilliageDockFerryNotice = this.GetChild<CToggle>("NoticeSetting/ScrollView/Viewport/Content/VilliageDockFerryNotice/Toggle");
            if (mVilliageDockFerryNotice != null) mVilliageDockFerryNotice.onValueChanged.AddListener(OnVilliageDockFerryNoticeHandler);
            //领地信息被攻击
            mTerritoryNotice = this.GetChild<CToggle>("NoticeSetting/ScrollView/Viewport/Content/TerritoryNotice/Toggle");
            if (mTerritoryNotice != null) mTerritoryNotice.onValueChanged.AddListener(OnTerritoryNoticeHandler);
            //主城被攻击
            mCastleNotice = this.GetChild<CToggle>("NoticeSetting/ScrollView/Viewport/Content/CastleNotice/Toggle");
            if (mCastleNotice != null) mCastleNotice.onValueChanged.AddListener(OnCastleNoticeHandler);
            //联盟成员被攻击
            mAllianceMemberNotice = this.GetChild<CToggle>("NoticeSetting/ScrollView/Viewport/Content/AllianceMemberNotice/Toggle");
            if (mAllianceMemberNotice != null) mAllianceMemberNotice.onValueChanged.AddListener(OnAllianceMemberNoticeHandler);

            mTabToggleGroup = GetChild<CToggleGroup>("TabGroup");
            // Tab changes reach TabState through OnToggleGroupChanged, which casts the toggle
            // index to Tab.
            mTabToggleGroup.OnNotifyToggleOnEvent.AddListener(OnToggleGroupChanged);
            mRepairToggle = GetChild<CToggle>("TabGroup/TabRepair");
            mDeactiveteAccountToggle = GetChild<CToggle>("TabGroup/TabAccount");
            if(mDeactiveteAccountToggle != null)
            {
                bool bOpen = API.StringHelper.BoolParse(API.Text.GetGameConfigString("OpenAccountSettingPanel"), false);
                // The account tab is turned on here in every case; InitRepair may turn it off
                // again when the panel is shown on the login scene.
                mDeactiveteAccountToggle.gameObject.SetActive(true);
            }
            mNoticeToggle = GetChild<CToggle>("TabGroup/TabNotice");
            mBgTex = GetChild<CRawImage>("UIFrame/Bg");
            if (mBgTex != null)
            {
                // Loads the frame background into the raw image through API.UITools from the
                // background resource path and ViewData.Background_Path.
                API.UITools.SetRawImage((UnityEngine.UI.RawImage)mBgTex, ResourceDefine.BackgroundPath, ViewData.Background_Path
                    , "default", false);
            }

            GameObject tmp_go = this.GetChild("NoticeSetting");
            if (tmp_go != null)
            {
                // The notice settings page gets its own sub-UI, which OnDestroy destroys before
                // the panel itself.
                this.mNoticeSetSubUI = new NoticeSetSubUI(tmp_go);
            }

            // Built last so TabState stays inert during the rest of OnStart. Every value must be
            // non-null, because the TabState setter calls SetActive on every entry.
            this.mSubViewGo = new Dictionary<Tab, GameObject>();
            this.mSubViewGo.Add(Tab.Game, GetChild("GameSetting"));
            this.mSubViewGo.Add(Tab.View, GetChild("ViewSetting"));
            this.mSubViewGo.Add(Tab.Repair, GetChild("GameRepair"));
            this.mSubViewGo.Add(Tab.AccountSet, GetChild("AccountSetting"));
            this.mSubViewGo.Add(Tab.Notice, GetChild("NoticeSetting"));

            // Optional contact button; InitRepair hides it outside the bChina branch.
            mContactus = GetChild<CButton>("Contactus");
            if(mContactus != null)
            {
                mContactus.onClick.AddListener(OnContactusClick);
            }
        }

        /// <summary>
        /// Opens the deactivate account panel through UIService; the button is visible only on
        /// iPhone builds.
        /// </summary>
        private void OnDeactiveteAccountBtnClick()
        {
            API.UIService.Open<Service.DeactivateAccountPanelService>();
        }

        /// <summary>
        /// Hands off to the platform SDK's user center view; nothing in this panel changes
        /// afterward.
        /// </summary>
        private void OnShowAccountInfoHandler()
        {
            Civilization.Core.Helpers.Helper.Sdk.Aided.ShowUserCenterView();
        }

        /// <summary>
        /// The label is picked from RecordState as read before the switch event is dispatched; this
        /// panel never changes RecordState itself and only sends REPLAYKIT_SWITCH.
        /// </summary>
        private void OnVideoRecordClickHandler()
        {
            //判断之前的状态
            if (API.CommonUI.RecordState)
            {
                m_txtRecord.text = Civilization.GameLogic.API.Text.GetUIString("UI_SystemSetting_22");
            }
            else
            {
                m_txtRecord.text = API.Text.GetUIString("UI_SystemSetting_24");
            }

            this.DispatchEvent(new UIEvent(REPLAYKIT_SWITCH, null));
        }

        /// <summary>
        /// Only a BubbleEvent whose data holds a DAutoRepairInfo in slot 0 is acted on; anything
        /// else, and any ID other than 0, 1 or 2, is ignored. Each case asks through an OK/Cancel
        /// message box and puts its action in the box's callback.
        /// </summary>
        private void OnRepairEventHandler(BubbleEventBase bEvent)
        {
            BubbleEvent uievent = bEvent as BubbleEvent;
            if (uievent != null && uievent.data != null)
            {
                DAutoRepairInfo serverinfo = uievent.data.GetObject(0) as DAutoRepairInfo;
                if (serverinfo != null)
                {
                    if (serverinfo.ID == 0)
                    {
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_SystemSetting_34"), MessageBoxType.OK_CANCEL, delegate (VarStore val)
                        {
                            // ID 0 deletes both local region version directories, goes back to
                            // login, and then closes both the repair panel service and this
                            // panel's service.
                            QFileUtils.DeleteDir(LocalPathDefine.mLocalRegionVersionPath, true);
                            QFileUtils.DeleteDir(LocalPathDefine.mNewLocalRegionVersionPath, true);

                            API.Setting.BackToLogin();
                            API.UIService.Close<Service.RepairPanelService>();
                            API.UIService.Close<Service.SystemSettingPanelService>();

                        });

                    }
                    else if (serverinfo.ID == 1)
                    {
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_SystemSetting_35"), MessageBoxType.OK_CANCEL, delegate (VarStore val)
                        {
                            // ID 1 sends a custom army management message whose payload is a
                            // single int, then closes the same two services.
                            VarStore send = VarStore.CreateVarStore();
                            send.AddInt(17);
                            Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, send);
                            API.UIService.Close<Service.RepairPanelService>();
                            API.UIService.Close<Service.SystemSettingPanelService>();
                        });
                    }
                    else if (serverinfo.ID == 2)
                    {
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_VargantTips01"), MessageBoxType.OK_CANCEL, delegate (VarStore val)
                        {
                            // For ID 2, the city service flag is set only when CityInfoService is
                            // running, and always before the city migration message is sent.
                            if (API.DataService.StateRunning<Service.CityInfoService>())
                            {
                                API.DataService.Get<Service.CityInfoService>().EnableMoveToMainCityWhenChange = true;
                            }
                            VarStore send = VarStore.CreateVarStore();
                            send.AddInt(8);
                            Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, send);
                            API.UIService.Close<Service.RepairPanelService>();
                            API.UIService.Close<Service.SystemSettingPanelService>();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Opens an external support page in the system browser through Application.OpenURL; the
        /// panel stays open.
        /// </summary>
        private void OnContactusClick()
        {
            Application.OpenURL("https://support.example/callcenter/form_online.html");
        }

        /// <summary>
        /// Does nothing when the picker was not found in OnStart.
        /// </summary>
        private void OnChooseLanguageHanlder()
        {
            if (mLanguageSubUI != null)
            {
                mLanguageSubUI.Open();
            }
        }

        /// <summary>
        /// The toggle handlers from here on have the same shape: a null toggle is ignored, and
        /// otherwise isOn is written to one API.Setting property.
        /// </summary>
        private void OnNoticeHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.NoticeMessage = toggle.isOn;
            }
        }
        private void OnShowSmallArmyItemHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.ShowSmallArmyItem = toggle.isOn;
            }
        }

        private void OnViewDistanceHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.ViewDistance = toggle.isOn;
            }
        }

        private void OnInnerViewDistanceHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.InnerViewDistance = toggle.isOn;
            }
        }

        private void OnBattleOverview45Handler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.BattleOverview45 = toggle.isOn;
            }
        }

        /// <summary>
        /// On non-Windows builds the change is ignored entirely and the setting is not stored.
        /// </summary>
        private void OnFullScreenHandler(CToggle toggle)
        {
            if (LaunchInfo.bWin)
            {
                if (toggle != null)
                {
                    API.Setting.FullScreen = toggle.isOn;
                    if (!toggle.isOn)
                    {
                        // Turning full screen off only clears Screen.fullScreen and keeps the
                        // current resolution.
                        Screen.fullScreen = false;
                    }
                    else
                    {
                        // Turning it on uses the last entry of Screen.resolutions; for example,
                        // with entries 1280x720 and 1920x1080 it calls SetResolution(1920, 1080,
                        // true). With an empty array the setting is stored but the screen is not
                        // touched.
                        UnityEngine.Resolution[] resolutions = Screen.resolutions;
                        if (resolutions != null && resolutions.Length > 0)
                        {
                            Screen.SetResolution(resolutions[resolutions.Length - 1].width, resolutions[resolutions.Length - 1].height,
                                true);
                        }
                    }
                    // Refreshes the label from the stored setting rather than from toggle.isOn,
                    // using the same two strings as OnStart.
                    if (mFullScreenText != null)
                    {
                        if (API.Setting.FullScreen)
                        {
                            mFullScreenText.text = API.Text.GetUIString("UI_SystemSetting_44");
                        }
                        else
                        {
                            mFullScreenText.text = API.Text.GetUIString("UI_SystemSetting_43");
                        }
                    }
                }
            }
        }

        private void OnAreaLineHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.RegionColor = toggle.isOn;
            }
        }

        private void OnMarchStyleHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.SimpleMarchStyle = toggle.isOn;
            }
        }

        /// <summary>
        /// Casts the group index straight to ArmyLightingEnum; InitUI casts the enum back to int
        /// for SelectedIndex, so the two numberings must stay equal.
        /// </summary>
        private void OnArmyLightingHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.ArmyLighting = (SystemSettingManager.ArmyLightingEnum)toggle.ToggleIndex;
            }
        }


        private void OnFightSceneLightingHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.FightSceneLighting = toggle.isOn;
            }
        }

        private void OnMainSceneFogHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.MainSceneFog = toggle.isOn;
            }
        }

        /// <summary>
        /// The slider value is stored as is, with no clamping here; its range comes from the
        /// prefab.
        /// </summary>
        private void OnMusicVolumeHanlder(float volume)
        {
            API.Setting.MusicVolume = volume;
        }

        /// <summary>
        /// The float is truncated toward zero before it is stored and shown; for example, 12.7
        /// becomes a limit of 12, and the title is formatted with "12".
        /// </summary>
        private void OnChatSliderHandler(float v)
        {
            var temp = (int)v;
            API.Setting.ChatLevelLimit = temp;
            mTextChatTitle.text = API.Text.GetUIString("UI_SystemSetting_27", temp.ToString());
        }

        /// <summary>
        /// The title becomes the localized text followed by the value in parentheses with a percent
        /// sign; for example, 35 gives "...(35%)". The event is sent after the value is stored.
        /// </summary>
        private void OnBattleAlertSliderHandler(float v)
        {
            var temp = (int)v;
            mTextBattleAlertTitle.text = API.StringHelper.StringBuilder( API.Text.GetUIString("UI_SystemSetting_29")  ,  "(", temp, "%)");
            API.Setting.BattleAlert = temp;
            API.Event.Send(EventDefine.Reserved_Message_Define_0, null);
        }

        /// <summary>
        /// The title names the stage through ConvertStageIntToStr; for example, 1 gives the text
        /// for stage 1, and anything outside 0 to 2 gives the fallback string.
        /// </summary>
        private void OnBattleEffectSettingSliderHandler(float v)
        {
            var temp = (int)v;
            mTextBattleEffectSettingTitle.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_BattleEffectSetting"),  "(", ConvertStageIntToStr(temp),  ")");
            API.Setting.BattleEffectSetting = temp;
        }

        /// <summary>
        /// Stores the index of the chosen toggle as the stage, the same field the slider writes,
        /// but does not move the slider.
        /// </summary>
        private void OnBattleEffectSettingToggleHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.BattleEffectSetting = toggle.ToggleIndex;
            }
        }

        /// <summary>
        /// Truncates like the other sliders and passes the int to the format string as its only
        /// argument.
        /// </summary>
        private void OnMarchSliderHandler(float v)
        {
            var temp = (int)v;
            mMarchTitle.text = API.Text.GetUIString("UI_SystemSetting_36", new object[] { temp });
            API.Setting.MarchDeviation = temp;
        }

        private void OnMusicToggleHanlder(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.MusicState = toggle.isOn;
            }
        }

        private void OnSoundVolumeHanlder(float volume)
        {
            API.Setting.SoundVolume = volume;
        }

        private void OnSoundToggleHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.SoundState = toggle.isOn;
            }
        }

        private void OnDiscordToggleHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.ShowDiscord = toggle.isOn;
            }
        }
        private void OnWorldSceneNameToggleHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.WorldSceneName = toggle.isOn;
            }
        }
        private void OnReportPreviewToggleHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                API.Setting.ShowReportPreview = toggle.isOn;
            }
        }

        /// <summary>
        /// Only a toggle that is on counts. Index 1 gives LowQuality, 2 MiddleQuality and 3
        /// HightQuality; any other index leaves the quality unchanged.
        /// </summary>
        private void OnToggleGroupHandler(CToggle toggle)
        {
            if (toggle != null && toggle.isOn)
            {
                switch (toggle.ToggleIndex)
                {
                    case 1:
                        API.Setting.GraphicQuality = GameGraphicQuality.LowQuality;
                        break;
                    case 2:
                        API.Setting.GraphicQuality = GameGraphicQuality.MiddleQuality;
                        break;
                    case 3:
                        API.Setting.GraphicQuality = GameGraphicQuality.HightQuality;
                        break;
                }
            }
        }

        /// <summary>
        /// Logs every change, then casts the index to Tab; for example, index 3 selects Repair and
        /// shows the GameRepair page. There is no null check, so the group must always pass a
        /// toggle.
        /// </summary>
        private void OnToggleGroupChanged(CToggle toggle)
        {
            Debug.Log("toggle.ToggleIndex: " + toggle.ToggleIndex);
            this.TabState = (Tab)toggle.ToggleIndex;
        }

        /// <summary>
        /// The push notice handlers write one flag each; the inline comments on the field
        /// declarations list which message each flag covers.
        /// </summary>
        private void OnCityBuildQueueNoticeHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                Civilization.GameLogic.API.Setting.MainCityBuildQueue = toggle.isOn;

            }
        }

        private void OnOfficialNoticeHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                Civilization.GameLogic.API.Setting.OfficialLeiSure = toggle.isOn;
            }
        }

        private void OnCastleTreasureHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                Civilization.GameLogic.API.Setting.CastleTreasureBeAttacking = toggle.isOn;
            }
        }

        private void OnAllianceEmailHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                Civilization.GameLogic.API.Setting.AllianceEmail = toggle.isOn;
            }
        }

        private void OnMainSubBuildBeAttackHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                Civilization.GameLogic.API.Setting.MainSubBuildBeAttacked = toggle.isOn;
            }
        }

        private void OnVilliageDockFerryNoticeHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                Civilization.GameLogic.API.Setting.VilliageDockFerryBeAttacked = toggle.isOn;
            }
        }

        private void OnTerritoryNoticeHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                Civilization.GameLogic.API.Setting.TerritoryBeAttacked = toggle.isOn;
            }
        }

        private void OnCastleNoticeHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                Civilization.GameLogic.API.Setting.CastleBeAttacked = toggle.isOn;
            }
        }

        private void OnAllianceMemberNoticeHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                Civilization.GameLogic.API.Setting.AllianceMemberBeAttacked = toggle.isOn;
            }
        }

        /// <summary>
        /// The order matters: InitUI writes settings into the widgets, SetLanguageItem and
        /// InitRepair adjust visibility, and only then is the Game page selected. Setting TabState
        /// changes only the page objects, not the tab bar's selection, and it does nothing when
        /// Game is already the current tab.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            this.InitUI();
            this.SetLanguageItem();
            this.InitRepair();
            this.TabState = Tab.Game;

            // Opening settings also closes the lord panel, if it is open.
            API.UIService.Close<Civilization.GameLogic.Service.LordPanelService>();

            base.OnShow();
        }

        //游戏修复
        private void InitRepair()
        {
            // Fills the repair list from the auto repair XML data for the role's current world
            // type; with no serializer, no scroll or null data, the list keeps its old cells.
            DAutoRepairSer auser = API.Serial.GetXmlSerializer<DAutoRepairSer>();
            if (auser != null)
            {
                if (mRepairScroll != null)
                {
                    List<DAutoRepairInfo> data = auser.GetData(API.Role.WorldType);
                    if (data != null && mRepairScroll != null)
                    {
                        // Clearing first, then setting the fill objects, then refilling makes the
                        // list show exactly the current data instead of adding to the previous
                        // show's cells.
                        mRepairScroll.ClearCells();
                        // The ArrayList constructor copies the elements, so later changes to the
                        // returned list do not reach the scroll.
                        mRepairScroll.SetObjectsToFill(new System.Collections.ArrayList(data));
                        mRepairScroll.RefillCells();
                    }
                }
            }
            //是否开启游戏公告
            if(mNoticeToggle != null)
            {
                // The notice tab can appear only on UWP or editor builds and never on the login
                // scene. Outside login, it also needs a running NoticeDataService with at least
                // one notice; if that service is not running, the tab keeps whatever state it had.
                if (LaunchInfo.bUWP || LaunchInfo.bEditor)
                {
                    // 公告配置是否存在，不存在则屏蔽掉
                    if(API.Scene.CurSceneType != SceneManager.SceneType.LoginScene)
                    {
                        if (API.DataService.StateRunning<Service.NoticeDataService>())
                        {
                            Service.NoticeDataService noticeService = API.DataService.Get<Service.NoticeDataService>();
                            if (noticeService != null)
                            {
                                var notices = noticeService.GetNoticaData();
                                if (notices != null && notices.Count > 0)
                                {
                                    mNoticeToggle.gameObject.SetActive(true);
                                }
                                else
                                {
                                    mNoticeToggle.gameObject.SetActive(false);
                                }
                            }
                        }
                    }               
                    else
                    {
                        mNoticeToggle.gameObject.SetActive(false);
                    }
                }
                else
                {
                    //非uwp版本（转移中阶段屏蔽）
                    mNoticeToggle.gameObject.SetActive(false);
                }
            }
            // 如果是国+服，则是要登出改为联系我们
            if (Civilization.Launch.Utils.Config.bChina)
            {
                // Outside the login scene the logout button shows and the repair button hides; on
                // the login scene it is the reverse, and the repair and account tabs are hidden as
                // well.
                if (mbtnLogOut != null && API.Scene.CurSceneType != SceneManager.SceneType.LoginScene)
                {
                    mbtnLogOut.gameObject.SetActive(true);
                    mbtnRepair.gameObject.SetActive(false);
                }
                else if (mbtnRepair != null)
                {
                    mbtnLogOut.gameObject.SetActive(false);
                    mbtnRepair.gameObject.SetActive(true);
                    if (mRepairToggle != null)
                    {
                        mRepairToggle.gameObject.SetActive(false);
                    }
                    if (mDeactiveteAccountToggle != null)
                    {
                        mDeactiveteAccountToggle.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // Outside the bChina branch the contact button is hidden and both bottom buttons
                // move to x = 0, keeping their y and z, so they take up the freed space; the scene
                // rule that follows is the same as above.
                if (mContactus != null && mbtnLogOut != null && mbtnRepair != null)
                {
                    mContactus.gameObject.SetActive(false);
                    mbtnLogOut.gameObject.transform.localPosition = new Vector3(0,
                        mbtnLogOut.gameObject.transform.localPosition.y,
                        mbtnLogOut.gameObject.transform.localPosition.z);
                    mbtnRepair.gameObject.transform.localPosition = new Vector3(0,
                        mbtnRepair.gameObject.transform.localPosition.y,
                        mbtnRepair.gameObject.transform.localPosition.z);
                }
                if (mbtnLogOut != null && API.Scene.CurSceneType != SceneManager.SceneType.LoginScene)
                {
                    mbtnLogOut.gameObject.SetActive(true);
                    mbtnRepair.gameObject.SetActive(false);
                }
                else if (mbtnRepair != null)
                {
                    mbtnLogOut.gameObject.SetActive(false);
                    mbtnRepair.gameObject.SetActive(true);
                    if (mRepairToggle != null)
                    {
                        mRepairToggle.gameObject.SetActive(false);
                    }
                    if (mDeactiveteAccountToggle != null)
                    {
                        mDeactiveteAccountToggle.gameObject.SetActive(false);
                    }
                }
            }

        }

        /// <summary>
        /// Runs on every show and overwrites each widget with the stored setting, so changes made
        /// while the panel was hidden appear when it opens.
        /// </summary>
        private void InitUI()
        {
            if (this.mCToggleGroup != null)
            {
                mCToggleGroup.SelectedIndex((int)API.Setting.GraphicQuality);
            }
            if(mToggleWorldSceneName != null)
            {
                mToggleWorldSceneName.isOn = API.Setting.WorldSceneName;
            }
            if (mToggleReportPreview != null)
            {
                mToggleReportPreview.isOn = API.Setting.ShowReportPreview;
            }
            if (this.mToggleShowDiscord != null)
            {
                // The Discord row is shown only for GM or internet builds, and its toggle state is
                // refreshed only in that case.
                if (LaunchInfo.bGM || LaunchInfo.bInternet)
                {
                    mToggleShowDiscord.isOn = API.Setting.ShowDiscord;
                    mToggleShowDiscord.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    mToggleShowDiscord.transform.parent.gameObject.SetActive(false);
                }
            }
            if (this.mTroggleSound != null)
            {
                this.mTroggleSound.isOn = API.Setting.SoundState;
            }
            if (this.mSoundSlider != null)
            {
                this.mSoundSlider.value = API.Setting.SoundVolume;
            }
            if (this.mTroggleMusic != null)
            {
                this.mTroggleMusic.isOn = API.Setting.MusicState;
            }
            if (this.mMusicSlider != null)
            {
                this.mMusicSlider.value = API.Setting.MusicVolume;
            }
            if (this.mTroggleAreaLine != null)
            {
                this.mTroggleAreaLine.isOn = API.Setting.RegionColor;
            }
            if (this.mTroggleShowMarchStyle != null)
            {
                this.mTroggleShowMarchStyle.isOn = API.Setting.SimpleMarchStyle;
            }
            if (this.mToggleArmyLighting != null)
            {
                this.mToggleArmyLighting.SelectedIndex((int)API.Setting.ArmyLighting);
            }
            if (this.mToggleBattleEffect != null)
            {
                this.mToggleBattleEffect.SelectedIndex(API.Setting.BattleEffectSetting);
            }
            if (this.mToggleFightSceneLighting != null)
            {
                this.mToggleFightSceneLighting.isOn = API.Setting.FightSceneLighting;
            }
            if (this.mToggleMainSceneFog != null)
            {
                this.mToggleMainSceneFog.isOn = API.Setting.MainSceneFog;
            }

            if (this.mTroggleNotice != null)
            {
                this.mTroggleNotice.isOn = API.Setting.NoticeMessage;
            }
            if (this.mToggleViewDistance != null)
            {
                this.mToggleViewDistance.isOn = API.Setting.ViewDistance;
            }
            if (this.mToggleShowSmallArmyItem != null)
            {
                this.mToggleShowSmallArmyItem.isOn = API.Setting.ShowSmallArmyItem;
            }
            if (this.mLanguageBtnTex != null)
            {
                // The key joins "SystemSettingLanguage", the enum's int value, "_" and the enum
                // name; for example, a member Foo with value 3 gives "SystemSettingLanguage3_Foo".
                mLanguageBtnTex.text = API.Text.GetUIString(API.StringHelper.StringBuilder("SystemSettingLanguage", (int)Language.LanguageVersion, "_", Language.LanguageVersion.ToString()));
            }

            #region 聊天设置
            if (this.mSliderChat != null && this.mTextChatLimit != null)
            {
                // The minimum and maximum are set before the value so that the value is clamped
                // against the new range, not against the prefab's; the listener is added after the
                // value, so the assignment above it does not go through OnChatSliderHandler.
                mSliderChat.minValue = API.Setting.ChatLevelLimitLow;
                mSliderChat.maxValue = API.Setting.ChatLevelLimitTop;
                mSliderChat.value = API.Setting.ChatLevelLimit;
                mTextChatLimit.text = API.Setting.ChatLevelLimitTop.ToString();
                mTextChatLow.text = API.Setting.ChatLevelLimitLow.ToString();
                // Formats the title from the stored limit, which matches what OnChatSliderHandler
                // would write for that value.
                mTextChatTitle.text = API.Text.GetUIString("UI_SystemSetting_27", API.Setting.ChatLevelLimit);
                mSliderChat.onValueChanged.AddListener(OnChatSliderHandler);
            }
            #endregion

            #region 战斗提示设置
            // All four widgets must be present. The bound labels read "low%" and "limit%", and
            // removing the listener before adding it keeps a single registration across repeated
            // shows.
            if (mSliderBattleAlert != null && mTextBattleAlertLimit != null && mTextBattleAlertLow != null && mTextBattleAlertTitle != null)
            {
                mSliderBattleAlert.minValue = API.Setting.BattleAlertLow;
                mSliderBattleAlert.maxValue = API.Setting.BattleAlertLimit;
                mSliderBattleAlert.value = API.Setting.BattleAlert;
                mTextBattleAlertLimit.text = API.StringHelper.StringBuilder(API.Setting.BattleAlertLimit , "%");
                mTextBattleAlertLow.text = API.StringHelper.StringBuilder(API.Setting.BattleAlertLow  , "%" );
                mSliderBattleAlert.onValueChanged.RemoveListener(OnBattleAlertSliderHandler);
                mSliderBattleAlert.onValueChanged.AddListener(OnBattleAlertSliderHandler);
                mTextBattleAlertTitle.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_SystemSetting_29")  , "(", API.Setting.BattleAlert  , "%)");
            }
            // The bound labels use stage text rather than numbers; for example, a max of 2 shows
            // the string for stage 2.
            if (mSliderBattleEffectSetting != null && mTextBattleEffectSettingLow != null && mTextBattleEffectSettingMax != null
                && mTextBattleEffectSettingTitle != null)
            {
                mSliderBattleEffectSetting.minValue = API.Setting.BattleEffectSettingLow;
                mSliderBattleEffectSetting.maxValue = API.Setting.BattleEffectSettingMax;
                mSliderBattleEffectSetting.value = API.Setting.BattleEffectSetting;
                mTextBattleEffectSettingMax.text = ConvertStageIntToStr(API.Setting.BattleEffectSettingMax);
                mTextBattleEffectSettingLow.text = ConvertStageIntToStr(API.Setting.BattleEffectSettingLow);
                mSliderBattleEffectSetting.onValueChanged.AddListener(OnBattleEffectSettingSliderHandler);
                mTextBattleEffectSettingTitle.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_BattleEffectSetting") , "(" , ConvertStageIntToStr(API.Setting.BattleEffectSetting) , ")");
            }


            #endregion

            #region 行军设置
            // The range is set before the value, as with the chat slider, and the title uses the
            // same format as OnMarchSliderHandler.
            if (this.mMarchSlider != null)
            {
                this.mMarchSlider.minValue = API.Setting.MarchDeviationLow; ;
                this.mMarchSlider.maxValue = API.Setting.MarchDeviationLimit;
                this.mMarchSlider.value = API.Setting.MarchDeviation;
                this.mMarchSlider.onValueChanged.AddListener(OnMarchSliderHandler);
                this.mMarchTitle.text = API.Text.GetUIString("UI_SystemSetting_36", new object[] { API.Setting.MarchDeviation });
            }
            #endregion

            // Syncs each optional push notice toggle with its stored flag; missing toggles are
            // skipped.
            if (this.mCityBuildQueueNotice != null)
            {
                mCityBuildQueueNotice.isOn = Civilization.GameLogic.API.Setting.MainCityBuildQueue;
            }
            if (this.mOfficialNotice != null)
            {
                mOfficialNotice.isOn = Civilization.GameLogic.API.Setting.OfficialLeiSure;
            }
            if (this.mAllianceEmail != null)
            {
                mAllianceEmail.isOn = Civilization.GameLogic.API.Setting.AllianceEmail;
            }
            if (this.mCastleTreasureNotice != null)
            {
                mCastleTreasureNotice.isOn = Civilization.GameLogic.API.Setting.CastleTreasureBeAttacking;
            }
            if (this.mMainSubBuildBeAttack != null)
            {
                mMainSubBuildBeAttack.isOn = Civilization.GameLogic.API.Setting.MainSubBuildBeAttacked;
            }
            if (this.mVilliageDockFerryNotice != null)
            {
                mVilliageDockFerryNotice.isOn = Civilization.GameLogic.API.Setting.VilliageDockFerryBeAttacked;
            }
            if (this.mTerritoryNotice != null)
            {
                mTerritoryNotice.isOn = Civilization.GameLogic.API.Setting.TerritoryBeAttacked;
            }
            if (this.mCastleNotice != null)
            {
                mCastleNotice.isOn = Civilization.GameLogic.API.Setting.CastleBeAttacked;
            }
            if (this.mAllianceMemberNotice != null)
            {
                mAllianceMemberNotice.isOn = Civilization.GameLogic.API.Setting.AllianceMemberBeAttacked;
            }
        }

        /// <summary>
        /// Maps stages 0, 1 and 2 to three fixed UI strings; any other value, such as 5 or -1,
        /// falls through to the UICollect11 string.
        /// </summary>
        private string ConvertStageIntToStr(int stage)
        {
            switch (stage)
            {
                case 0:
                    return API.Text.GetUIString("UI_SystemSetting_9");
                case 1:
                    return API.Text.GetUIString("UI_SystemSetting_8");
                case 2:
                    return API.Text.GetUIString("UI_SystemSetting_7");
            }
            return API.Text.GetUIString("UICollect11");
        }

        /// <summary>
        /// The language row appears only when Config.LanguageInfo has at least one entry and the
        /// build is internet or GM; a null or empty list always hides it.
        /// </summary>
        private void SetLanguageItem()
        {
            if (this.mLanguageBtnGo == null)
            {
                return;
            }


            if (Civilization.Launch.Utils.Config.LanguageInfo != null && Civilization.Launch.Utils.Config.LanguageInfo.Count > 0)
            {
                if (LaunchInfo.bInternet || LaunchInfo.bGM)
                {
                    this.mLanguageBtnGo.gameObject.SetActive(true);
                }
                else
                {
                    this.mLanguageBtnGo.gameObject.SetActive(false);
                }
            }
            else
            {
                this.mLanguageBtnGo.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// No panel-specific work on hide; widget state is rebuilt on the next OnShow.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Destroys the language sub-UI first, then detaches each listener from its widget and
        /// clears the field, so a second call finds nulls and skips everything. RemoveAllListeners
        /// clears every runtime listener on that event, not only the ones this panel added.
        /// </summary>
        public override void OnDestroy()
        {
            if (this.mLanguageSubUI != null)
            {
                this.mLanguageSubUI.OnDestroy();
                mLanguageSubUI = null;
            }

            if (this.mbtnClose != null)
            {
                this.mbtnClose.onClick.RemoveListener(this.OnClickBtnCloseHandler);
                this.mbtnClose = null;
            }

            if (this.mMaskBtn != null)
            {
                this.mMaskBtn.onClick.RemoveListener(this.OnClickBtnCloseHandler);
                this.mMaskBtn = null;
            }

            if (this.mbtnLogOut != null)
            {
                this.mbtnLogOut.onClick.RemoveListener(this.OnClickBtnLogOutHandler);
                this.mbtnLogOut = null;
            }

            if (this.mbtnRepair != null)
            {
                this.mbtnRepair.onClick.RemoveListener(this.OnClickBtnRepairHandler);
                this.mbtnRepair = null;
            }

            if (this.mCToggleGroup != null)
            {
                this.mCToggleGroup.OnNotifyToggleOnEvent.RemoveListener(OnToggleGroupHandler);
                this.mCToggleGroup = null;
            }

            if (mToggleReportPreview != null)
            {
                mToggleReportPreview.onValueChanged.RemoveListener(OnReportPreviewToggleHandler);
                mToggleReportPreview = null;
            }

            if (this.mToggleShowDiscord != null)
            {
                this.mToggleShowDiscord.onValueChanged.RemoveListener(OnDiscordToggleHandler);
                this.mToggleShowDiscord = null;
            }
            if (this.mToggleWorldSceneName != null)
            {
                this.mToggleWorldSceneName.onValueChanged.RemoveListener(OnWorldSceneNameToggleHandler);
                this.mToggleWorldSceneName = null;
            }

            if (this.mTroggleSound != null)
            {
                this.mTroggleSound.onValueChanged.RemoveListener(OnSoundToggleHandler);
                this.mTroggleSound = null;
            }

            if (this.m_btnShowAccount != null)
            {
                this.m_btnShowAccount.onClick.RemoveListener(this.OnShowAccountInfoHandler);
            }
            if (this.mDeactiveteAccount != null)
            {
                this.mDeactiveteAccount.onClick.RemoveAllListeners();
                this.mDeactiveteAccount = null;
            }

            if (this.mSoundSlider != null)
            {
                this.mSoundSlider.onValueChanged.RemoveListener(OnSoundVolumeHanlder);
                this.mSoundSlider = null;
            }

            if (this.mTroggleMusic != null)
            {
                this.mTroggleMusic.onValueChanged.RemoveListener(OnMusicToggleHanlder);
                this.mTroggleMusic = null;
            }

            if (this.mMusicSlider != null)
            {
                this.mMusicSlider.onValueChanged.RemoveListener(OnMusicVolumeHanlder);
                this.mMusicSlider = null;
            }
            if (this.mTroggleAreaLine != null)
            {
                this.mTroggleAreaLine.onValueChanged.RemoveListener(OnAreaLineHandler);
                this.mTroggleAreaLine = null;
            }
            if (this.mToggleBattleEffect != null)
            {
                this.mToggleBattleEffect.OnNotifyToggleOnEvent.RemoveListener(OnBattleEffectSettingToggleHandler);
                this.mToggleBattleEffect = null;
            }

            if (this.mTroggleShowMarchStyle != null)
            {
                this.mTroggleShowMarchStyle.onValueChanged.RemoveListener(OnMarchStyleHandler);
                this.mTroggleShowMarchStyle = null;
            }

            if (this.mToggleArmyLighting != null)
            {
                this.mToggleArmyLighting.OnNotifyToggleOnEvent.RemoveListener(OnArmyLightingHandler);
                this.mToggleArmyLighting = null;
            }
            if (this.mToggleMainSceneFog != null)
            {
                this.mToggleMainSceneFog.onValueChanged.RemoveListener(OnMainSceneFogHandler);
                this.mToggleMainSceneFog = null;
            }
            if (this.mToggleFightSceneLighting != null)
            {
                this.mToggleFightSceneLighting.onValueChanged.RemoveListener(OnFightSceneLightingHandler);
                this.mToggleFightSceneLighting = null;
            }
            if (this.mTroggleNotice != null)
            {
                this.mTroggleNotice.onValueChanged.RemoveListener(OnNoticeHandler);
                this.mTroggleNotice = null;
            }
            if (this.mToggleViewDistance != null)
            {
                this.mToggleViewDistance.onValueChanged.RemoveListener(OnViewDistanceHandler);
                this.mToggleViewDistance = null;
            }
            if (this.mToggleShowSmallArmyItem != null)
            {
                this.mToggleShowSmallArmyItem.onValueChanged.RemoveListener(OnShowSmallArmyItemHandler);
                this.mToggleShowSmallArmyItem = null;
            }
            if (this.mViewDistance != null)
            {
                this.mViewDistance = null;
            }

            if (this.mInnerToggleViewDistance != null)
            {
                this.mInnerToggleViewDistance.onValueChanged.RemoveAllListeners();
                this.mInnerToggleViewDistance = null;
            }
            if (this.mBattleOverview45Toggle != null)
            {
                this.mBattleOverview45Toggle.onValueChanged.RemoveAllListeners();
                this.mBattleOverview45Toggle = null;
            }
            if (this.mInnerViewDistance != null)
            {
                this.mInnerViewDistance = null;
            }

            // Not null-checked, so it relies on the ChooseLanguage lookup in OnStart having
            // succeeded.
            this.mChooseLanguage.SetActive(false);

            if(m_btnRecord != null)
            {
                m_btnRecord.onClick.RemoveListener(OnVideoRecordClickHandler);
                m_btnRecord = null;
            }

            if (mSliderChat != null)
            {
                mSliderChat.onValueChanged.RemoveListener(OnChatSliderHandler);
                mSliderChat = null;

            }
            if (mSliderBattleAlert != null)
            {
                mSliderBattleAlert.onValueChanged.RemoveListener(OnBattleAlertSliderHandler);
                mSliderBattleAlert = null;
            }
            if (mSliderBattleEffectSetting != null)
            {
                mSliderBattleEffectSetting.onValueChanged.RemoveListener(OnBattleEffectSettingSliderHandler);
                mSliderBattleEffectSetting = null;
            }

            if (mLanguageBtn != null)
            {
                mLanguageBtn.onClick.RemoveListener(OnChooseLanguageHanlder);
                mLanguageBtn = null;
            }

            // Once the map is null, later TabState assignments return without effect.
            if (this.mSubViewGo != null)
            {
                this.mSubViewGo.Clear();
                this.mSubViewGo = null;
            }

            if (mMarchSlider != null)
            {
                mMarchSlider.onValueChanged.RemoveListener(OnMarchSliderHandler);
                mMarchSlider = null;
            }
            if (mTabToggleGroup != null)
            {
                mTabToggleGroup.OnNotifyToggleOnEvent.RemoveListener(OnToggleGroupChanged);
                mTabToggleGroup = null;
            }
            if (mRepairScroll != null)
            {
                // The bubble listener is removed before the cells are cleared, so clearing cannot
                // reach OnRepairEventHandler.
                mRepairScroll.RemoveEventListener(RepairPanelCell.RepairPanelCellEvent, OnRepairEventHandler);
                mRepairScroll.ClearCells();
                mRepairScroll = null;
            }
            if (mDeactiveteAccount != null)
            {
                mDeactiveteAccount.onClick.RemoveAllListeners();
                mDeactiveteAccount = null;
            }
            if (mContactus != null)
            {
                mContactus.onClick.RemoveListener(OnContactusClick);
                mContactus = null;
            }

            if(this.mCityBuildQueueNotice != null)
            {
                mCityBuildQueueNotice.onValueChanged.RemoveAllListeners();
                mCityBuildQueueNotice = null;
            }
            if(mOfficialNotice != null)
            {
                mOfficialNotice.onValueChanged.RemoveAllListeners();
                mOfficialNotice = null;
            }
            if(mAllianceEmail != null)
            {
                mAllianceEmail.onValueChanged.RemoveAllListeners();
                mAllianceEmail = null;
            }
            if(mCastleTreasureNotice != null)
            {
                mCastleTreasureNotice.onValueChanged.RemoveAllListeners();
                mCastleTreasureNotice = null;
            }
            if(mMainSubBuildBeAttack != null)
            {
                mMainSubBuildBeAttack.onValueChanged.RemoveAllListeners();
                mMainSubBuildBeAttack = null;
            }
            if(mVilliageDockFerryNotice != null)
            {
                mVilliageDockFerryNotice.onValueChanged.RemoveAllListeners();
                mVilliageDockFerryNotice = null;
            }
            if(mTerritoryNotice != null)
            {
                mTerritoryNotice.onValueChanged.RemoveAllListeners();
                mTerritoryNotice = null;
            }
            if(mCastleNotice != null)
            {
                mCastleNotice.onValueChanged.RemoveAllListeners();
                mCastleNotice = null;
            }
            if(mAllianceMemberNotice != null)
            {
                mAllianceMemberNotice.onValueChanged.RemoveAllListeners();
                mAllianceMemberNotice = null;
            }
            // The notice sub-UI is destroyed last among the sub-objects, after its toggles'
            // listeners have been removed.
            if (this.mNoticeSetSubUI != null)
            {
                this.mNoticeSetSubUI.OnDestroy();
                this.mNoticeSetSubUI = null;
            }


            // The base cleanup runs only after this panel has let go of its widgets and listeners.
            base.OnDestroy();
        }

        /// <summary>
        /// Only dispatches the close event; the owner of the panel performs the close.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            this.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Dispatches REPAIR_GAME_DATA with no data; what repair means is decided by the listener.
        /// </summary>
        private void OnClickBtnRepairHandler()
        {
            this.DispatchEvent(new UIEvent(REPAIR_GAME_DATA));
        }

        /// <summary>
        /// The close event is dispatched before BackToLogin, so the panel asks to close before the
        /// return to login starts.
        /// </summary>
        private void OnClickBtnLogOutHandler()
        {

            this.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
            API.Setting.BackToLogin();
            
        }
        /// <summary>
        /// Opens the repair panel service, the same service that each confirmation in
        /// OnRepairEventHandler closes.
        /// </summary>
        private void OnClickBtnAutoRepair()
        {
            API.UIService.Open<Service.RepairPanelService>();
        }
    }
}
