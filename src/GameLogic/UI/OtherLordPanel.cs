/*
 * Shows another player's profile: when OnShow gets op id 0 with a PlayerInfo, OnPlayerInfo stores
 * it in mPlayerInfo and InitData fills each text, image and toggle from it, then lists the
 * player's medals in a looping scroll view built from MedalItemCellClass cells. Each medal cell
 * takes a HeroItem from the shared pool in SetData and gives it back in Destroy. The notice can be
 * translated: the button asks TranslationDataManager to change state, and a global event swaps the
 * notice text between the translation and the original. OnStart must run before OnShow, because
 * the setters read the controls it looks up; OnDestroy removes each subscription OnStart made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Define;
using UnityEngine.UI.Extends;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;

namespace Civilization.GameLogic.UI
{
    public class OtherLordPanel : IPanel
    {
        /// <summary>
        /// Event id that OnQueryPlayerInfo dispatches, carrying a VarStore with an int followed by
        /// the player name.
        /// </summary>
        public const int ON_SEND_CSMSG_PLAYER = 1001;
		
		/// <summary>
		/// Data for one medal cell: the card id that GeneralInfoService looks up, and an amount,
		/// which ShowMedals sets to 1 for every entry.
		/// </summary>
		public class MedalItemCellDataClass
		{
			public int amount;
			public string itemID;

			public MedalItemCellDataClass(string itemI, int am)
			{
				itemID = itemI;
				amount = am;
			}
		}

		/// <summary>
		/// Scroll cell for one medal: shows the card through a pooled HeroItem and raises
		/// ON_CLICK_ITEM with its data when OnClickItem runs.
		/// </summary>
		public class MedalItemCellClass : ScrollCellBase
		{
			/// <summary>
			/// Event id the cell dispatches from OnClickItem; the panel listens for it on the medal
			/// scroll rect.
			/// </summary>
			public const int ON_CLICK_ITEM = 12345;
			/// <summary>
			/// HeroItem taken from API.CommonUI's pool under the "HeroItem" child; it is kept
			/// across SetData calls and pushed back by ClearHeroItem.
			/// </summary>
			private HeroItem mCollectionsItem;

			private Button mCollectionsItemBtn;

			private MedalItemCellDataClass mPlayerMedalData;

			public override void Init()
			{
				
			}

			/// <summary>
			/// Looks up the cell's card and, if it exists, opens ItemUsePanelService with that
			/// General as the single object in a new VarStore.
			/// </summary>
			private void OnClickCoolectionsPropItem()
			{
				GeneralInfoService generalInfoService = API.DataService.Get<GeneralInfoService>();
				if (generalInfoService == null || mPlayerMedalData == null)
				{
					return;
				}

				General general = generalInfoService.GetCard(mPlayerMedalData.itemID);

				if (general != null)
				{

					VarStore varStore = VarStore.CreateVarStore();
					varStore.AddObject(general);
					API.UIService.Open<ItemUsePanelService>(varStore);
				}
			}

			/// <summary>
			/// Detaches OnClickItem from the button and returns the HeroItem to the pool before the
			/// base teardown.
			/// </summary>
			public override void Destroy()
			{
				if (mCollectionsItemBtn != null)
				{
					mCollectionsItemBtn.onClick.RemoveListener(OnClickItem);
				}
				ClearHeroItem();
				base.Destroy();
			}

			public override void ClearData()
			{
				base.ClearData();
			}

			/// <summary>
			/// Nulling the field after the push makes a second call do nothing, so the same item is
			/// never pushed twice.
			/// </summary>
			private void ClearHeroItem()
			{
				if(mCollectionsItem != null)
				{
					API.CommonUI.PushHeroItem(mCollectionsItem);
					mCollectionsItem = null;
				}
			}

			/// <summary>
			/// Gets a HeroItem from the pool if this cell has none yet, then fills it with the card
			/// for the medal id. A value that is not a MedalItemCellDataClass, or a missing
			/// GeneralInfoService, returns early and leaves the shown item unchanged.
			/// </summary>
			public override void SetData(System.Object value)
			{
				base.SetData(value);

				if(mCollectionsItem == null)
				{
					GameObject itemparent = GetChild("HeroItem");
					if(itemparent != null)
					{
						mCollectionsItem = API.CommonUI.PopHeroItem(itemparent.transform);
					}
				}

				mPlayerMedalData = value as MedalItemCellDataClass;
				if (mPlayerMedalData == null)
				{
					return;
				}

				GeneralInfoService generalInfoService = API.DataService.Get<GeneralInfoService>();
				if (generalInfoService == null)
				{
					return;
				}

				if(mCollectionsItem == null)
				{
					GameObject itemparent = GetChild("HeroItem");
					if(itemparent != null)
					{
						mCollectionsItem = API.CommonUI.PopHeroItem(itemparent.transform);
					}
				}

				// GetCard can return null, and that null is passed to SetData unchanged. The
				// amount text is set empty, so the data's amount is never shown.
				General general = generalInfoService.GetCard(mPlayerMedalData.itemID);

				if(mCollectionsItem != null)
				{
					mCollectionsItem.SetData(general);
					mCollectionsItem.SetAmount(string.Empty);
				}
			}

			/// <summary>
			/// Wraps the current medal data in a VarStore and dispatches ON_CLICK_ITEM, which the
			/// owning scroll rect's listener receives.
			/// </summary>
			public void OnClickItem()
			{
				VarStore data = VarStore.CreateVarStore();
				data.AddObject(mPlayerMedalData);

				UIEvent uiEvent = new UIEvent(ON_CLICK_ITEM, data);
				DispatchEvent(uiEvent);
			}
		}
        #region Controls
        
        private CText mLevel;


        private Slider mExpSlider;

        private CText mArmy;
        private CText mSolderAmount;

        private CText mHeroAmount;

        private Button mbtnClose;

        private CImage mHeadFrame;
        private CImage mHeadIcon;

        private GameObject mAlliancePart;
        private CText mAlliance;

        private CText mName;
        private CText mLastName;

        private CText mAncientCountry;

        private CText mNobilityTxt;
        private CImage mNobilityImg;
        private GameObject mNobilityObj;

        private CText mPrestige;
        private CText mTerritory;
        private CText mSubCity;
        private CText mSubsidiary;

        private CText mContri;
        private CText mExploit;

        private CText mNoticeTxt;
        private LoopVerticalScrollRect mMedalScrollRect;

        private Button mBtnTranslationAno;
        private CText mTextTranslationAno;
        #endregion

        /// <summary>
        /// Looked up on the first SetHeadIcon call and reused; the portrait is set only once this
        /// serializer is available.
        /// </summary>
        private RoleHeadInfoSerializer mHeadIconSerializer;

        private string mPlayerName;
        /// <summary>
        /// Player data last passed to OnPlayerInfo; every Set* method reads it, and InitData
        /// returns early while it is null.
        /// </summary>
        private OtherLordPanelService.PlayerInfo mPlayerInfo;


        public OtherLordPanel()
                    : base("OtherLordPanel", true)
        {

        }

        /// <summary>
        /// Key under which TranslationDataManager tracks the notice's translation, derived from the
        /// notice text; it is empty while no player info is set.
        /// </summary>
        private string mTranslationKey
        {
            get
            {
                if(mPlayerInfo != null)
                {
                    return API.UITools.GetTranslationKey(mPlayerInfo.Notice);
                }
                return string.Empty;
            }
        }


        private RawImage mBg;
        private RawImage mMask;
        #region View
        /// <summary>
        /// Looks up each control by its path, loads the background and mask textures, wires the
        /// close and translation buttons and the medal click event, and subscribes to the global
        /// translation-state event that OnDestroy removes. Controls that are not found stay null
        /// and the setters skip them, except the close button and the medal scroll rect, which are
        /// used directly.
        /// </summary>
        public override void OnStart()
        {
            mBg = GetChild<RawImage>("UIFrame/Bg");
            if(mBg != null)
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            mMask = GetChild<RawImage>("Mask");
            if(mMask != null)
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            mExpSlider = GetChild<Slider>("Main/Info/Level/Slider");
            mLevel = GetChild<CText>("Main/Info/Level/Value");
            mArmy = GetChild<CText>("Main/Info/Army/Value");
            mSolderAmount = GetChild<CText>("Main/Info/TotalSolider/Value");
            mHeroAmount = GetChild<CText>("Main/Info/Hero/Value");

            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mHeadIcon = GetChild<CImage>("Main/Middle/imgHeadBg/HeadIcon");
            mHeadFrame = GetChild<CImage>("Main/Middle/imgHeadKuang");
            mAlliancePart = GetChild("Main/Middle/InfoUpper/AllianceName");
            mAlliance = GetChild<CText>("Main/Middle/InfoUpper/AllianceName");

            mName = GetChild<CText>("Main/Middle/InfoUpper/Name");
            mLastName = GetChild<CText>("Main/Middle/InfoUpper/LastName");
            mNobilityObj = GetChild("Main/Middle/Nobility");
            mNobilityTxt = GetChild<CText>("Main/Middle/Nobility/NobilityName/Text");
            mNobilityImg = GetChild<CImage>("Main/Middle/Nobility/Crown");
            mAncientCountry = GetChild<CText>("Main/Middle/InfoUpper/AncientCountry");

            mPrestige = GetChild<CText>("Main/Info/Prestige/Value");
            mTerritory = GetChild<CText>("Main/Info/Territory/Value");
            mSubCity = GetChild<CText>("Main/Info/SubCity/Value");
            mSubsidiary = GetChild<CText>("Main/Info/Subsidiary/Value");

            mContri = GetChild<CText>("Main/Info/Contri/Value");
            mExploit = GetChild<CText>("Main/Info/Exploit/Value");

            mNoticeTxt = GetChild<CText>("Main/Notice/txtNotice");

            mMedalScrollRect = GetChild<LoopVerticalScrollRect>("Main/PlayerCollections/ItemScroll");
            // The cell class has to be set before any data is filled, so ShowMedals can create
            // MedalItemCellClass instances.
            mMedalScrollRect.SetCellClass<MedalItemCellClass>();
            mMedalScrollRect.AddEventListener(MedalItemCellClass.ON_CLICK_ITEM, OnClickMedalItemCellClassHandler);


            mBtnTranslationAno = GetChild<Button>("Main/Notice/Translation");
            if (mBtnTranslationAno != null) { mBtnTranslationAno.onClick.AddListener(OnClickBtnTransAnoHandler); }
            mTextTranslationAno = GetChild<CText>("Main/Notice/Translation/TranslationText");

            API.Event.Add(EventDefine.Reserved_Message_Define_24, OnTranslateStateChangeHandler);
        }

        /// <summary>
        /// Callers must pass a VarStore whose int at index 0 is the op id. Id 0 means the object at
        /// index 1 is a PlayerInfo to show; any other id leaves the display as it is, and
        /// PANELEVENT_SHOW is dispatched in every case.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            int opId = varStore.GetInt(0);

            if (opId == 0)
            {
                OnPlayerInfo(varStore.GetObject(1) as OtherLordPanelService.PlayerInfo);
            }

            DispatchEvent(new PanelEvent(DispatchEventDefine.PANELEVENT_SHOW, this, null));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Unsubscribes from the translation event, detaches the close, translation and medal-click
        /// listeners added in OnStart, and clears the medal cells before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            API.Event.Remove(EventDefine.Reserved_Message_Define_24, OnTranslateStateChangeHandler);

            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if(mBtnTranslationAno != null)
            {
                mBtnTranslationAno.onClick.RemoveListener(OnClickBtnTransAnoHandler);
                mBtnTranslationAno = null;
            }

            if (mMedalScrollRect != null)
            {
                mMedalScrollRect.ClearCells(false);
                mMedalScrollRect.RemoveEventListener(MedalItemCellClass.ON_CLICK_ITEM, OnClickMedalItemCellClassHandler);
                mMedalScrollRect = null;
            }

            base.OnDestroy();
        }
        #endregion

        #region Controller
        public void OnPlayerInfo(OtherLordPanelService.PlayerInfo playerInfo)
        {
            mPlayerInfo = playerInfo;
            InitData();
        }

        /// <summary>
        /// Pushes mPlayerInfo into every section in a fixed sequence. It does nothing until
        /// OnPlayerInfo has supplied non-null data, and that check is what lets the Set* methods
        /// read mPlayerInfo without their own checks.
        /// </summary>
        private void InitData()
        {
            if (mPlayerInfo == null)
                return;

            SetHeadIcon();
            SetAllianceText();
            SetNameText();
            SetRegionText();
            SetNobility();
            SetPrestige();
            SetTerritory();
            SetSubCity();
            SetSubsidiary();
            SetContri();
            SetExploit();

            SetNotice();

            SetFighter();
            SetLevel();

            ShowMedals();
        }


        /// <summary>
        /// Builds a VarStore holding the int 2 followed by mPlayerName and dispatches it as
        /// ON_SEND_CSMSG_PLAYER.
        /// </summary>
        private void OnQueryPlayerInfo()
        {
            VarStore pool = VarStore.CreateVarStore();
            pool.AddInt(2);

            pool.AddWideStr(mPlayerName);
            DispatchEvent(new UIEvent(ON_SEND_CSMSG_PLAYER, pool));
        }
        #endregion

        #region CallBack
        /// <summary>
        /// Asks the panel's owner to close it through the standard UIEVENT_CLOSE event; the panel
        /// does not hide itself.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Turns each medal id in MedalList into cell data with amount 1, so two ids give two
        /// cells. It then clears and refills the scroll view so that cells from an earlier player
        /// are dropped; a null MedalList leaves the old cells in place.
        /// </summary>
        private void ShowMedals()
        {
            if (mMedalScrollRect == null || mPlayerInfo == null || mPlayerInfo.MedalList == null)
                return;

            List<MedalItemCellDataClass> medalCellDatas = new List<MedalItemCellDataClass>();
            for (int i = 0; i < mPlayerInfo.MedalList.Count; i++)
            {
                medalCellDatas.Add(new MedalItemCellDataClass(mPlayerInfo.MedalList[i], 1));
            }

            mMedalScrollRect.ClearCells(false);
            mMedalScrollRect.SetObjectsToFill(new System.Collections.ArrayList(medalCellDatas));
            mMedalScrollRect.RefreshCells();
        }
        #endregion

        #region public Funcions
        /// <summary>
        /// Like the other public setters, this expects mPlayerInfo to be set; InitData calls them
        /// only after its null check.
        /// </summary>
        public void SetLevel()
        {
            if (mLevel == null)
                return;

            mLevel.text = mPlayerInfo.Level.ToString();
        }

        /// <summary>
        /// Shows soldiers and armies as current/max, so 1200 and 3000 give "1200/3000", and heroes
        /// as a bare count. All three labels must exist, or none of them is updated.
        /// </summary>
        public void SetFighter()
        {
            if (mSolderAmount == null || mArmy == null || mHeroAmount == null)
                return;

            mSolderAmount.text = API.StringHelper.StringBuilder(mPlayerInfo.SoldierCount, "/", mPlayerInfo.SoldierMax);
            mArmy.text = API.StringHelper.StringBuilder(mPlayerInfo.ArmyCount, "/", mPlayerInfo.ArmyMax);
            mHeroAmount.text = API.StringHelper.StringBuilder(mPlayerInfo.HeroCount);
        }

        /// <summary>
        /// Sets the portrait only when both the head-info serializer and the icon exist, but sets
        /// the head frame in every case; the serializer is kept after the first lookup.
        /// </summary>
        public void SetHeadIcon()
        {
            int headId = mPlayerInfo.PhotoId;

            if (mHeadIconSerializer == null)
            {
                mHeadIconSerializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
            }

            if (mHeadIconSerializer != null && mHeadIcon != null)
            {
                API.UITools.SetPortrait(mHeadIcon, headId);
            }

            API.UITools.SetHeadFrame(mHeadFrame, mPlayerInfo.HeadFrame, 170);
        }

        /// <summary>
        /// Hides the whole alliance row when the player has no alliance name, and otherwise shows
        /// it with the name.
        /// </summary>
        public void SetAllianceText()
        {
            if (mAlliancePart == null || mAlliance == null)
                return;

            if (string.IsNullOrEmpty(mPlayerInfo.Alliance))
            {
                mAlliancePart.SetActive(false);
            }
            else
            {
                mAlliancePart.SetActive(true);
                mAlliance.text = mPlayerInfo.Alliance;
            }
        }

        /// <summary>
        /// The last-name label is shown only when a last name exists, and its text is the prefix
        /// from UI string UILordPanel039 followed by that name.
        /// </summary>
        public void SetNameText()
        {
            if (mName == null)
                return;

            mName.text = mPlayerInfo.Name;

            if (mLastName != null)
            {
                if (string.IsNullOrEmpty(mPlayerInfo.LastName))
                {
                    mLastName.transform.gameObject.SetActive(false);
                }
                else
                {
                    mLastName.transform.gameObject.SetActive(true);
                    mLastName.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UILordPanel039"), mPlayerInfo.LastName);
                }
            }
        }



        /// <summary>
        /// Shows the camp name, looked up as the system string "AncientCountry_" plus CampId, so
        /// camp 3 uses "AncientCountry_3"; a CampId of 0 or below hides the label.
        /// </summary>
        private void SetRegionText()
        {
            if (mAncientCountry != null)
            {
                if (mPlayerInfo.CampId > 0)
                {
                    mAncientCountry.transform.gameObject.SetActive(true);
                    mAncientCountry.text = API.Text.GetSysString(API.StringHelper.StringBuilder("AncientCountry_", mPlayerInfo.CampId));
                }
                else
                {
                    mAncientCountry.transform.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The nobility block is visible only when Peerage is above 0. The title comes from the
        /// higher of Peerage and HonourPeerage: Peerage 4 with HonourPeerage 2 uses the Name of
        /// entry 4, while Peerage 1 with HonourPeerage 3 uses the HonourName of entry 3. On a tie,
        /// Peerage is used.
        /// </summary>
        public void SetNobility()
        {
            if (mNobilityTxt == null || mNobilityImg == null || mNobilityObj == null)
                return;

            mNobilityObj.SetActive(mPlayerInfo.Peerage > 0);
            NobilityConfSerializer serializer = API.Serial.GetSerializer<NobilityConfSerializer>();
            if (serializer != null)
            {
                if (mPlayerInfo.Peerage >= mPlayerInfo.HonourPeerage)
                {
                    NobilityConfInfo nobilityConfInfo = serializer.GetNobilityInfoById(mPlayerInfo.Peerage);
                    mNobilityTxt.text = API.Text.GetUIString(nobilityConfInfo.Name);
                    mNobilityImg.ChangeSprite(nobilityConfInfo.IconSprite);
                }
                else
                {
                    NobilityConfInfo nobilityConfInfo = serializer.GetNobilityInfoById(mPlayerInfo.HonourPeerage);
                    mNobilityTxt.text = API.Text.GetUIString(nobilityConfInfo.HonourName);
                    mNobilityImg.ChangeSprite(nobilityConfInfo.IconSprite);
                }
            }
        }

        public void SetPrestige()
        {
            if (mPrestige == null)
                return;
            
            mPrestige.text = mPlayerInfo.Prestige.ToString();
        }

        public void SetTerritory()
        {
            if (mTerritory == null)
                return;

            // Shows held grids over the maximum, so 15 and 40 give "15/40"; the next two setters
            // use the same current/max form.
            mTerritory.text = API.StringHelper.StringBuilder(mPlayerInfo.GridCount, "/", mPlayerInfo.GridMaxCount);
        }

        public void SetSubCity()
        {
            if (mSubCity == null)
                return;

            mSubCity.text = API.StringHelper.StringBuilder(mPlayerInfo.SubCityCount, "/", mPlayerInfo.SubCityMaxCount);
        }

        public void SetSubsidiary()
        {
            if (mSubsidiary == null)
                return;

            mSubsidiary.text = API.StringHelper.StringBuilder(mPlayerInfo.ExtraCityCount, "/", mPlayerInfo.ExtraCityMaxCount);
        }

        public void SetContri()
        {
            if (mContri == null)
                return;

            mContri.text = mPlayerInfo.Contribution.ToString();
        }

        public void SetExploit()
        {
            if (mExploit == null)
                return;

            mExploit.text = mPlayerInfo.Exploit.ToString();
        }

        public void SetNotice()
        {
            if (mNoticeTxt != null)
            {
                mNoticeTxt.text = mPlayerInfo.Notice;
            }

            // The translate button is shown only for a non-empty notice, with LaunchInfo.bInternet
            // set and bMiddleEast unset.
            if(mBtnTranslationAno != null)
            {
                mBtnTranslationAno.gameObject.SetActive(!(string.IsNullOrEmpty(mPlayerInfo.Notice)) && LaunchInfo.bInternet && !LaunchInfo.bMiddleEast);
            }
        }
        #endregion

        #region CallBack
        /// <summary>
        /// Handles ON_CLICK_ITEM from a medal cell, returning early when the event carries no data
        /// or when its first object is not a PlayerMedalData.
        /// </summary>
        private void OnClickMedalItemCellClassHandler(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;

            if (uiEvent.data == null || uiEvent.data.GetCount() == 0)
            {
                return;
            }

            PlayerMedalData playerExpeditionAwardDlg = uiEvent.data.GetObject(0) as PlayerMedalData;
            if (playerExpeditionAwardDlg == null)
            {
                return;
            }

        }
        #endregion

        #region Translation
        /// <summary>
        /// Switches the translation state of the current notice through TranslationDataManager; the
        /// shown text is updated by OnTranslateStateChangeHandler when the subscribed event fires.
        /// </summary>
        public void OnClickBtnTransAnoHandler()
        {
            if(mPlayerInfo == null)
            {
                return;
            }

            TranslationDataManager.OnTranslationStateChange(mTranslationKey, mPlayerInfo.Notice);
        }

        /// <summary>
        /// The handler does not read oEvent, so it rereads the state for this notice's key on every
        /// event. The button label follows that state, and the notice shows the translated text
        /// only on TranslatedSuccess with non-empty content; otherwise it shows the original
        /// notice.
        /// </summary>
        private void OnTranslateStateChangeHandler(ObjectEvent oEvent)
        {
            if(string.IsNullOrEmpty(mTranslationKey))
            {
                return;
            }

            if(mTextTranslationAno == null)
            {
                return;
            }

            string content = TranslationDataManager.GetTranslateContent(mTranslationKey);
            TranslationDataManager.TranslationState state = TranslationDataManager.GetTranslateState(mTranslationKey);

            mTextTranslationAno.text = TranslationDataManager.GetStateContent(state);

            if(state == TranslationDataManager.TranslationState.TranslatedSuccess && !string.IsNullOrEmpty(content))
            {
                mNoticeTxt.text = content;
            }
            else
            {
                mNoticeTxt.text = mPlayerInfo.Notice;
            }
        }
        #endregion
    }
}
