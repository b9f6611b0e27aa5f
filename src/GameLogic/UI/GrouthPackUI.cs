/*
 * Drives a two-tab welfare sub-panel in which each tab stands for a purchasable growth pack.
 * OnStart looks up the child widgets and wires their listeners, and it must run before Open, which
 * uses them. Open reads a WelfarePanelParams from the incoming VarStore, labels the tabs from
 * payment config names and selects a default tab. Selecting a tab calls UpdateTabUI, which fills
 * the reward scroll, the hero portrait and texts, and the buy button for that pack. The buttons
 * then pay for the pack, show the hero card, bubble a hero click up to the parent panel, or replay
 * a stored battle picked from game config by the current tab.
 */
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections;
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System;
using Civilization.GameLogic.Define;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Language;
using Civilization;
using Civilization.GameLogic.ServerData;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Built on ISubUI, and talks to its host welfare panel only through BubbleEvents sent with
    /// DispatchEvent.
    /// </summary>
    public class GrouthPackUI : ISubUI
    {
        /// <summary>
        /// Set in Open from the first object of the opening VarStore. GetReward reads its
        /// GrouthReward list by tab index.
        /// </summary>
        private WelfarePanelParams mWelfareParams;
        /// <summary>
        /// Reward entry for the selected tab. OnClickGet pays for its shop item, and UpdateTabUI
        /// builds the button state from its status fields.
        /// </summary>
        private WeekMonthReward mRewardData = null;
        private HeroInfo mRewardHero = null;
        /// <summary>
        /// Hero found in the current tab's rewards. OnClickHeadBtn does nothing while this is null.
        /// </summary>
        private HeroInfo mHeroInfo = null;
        /// <summary>
        /// Selected tab index. GetHeroIdAndFightData uses it to pick the matching entry in the
        /// "GrouthHero" config.
        /// </summary>
        private int mTabIndex = 0;
        /// <summary>
        /// Created lazily on the first fight-button click and reused after that.
        /// </summary>
        private LocalSecretMsg mLocalSecretMsg = null;

        private CRawImage mBg = null;
        private LoopHorizontalScrollRect mScroll = null;
        private CRawImage mBgFonts = null;
        private CRawImage mBgDesc = null;
        private CText mHeroDescTxt = null;
        private CImage mHead = null;
        private CButton mHeadBtn = null;
        private CButton mBtnGet = null;
        private CText mBtnGetTxt = null;
        private CText mTitleTxt = null;
        /// <summary>
        /// Label texts for the two pack toggles. Their number also caps how many rewards Open
        /// labels.
        /// </summary>
        private CText[] mToogleTxt = new CText[2];

        private CToggleGroup mCToggleGroup = null;
        private const int toogleCount = 2;

        private RectTransform mHeroRawImgRectTrans = null;
        private CRawImage mHeroRawImg = null;
        private CRawImage mBgRawImage = null;
        private CRawImage mRightImage = null;
        private CRawImage mDesImage = null;
        private CButton mHeroBtn = null;
        private CText mHeroName = null;
        private CText mSuitNameTxt = null;
        private CText mDes2 = null;
        private CText mDes3 = null;
        private CText mDes4 = null;
        private CButton mFightBtn = null;
        private CToggle mCToggle = null;
        /// <summary>
        /// Hero ID taken from the current tab's reward list. It builds the text keys and image
        /// names in UpdateTabUI and feeds the hero card.
        /// </summary>
        private string mHeroID = null;

        public GrouthPackUI(GameObject go) : base(go)
        {

        }
        public override void OnStart()
        {
            base.OnStart();
            mTitleTxt = GetChild<CText>("TitleTxt");
            mBtnGetTxt = GetChild<CText>("BtnDefaultGet/Text");
            mScroll = GetChild<LoopHorizontalScrollRect>("LoopHorizontalScrollRect");
            mScroll.SetCellClass<PropItemCellClass>();
            mHeroDescTxt = GetChild<CText>("HeroDesc/Des2");
            mHead = GetChild<CImage>("HeroDesc/Hero/BG/Head");
            mHeadBtn = GetChild<CButton>("HeroDesc/Hero/Frame");
            if(mHeadBtn != null)
            {
                mHeadBtn.onClick.AddListener(OnClickHeadBtn);
            }
            mBg = GetChild<CRawImage>("Bg");
            mBtnGet = GetChild<CButton>("BtnDefaultGet");
            mBtnGet.onClick.AddListener(OnClickGet);
            mCToggleGroup = GetChild<CToggleGroup>("PackToggleGroup");
            if (mCToggleGroup != null)
            {
                mCToggleGroup.OnNotifyToggleOnEvent.AddListener(TabSelect);
            }
            for (int i = 0; i < mToogleTxt.Length; i++)
            {
                // Child paths are 1-based, so i = 0 maps to "PackToggleGroup/Pack1/Text".
                mToogleTxt[i] = GetChild<CText>(string.Format("PackToggleGroup/Pack{0}/Text", (i + 1).ToString()));
            }

            mHeroRawImgRectTrans = GetChild<RectTransform>("FrameBg/CPhotoImage");
            mHeroRawImg = GetChild<CRawImage>("FrameBg/CPhotoImage");
            mBgRawImage = GetChild<CRawImage>("FrameBg/CBgRawImage");
            mRightImage = GetChild<CRawImage>("FrameBg/CRightFireRawImage");
            mDesImage = GetChild<CRawImage>("FrameBg/DesImage");
            if(mBgRawImage != null)
            {
                // The background image is fixed and is set once here, not again for each tab.
                API.UITools.SetRawImage(mBgRawImage, ResourceDefine.BackgroundPath, "SevenBg", "default");
            }
            
            // Shares the same child as mHeroRawImg, so clicking the portrait opens the hero card.
            mHeroBtn = GetChild<CButton>("FrameBg/CPhotoImage");
            if(mHeroBtn != null)
            {
                mHeroBtn.onClick.AddListener(OnHeroPhotoImageBtnClick);
            }
            mHeroName = GetChild<CText>("FrameBg/HeroName");
            mSuitNameTxt = GetChild<CText>("FrameBg/HeroSuitName");
            mDes2 = GetChild<CText>("FrameBg/Des2");
            mDes3 = GetChild<CText>("FrameBg/Des3");
            mDes4 = GetChild<CText>("FrameBg/Des4");
            mFightBtn = GetChild<CButton>("FrameBg/Text");
            if(mFightBtn != null)
            {
                mFightBtn.onClick.AddListener(OnFightBtnClick);
            }

            mCToggle = GetChild<CToggle>("CToggle");
           

            //屏幕适配
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            // Applies the layout once for the current screen size, since no event has fired yet.
            OnScreenChanged(null);
        }

        private void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }

        /// <summary>
        /// Scales and shifts the hero portrait by the screen's aspect ratio. Ratios between 16:9
        /// and 2 keep scale 1.
        /// </summary>
        void ScreenAdaption()
        {
            float curScreenRate = Screen.width * 1.0f / Screen.height;
            if (mHeroRawImg != null && mHeroRawImgRectTrans != null)
            {
                // Wider than 2:1 grows the image in proportion: 2400x1080 gives a ratio of about
                // 2.222, so the scale is about 1.111.
                if (curScreenRate > 2)
                {
                    mHeroRawImg.transform.localScale = Vector3.one * (curScreenRate / 2);
                }
                else if (curScreenRate < 16.0f / 9.0f)
                {
                    // Narrower than 16:9 scales by how far the ratio falls short: 1024x768 gives
                    // 0.75 / 0.5625, a scale of about 1.333.
                    float scl = Screen.height * 1.0f / Screen.width / (9.0f / 16.0f);
                    mHeroRawImg.transform.localScale = Vector3.one * scl;
                }
                else
                {
                    mHeroRawImg.transform.localScale = Vector3.one;
                }
                // The offset test uses >= while the scale test uses >, so an exact 2:1 screen
                // keeps scale 1 but takes the -130 offset.
                if (curScreenRate >= 2)
                {
                    mHeroRawImgRectTrans.anchoredPosition = new Vector2(-130, 0);
                }
                else
                {
                    mHeroRawImgRectTrans.anchoredPosition = new Vector2(-110, 0);
                }
            }
        }

        /// <summary>
        /// Maps the single CToggle onto the tab group: on selects tab 1, off selects tab 0.
        /// </summary>
        void ToggleValueChange(CToggle arg0)
        {
            if (arg0.isOn)
            {
                this.mCToggleGroup.SelectedIndex(1);
            }
            else
            {
                this.mCToggleGroup.SelectedIndex(0);
            }
        }

        /// <summary>
        /// Replays the battle stored for the current tab. It reads a fight-data file whose name
        /// comes from the "GrouthHero" config, then asks for a scene switch to the battle report.
        /// </summary>
        void OnFightBtnClick()
        {
            string hID = string.Empty;
            string fData = string.Empty;
            GetHeroIdAndFightData(ref hID, ref fData);
            if (mLocalSecretMsg == null)
            {
                mLocalSecretMsg = new LocalSecretMsg();
            }
            // Config entries with no ":fightdata" part leave fData empty, and the click does
            // nothing.
            if(string.IsNullOrEmpty(fData))
            {
                return;
            }
            VarStore fight = mLocalSecretMsg.LoadFightDataFile(fData);
            if(fight == null)
            {
                return;
            }
            // Rewinds to the start, because the fields below are read in fixed order: packet
            // string, battle string, result int, battle index, begin string, end string.
            fight.Position = 0;
            BattleReportUnit battleReport = new BattleReportUnit();
            string packetdata = fight.GetString();
            battleReport.SetItemInfo(packetdata, false);
            string battleIn = fight.GetString();
            int battleRet = fight.GetInt();
            battleReport.mBrrColResult = battleRet;

            // The two base keys get the role's outer-city style appended, and the results are
            // looked up as task strings for the own-side and enemy names.
            var standbyName = new[] { "youfang", "difang" };
            string enemyName = string.Empty;
            string guildName = string.Empty;
            if (standbyName.Length == 2)
            {
                guildName = API.StringHelper.StringBuilder(standbyName[0], API.Role.OuterCityStyle);
                enemyName = API.StringHelper.StringBuilder(standbyName[1], API.Role.OuterCityStyle);
            }
            battleReport.mstrBrrColRoleName = API.Text.GetTaskString(guildName);
            battleReport.mstrBrrColEnemyName = API.Text.GetTaskString(enemyName);
            battleReport.mstrBrrColEnemyGuildName = string.Empty;
            battleReport.mstrBrrColRoleGuildName = string.Empty;
            string battleIndex = fight.GetString();
            string strBegin = fight.GetString();
            string strEnd = fight.GetString();
            // Scene_Switch payload in this order: int 3, the battle string, result, index, begin,
            // end, the report object, int 7, an empty string. The receiver reads these fields by
            // position.
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(3);
            store.AddString(battleIn);
            store.AddInt(battleRet);
            store.AddString(battleIndex);
            store.AddString(strBegin);
            store.AddString(strEnd);
            store.AddObject(battleReport);
            store.AddInt(7);
            store.AddString(string.Empty);
            API.Event.Send(EventDefine.Scene_Switch, store);
        }

        void OnHeroPhotoImageBtnClick()
        {
            // Opens the hero card for mHeroID, wrapping the hero in a General. Nothing happens if
            // the ID does not resolve to a hero.
            HeroSerializer hSer = API.Serial.GetSerializer<HeroSerializer>();
            HeroInfo hInfo = hSer.GetHeroInfoByHeroId(mHeroID);
            if(hInfo != null)
            {
                General g = new General(hInfo, true, 1, 0);
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(g);
                store.AddInt(3);
                API.UIService.Open<NewHeroCardInfoPanelSvr>(store);
            }
        }

        /// <summary>
        /// Parses "GrouthHero" as ';'-separated entries of the form "id:fightdata". With "A:f1;B"
        /// and tab 1, id becomes "B" and fightdata stays as the caller passed it.
        /// </summary>
        void GetHeroIdAndFightData(ref string id, ref string fightdata)
        {
            string hIDs = API.Text.GetGameConfigString("GrouthHero");
            if(!string.IsNullOrEmpty(hIDs))
            {
                string[] str = API.StringHelper.Split(hIDs, ';', StringSplitOptions.RemoveEmptyEntries);
                // The config is used only if it holds at least two entries, one for each tab.
                // Empty entries are dropped by the split.
                if(str != null && str.Length >= 2)
                {
                    string eachHID = str[mTabIndex];
                    if(!string.IsNullOrEmpty(eachHID))
                    {
                        string[] hID = API.StringHelper.Split(eachHID, ':', StringSplitOptions.RemoveEmptyEntries);
                        if(hID != null && hID.Length >= 2)
                        {
                            id = hID[0];
                            fightdata = hID[1];
                        }
                        else if(hID != null && hID.Length == 1)
                        {
                            id = hID[0];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tells the parent welfare panel which hero was clicked by bubbling its ID with
        /// OnClickHeroBtn.
        /// </summary>
        void OnClickHeadBtn()
        {
            if (mHeroInfo != null)
            {
                VarStore bubbleroleinfo = VarStore.CreateVarStore();
                bubbleroleinfo.AddString(mHeroInfo.ID);
                BubbleEvent evt = new BubbleEvent(WelfarePanel.OnClickHeroBtn, bubbleroleinfo);

                DispatchEvent(evt);
            }
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
            // Notifies the server that this UI was opened before any local setup.
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_OPENUI_SUPER_WELFARE, null);

            if (mCToggle != null)
            {
                // Registered on each Open and removed only in OnDestroy.
                this.mCToggle.onValueChanged.AddListener(this.ToggleValueChange);
            }

            if (store != null && store.GetCount() > 0)
            {
                mWelfareParams = store.GetObject(0) as WelfarePanelParams;
                if (mWelfareParams != null && mWelfareParams.GrouthReward != null)
                {
                    int def = 0;
                    bool defFound = false;
                    // Labels at most as many tabs as there are both rewards and label slots: three
                    // rewards with two labels gives two.
                    int count = mWelfareParams.GrouthReward.Count < mToogleTxt.Length ? mWelfareParams.GrouthReward.Count : mToogleTxt.Length;
                    for (int i = 0; i < count; i++)
                    {
                        PaymentConfigData config =
                            Helper.shopHelper.GetPaymentConfigData(mWelfareParams.GrouthReward[i].shopItemID);
                        if (config != null)
                        {
                            // Resolves the config name for the current language in place, then
                            // cuts it at the first full-width or ASCII opening parenthesis.
                            API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref config.Name);
                            string name = config.Name;
                            int pos = config.Name.IndexOf("（");
                            if (pos < 0)
                            {
                                pos = config.Name.IndexOf("(");
                            }
                            // pos > 0, not >= 0, so a name that starts with a parenthesis is kept
                            // whole. "Pack (x)" becomes "Pack ".
                            if (pos > 0)
                            {
                                name = name.Remove(pos);
                            }
                            mToogleTxt[i].text = name;
                        }
                        // The default tab is the first reward whose statusOK is true. If none is,
                        // def stays 0.
                        if (!defFound && mWelfareParams.GrouthReward[i].statusOK == true)
                        {
                            def = i;
                            defFound = true;
                        }
                    }
                    // With no rewards, count is 0, so def 0 >= 0 and becomes -1 before it is
                    // passed to SelectedIndex.
                    if (def >= count || def == -1)
                    {
                        def = count - 1;
                    }
                    if (mCToggleGroup != null)
                    {
                        // Selecting the tab is how the first UpdateTabUI call happens, through the
                        // group's toggle notification.
                        mCToggleGroup.SelectedIndex(def);
                    }
                    return;
                }
            }
            // Reached when the store or its reward list is missing. It asks the parent panel to
            // close this sub-window, with int 1 as the payload.
            VarStore getdata = VarStore.CreateVarStore();
            getdata.AddInt(1);
            BubbleEvent evt = new BubbleEvent(WelfarePanel.OnCloseSubWindowEvent, getdata);
            DispatchEvent(evt);
        }

        /// <summary>
        /// Rebuilds every tab-specific element from the reward at tabIndex. The tab index is stored
        /// first, even when no reward exists, so GetHeroIdAndFightData follows the selection.
        /// </summary>
        private void UpdateTabUI(int tabIndex)
        {
            mTabIndex = tabIndex;
            mRewardData = GetReward(tabIndex);
            if (mRewardData == null)
            {
                return;
            }

            if (mRewardData != null)
            {
                var heroSerialier = API.Serial.GetSerializer<HeroSerializer>();
                if (heroSerialier != null)
                {
                    DRewardInfo drewardInfo = DSerMgr.Ins.GetAwardConfigInfo(mRewardData.rewardID.ToString());
                    if (drewardInfo != null)
                    {
                        // Merges item, resource and capital rewards into one list, in that order,
                        // so they share one scroll.
                        List<ItemInfo> list = new List<ItemInfo>();
                        if (drewardInfo.Item != null && drewardInfo.Item.List != null)
                        {
                            list.AddRange(drewardInfo.Item.List);
                        }
                        if (drewardInfo.Resource != null && drewardInfo.Resource.List != null)
                        {
                            list.AddRange(drewardInfo.Resource.List);
                        }
                        if (drewardInfo.Capital != null && drewardInfo.Capital.List != null)
                        {
                            list.AddRange(drewardInfo.Capital.List);
                        }
                        // The first entry that resolves to a hero sets the hero fields. If none
                        // does, mHeroInfo ends as the last failed lookup (null) while mHeroID
                        // keeps its previous value.
                        for (int i = 0; i < list.Count; i++)
                        {
                            mHeroInfo = heroSerialier.GetHeroInfoByHeroId(list[i].ItemID);
                            if (mHeroInfo != null)
                            {
                                mHeroID = list[i].ItemID;
                                mRewardHero = mHeroInfo;
                                break;
                            }
                        }
                        // Every reward entry is shown in the scroll, the hero included.
                        mScroll.SetObjectsToFill(new ArrayList(list));
                        mScroll.RefreshCells();


                        HeroSerializer _data = API.Serial.GetSerializer<HeroSerializer>();
                        HeroInfo hero = _data.GetHeroInfoByHeroId(mHeroID);
                        if(hero != null)
                        {
                            General general = new General(hero, true, 1, 0);
                            if(mHeroName != null)
                            {
                                // The name label shows the suit name, keyed "HeroSuit_" plus the
                                // General's suit ID, while the suit label shows the hero's own
                                // name.
                                mHeroName.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", general.nCharacterSuitID));
                            }
                            if(mSuitNameTxt != null)
                            {
                                mSuitNameTxt.text = API.Text.GetNameString(general.strID);
                            }
                        }
                        if(mDes2 != null)
                        {
                            // Description keys and image names are mHeroID plus a fixed suffix,
                            // such as "Desc2", "_2048" or "Des".
                            mDes2.text = API.Text.GetUIString(API.StringHelper.StringBuilder(mHeroID, "Desc2"));
                        }
                        if(mDes3 != null)
                        {
                            mDes3.text = API.Text.GetUIString(API.StringHelper.StringBuilder(mHeroID, "Desc3"));
                        }
                        if(mDes4 != null)
                        {
                            mDes4.text = API.Text.GetUIString(API.StringHelper.StringBuilder(mHeroID, "Desc4"));
                        }
                        if(mHeroRawImg != null)
                        {
                            string imgpath = API.StringHelper.StringBuilder(mHeroID, "_2048");
                            API.UITools.SetRawImage(mHeroRawImg, ResourceDefine.Hero2048PhotoPath, imgpath, "default");
                        }
                        if(mDesImage != null)
                        {
                            API.UITools.SetRawImage(mDesImage, ResourceDefine.BackgroundPath, 
                                API.StringHelper.StringBuilder(mHeroID, "Des"),"default");
                        }
                        if(mBtnGet != null)
                        {
                            // Starts from statusOK. Status 0 below forces the button off whatever
                            // statusOK says.
                            mBtnGet.interactable = mRewardData.statusOK;
                        }

                        var order = Helper.shopHelper.GetPaymentConfigData(mRewardData.shopItemID);
                        if (order != null)
                        {
                            // Amount for the status-0 text: reward index 1 gives (1 + 2) * 10 =
                            // 30.
                            int onceRmb = (mRewardData.index + 2) * 10;
                            API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref order.Name);
                            if (mTitleTxt != null)
                            {
                                mTitleTxt.text = order.Name;
                            }
                            // Status 2 shows the second buy text, status 0 a disabled button with
                            // the amount, and any other status the price, using the Steam price
                            // string on Steam builds.
                            if (mRewardData.status == 2)
                            {
                                mBtnGetTxt.text = API.Text.GetUIString("UI_Welfare_GrouthBuy2");
                            }
                            else if (mRewardData.status == 0)
                            {
                                mBtnGet.interactable = false;
                                mBtnGetTxt.text = API.Text.GetUIString("UI_Welfare_GrouthBuy1", onceRmb.ToString());
                            }
                            else
                            {
                                if (LaunchInfo.bSteam)
                                {
                                    mBtnGetTxt.text = order.GetSteamShowPrice();
                                }
                                else
                                {
                                    mBtnGetTxt.text = order.ShowPrice;
                                }
                            }
                        }
                    }
                }
            }
        }
        void TabSelect(CToggle arg0)
        {
            if (arg0 != null)
            {
                UpdateTabUI(arg0.ToggleIndex);
            }
        }

        /// <summary>
        /// Returns null for a missing params object, a missing list or an index out of range.
        /// UpdateTabUI then leaves the panel unchanged.
        /// </summary>
        WeekMonthReward GetReward(int index)
        {
            if (mWelfareParams != null && mWelfareParams.GrouthReward != null && (index >= 0 && index < mWelfareParams.GrouthReward.Count))
            {
                return mWelfareParams.GrouthReward[index];
            }
            return null;
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Removes the listeners added in OnStart and Open, including the screen-change handler, so
        /// no callbacks reach this object after it is destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            if (mScroll != null)
            {
                // Clears the scroll's cells before the reference is dropped.
                mScroll.ClearCells(false);
                mScroll = null;
            }
            if (mHeadBtn != null)
            {
                mHeadBtn.onClick.RemoveListener(OnClickHeadBtn);
                mHeadBtn = null;
            }
            if (mBtnGet != null)
            {
                mBtnGet.onClick.RemoveListener(OnClickGet);
                mBtnGet = null;
            }
            if (mCToggleGroup != null)
            {
                mCToggleGroup.OnNotifyToggleOnEvent.RemoveListener(TabSelect);
                mCToggleGroup = null;
            }
            mToogleTxt = null;
            mRewardHero = null;
            mBg = null;
            mHead = null;
            mBtnGetTxt = null;
            if (mHeroBtn != null)
            {
                mHeroBtn.onClick.RemoveListener(OnHeroPhotoImageBtnClick);
            }
            if (mFightBtn != null)
            {
                mFightBtn.onClick.RemoveListener(OnFightBtnClick);
                mFightBtn = null;
            }
            if (mCToggle != null)
            {
                this.mCToggle.onValueChanged.RemoveListener(this.ToggleValueChange);
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Starts the SDK payment for the selected pack's shop item. It does nothing without a
        /// reward or a matching payment config.
        /// </summary>
        void OnClickGet()
        {
            if (mRewardData != null)
            {
                var order = Helper.shopHelper.GetPaymentConfigData(mRewardData.shopItemID);
                if (order != null)
                {
                    Helper.Sdk.Gamepay.Pay(order);
                }
            }
        }
    }
}
