/*
 * Shows the player's lord profile: name, title, level progress, alliance, region, territory,
 * troops, a public notice and red-point badges, along with buttons to related screens. OnStart
 * finds widgets by hierarchy path and wires click handlers and global event listeners. OnShow
 * fills every label from API.Role and the data services through InitData, and binds the head icon
 * to role properties. OnHide unbinds them, and OnDestroy undoes the wiring. Most clicks only
 * dispatch a UIEvent with one of the ids below. Army counts and the buff list are pushed in from
 * outside through ShowArmyCount and ShowGrid.
 */
using System.Collections;
using System.Collections.Generic;

using System.Text;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using Civilization.Launch.Language;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class LordPanel : IPanel
    {
        /// <summary>
        /// These ids go on the UIEvent that each click handler dispatches. ON_SEND_CSMSG_PLAYER
        /// carries a VarStore holding the published notice; every other id carries null.
        /// </summary>
        public const int ON_SEND_CSMSG_PLAYER = 1001;

        public const int ON_OPEN_NOBILITY = 1002;

        public const int ON_CLICK_PLAYER_STATE = 1003;

        public const int ON_CLICK_DOMAIN = 1004;

        public const int ON_CLICK_RANK = 1005;

        public const int ON_CLICK_ACHIEVEMENT = 1006;

        public const int ON_CLICK_SYSTEMSETTING = 1007;

        public const int ON_OPEN_FRIENDS = 1008;

        /// <summary>
        /// Two controls dispatch this id: the head frame (mHeadKuang) and the BtnSkin button.
        /// </summary>
        public const int ON_CLICK_SHOW_PORTRAIT = 1009;

        public const int ON_CLICK_SHOW_SKIN = 1010;

        public const int ON_CLICK_MEDAL = 1011; 

        /// <summary>
        /// Displays "count/max" taken from mArmyCount and mArmyMaxCount.
        /// </summary>
        private CText mArmy;

        private CText mSolderAmount;

        private CText mHeroAmount;

        private Button mbtnClose;

        private CImage mHeadFrame;

        private CImage mHeadIcon;

        private GameObject mAlliancePart;

        private Slider mExpSlider;

        private CText mExpSliderValueText;

        private CText mLevel;

        private CText mAlliance;

        private CText mName;

        private CText mNobility;

        private CText mPrestige;

        private CText mTerritory;

        private CText mSubCity;

        private CText mSubsidiary;

        private CText mContri;

        private CText mExploit;

        private CText mRegionTitleTxt;

        private CText mRegionValueTxt;

        /// <summary>
        /// OnScreenChanged moves the bottom edge of this rect to fit the screen aspect ratio.
        /// </summary>
        private RectTransform mInfoDownRectTrans;

        private GameObject mFriendRedPoint;

        private Button mBtnFriends;

        private Button mbtnPortrait;

        private Button mbtnRank;

        private Button mBtnPublish;

        private CInputField mInputNotice;

        private CButton mUwpInput;

        private Button mBtnNobility;

        private Button mBtnNobilityUp;

        private Button mBtnPlayerState;

        private Button mBtnDomain;

        private Button mBtnMedal;

        /// <summary>
        /// ShowGrid fills this list with LordBuffCell rows.
        /// </summary>
        private LoopVerticalScrollRect mRectBuff;

        private RoleHeadInfoSerializer mHeadIconSerializer;

        /// <summary>
        /// ShowArmyCount caches these so OnShow can redraw the army label. OnHide and OnDestroy
        /// reset them to 0, so a fresh show reads 0/0 until ShowArmyCount is called again.
        /// </summary>
        private int mArmyCount;

        private int mArmyMaxCount;

        private Button mBtnAchievement;

        private GameObject mObjAchievementRedPoint;

        private Button mSystemSeting;

        private Button mSkinBtn;
        /// <summary>
        /// Follows red flag 8 of the RedPointDataService record. OnStart sets it and
        /// OnRedDispatchEveH refreshes it.
        /// </summary>
        private GameObject mSkinRedPoint;

        /// <summary>
        /// Uses the same hierarchy path as mHeadFrame, fetched as a CButton so that tapping the
        /// head frame can raise a click.
        /// </summary>
        private CButton mHeadKuang;

        private RawImage mBg;
        private RawImage mMask;

        public LordPanel() : base("LordPanel", true)
        {

        }

        /// <summary>
        /// Buttons that get a listener here with no null check must exist at these paths in the
        /// prefab; otherwise AddListener throws and the rest of the setup never runs.
        /// </summary>
        public override void OnStart()
        {
            // Bg and Mask both load the same background resource. Either may be missing from the
            // prefab, which is why each is checked for null.
            mBg = GetChild<RawImage>("UIFrame/Bg");

            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath,
                ViewData.Background_Path, "default");
            }

            mMask = GetChild<RawImage>("Mask");

            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath,
                ViewData.Background_Path, "default");
            }


            // OnScreenChanged adjusts this rect's offsetMin.y on every show and on every
            // screen-change event.
            mInfoDownRectTrans = GetChild<RectTransform>("Main/InfoDown");

            mName = GetChild<CText>("Main/InfoUp/Name/Value");

            mNobility = GetChild<CText>("Main/InfoUp/Nobility/Value");

            // SetNobilityText decides whether this button is visible.
            mBtnNobilityUp = GetChild<Button>("Main/InfoUp/Nobility/BtnUp");
                        

            // The whole alliance row is hidden while the role has no guild name (see
            // SetAllianceText).
            mAlliancePart = GetChild("Main/InfoUp/Alliance");

            mAlliance = GetChild<CText>("Main/InfoUp/Alliance/Value");

            mRegionValueTxt = GetChild<CText>("Main/InfoUp/Region/Value");

            mRegionTitleTxt = GetChild<CText>("Main/InfoUp/Region");

            mExpSlider = GetChild<Slider>("Main/InfoDown/Level/Slider");

            mExpSliderValueText = GetChild<CText>("Main/InfoDown/Level/Slider/SliderText");
            mLevel = GetChild<CText>("Main/InfoDown/Level/Value");

            mArmy = GetChild<CText>("Main/InfoDown/Army/Value");
            mSolderAmount = GetChild<CText>("Main/InfoDown/TotalSolider/Value");
            mHeroAmount = GetChild<CText>("Main/InfoDown/Hero/Value");

            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mbtnRank = GetChild<Button>("Main/BtnRank");
            mbtnRank.onClick.AddListener(OnClickBtnRankHandler);

            mHeadIcon = GetChild<CImage>("Main/imgHeadBg/Head");
            mHeadFrame = GetChild<CImage>("Main/imgHeadKuang");

            mPrestige = GetChild<CText>("Main/InfoDown/Prestige/Value");
            mTerritory = GetChild<CText>("Main/InfoDown/Territory/Value");
            mSubCity = GetChild<CText>("Main/InfoDown/SubCity/Value");
            mSubsidiary = GetChild<CText>("Main/InfoDown/Subsidiary/Value");
            mContri = GetChild<CText>("Main/InfoDown/Contri/Value");
            mExploit = GetChild<CText>("Main/InfoDown/Exploit/Value");


            // OnChangeInputContentHandler caps what the player types. OnClickBtnPublishHandler
            // reads and filters the text.
            mInputNotice = GetChild<CInputField>("Main/Notice/InputField");
            if (mInputNotice != null)
            {
                mInputNotice.onValueChanged.AddListener(OnChangeInputContentHandler);
            }

            mUwpInput = GetChild<CButton>("Main/Notice/UwpInput");
            if (mUwpInput != null)
            {
                mUwpInput.onClick.AddListener(OnUwpChatClick);
            }

            // The UWP chat-input button is shown only when LaunchInfo.bUWP is set and the language
            // is simplified Chinese, traditional Chinese or Japanese. In every other case it is
            // hidden.
            if (mUwpInput != null)
            {
                if (LaunchInfo.bUWP)
                {
                    if (Language.LanguageVersion == Language.LanguageType.ChinaZh_Hans || Language.LanguageVersion == Language.LanguageType.ChinaZh_Hant||
                        Language.LanguageVersion == Language.LanguageType.Japan)
                        mUwpInput.gameObject.SetActive(true);
                    else
                        mUwpInput.gameObject.SetActive(false);
                }
                else
                    mUwpInput.gameObject.SetActive(false);
            }

            mBtnFriends = GetChild<Button>("Main/BtnFriend");
            mBtnFriends.onClick.AddListener(OnClickBtnFriendsHandler);

            mBtnPublish = GetChild<Button>("Main/Notice/BtnPublish");
            mBtnPublish.onClick.AddListener(OnClickBtnPublishHandler);

            
            mBtnNobility = GetChild<Button>("Main/BtnNobility");
            mBtnNobility.onClick.AddListener(OnClickBtnNobilityHandler);

            mBtnPlayerState = GetChild<Button>("Main/BtnPlayerState");
            mBtnPlayerState.onClick.AddListener(OnClickBtnPlayerStateHandler);

            mBtnDomain = GetChild<Button>("Main/BtnDomain");
            mBtnDomain.onClick.AddListener(OnClickBtnDomainHandler);

            mBtnMedal = GetChild<Button>("Main/BtnMedal");
            mBtnMedal.onClick.AddListener(OnClickBtnMedalHandler);


            mRectBuff = GetChild<LoopVerticalScrollRect>("Main/PlayerState/LoopVerticalScrollRect");

            mBtnAchievement = GetChild<Button>("Main/BtnAchievement");
            mBtnAchievement.onClick.AddListener(OnClickAchievement);
            mObjAchievementRedPoint = GetChild("Main/BtnAchievement/RedPoint");

            mFriendRedPoint = GetChild("Main/BtnFriend/RedPoint");

            mSystemSeting = GetChild<Button>("Main/BtnSetting");
            mSystemSeting.onClick.AddListener(OnClicSystemSettingHanlder);


            mHeadKuang = GetChild<CButton>("Main/imgHeadKuang");
            mHeadKuang.onClick.AddListener(OnHeadKuangHandler);


            // The BtnSkin object dispatches ON_CLICK_SHOW_PORTRAIT. The BtnPortrait object
            // dispatches ON_CLICK_SHOW_SKIN and holds the skin red point.
            mbtnPortrait = GetChild<Button>("Main/BtnSkin");
            mbtnPortrait.onClick.AddListener(OnHeadKuangHandler);
            mSkinBtn = GetChild<Button>("Main/BtnPortrait");
            mSkinBtn.onClick.AddListener(OnClickSkinHandler);

            mSkinRedPoint = GetChild("Main/BtnPortrait/RedPoint");
            if (mSkinRedPoint != null)
            {
                mSkinRedPoint.SetActive(GetSkinRedPointState());
            }

            // The subscription happens only if the service is already running when the panel
            // starts. If the service starts later, the skin red point gets no updates. OnDestroy
            // repeats the same check when it unsubscribes.
            if (API.DataService.StateRunning<RedPointDataService>())
            {
                RedPointDataService rDataService = API.DataService.Get<RedPointDataService>();
                rDataService.AddEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            }

            // OnDestroy removes all three listeners.
            API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            API.Event.Add(EventDefine.UWPChatText, OnUwpChatText);
        }

        private void OnUwpChatText(Civilization.GameLogic.Event.ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null)
            {
                var text = oEvent.data.GetString(0);
            }
        }

        /// <summary>
        /// Sets the bottom offset of InfoDown from the width/height ratio and keeps offsetMin.x. At
        /// 1920x1080 the ratio is 1.78, so the offset becomes -137.85. At 1024x768 the ratio is
        /// 1.33, so it becomes 0. The event argument is ignored, which is why OnShow can call this
        /// with null.
        /// </summary>
        private void OnScreenChanged(ObjectEvent oEvent)
        {
            float rate = (float)Screen.width / (float)Screen.height;
            if(mInfoDownRectTrans != null)
            {
                if(rate < 1.5f)
                {
                    mInfoDownRectTrans.offsetMin = new Vector2(mInfoDownRectTrans.offsetMin.x, 0);
                }else
                {
                    mInfoDownRectTrans.offsetMin = new Vector2(mInfoDownRectTrans.offsetMin.x, -137.850f);
                }
            }
        }

        /// <summary>
        /// Every event from the service rereads the skin flag, whatever the event's content.
        /// </summary>
        private void OnRedDispatchEveH(BubbleEventBase bEvent)
        {
            if (mSkinRedPoint != null)
            {
                mSkinRedPoint.SetActive(GetSkinRedPointState());
            }
        }

        /// <summary>
        /// Returns false when the service or its record is missing. Flag 8 is the same value that
        /// OnClickSkinHandler asks the server to clear.
        /// </summary>
        private bool GetSkinRedPointState()
        {
            var redDataService = API.DataService.Get<RedPointDataService>();
            if (redDataService != null && redDataService.mRedPointRecord != null)
            {
                return redDataService.mRedPointRecord.GetRedFlag(8);
            }
            return false;
        }

        /// <summary>
        /// The payload holds the RedPointType as an int at index 0 and the on/off bool at index 1.
        /// Only the friend and achievement types change anything here; all other types are ignored.
        /// </summary>
        private void OnRedPointChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data.GetCount() > 0)
            {
                RedPointType redType = (RedPointType)oEvent.data.GetInt(0);
                bool active = oEvent.data.GetBool(1);

                switch (redType)
                {
                    case RedPointType.RED_TYPE_FRIEND:

                        mFriendRedPoint.SetActive(active);

                        break;
                    case RedPointType.RED_TYPE_ACHIEVEMENT:

                        mObjAchievementRedPoint.SetActive(active);

                        break;

                }
            }
        }

        private void OnHeadKuangHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_SHOW_PORTRAIT, null));
        }

        private void OnClicSystemSettingHanlder()
        {
            DispatchEvent(new UIEvent(ON_CLICK_SYSTEMSETTING, null));
        }

        private void OnClickAchievement()
        {
            DispatchEvent(new UIEvent(ON_CLICK_ACHIEVEMENT, null));
        }

        /// <summary>
        /// The skin red point is not hidden here. It changes only when OnRedDispatchEveH rereads
        /// flag 8 after the service dispatches RedDispatcherE.
        /// </summary>
        private void OnClickSkinHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_SHOW_SKIN, null));
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt(8);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_ASK_DEL_REDNOTE, vs);                       
        }    


    /// <summary>
    /// InitData runs first so all labels are current. The army label is then drawn from the cached
    /// counts, which are 0/0 unless ShowArmyCount ran after the last hide. Both PhotoID and
    /// HeadFrameID are bound to SetHeadIcon, so a change to either property redraws portrait and
    /// frame and requeries the role buffs.
    /// </summary>
    public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            InitData();

            mArmy.text = API.StringHelper.StringBuilder(mArmyCount, "/", mArmyMaxCount);

            API.Role.BindProp("PhotoID", SetHeadIcon,true);
            API.Role.BindProp("HeadFrameID", SetHeadIcon,true);

            // Reapplies the aspect-ratio layout on every show, in case the screen changed while
            // the panel was hidden.
            OnScreenChanged(null);
        }

        /// <summary>
        /// Defers the work through API.NextFrame, then preloads the item icon of each medal record
        /// that has a matching material card. It returns early if either service is unavailable.
        /// </summary>
        private void PrevLoadCollectionsImg()
        {
            API.NextFrame.Add(8, (VarStore varStore) =>
            {
                var mMaterialvervice = API.DataService.Get<MaterialInfoService>();
                var mPlayerMedalDataService = API.DataService.Get<PlayerMedalDataService>();
                if (mPlayerMedalDataService == null || mMaterialvervice == null)
                {
                    return;
                }
                PlayerMedalData pmdi = null;
                for (int i = 0; i < mPlayerMedalDataService.playerMedalRecord.Data.Count; i++)
                {
                    pmdi = mPlayerMedalDataService.playerMedalRecord.Data[i];
                    if (pmdi != null && mMaterialvervice.GetMaterialCard(pmdi.ConfigID) != null)
                    {
                        var config = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(pmdi.ConfigID);
                        API.UITools.PrevLoadImg(ResourceDefine.ItemIcon, config.Icon);
                    }
                }
            }, null);
        }
        
        /// <summary>
        /// Clears the cached army counts and removes the two property bindings added in OnShow; the
        /// property names must match the ones used there.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();

            mArmyCount = 0;
            mArmyMaxCount = 0;

            API.Role.UnBindProp("HeadFrameID", SetHeadIcon);
            API.Role.UnBindProp("PhotoID", SetHeadIcon);
        }

        /// <summary>
        /// Undoes the wiring from OnStart and drops widget references. It then releases pooled
        /// images through API.GlobalPool and unloads unused assets, and calls base.OnDestroy last
        /// so base cleanup runs after the listeners are gone.
        /// </summary>
        public override void OnDestroy()
        {
            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            API.Event.Remove(EventDefine.UWPChatText, OnUwpChatText);

            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if (mInputNotice != null)
            {
                mInputNotice.onValueChanged.RemoveListener(OnChangeInputContentHandler);
                mInputNotice = null;
            }

            if (mUwpInput != null)
            {
                mUwpInput.onClick.RemoveListener(OnUwpChatClick);
                mUwpInput = null;
            }

            if (mBtnPublish != null)
            {
                mBtnPublish.onClick.RemoveListener(OnClickBtnPublishHandler);
                mBtnPublish = null;
            }

            if (mBtnNobility != null)
            {
                mBtnNobility.onClick.RemoveListener(OnClickBtnNobilityHandler);
                mBtnNobility = null;
            }

            if (mbtnPortrait != null)
            {
                mbtnPortrait.onClick.RemoveListener(OnHeadKuangHandler);
                mbtnPortrait = null;
            }

            // These four buttons are dereferenced without a null check, so they must still be set
            // when the panel is destroyed.
            mBtnPlayerState.onClick.RemoveListener(OnClickBtnPlayerStateHandler);
            mBtnPlayerState = null;

            mBtnDomain.onClick.RemoveListener(OnClickBtnDomainHandler);
            mBtnDomain = null;

            mbtnRank.onClick.RemoveListener(OnClickBtnRankHandler);
            mbtnRank = null;

            mBtnMedal.onClick.RemoveListener(OnClickBtnMedalHandler);
            mBtnMedal = null;
            

            mArmyCount = 0;
            mArmyMaxCount = 0;

            if (mBtnAchievement != null)
            {
                mBtnAchievement.onClick.RemoveListener(OnClickAchievement);
                mBtnAchievement = null;
            }

            if (mSystemSeting != null)
            {
                mSystemSeting.onClick.RemoveListener(OnClicSystemSettingHanlder);
                mSystemSeting = null;
            }

            if (mHeadKuang != null)
            {
                mHeadKuang.onClick.RemoveListener(OnHeadKuangHandler);
                mHeadKuang = null;
            }
            if(mSkinBtn != null)
            {
                mSkinBtn.onClick.RemoveListener(OnClickSkinHandler);
                mSkinBtn = null;
            }

            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);

            // Uses the same running-state check as OnStart, so the listener is removed only when
            // the service is running.
            if (API.DataService.StateRunning<RedPointDataService>())
            {
                RedPointDataService rDataService = API.DataService.Get<RedPointDataService>();
                rDataService.RemoveEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            }
            mBtnNobilityUp = null;
            mHeadIcon = null;
            mHeadFrame = null;
            mAlliancePart = null;
            mAlliance = null;
            mName = null;
            mNobility = null;
            mPrestige = null;
            mTerritory = null;
            mSubCity = null;
            mSubsidiary = null;
            mContri = null;
            mExploit = null; 
            mInputNotice = null;
            mBtnPublish = null;
            API.GlobalPool.DestroyImgs();

            Helper.Asset.UnloadUnusedAssets();
            base.OnDestroy();
        }

        private void OnClickBtnFriendsHandler()
        {
            DispatchEvent(new UIEvent(ON_OPEN_FRIENDS, null));
        }

        private void OnClickBtnNobilityHandler()
        {
            DispatchEvent(new UIEvent(ON_OPEN_NOBILITY, null));
        }

        private void OnClickBtnPlayerStateHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_PLAYER_STATE, null));
        }

        private void OnClickBtnDomainHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_DOMAIN, null));
        }

        private void OnClickBtnMedalHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_MEDAL, null));
        }

        private void OnClickBtnCloseHandler()
        {
			DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
		}

        private void OnClickBtnRankHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_RANK, null));
        }

        /// <summary>
        /// The notice payload is the int 1 followed by the filtered text. The filtered text is also
        /// written back into the input field, so the player sees the masked version that was sent.
        /// Writing the field can raise onValueChanged, which reruns the length cap.
        /// </summary>
        private void OnClickBtnPublishHandler()
        {
            if (mInputNotice != null && mInputNotice != null)
            {
                var varstore = VarStore.CreateVarStore();
                varstore.AddInt(1);
                string tempText = mInputNotice.text;
                string text = API.mFilterManager.FilterWords(tempText, "*");
                mInputNotice.text = text;
                varstore.AddWideStr(text);
                DispatchEvent(new UIEvent(ON_SEND_CSMSG_PLAYER, varstore));
            }
        }

        /// <summary>
        /// Passes the current notice text to Helper.ShowChatText.
        /// </summary>
        private void OnUwpChatClick()
        {
            if(mInputNotice != null)
            {
                Helper.ShowChatText(mInputNotice.text);
            }
        }

        /// <summary>
        /// Length is measured with API.UITools.GetStrLength, not string.Length. The handler ignores
        /// its argument and reads the field directly. When the measured length exceeds 140, it
        /// drops only the last character. For example, a measured length of 141 removes one
        /// trailing character.
        /// </summary>
        private void OnChangeInputContentHandler(string arg0)
        {
            int strLength = API.UITools.GetStrLength(mInputNotice.text);
            int maxLength = 140;
            if(strLength > maxLength)
            {
                mInputNotice.text = mInputNotice.text.Remove(mInputNotice.text.Length - 1);
            }
        }

        /// <summary>
        /// Every setter reads the current role and service state, so calling this again refreshes
        /// the whole panel.
        /// </summary>
        private void InitData()
        {
            SetLevel();
            SetAllianceText();
            SetNameText();
            SetNobilityText();


            SetPrestige();
            SetTerritory();
            SetSubCity();
            SetSubsidiary();
            SetContri();
            SetExploit();
            SetNotice();
            SetFighter();
            SetRegionText();
            SetRedPoint();
        }

        /// <summary>
        /// Starts from the friend result in API.RedPoint. If FriendsDataService is running and has
        /// a pending-application list, the list's count replaces that result. For example, with the
        /// service running and 0 applications, the badge is hidden even if API.RedPoint reported
        /// true. The achievement badge comes only from API.RedPoint.
        /// </summary>
        public void SetRedPoint()
        {
            bool active = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_FRIEND, ref active);

            if (API.DataService.StateRunning<FriendsDataService>())
            {
                FriendsDataService mFriendsDataService = API.DataService.Get<FriendsDataService>();
                if (mFriendsDataService.ApplyFriendsData != null)
                {
                    active = mFriendsDataService.ApplyFriendsData.Count > 0;
                }
            }
                
            mFriendRedPoint.gameObject.SetActive(active);

            bool activeAchievement = false;
			API.RedPoint.GetRedResult(RedPointType.RED_TYPE_ACHIEVEMENT, ref activeAchievement);

            mObjAchievementRedPoint.SetActive(activeAchievement);
		}

        /// <summary>
        /// The slider value is the percentage that PrestigeLevelSerializer.GetLevelPercent derives
        /// from the role's prestige. The text beside the slider shows the min and max values
        /// returned from that same call.
        /// </summary>
        public void SetLevel()
        {
            mLevel.text = API.Role.Level.ToString();

			PrestigeLevelSerializer model = API.Serial.GetSerializer<PrestigeLevelSerializer>();

            int min = 0;
            int max = 0;
            mExpSlider.value = model.GetLevelPercent(API.Role.RolePrestige, out min, out max);

            float prestate = API.Role.RolePrestige;
            
            float totalPrestate = 0;
            model.GetPrestige(API.Role.Level, out totalPrestate);

            mExpSliderValueText.text = API.StringHelper.StringBuilder(min, "/", max);
        }

        /// <summary>
        /// Shows current/max soldiers and the number of generals. If GeneralInfoService is not
        /// running, both labels keep their previous text.
        /// </summary>
        public void SetFighter()
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                mSolderAmount.text = API.StringHelper.StringBuilder(API.DataService.Get<GeneralInfoService>().CurrentSoldiers, "/",
                    API.DataService.Get<GeneralInfoService>().CurrentMaxSoldiers);

                var generals = API.DataService.Get<GeneralInfoService>().GetGenerals;
                mHeroAmount.text = generals.Count.ToString();
            }
        }

        /// <summary>
        /// Asks LordDataService to requery role buffs when it is running, then redraws portrait and
        /// frame from API.Role. OnShow binds this to both PhotoID and HeadFrameID.
        /// </summary>
        public void SetHeadIcon()
        {
            if (API.DataService.StateRunning<LordDataService>())
            {
                API.DataService.Get<LordDataService>().RequeryRoleBuff();
            }
            API.UITools.SetPortrait(mHeadIcon, API.Role.RoleIconID);
            API.UITools.SetHeadFrame(mHeadFrame, API.Role.HeadFrame);
        }

        public void SetAllianceText()
        {
            if (string.IsNullOrEmpty(API.Role.GuildName))
            {
                mAlliancePart.SetActive(false);
            }
            else
            {
                mAlliancePart.SetActive(true);
                mAlliance.text = API.Role.GuildName;
            }
        }

        /// <summary>
        /// A role with an AncientID above 0 shows the camp title and the text key "AncientCountry_"
        /// plus the id; an id of 3, for example, gives "AncientCountry_3". Otherwise it shows the
        /// region title and the name of BornSuperRegion. Only the value text is checked for null,
        /// so the title text must also exist whenever the value text does.
        /// </summary>
        private void SetRegionText()
        {
            if (mRegionValueTxt != null)
            {
                if (API.Role.AncientID > 0)
                {
                    mRegionTitleTxt.text = API.Text.GetUIString("UI_AscriptionCamp");
                    mRegionValueTxt.text = API.Text.GetUIString("AncientCountry_" + API.Role.AncientID);
                }
                else
                {
                    mRegionTitleTxt.text = API.Text.GetUIString("UILordPanel038");
                    mRegionValueTxt.text = API.Text.GetRegionNameByID(API.Role.BornSuperRegion);
                }
            }
        }

        public void SetNameText()
        {
            mName.text = API.Role.Name;
        }

        /// <summary>
        /// The title shows whichever is higher of Nobility and HonourNobility. A tie uses the Name
        /// of Nobility; a higher HonourNobility uses its HonourName. The level-up button appears
        /// when some later id meets all three of the role's requirement values.
        /// </summary>
        public void SetNobilityText()
        {
            var nobilityConfigService = API.Serial.GetSerializer<NobilityConfSerializer>();
            if (nobilityConfigService != null)
            {
                if (API.Role.Nobility >= API.Role.HonourNobility)
                {
                    NobilityConfInfo nobilityConfigInfo = nobilityConfigService.GetNobilityInfoById(API.Role.Nobility);
                    mNobility.text = API.Text.GetUIString(nobilityConfigInfo.Name);
                }
                else
                {
                    NobilityConfInfo nobilityConfigInfo = nobilityConfigService.GetNobilityInfoById(API.Role.HonourNobility);
                    mNobility.text = API.Text.GetUIString(nobilityConfigInfo.HonourName);
                }

                NobilityConfInfo nobilityConfigInfoNext = null;
                bool temp = false;
                // Scans ids from Nobility+1 through 10 and stops at the first one that qualifies.
                // With Nobility 4, ids 5 to 10 are checked. With Nobility 10 or more, the loop
                // does not run and the button is hidden.
                for (int i = API.Role.Nobility + 1; i < 11; i++)
                {
                    nobilityConfigInfoNext = nobilityConfigService.GetNobilityInfoById(i);

                    // A level qualifies only when the role's historical city-attack value, total
                    // exploit and city count each meet or exceed that level's threshold.
                    if (nobilityConfigInfoNext != null && nobilityConfigInfoNext.AtkCityValue <= API.Role.HistoryAtkCityValue
                        && nobilityConfigInfoNext.ExploitMaxLimit <= API.Role.ExploitTotal
                        && nobilityConfigInfoNext.CityAmountLimit <= API.Role.PlayerCityCounts)
                    {
                        temp = true;
                        break;
                    }
                }

                if (temp && nobilityConfigInfoNext != null)
                {
                    mBtnNobilityUp.gameObject.SetActive(true);
                }
                else
                {
                    mBtnNobilityUp.gameObject.SetActive(false);
                }
            }



        }

        public void SetPrestige()
        {
            mPrestige.text = API.Role.RolePrestige.ToString();
        }

        public void SetTerritory()
        {
            mTerritory.text = API.StringHelper.StringBuilder(API.Role.GridAmount, "/", API.Role.GridMaxAmount);
        }

        public void SetSubCity()
        {
            // Gets CityInfoService without checking that it is running, unlike SetFighter and
            // SetRedPoint.
            mSubCity.text = API.StringHelper.StringBuilder(API.DataService.Get<CityInfoService>().SubCityCount, "/", API.Role.PartCityMaxCount);
        }

        public void SetSubsidiary()
        {
            mSubsidiary.text = API.StringHelper.StringBuilder(API.Role.ExtraCityCount, "/", API.Role.ExtraCityMaxCount);
        }

        public void SetContri()
        {
            mContri.text = API.Role.ContributionTotal.ToString();
        }

        public void SetExploit()
        {
            mExploit.text = API.Role.ExploitTotal.ToString();
        }

        /// <summary>
        /// Loading the saved notice into the field can raise onValueChanged, which applies the
        /// length cap.
        /// </summary>
        public void SetNotice()
        {
            mInputNotice.text = API.Role.Notice;
        }

        /// <summary>
        /// Caches the counts so OnShow can redraw them later. The label is updated at once only
        /// when it exists, which means before OnDestroy clears nothing here; mArmy is never set to
        /// null.
        /// </summary>
        public void ShowArmyCount(int armyCount,int armyMaxCount)
        {
            mArmyCount = armyCount;
            mArmyMaxCount = armyMaxCount;

            if(mArmy != null)
            {
                mArmy.text = API.StringHelper.StringBuilder(armyCount, "/", armyMaxCount);
            } 
        }

        /// <summary>
        /// Returns without doing anything when the list widget is missing. Otherwise it sets the
        /// row type, clears the existing cells and fills the widget with a copy of buffList.
        /// buffList must not be null, since new ArrayList(null) throws ArgumentNullException.
        /// </summary>
        public void ShowGrid(List<LordBuffInfo> buffList)
        {
            if (mRectBuff == null)
            {
                return;
            }
            mRectBuff.SetCellClass< LordBuffCell>();
            
            mRectBuff.ClearCells(false);
            mRectBuff.SetObjectsToFill(new ArrayList(buffList));
        }
    }
}
