/*
 * Runs the alliance main panel. OnStart looks up its widgets by path and wires their clicks.
 * OnShow and OnAllianceInfo fill the widgets from an AllianceInfo, and most clicks become UIEvent
 * codes sent through DispatchEvent for the listener to handle. Results come back through public
 * callbacks: OnAlliancePosition builds role portraits from a VarStore, OnResponseCityList totals
 * city income into the profit list, and OnNoticeResult stores a new notice. The nested
 * NoticeEditSubUI edits the notice and raises SEND_CSMSG_ALLIANCE, which the panel re-dispatches.
 * OnStart must run first; the field mAllianceInfo is shared by most methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine.Events;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.SystemText;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.GameFuncSwitch;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class AlliancePanel : Civilization.Core.Interface.IPanel
    {
        #region Member

        /// <summary>
        /// Codes passed to DispatchEvent as the UIEvent id. The listener tells requests apart only
        /// by these numbers, so changing a value means changing whatever matches it on the
        /// receiving side.
        /// </summary>
        public const int SEND_CSMSG_ALLIANCE = 1001;
        public const int ON_CLICK_MEMBER = 1002;
        public const int ON_CLICK_AUTHOR = 1003;
        public const int ON_CLICK_LOG = 1004;
        public const int ON_CLICK_CITY = 1005;
        public const int ON_CLICK_DIPLOMACY = 1006;
        public const int ON_CLICK_NATION = 1007;
        public const int ON_QUERY_ALLIANCE_POSITION = 1008;
        public const int ON_CLICK_FRAMEBG = 1010;
        public const int ON_CLICK_ALLI_BATTLE = 1011;
        public const int ON_CLICK_SHOP = 1012;
        public const int ON_CLICK_SETTING = 1013;
        public const int ON_SEND_CUSMSG = 2001;
        /// <summary>
        /// Raised as the last step of OnShow, and only when a valid AllianceInfo arrived, so the
        /// panel is already filled when it fires.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 2002;

        Button mbtnClose;
        Button mBtnDomain;//城池
        Button mBtnMember;//成员
        Button mBtnPosition;//权限
        Button mBtnArmy;//军队
        Button mBtnDiplomacy;//外交
        Button mBtnAssociation;//战役
        Button mBtnTech;//科技
        Image mFrameBGImage;
        Button mFrameBGBtn;
        Button mBtnNation;      //国家
        CText mTextNation;
        Button mBtnLog;//日志
        GameObject mDiplomacyRed;
        GameObject mMemberRed;
        GameObject mAllianceClr;
        Image mAllianceClrImage;
        Button mBtnEditAno;//编辑公告
        Button mBtnTranslationAno;
        CText mTextTranslationAno;
        CText mNoticeTxt;//公告
        CText mAllianceTitleName;
        CText mAllianceName;//联盟名
        public CText mAllianceStateTitle;   //国家/联盟标题
        public CText mAllianceState;
        CText mTextLvl;//等级
        CText mTextMember;//成员
        CText mTextCity;//城池
        CText mTextPower;//综合势力
        CText mTextExp;//经验
        Slider mSliderExp;//经验条
        CText mTextName;//联盟全称
        CText mTextLeaderName;//盟主
        CText mRegionTitleTxt;
        CText mRegionValueTxt;
        CText mTitle;
        CText mNoticeTitle;
        CText mProfitTitle;
        CText mGoldCountTxt;
        CText mContriTxt;
        CButton mContriBtn;
        /// <summary>
        /// Clones of mObjRoleItem made by OnAlliancePosition. The list is created lazily and set
        /// back to null by ClearPosItem, so null simply means no portraits exist.
        /// </summary>
        private List<UnityEngine.Object> posItemList;
        /// <summary>
        /// Hidden template for one role portrait. It is cloned under its own parent and never shown
        /// itself.
        /// </summary>
        private GameObject mObjRoleItem;

        /// <summary>
        /// Latest alliance data. It stays null until OnShow receives one. UpdateUIString, the
        /// translation handler and several click handlers read it without a null check.
        /// </summary>
        private AllianceInfo mAllianceInfo;

        Button ShopBtn;         //商店
        Button mCountryBtn;     //国策
        Button mTreasureBtn;    //宝藏
        Button mSettingBtn;     //设置

        CRawImage mBg;
        CRawImage mMask;

        public AlliancePanel() : base("AlliancePanel", true)
        { }

        /// <summary>
        /// Key for the notice translation, derived from the notice text itself. Editing the notice
        /// therefore produces a new key, and an empty key means there is no data yet.
        /// </summary>
        string mTranslationKey
        {
            get
            {
                if (this.mAllianceInfo != null)
                {
                    // For example, a notice "Hello" gives the string "AllianceNotice_Hello", which
                    // GetTranslationKey turns into the key.
                    return API.UITools.GetTranslationKey(API.StringHelper.StringBuilder("AllianceNotice_", mAllianceInfo.Notice));
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Profit list filled by OnResponseCityList. Its cells are ResProfitCell, as set in
        /// OnStart.
        /// </summary>
        LoopVerticalScrollRect mProfitScroll;

        /// <summary>
        /// Stays null when the prefab has no Main/NoticeEditSubUI child; the edit handler then does
        /// nothing.
        /// </summary>
        NoticeEditSubUI mNoticeSubUI;

        #endregion

        #region Interface

        /// <summary>
        /// Looks up every widget and binds its handlers. The children looked up without a null
        /// check must exist in the prefab, or AddListener throws here.
        /// </summary>
        public override void OnStart()
        {
            mBg = this.GetChild<CRawImage>("Background");
            if (mBg != null)
            {
                // Background and Mask get the same image arguments; either one may be absent.
                API.UITools.SetRawImage(mBg,
                ResourceDefine.BackgroundPath, ViewData.Background_Path,
                    "default");
            }
            mMask = this.GetChild<CRawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask,
                ResourceDefine.BackgroundPath, ViewData.Background_Path,
                    "default");
            }
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mFrameBGImage = GetChild<Image>("FrameBG");
            mFrameBGBtn = GetChild<Button>("Frame");
            mFrameBGBtn.onClick.AddListener(OnClickFrameBGHandler);
            mBtnDomain = GetChild<Button>("Main/Btns/BtnGroup/BtnDomain");
            mBtnDomain.onClick.AddListener(OnClickBtnDomainHandler);
            mBtnMember = GetChild<Button>("Main/Btns/BtnGroup/BtnMember");
            mBtnMember.onClick.AddListener(OnClickBtnMemberHandler);
            mMemberRed = GetChild("Main/Btns/BtnGroup/BtnMember/red");
            mDiplomacyRed = GetChild("Main/Btns/BtnGroup/BtnDiplomacy/red");
            mBtnPosition = GetChild<Button>("Main/Btns/BtnGroup/BtnPosition");
            mBtnPosition.onClick.AddListener(OnClickBtnPositionHandler);
            // Decided once at start: the permission button is hidden when the role's guild
            // position equals AllianceService.MemberID. OnShow later only toggles whether it is
            // interactable.
            mBtnPosition.gameObject.SetActive(API.Role.GuildPosition != AllianceService.MemberID);
            mBtnArmy = GetChild<Button>("Main/Btns/BtnGroup/BtnArmy");
            mBtnArmy.onClick.AddListener(OnClickBtnArmyHandler);
            // Army and Tech stay visible but cannot be clicked; their handlers only show a
            // "FunctionNotOpen" message box.
            mBtnArmy.interactable = false;
            mBtnDiplomacy = GetChild<Button>("Main/Btns/BtnGroup/BtnDiplomacy");
            mBtnDiplomacy.onClick.AddListener(OnClickBtnDiplomacyHandler);
            mBtnAssociation = GetChild<Button>("Main/Btns/BtnGroup/BtnAssociation");
            mBtnAssociation.onClick.AddListener(OnClickBtnBattleHandler);
            mBtnTech = GetChild<Button>("Main/Btns/BtnGroup/BtnTech");
            mBtnTech.onClick.AddListener(OnClickBtnTechHandler);
            mBtnTech.interactable = false;
            mBtnNation = GetChild<Button>("Main/Btns/BtnGroup/BtnCountry");
            mBtnNation.onClick.AddListener(OnClickBtnNationHandler);
            mTextNation = GetChild<CText>("Main/Btns/BtnGroup/BtnCountry/Text");
            mBtnLog = GetChild<Button>("Main/Btns/BtnGroup/BtnNote");
            mBtnLog.onClick.AddListener(OnClickBtnLogHandler);

            ShopBtn = GetChild<Button>("Main/Btns/BtnGroup/BtnShop");
            ShopBtn.onClick.AddListener(OpenShopHandler);
            mCountryBtn = GetChild<Button>("Main/Btns/BtnGroup/BtnCountryShop");
            mCountryBtn.onClick.AddListener(OpenCountryHandler);
            mTreasureBtn = GetChild<Button>("Main/Btns/BtnGroup/BtnTreasure");
            mTreasureBtn.onClick.AddListener(OnTreasureBtnClick);
            mSettingBtn = GetChild<Button>("Main/Btns/BtnGroup/BtnSetting");
            mSettingBtn.onClick.AddListener(OpenSettingHandler);

            mBtnEditAno = GetChild<Button>("Main/Notice/BtnPublish");
            mBtnEditAno.onClick.AddListener(OnClickBtnEditAnoHandler);
            mNoticeTxt = GetChild<CText>("Main/Notice/NoticeTxt/Viewport/Content");

            mBtnTranslationAno = GetChild<Button>("Main/Notice/Translation");
            // The translation button is optional, and every later use checks it for null.
            if (mBtnTranslationAno != null)
            {
                mBtnTranslationAno.onClick.AddListener(OnClickBtnTransAnoHandler);
            }
            mTextTranslationAno = GetChild<CText>("Main/Notice/Translation/TranslationText");

            mContriBtn = GetChild<CButton>("Main/BtnContri");
            mContriBtn.onClick.AddListener(OnClickBtnContriHandler);

            mAllianceClr = GetChild("Main/Info/AllianceColor");
            mAllianceClrImage = GetChild<Image>("Main/Info/AllianceColor/imgColor");
            mAllianceTitleName = GetChild<CText>("Main/Info/AllianceName");
            mAllianceStateTitle = GetChild<CText>("Main/Info/AllianceLvl");
            mAllianceState = GetChild<CText>("Main/Info/AllianceLvl/Value");
            mAllianceName = GetChild<CText>("Main/Title");
            mTextLvl = GetChild<CText>("Main/Info/Lvl/Value");
            mTextMember = GetChild<CText>("Main/Info/Member/Value");
            mTextCity = GetChild<CText>("Main/Info/CityNum/Value");
            mTextPower = GetChild<CText>("Main/Info/Power/Value");
            mTextExp = GetChild<CText>("Main/Info/Exp/Slider/SliderText");
            mSliderExp = GetChild<Slider>("Main/Info/Exp/Slider");
            mTextName = GetChild<CText>("Main/Struct/Name");
            mTextLeaderName = GetChild<CText>("Main/Struct/Leader");
            mGoldCountTxt = GetChild<CText>("Main/Info/GoldCount/Value");
            mRegionTitleTxt = GetChild<CText>("Main/Info/Region");
            mRegionValueTxt = GetChild<CText>("Main/Info/Region/Value");
            mTitle = GetChild<CText>("UIFrame/Text");
            mNoticeTitle = GetChild<CText>("Main/Notice/Title");
            mProfitTitle = GetChild<CText>("Main/Profit/Title");

            mObjRoleItem = GetChild("Background/Member/RoleItem");

            mContriTxt = GetChild<CText>("Main/Info/Contri/Value");

            mProfitScroll = GetChild<LoopVerticalScrollRect>("Main/Profit/scroll");
            // Must come before SetObjectsToFill in OnResponseCityList so the scroll knows which
            // cell type to build.
            mProfitScroll.SetCellClass<ResProfitCell>();

            GameObject obj = GetChild("Main/NoticeEditSubUI");
            if (obj != null)
            {
                mNoticeSubUI = new NoticeEditSubUI(obj);
                // The sub UI raises SEND_CSMSG_ALLIANCE when a notice is published; the panel only
                // forwards that event to its own listeners.
                mNoticeSubUI.AddEventListener(SEND_CSMSG_ALLIANCE, OnSendCustomMsgAlliance);
                mNoticeSubUI.AddEventListener(NoticeEditSubUI.ON_CLICK_CLOSE, OnCloseNoticeEditSubUI);
            }

            // OnSendGetChosedClr is called only while the alliance service state is running;
            // otherwise this step is skipped.
            if (API.DataService.StateRunning<AllianceService>())
            {
                API.DataService.Get<AllianceService>().OnSendGetChosedClr();
            }

            // Rebinds the notice edit button whenever the role's GuildRight property changes.
            // OnDestroy unbinds it and removes the event handler.
            API.Role.BindProp("GuildRight", OnGuildRightChange);
            // Any Reserved_Message_Define_24 event refreshes the notice translation. The handler
            // filters out cases with no key or no label.
            API.Event.Add(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_24, OnTranslateStateChangeHandler);
        }

        private void OpenShopHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_SHOP, null));
        }

        /// <summary>
        /// Opens the treasure panel only when the current age is high enough for the role's world
        /// type. OldWorld1 and OldWorld2 need age 3, NewWorld1 needs 4, NewWorld2 needs 5 and
        /// NewWorld3 needs 6; other world types need nothing. If WorldTrendDataService is missing,
        /// nothing happens.
        /// </summary>
        void OnTreasureBtnClick()
        {
            WorldTrendDataService trendService = API.DataService.Get<WorldTrendDataService>();
            if (trendService != null)
            {
                int age = (int)trendService.CurAgeId;
                switch ((Civilization.GameLogic.Manager.RolePropertyManager.WorldTypeDefine)API.Role.WorldType)
                {
                    case RolePropertyManager.WorldTypeDefine.OldWorld1:
                    case RolePropertyManager.WorldTypeDefine.OldWorld2:
                        // Example: OldWorld1 at age 2 shows TreasurePanel009, filled with the name
                        // of age 3, and returns without opening.
                        if (age < 3)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("TreasurePanel009", new object[] { trendService.GetTrendName(3) }), Civilization.Lanuch.SystemText.SystemType.Text);
                            return;
                        }
                        break;
                    case RolePropertyManager.WorldTypeDefine.NewWorld1:
                        if (age < 4)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("TreasurePanel009", new object[] { trendService.GetTrendName(4) }), Civilization.Lanuch.SystemText.SystemType.Text);
                            return;
                        }
                        break;
                    case RolePropertyManager.WorldTypeDefine.NewWorld2:
                        if (age < 5)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("TreasurePanel009", new object[] { trendService.GetTrendName(5) }), Civilization.Lanuch.SystemText.SystemType.Text);
                            return;
                        }
                        break;
                    case RolePropertyManager.WorldTypeDefine.NewWorld3:
                        if (age < 6)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("TreasurePanel009", new object[] { trendService.GetTrendName(6) }), Civilization.Lanuch.SystemText.SystemType.Text);
                            return;
                        }
                        break;
                    default:
                        break;
                }
                API.UIService.Open<TreasurePanelService>();
            }
        }

        /// <summary>
        /// Needs two checks in order: the guild shop module switch must be on (otherwise message
        /// CountryShopPanel012), then GuildState must be at least 2 (otherwise
        /// CountryShopPanel011).
        /// </summary>
        void OpenCountryHandler()
        {
            if (API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_GUILD_SHOP))
            {
                if (API.Role.GuildState >= 2)
                {
                    API.UIService.Open<CountryShopPanelService>();
                }
                else
                {
                    string str = API.Text.GetUIString("CountryShopPanel011");
                    API.CommonUI.ShowMsgBox(str, MessageBoxType.OK);
                }
            }
            else
            {
                string str = API.Text.GetUIString("CountryShopPanel012");
                API.CommonUI.ShowMsgBox(str, MessageBoxType.OK);
            }
        }

        void OpenSettingHandler()
        {
            // Sends the current AllianceInfo in slot 0 of the store, as the member and diplomacy
            // handlers do.
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(mAllianceInfo);
            DispatchEvent(new UIEvent(ON_CLICK_SETTING, store));
        }

        /// <summary>
        /// The position query goes out on every show, even when no AllianceInfo is passed. The rest
        /// runs only if slot 0 of the store holds an AllianceInfo; otherwise the old data and
        /// widgets stay.
        /// </summary>
        public override void OnShow(Civilization.Core.Var.VarStore varStore = null)
        {
            base.OnShow(varStore);
            OnQueryAlliancePosition();

            AllianceInfo mInfo = varStore != null ? varStore.GetObject(0) as AllianceInfo : null;
            if (mInfo == null)
            {
                return;
            }
            // Stored before OnAllianceInfo runs, because that method reads the field before it
            // takes its argument.
            mAllianceInfo = mInfo;

            OnAllianceInfo(mInfo);

            // The permission button can be clicked by holders of the table-modify right or by the
            // role whose name matches LeaderName.
            if (mBtnPosition != null)
                mBtnPosition.interactable = API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_TABLE_MODIFY) || API.Role.Name == mAllianceInfo.LeaderName;
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL, null));

        }

        void OnQueryAlliancePosition()
        {
            DispatchEvent(new UIEvent(ON_QUERY_ALLIANCE_POSITION, null));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Tears down in this order: portrait clones, the notice sub UI, then listeners on most
        /// buttons, the profit cells, and finally the GuildRight binding and the translation event.
        /// base.OnDestroy runs last.
        /// </summary>
        public override void OnDestroy()
        {
            ClearPosItem();

            if (mNoticeSubUI != null)
            {
                mNoticeSubUI.RemoveEventListeners();
                mNoticeSubUI.OnDestroy();
                mNoticeSubUI = null;
            }
            if (this.mBtnTranslationAno != null)
            {
                mBtnTranslationAno.onClick.RemoveListener(OnClickBtnTransAnoHandler);
                mBtnTranslationAno = null;
            }
            if (mBtnDomain != null)
            {
                mBtnDomain.onClick.RemoveListener(OnClickBtnDomainHandler);
                mBtnDomain = null;
            }
            if (mBtnMember != null)
            {
                mBtnMember.onClick.RemoveListener(OnClickBtnMemberHandler);
                mBtnMember = null;
            }
            if (mBtnPosition != null)
            {
                mBtnPosition.onClick.RemoveListener(OnClickBtnPositionHandler);
                mBtnPosition = null;
            }
            if (mBtnArmy != null)
            {
                mBtnArmy.onClick.RemoveListener(OnClickBtnArmyHandler);
                mBtnArmy = null;
            }
            if (mBtnDiplomacy != null)
            {
                mBtnDiplomacy.onClick.RemoveListener(OnClickBtnDiplomacyHandler);
                mBtnDiplomacy = null;
            }
            if (mBtnAssociation != null)
            {
                mBtnAssociation.onClick.RemoveListener(OnClickBtnBattleHandler);
                mBtnAssociation = null;
            }
            if (mBtnTech != null)
            {
                mBtnTech.onClick.RemoveListener(OnClickBtnTechHandler);
                mBtnTech = null;
            }
            if (mBtnNation != null)
            {
                mBtnNation.onClick.RemoveListener(OnClickBtnNationHandler);
                mBtnNation = null;
            }
            if (mBtnLog != null)
            {
                mBtnLog.onClick.RemoveListener(OnClickBtnLogHandler);
                mBtnLog = null;
            }
            if (mBtnEditAno != null)
            {
                mBtnEditAno.onClick.RemoveListener(OnClickBtnEditAnoHandler);
                mBtnEditAno = null;
            }
            if (ShopBtn != null)
            {
                ShopBtn.onClick.RemoveListener(OpenShopHandler);
                ShopBtn = null;
            }
            if (mCountryBtn != null)
            {
                mCountryBtn.onClick.RemoveListener(OpenCountryHandler);
                mCountryBtn = null;
            }
            if (mTreasureBtn != null)
            {
                mTreasureBtn.onClick.RemoveListener(OnTreasureBtnClick);
                mTreasureBtn = null;
            }
            if (mSettingBtn != null)
            {
                mSettingBtn.onClick.RemoveListener(OpenSettingHandler);
                mSettingBtn = null;
            }
            if (mContriBtn != null)
            {
                mContriBtn.onClick.RemoveListener(OnClickBtnContriHandler);
                mContriBtn = null;
            }

            if (mProfitScroll != null)
            {
                mProfitScroll.ClearCells();
                mProfitScroll = null;
            }

            API.Role.UnBindProp("GuildRight", OnGuildRightChange);
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_24, OnTranslateStateChangeHandler);

            base.OnDestroy();
        }
        #endregion

        #region Method

        /// <summary>
        /// Refreshes the titles and colours. It needs mAllianceInfo to be set, and it reads
        /// GuildTitleName and GuildStateName from AllianceService, so that service must be
        /// reachable.
        /// </summary>
        void UpdateUIString()
        {
            string name = API.DataService.Get<AllianceService>().GuildTitleName;
            string title = API.DataService.Get<AllianceService>().GuildStateName;
            mTitle.text = name;
            mNoticeTitle.text = API.StringHelper.StringBuilder(name, API.Text.GetUIString("UIAlliance002"));
            mProfitTitle.text = API.StringHelper.StringBuilder(name, API.Text.GetUIString("UIAlliance003"));
            // A GuildState above 1 switches the nation button label, shows the colour marker and
            // picks UIJoinLeague21 as the name title. At 1 or below, the marker is hidden and
            // UIJoinLeague10 is used.
            mTextNation.text = API.Role.GuildState > 1 ? API.Text.GetUIString("AllianceNation020") : API.Text.GetUIString("AllianceNation001");

            if (API.Role.GuildState > 1)
            {
                mAllianceClr.gameObject.SetActive(true);
                // A ColorId of -1 leaves the colour image and the name colour as they were.
                if (mAllianceInfo.ColorId != -1)
                {
                    mAllianceClrImage.color = API.DataService.Get<AllianceService>().GetAllianceClrByID(mAllianceInfo.ColorId);
                }
                if (mAllianceTitleName != null)
                {
                    mAllianceTitleName.text = API.Text.GetUIString("UIJoinLeague21");
                }
            }
            else
            {
                mAllianceClr.gameObject.SetActive(false);
                if (mAllianceTitleName != null)
                {
                    mAllianceTitleName.text = API.Text.GetUIString("UIJoinLeague10");
                }
            }
            mAllianceName.text = mAllianceInfo.Name;
            if (mAllianceInfo.ColorId != -1)
            {
                mAllianceName.color = API.DataService.Get<AllianceService>().GetAllianceClrByID(mAllianceInfo.ColorId);
            }

            // The state title puts the guild title name into UIAlliance047; the value shows the
            // state name.
            mAllianceStateTitle.text = API.Text.GetUIString("UIAlliance047", name);
            mAllianceState.text = title;
        }

        /// <summary>
        /// Only the add-member and relation notifications map to a red point; every other type is
        /// ignored. bShow sets the point on or off directly.
        /// </summary>
        public void UpdateMemberRedPoint(S2C_ALI_NOITIFY_TYPE notifyType, bool bShow)
        {
            switch (notifyType)
            {
                case S2C_ALI_NOITIFY_TYPE.NEW_NOTIFY_GUILD_ADD_MEMBER:
                    if (mMemberRed != null)
                        mMemberRed.SetActive(bShow);
                    break;
                case S2C_ALI_NOITIFY_TYPE.NEW_NOTIFY_GUILD_RELATION:
                    if (mDiplomacyRed != null)
                        mDiplomacyRed.SetActive(bShow);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The argument is ignored; this is just a public way to rerun UpdateUIString.
        /// </summary>
        public void UpdatePanel(VarStore varStore = null)
        {
            UpdateUIString();
        }

        /// <summary>
        /// Each call flips the two flags, the Main block and the frame image. Two calls restore the
        /// first look, so calls must come in pairs.
        /// </summary>
        public void OnSwitchFrameBG()
        {
            Transform flabLeft = GetChild("UIFrame/imgFlagLeft").transform;
            Transform flagRight = GetChild("UIFrame/imgFlagRight").transform;
            flabLeft.gameObject.SetActive(!flabLeft.gameObject.activeSelf);
            flagRight.gameObject.SetActive(!flagRight.gameObject.activeSelf);
            Transform mainInfo = GetChild("Main").transform;
            mainInfo.gameObject.SetActive(!mainInfo.gameObject.activeSelf);
            mFrameBGImage.enabled = !mFrameBGImage.enabled;
        }

        /// <summary>
        /// Collects the position configs for IDs 0 to 14 that have both a picture and a non-zero
        /// picture position. If no serializer is given, it fetches the shared one. The result may
        /// be empty but is never null.
        /// </summary>
        List<PositionConfInfo> GetPosConf(PositionConfSerializer positionConfSerial)
        {
            List<PositionConfInfo> posConfInfoList = new List<PositionConfInfo>();

            if (positionConfSerial == null)
            {
                positionConfSerial = API.Serial.GetSerializer<PositionConfSerializer>();
            }
            for (int i = 0; i < 15; i++)
            {
                PositionConfInfo info = positionConfSerial.GetPositionConfInfoByID(i);
                if (info == null || info.PicPos == Vector2.zero || string.IsNullOrEmpty(info.Pic))
                {
                    continue;
                }
                posConfInfoList.Add(info);
            }
            return posConfInfoList;
        }

        /// <summary>
        /// Rebuilds the leader portraits from a server reply. It returns early, leaving the old
        /// portraits, if the alliance service is not running or either serializer is missing. After
        /// that it clears old portraits before reading.
        /// </summary>
        public void OnAlliancePosition(VarStore args)
        {
            if (!API.DataService.StateRunning<AllianceService>())
                return;
            AllianceService service = API.DataService.Get<AllianceService>();
            PositionConfSerializer placeSerializer = API.Serial.GetSerializer<PositionConfSerializer>();
            if (placeSerializer == null)
                return;
            PosPicSerializer pppPicSerializer = API.Serial.GetSerializer<PosPicSerializer>();
            if (pppPicSerializer == null)
                return;

            ClearPosItem();

            PosPicInfo[] posPicInfoArray = pppPicSerializer.GetData();

            // Moves the store's read cursor to position 3, where the entry count is read. Each
            // entry is then read in order as int, wide string, int, wide string.
            args.Position = 3;
            int num = args.GetInt();

            SortedDictionary<int, AllianceAuthor.PositionCellInfo> dic = new SortedDictionary<int, AllianceAuthor.PositionCellInfo>();
            for (int i = 0; i < num; i++)
            {
                int rank = args.GetInt();
                string name = args.GetWideStr();
                int playerLevel = args.GetInt();
                string playerName = args.GetWideStr();

                // Entries with no player name, or whose position config has Show off, are skipped.
                // An entry with no config at all is still kept.
                if (string.IsNullOrEmpty(playerName))
                    continue;

                PositionConfInfo posInfo = placeSerializer.GetPositionConfInfoByID(rank);
                if (posInfo != null && !posInfo.Show)
                    continue;

                // Keyed by rank in a SortedDictionary, so a later entry with the same rank
                // replaces the earlier one, and portraits come out in rising rank order.
                if (dic.ContainsKey(rank))
                {
                    dic[rank] = new AllianceAuthor.PositionCellInfo(rank, name, playerLevel, playerName);
                }
                else
                {
                    dic.Add(rank, new AllianceAuthor.PositionCellInfo(rank, name, playerLevel, playerName));
                }
            }

            int index = 0;
            foreach (var item in dic)
            {
                // Each rank in order takes the next PosPicInfo slot. With ranks 5, 2, 2 only two
                // portraits are made: rank 2 (the later entry) gets slot 0 and rank 5 gets slot 1.
                // Ranks beyond the slot count are dropped.
                if (index >= posPicInfoArray.Length)
                    break;

                PosPicInfo posPicInfo = posPicInfoArray[index++];

                GameObject obj = GameObject.Instantiate(mObjRoleItem);
                if (posItemList == null)
                {
                    posItemList = new List<UnityEngine.Object>();
                }
                posItemList.Add(obj);

                obj.transform.SetParent(mObjRoleItem.transform.parent);
                obj.transform.localScale = Vector3.one;
                // Reset to zero first; the portrait's configured position is applied only when its
                // imgRole image is found.
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;

                CRawImage mImage = API.UITools.GetChild<CRawImage>("imgRole", obj);
                if (mImage != null)
                {
                    API.UITools.SetRawImage(mImage, ResourceDefine.AlliancePosition, posPicInfo.Pic, posPicInfo.Pic);
                    mImage.rectTransform.sizeDelta = posPicInfo.PicSize;
                    obj.transform.localPosition = posPicInfo.PicPos;
                }

                CText txtName = API.UITools.GetChild<CText>("btnRoleName/txtName", obj);
                if (txtName != null)
                {
                    txtName.text = item.Value.PlayerName;
                    // The name and position texts share the same parent, so both set the parent's
                    // position to NamePos.
                    txtName.transform.parent.localPosition = posPicInfo.NamePos;
                }

                CText txtPos = API.UITools.GetChild<CText>("btnRoleName/txtPosition", obj);
                if (txtPos != null)
                {
                    // The position name from the reply is used as a UI string key, not shown as
                    // is.
                    txtPos.text = API.Text.GetUIString(item.Value.Name);
                    txtPos.transform.parent.localPosition = posPicInfo.NamePos;
                }
                obj.SetActive(true);
            }
        }

        /// <summary>
        /// Destroys every clone still alive and drops the list, so the next OnAlliancePosition
        /// starts from empty.
        /// </summary>
        void ClearPosItem()
        {
            if (posItemList != null)
            {
                for (int i = 0; i < posItemList.Count; ++i)
                {
                    if (posItemList[i] != null)
                    {
                        GameObject.Destroy(posItemList[i]);
                    }
                }
                posItemList.Clear();
                posItemList = null;
            }
        }

        /// <summary>
        /// Fills the info widgets from info and then reruns OnGuildRightChange and UpdateUIString.
        /// A null info returns after only the settings button step.
        /// </summary>
        public void OnAllianceInfo(AllianceInfo info)
        {
            // The settings button needs the table-modify right and both PlayerApplyLv and
            // CloseDiplomacy to differ from -1. It reads the stored field, not the argument.
            mSettingBtn.gameObject.SetActive(API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_TABLE_MODIFY) && mAllianceInfo.PlayerApplyLv != -1 && mAllianceInfo.CloseDiplomacy != -1);
            if (info == null)
            {
                return;
            }
            mAllianceInfo = info;
            // The nation button is shown only to the role whose name equals LeaderName.
            mBtnNation.gameObject.SetActive(info.LeaderName.Equals(API.Role.Name));

            if (mRegionValueTxt != null)
            {
                // A positive AncientID wins over the region: the row then shows the ancient
                // country name. Otherwise the row is hidden when Region is 0.
                if (API.Role.AncientID > 0)
                {
                    mRegionValueTxt.transform.parent.gameObject.SetActive(true);
                    mRegionTitleTxt.text = API.Text.GetUIString("UI_AscriptionCamp");
                    mRegionValueTxt.text = API.Text.GetSysString(API.StringHelper.StringBuilder("AncientCountry_", API.Role.AncientID.ToString()));
                }
                else
                {
                    if (info.Region == 0)
                    {
                        mRegionValueTxt.transform.parent.gameObject.SetActive(false);
                    }
                    else
                    {
                        mRegionValueTxt.transform.parent.gameObject.SetActive(true);
                        mRegionTitleTxt.text = API.Text.GetUIString("UIAlliance050");
                        mRegionValueTxt.text = API.Text.GetRegionNameByID(info.Region);
                    }
                }
            }
            if (mTextName != null)
            {
                mTextName.text = info.Name;
            }
            if (mTextLeaderName != null)
            {
                mTextLeaderName.text = API.Text.GetUIString("UIAlliance012", info.LeaderName);
            }
            if (mTextLvl != null)
            {
                mTextLvl.text = info.Level.ToString();
            }
            if (mTextMember != null)
            {
                // Example: CurrentNum 12 and MaxNum 30 show "12/30".
                mTextMember.text = API.StringHelper.StringBuilder(info.CurrentNum, "/", info.MaxNum);
            }
            if (mTextExp != null)
            {
                mTextExp.text = API.StringHelper.StringBuilder(info.CurrentExp, "/", info.MaxExp);
                mTextExp.gameObject.SetActive(true);
            }
            if (mSliderExp != null)
            {
                // From level 70 up the bar is full. Below that, its value comes from the level
                // configs for the current and the next level.
                if (info.Level >= 70)
                {
                    mSliderExp.value = 1;
                }
                else
                {
                    DLevelConfigNWSerializer expLvlSerializer = API.Serial.GetXmlSerializer<DLevelConfigNWSerializer>(string.Empty);
                    if (expLvlSerializer != null)
                    {
                        DLvelConfigNWInfo curLevelConfig = null;
                        // Level 0 or below leaves curLevelConfig null; then neither branch runs,
                        // and the bar keeps its earlier value.
                        if (info.Level >= 1)
                        {
                            curLevelConfig = expLvlSerializer.GetLevelConfig(info.Level);
                        }
                        DLvelConfigNWInfo levelConfig = expLvlSerializer.GetLevelConfig(info.Level + 1);
                        if (levelConfig != null && curLevelConfig != null)
                        {
                            // Equal experience in both configs fills the bar. Otherwise, for
                            // example, CurrentExp 250 against a next-level Exp of 1000 gives 0.25.
                            if (curLevelConfig.Exp == levelConfig.Exp)
                            {
                                mSliderExp.value = 1;
                            }
                            else
                            {
                                mSliderExp.value = (float)info.CurrentExp / (float)levelConfig.Exp;
                            }
                            if (mTextExp != null)
                            {
                                // Replaces the earlier MaxExp text with the next level's
                                // configured experience.
                                mTextExp.text = API.StringHelper.StringBuilder(info.CurrentExp, "/", levelConfig.Exp);
                                mTextExp.gameObject.SetActive(true);
                            }
                        }
                        else if (curLevelConfig != null)
                        {
                            Civilization.Launch.Helpers.LogHelper.LogError("Loaded from LevelConfig is null");
                            mSliderExp.value = 1;
                            if (mTextExp != null)
                            {
                                mTextExp.text = API.StringHelper.StringBuilder(info.CurrentExp, "/", curLevelConfig.Exp);
                                mTextExp.gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
            if (mNoticeTxt != null)
            {
                mNoticeTxt.text = info.Notice;
            }
            if (mBtnTranslationAno != null)
            {
                // Translation is offered only when the notice is not empty, LaunchInfo.bInternet
                // is set and LaunchInfo.bMiddleEast is not.
                mBtnTranslationAno.gameObject.SetActive(!string.IsNullOrEmpty(info.Notice) && Civilization.Launch.LaunchInfo.bInternet && !Civilization.Launch.LaunchInfo.bMiddleEast);
            }
            // Roles without the add-member right never have their member red point changed here.
            if (mMemberRed != null && API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_ADD_MEMBER))
            {
                mMemberRed.SetActive(info.ApplyNum > 0);
            }
            if (mDiplomacyRed != null)
            {
                mDiplomacyRed.SetActive(mAllianceInfo.DiplomacyApplyNum > 0);
            }
            // Unlike UpdateUIString, this sets the colour even when ColorId is -1; UpdateUIString
            // runs right after.
            if (mAllianceClrImage != null && API.Role.GuildState > 1)
            {
                mAllianceClr.SetActive(true);
                mAllianceClrImage.color = API.DataService.Get<AllianceService>().GetAllianceClrByID(mAllianceInfo.ColorId);
            }

            if (mContriTxt != null)
            {
                mContriTxt.text = mAllianceInfo.AllianceOrderAmount.ToString();
            }

            OnGuildRightChange();
            UpdateUIString();
        }

        /// <summary>
        /// Shows the notice edit button only to holders of the change-notice right. It runs from
        /// OnAllianceInfo and from GuildRight property changes.
        /// </summary>
        void OnGuildRightChange()
        {
            if (this.mBtnEditAno != null)
            {
                mBtnEditAno.gameObject.SetActive(API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_CHANGE_MODIFY_NOTICE));
            }
            if (this.mNoticeTxt != null)
            {
                mNoticeTxt.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Sums the income that the listed holdings grant and fills the profit list, the city count
        /// and the gold-city text. A null list, or any of the four serializers missing, leaves
        /// everything unchanged.
        /// </summary>
        public void OnResponseCityList(List<AllianceCityInfo> cityList)
        {
            if (cityList == null)
            {
                return;
            }
            GuidBuildLevelConfSerializer buildSer = API.Serial.GetSerializer<GuidBuildLevelConfSerializer>();
            WorldAreaSerializer infoSer = API.Serial.GetSerializer<WorldAreaSerializer>();
            BufferSerializer buffSer = API.Serial.GetSerializer<BufferSerializer>();
            EffectTypeSerializer effSer = API.Serial.GetSerializer<EffectTypeSerializer>();
            if (infoSer == null || buffSer == null || effSer == null || buildSer == null)
            {
                return;
            }

            float cropValue = 0;
            float woodValue = 0;
            float metalValue = 0;
            float stoneValue = 0;
            float cropAdditionRatio = 0;
            float woodAdditionRatio = 0;
            float metalAdditionRatio = 0;
            float stoneAdditionRatio = 0;
            float buildAdditionRatio = 0;
            float cityCount = 0;
            float goldcityCount = 0;
            float cityCountMax = 0;
            List<ResProfitCellData> resDataList = new List<ResProfitCellData>();
            WorldAreaInfo worldInfo = null;

            for (int i = 0; i < cityList.Count; ++i)
            {
                string effIDStr = string.Empty;
                AllianceCityInfo info = cityList[i];
                // Types 1 to 8 are counted before any skip, so they add to the city total even
                // when no effect is found for them.
                if (info.Type >= 1 && info.Type <= 8)
                {
                    cityCountMax += 1;
                }
                if (info.isBuilding)
                {
                    worldInfo = null;
                    // A building with Type up to 100 first looks up a world area by ID. With no
                    // area, or a larger Type, its buff comes from the build level config for its
                    // Type and Level.
                    if (info.Type <= 100)
                    {
                        worldInfo = infoSer.GetWorldAreaInfo(info.ID);
                    }
                    if (worldInfo == null)
                    {
                        GuidBuildLevelConfInfo build = buildSer.GetGuidBuildLevelConfInfo(info.Type, info.Level);
                        if (build == null)
                        {
                            continue;
                        }
                        BufferInfo buff = buffSer.GetBufferInfo(build.BuffID.ToString());
                        if (buff == null)
                        {
                            continue;
                        }
                        effIDStr = buff.EffectID;
                    }
                    else
                    {
                        BufferInfo buff = buffSer.GetBufferInfo(worldInfo.OccupyBuffID);
                        if (buff == null)
                        {
                            continue;
                        }
                        effIDStr = buff.EffectID;
                    }
                }
                else if (info.resBlockInfo != null && !string.IsNullOrEmpty(info.resBlockInfo.OccupyBuff))
                {
                    BufferInfo buff = buffSer.GetBufferInfo(info.resBlockInfo.OccupyBuff);
                    if (buff == null)
                    {
                        continue;
                    }
                    effIDStr = buff.EffectID;
                }
                if (effIDStr == string.Empty)
                {
                    continue;
                }
                // The effect list is comma separated with empty entries dropped, so "3,,7" gives
                // the effects 3 and 7.
                string[] effIDStrArray = API.StringHelper.Split(effIDStr, ',', System.StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < effIDStrArray.Length; ++j)
                {
                    EffectTypeInfo effInfo = effSer.GetEffectTypeInfo(API.StringHelper.IntParse(effIDStrArray[j]));
                    if (effInfo == null)
                    {
                        continue;
                    }
                    // Each effect names a property pack, and every property in the pack is added
                    // into the totals by its name.
                    DCityPropPackInfo packInfo = DSerMgr.Ins.GetCityPropPackInfo(API.Tools.IntParse(effInfo.Packages));
                    if (packInfo == null || packInfo.PropList == null)
                    {
                        continue;
                    }

                    for (int k = 0; k < packInfo.PropList.Count; ++k)
                    {
                        PropInfo propInfo = packInfo.PropList[k];

                        switch (propInfo.PropName)
                        {
                            case "PlayerRes_1":
                                {
                                    cropValue += propInfo.PropVaule;
                                    break;
                                }
                            case "PlayerRes_2":
                                {
                                    woodValue += propInfo.PropVaule;
                                    break;
                                }
                            case "PlayerRes_3":
                                {
                                    metalValue += propInfo.PropVaule;
                                    break;
                                }
                            case "PlayerRes_4":
                                {
                                    stoneValue += propInfo.PropVaule;
                                    break;
                                }
                            case "PlayerResInc__1":
                            case "PlayerResInc_Ratio_1":
                                {
                                    // Ratio properties are divided by 100 before adding, so a
                                    // value of 15 adds 0.15 to the crop ratio.
                                    cropAdditionRatio += propInfo.PropVaule / 100f;
                                    break;
                                }
                            case "PlayerResInc__2":
                            case "PlayerResInc_Ratio_2":
                                {
                                    woodAdditionRatio += propInfo.PropVaule / 100f;
                                    break;
                                }
                            case "PlayerResInc__3":
                            case "PlayerResInc_Ratio_3":
                                {
                                    metalAdditionRatio += propInfo.PropVaule / 100f;
                                    break;
                                }
                            case "PlayerResInc__4":
                            case "PlayerResInc_Ratio_4":
                                {
                                    stoneAdditionRatio += propInfo.PropVaule / 100f;
                                    break;
                                }
                            // Grid and part-city limits are matched but change no total; other
                            // unknown names fall through and are ignored.
                            case "GridMaxAmount":
                            case "GridMaxAmountAdd":
                                {
                                    break;
                                }
                            case "PartCityMaxCounts":
                            case "PartCityMaxCountsAdd":
                                {
                                    break;
                                }
                            case "TaxCount":
                                {
                                    cityCount += propInfo.PropVaule;
                                    // goldcityCount grows by one for each TaxCount property on a
                                    // Type 100 holding, not once per holding.
                                    if (info.Type == 100)
                                        goldcityCount++;
                                    break;
                                }
                            case "BuildLevelUpTimeRed":
                                {
                                    buildAdditionRatio -= propInfo.PropVaule / 100f;
                                    break;
                                }
                        }
                    }
                }
            }
            // These three rows are always added, even with all totals at zero. The ratio rows
            // below appear only when their total is above zero.
            resDataList.Add(new ResProfitCellData(AwardItemCellData.ItemType.Crop, API.StringHelper.StringBuilder("+", cropValue), AwardItemCellData.ItemType.Wood, API.StringHelper.StringBuilder("+", woodValue), true));
            resDataList.Add(new ResProfitCellData(AwardItemCellData.ItemType.Metal, API.StringHelper.StringBuilder("+", metalValue), AwardItemCellData.ItemType.Stone, API.StringHelper.StringBuilder("+", stoneValue), true));
            resDataList.Add(new ResProfitCellData(AwardItemCellData.ItemType.Copper, API.StringHelper.StringBuilder("+", cityCount), true));
            if (cropAdditionRatio > 0)
            {
                resDataList.Add(new ResProfitCellData(AwardItemCellData.ItemType.Crop, API.StringHelper.StringBuilder(API.Text.GetUIString("FoodAddition"), "+", cropAdditionRatio, "%"), false));
            }
            if (woodAdditionRatio > 0)
            {
                resDataList.Add(new ResProfitCellData(AwardItemCellData.ItemType.Wood, API.StringHelper.StringBuilder(API.Text.GetUIString("WoodAddition"), "+", woodAdditionRatio, "%"), false));
            }
            if (metalAdditionRatio > 0)
            {
                resDataList.Add(new ResProfitCellData(AwardItemCellData.ItemType.Metal, API.StringHelper.StringBuilder(API.Text.GetUIString("MetalAddition"), "+", metalAdditionRatio, "%"), false));
            }
            if (stoneAdditionRatio > 0)
            {
                resDataList.Add(new ResProfitCellData(AwardItemCellData.ItemType.Stone, API.StringHelper.StringBuilder(API.Text.GetUIString("StoneAddition"), "+", stoneAdditionRatio, "%"), false));
            }
            if (buildAdditionRatio > 0)
            {
                resDataList.Add(new ResProfitCellData(AwardItemCellData.ItemType.None, API.StringHelper.StringBuilder(API.Text.GetUIString("BuildAdditionRatio"), "+", buildAdditionRatio, "%"), false));
            }

            GameConfigSerializer gameConfigRes = API.Serial.GetSerializer<GameConfigSerializer>();
            if (gameConfigRes != null && mGoldCountTxt != null)
            {
                // The gold text shows goldcityCount over the AllianceGoldLimit config value, for
                // example "2/5". It is skipped when the config serializer or the text is missing.
                string tmp = gameConfigRes.GetGameConfigById("AllianceGoldLimit");
                mGoldCountTxt.text = API.StringHelper.StringBuilder(goldcityCount, "/", tmp);
            }
            mTextCity.text = cityCountMax.ToString();
            mProfitScroll.SetObjectsToFill(new System.Collections.ArrayList(resDataList));

            infoSer = null;
            buffSer = null;
            effSer = null;
        }

        /// <summary>
        /// Asks TranslationDataManager to change the translation state of the current notice. The
        /// label and text are updated later by OnTranslateStateChangeHandler when its event
        /// arrives.
        /// </summary>
        public void OnClickBtnTransAnoHandler()
        {
            if (mAllianceInfo == null)
            {
                return;
            }
            TranslationDataManager.OnTranslationStateChange(mTranslationKey, mAllianceInfo.Notice);
        }

        /// <summary>
        /// Shows the state text on the translation label. The translated notice replaces the
        /// original only on TranslatedSuccess with non-empty text; in every other state the
        /// original notice is shown again.
        /// </summary>
        void OnTranslateStateChangeHandler(ObjectEvent oEvent)
        {
            if (string.IsNullOrEmpty(this.mTranslationKey))
            {
                return;
            }
            if (this.mTextTranslationAno == null)
            {
                return;
            }
            string txt = TranslationDataManager.GetTranslateContent(mTranslationKey);
            TranslationDataManager.TranslationState state = TranslationDataManager.GetTranslateState(mTranslationKey);
            mTextTranslationAno.text = TranslationDataManager.GetStateContent(state);
            if (state == TranslationDataManager.TranslationState.TranslatedSuccess && !string.IsNullOrEmpty(txt))
            {
                mNoticeTxt.text = txt;
            }
            else
            {
                mNoticeTxt.text = mAllianceInfo.Notice;
            }
        }
        /// <summary>
        /// Hides the member red point, for example after the pending applications drop to zero.
        /// </summary>
        public void OnApplyZeor()
        {
            if (mMemberRed != null)
            {
                mMemberRed.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the new notice at once, then stores it and runs a full OnAllianceInfo refresh. The
        /// translation key follows the new text, and the translation button is re-evaluated.
        /// </summary>
        public void OnNoticeResult(string notice)
        {
            if (mNoticeTxt != null)
            {
                mNoticeTxt.text = notice;
            }
            if (mAllianceInfo != null)
            {
                mAllianceInfo.Notice = notice;
                OnAllianceInfo(mAllianceInfo);
            }
        }
        #endregion

        #region Click
        void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        void OnClickBtnDomainHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_CITY, null));
        }

        void OnClickFrameBGHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_FRAMEBG, null));
        }

        /// <summary>
        /// Member, diplomacy, settings and notice edit all pass mAllianceInfo in slot 0 of a new
        /// VarStore; it may be null before the first OnShow.
        /// </summary>
        void OnClickBtnMemberHandler()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(mAllianceInfo);
            DispatchEvent(new UIEvent(ON_CLICK_MEMBER, store));
        }

        void OnClickBtnPositionHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_AUTHOR, null));
        }

        void OnClickBtnArmyHandler()
        {
            API.CommonUI.ShowMsgBox("FunctionNotOpen",MessageBoxType.OK);
        }

        void OnClickBtnDiplomacyHandler()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(this.mAllianceInfo);
            DispatchEvent(new UIEvent(ON_CLICK_DIPLOMACY, store));
        }

        void OnClickBtnBattleHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_ALLI_BATTLE, null));
        }

        void OnClickBtnTechHandler()
        {
            API.CommonUI.ShowMsgBox("FunctionNotOpen", MessageBoxType.OK);
        }

        void OnClickBtnNationHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_NATION, null));
        }

        void OnClickBtnLogHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_LOG, null));
        }

        void OnClickBtnEditAnoHandler()
        {
            if (mNoticeSubUI != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(mAllianceInfo);
                mNoticeSubUI.Open(store);
            }
        }

        /// <summary>
        /// Passes the sub UI's event through unchanged, so its id stays SEND_CSMSG_ALLIANCE and its
        /// store is kept.
        /// </summary>
        void OnSendCustomMsgAlliance(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        void OnCloseNoticeEditSubUI(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            if (mNoticeSubUI != null)
            {
                mNoticeSubUI.Close();
            }
        }

        void OnClickBtnContriHandler()
        {
            API.UIService.Open<AllianceDonateBoxPanelService>();
        }
        #endregion

        #region Temp
        /// <summary>
        /// Editor for the alliance notice, built over an existing child object. Open fills the
        /// input from the AllianceInfo in slot 0, and publishing sends the filtered text upward
        /// before closing.
        /// </summary>
        public class NoticeEditSubUI : ISubUI
        {

            /// <summary>
            /// The panel listens for this id and answers by calling Close.
            /// </summary>
            public const int ON_CLICK_CLOSE = 12222;

            protected CButton mBtnClose;
            protected CButton mBtnMaskClose;

            private CInputField mNoticeInput;                   //联盟公告，不要和面板上的掺混
            private Button mBtnPublishAno;

            private AllianceInfo mAllianceInfo;

            public NoticeEditSubUI(GameObject go)
                : base(go, 0, false, false)
            {

            }

            /// <summary>
            /// With an empty store, or no AllianceInfo in slot 0, the input keeps whatever text it
            /// had.
            /// </summary>
            public override void Open(VarStore store)
            {
                base.Open(store);
                if (store != null && store.GetCount() > 0)
                {
                    mAllianceInfo = store.GetObject(0) as AllianceInfo;
                    if (mAllianceInfo != null && mNoticeInput != null)
                    {
                        mNoticeInput.text = mAllianceInfo.Notice;
                    }
                }
            }

            public override void Close()
            {
                base.Close();
            }

            /// <summary>
            /// NoticeInput and BtnPublish must exist in the prefab; the two close buttons are
            /// optional.
            /// </summary>
            public override void OnStart()
            {
                mBtnClose = GetChild<CButton>("btnClose");
                if (mBtnClose != null)
                {
                    mBtnClose.onClick.AddListener(OnClickClose);
                }
                mBtnMaskClose = GetChild<CButton>("MaskClose");
                if (mBtnMaskClose != null)
                {
                    mBtnMaskClose.onClick.AddListener(OnClickClose);
                }
                mNoticeInput = GetChild<CInputField>("NoticeInput");
                mNoticeInput.onValueChanged.AddListener(OnChangingNotice);
                mBtnPublishAno = GetChild<Button>("BtnPublish");
                mBtnPublishAno.onClick.AddListener(OnClickBtnPublishHandler);
            }

            public override void OnDestroy()
            {
                if (mBtnClose != null)
                {
                    mBtnClose.onClick.RemoveListener(OnClickClose);
                    mBtnClose = null;
                }
                if (mBtnMaskClose != null)
                {
                    mBtnMaskClose.onClick.RemoveListener(OnClickClose);
                    mBtnMaskClose = null;
                }
                if (mNoticeInput != null)
                {
                    mNoticeInput.onValueChanged.RemoveListener(OnChangingNotice);
                    mNoticeInput = null;
                }
                if (mBtnPublishAno != null)
                {
                    mBtnPublishAno.onClick.RemoveListener(OnClickBtnPublishHandler);
                    mBtnPublishAno = null;
                }
                base.OnDestroy();
            }

            void OnClickClose()
            {
                DispatchEvent(new UIEvent(ON_CLICK_CLOSE, null));
            }

            private int ALLIANCE_NOTICE_LENGHT = 300;

            /// <summary>
            /// Length is measured with GetStrLength, not string.Length. Each change over 300 drops
            /// only the last character, and each drop changes the value again, which calls this
            /// method once more.
            /// </summary>
            public void OnChangingNotice(string arg0)
            {
                int lenth = API.UITools.GetStrLength(mNoticeInput.text);
                if (lenth > this.ALLIANCE_NOTICE_LENGHT)
                {
                    mNoticeInput.text = mNoticeInput.text.Remove(mNoticeInput.text.Length - 1);
                }
            }

            /// <summary>
            /// Runs the text through the word filter and writes the result back into the input, so
            /// the user sees exactly what is sent. The store holds the int 13 followed by the text,
            /// and the sub UI closes after dispatching.
            /// </summary>
            void OnClickBtnPublishHandler()
            {
                if (mNoticeInput == null)
                {
                    return;
                }
                //通过过滤检测词
                string lastCheckWords = API.mFilterManager.FilterWords(mNoticeInput.text);
                mNoticeInput.text = lastCheckWords;
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(13);
                store.AddWideStr(lastCheckWords);
                DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, store));

                OnClickClose();
            }
        }

        #endregion
    }
}
