/*
 * Drives the nobility screen. It loads three config serializers asynchronously, then builds a row
 * of rank slots, a summary board of the player's regular and honour ranks, a panel for the next
 * regular rank-up and a popup for honour rank-ups. OnShow resets a load counter, and once all
 * three serializers arrive OnSerialLoadCompelete reads the role's ranks and runs the init steps in
 * a fixed order. Slot clicks come up as ON_CLICK_NOBILITY and become a selection. Upgrade requests
 * from both sub-panels come up as ON_SEND_NOBILITY_MSG and are re-dispatched unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;

using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;

using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Owns the sub-UIs and the selection state. mNobilityId and mHonourNobilityId mirror the
    /// role's ranks, and mSelectNobilityId is the rank whose requirements the upgrade panel shows.
    /// </summary>
    public class NobilityPanel : IPanel
    {
        /// <summary>
        /// Event id used by both upgrade sub-panels for a rank-up request. Its store holds an int
        /// kind (0 from the regular panel, 1 from the honour popup), followed by the target
        /// nobility id.
        /// </summary>
        public const int ON_SEND_NOBILITY_MSG = 1001;
        /// <summary>
        /// Event id raised by a slot when it is clicked; its store holds the slot's nobility id at
        /// int index 0.
        /// </summary>
        public const int ON_CLICK_NOBILITY = 1002;

        /// <summary>
        /// Counts serializer callbacks since the last OnShow; initialization runs once the count
        /// reaches 3.
        /// </summary>
        int nSerialAmount = 0;
        NobilityConfSerializer   mNobilityConfSerial = null;
        BufferSerializer         mBuffSerial         = null;
        EffectTypeSerializer     mEffectTypeSerial   = null;

        /// <summary>
        /// Lowest nobility id shown in the slot row. It defaults to 3 and is replaced on each show
        /// by the "MinAvaNobility" game config value when that value is present.
        /// </summary>
        int nNobilityStart = 3;
        /// <summary>
        /// Number of slot children, so with a start of 3 the row covers ids 3 through 10.
        /// </summary>
        const int NobilityNumInPanel = 8;
        NobilityUpgradeUI       mNobilityUpgradeUI        = null;
        HonourNobilityUpgradeUI mHonourNobilityUpgradeUI  = null;
        int mNobilityId = 0;
        int mHonourNobilityId = 0;
        int mSelectNobilityId = 0;
        /// <summary>
        /// Config of the honour rank the honour popup offers; SetHonourUpNobility recomputes it.
        /// </summary>
        NobilityConfInfo mHonourUpInfo = null;
        Button       mbtnClose         = null;
        CText        mtxtCur           = null;
        CText        mTitle         = null;
        CText        mAtkCityTxt    = null; 
        CText        mExploit       = null;
        CText        mCityCount     = null;
        CText        mHonourTitle   = null;
        Button       mBtnHonourUp      = null;
        Button       mbtnGooglePlay   = null;
        CImage       mCrown            = null;
        RawImage mBg = null;
        RawImage mMask = null;

        /// <summary>
        /// Slots are keyed by nobility id rather than slot index, so every lookup by rank works
        /// directly.
        /// </summary>
        Dictionary<int, NobilitySubUI> mNobilityDic = new Dictionary<int, NobilitySubUI>(NobilityNumInPanel);

        public NobilityPanel() : base("NobilityPanel", true)
        {
        }

        /// <summary>
        /// Binds the static widgets once. Both background images get the same background resource,
        /// and the close and honour-up buttons get listeners. mbtnClose and mBtnHonourUp are
        /// dereferenced without null checks, so the prefab must contain them.
        /// </summary>
        public override void OnStart()
        {
            {
                mBg = GetChild <RawImage>("UIFrame/Background");
                if (mBg != null)
                {
                    API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false);
                }
                mMask = GetChild<RawImage>("Mask");
                if (mMask != null)
                {
                    API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false);
                }
                mtxtCur = GetChild<CText>("Current/imgCurTxtBg/txtCur");

                mbtnClose            =  GetChild<Button>("UIFrame/btnClose");
                mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

                mTitle           = GetChild<CText>("Current/Layout/Title/Value");
                mAtkCityTxt      = GetChild<CText>("Current/Layout/AtkCityScore/Value");
                mExploit         = GetChild<CText>("Current/Layout/Exploit/Value");
                mCityCount       = GetChild<CText>("Current/Layout/CityCount/Value");
                mHonourTitle     = GetChild<CText>("Current/Layout/Honor/Value");
                mBtnHonourUp     = GetChild<Button>("Current/Layout/Honor/BtnUp");
                mBtnHonourUp.onClick.AddListener(OnClickHonourUp);

                mbtnGooglePlay = GetChild<Button>("UIFrame/btnGooglePlay");
                if (mbtnGooglePlay != null)
                {
                    // The achievements button is wired and shown only when the device is online,
                    // on Android and on this one channel name; otherwise it is hidden.
                    if (LaunchInfo.bInternet && Launch.Utils.Config.strChannelUniqueName.Equals("android_northAGoogle") && LaunchInfo.bAndroid)
                    {
                        mbtnGooglePlay.onClick.AddListener(OnClickShowGooglePlay);
                        mbtnGooglePlay.gameObject.SetActive(true);
                    }
                    else
                    {
                        mbtnGooglePlay.gameObject.SetActive(false);
                    }
                }
                mCrown                  = GetChild<CImage>("Current/Crown");
            }
        }

        /// <summary>
        /// Runs on every show. Because the counter is reset, all three async loads must call back
        /// again before the screen is rebuilt with fresh role values.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            this.nSerialAmount = 0;
            API.Serial.GetSerializerAsync<NobilityConfSerializer>(OnSerializerLoaded);
            API.Serial.GetSerializerAsync<BufferSerializer>(OnSerializerLoaded);
            API.Serial.GetSerializerAsync<EffectTypeSerializer>(OnSerializerLoaded);

            var serializer = API.Serial.GetSerializer<GameConfigSerializer>();
            if (serializer != null)
            {
                // A missing or empty config value leaves nNobilityStart at its previous value.
                var strNobility = serializer.GetGameConfigById("MinAvaNobility");
                if (!string.IsNullOrEmpty(strNobility))
                {
                    nNobilityStart = API.Tools.IntParse(strNobility);
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Releases widget references and listeners. Each slot is destroyed before the dictionary
        /// is cleared, and the two upgrade sub-panels stop forwarding ON_SEND_NOBILITY_MSG.
        /// </summary>
        public override void OnDestroy()
        {
			this.mNobilityConfSerial					= null;

			this.mTitle									= null;
			this.mAtkCityTxt							= null;
			this.mExploit								= null;
			this.mCityCount								= null;
			this.mHonourTitle							= null;

			if (this.mBtnHonourUp						!= null)
			{
				this.mBtnHonourUp.onClick.RemoveListener(OnClickHonourUp);
				this.mBtnHonourUp						= null;
			}
            if (this.mbtnGooglePlay                     != null)
            {
                this.mbtnGooglePlay.onClick.RemoveListener(OnClickShowGooglePlay);
                this.mbtnGooglePlay                     = null;
            }
			if (this.mbtnClose							!= null)
			{
				this.mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
				this.mbtnClose							= null;
			}

			if (this.mNobilityDic						!= null)
			{
				foreach (var value in this.mNobilityDic.Values)
				{
					value.OnDestroy();
				}
				this.mNobilityDic.Clear();
				this.mNobilityDic						= null;
			}

			if (this.mHonourNobilityUpgradeUI			!= null)
			{
				this.mHonourNobilityUpgradeUI.RemoveEventListener(ON_SEND_NOBILITY_MSG, OnSendMsgNobility);
			}

			if (this.mNobilityUpgradeUI					!= null)
			{
				this.mNobilityUpgradeUI.RemoveEventListener(ON_SEND_NOBILITY_MSG, OnSendMsgNobility);
			}
			base.OnDestroy();
        }

        /// <summary>
        /// Each callback is matched by a substring of its serializer name and stored in the
        /// matching field; the third match triggers OnSerialLoadCompelete. A name that matches none
        /// of the three adds nothing to the count.
        /// </summary>
        private void OnSerializerLoaded(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            if (strSerializerName.Contains("NobilityConf"))
            {
                this.mNobilityConfSerial = serializer as NobilityConfSerializer;
                this.nSerialAmount++;
            }
            if (strSerializerName.Contains("Buffer"))
            {
                this.mBuffSerial = serializer as BufferSerializer;
                this.nSerialAmount++;
            }
            if (strSerializerName.Contains("EffectType"))
            {
                this.mEffectTypeSerial = serializer as EffectTypeSerializer;
                this.nSerialAmount++;
            }
            if (this.nSerialAmount >= 3)
            {
                OnSerialLoadCompelete();
            }
        }

        /// <summary>
        /// The order matters. The slots and the board read mNobilityConfSerial, and
        /// SetCurrentHonourNobility needs mNobilityId. OnSelectNobility runs after
        /// OnInitNobilityUpgrade, so the upgrade panel exists to receive data.
        /// </summary>
        private void OnSerialLoadCompelete()
        {
            mNobilityId = API.Role.Nobility;
            mHonourNobilityId = API.Role.HonourNobility;
            OnInitNobilityUIs();
            OnInitCurrentBoard(mNobilityId);
            SetCurrentHonourNobility(mHonourNobilityId);
            OnInitNobilityUpgrade();
            OnInitHonourNobilityUpgrade();
            // The initial selection is the next rank, clamped to nNobilityStart..10. For example,
            // rank 1 with a start of 3 gives 2 and then 3, and rank 10 gives 11 and then 10.
            int nCur = mNobilityId + 1;
            if (nCur < nNobilityStart)
            {
                nCur = nNobilityStart;
            }
            if (nCur > 10)
            {
                nCur = 10;
            }
            OnSelectNobility(nCur);
            // Only the slot of the current rank is marked active; selection and activation are
            // separate highlights.
            OnActiveNobilityUI(mNobilityId);
        }

        /// <summary>
        /// Single entry point for a selection: it stores the id, moves the slot highlight and loads
        /// that rank's requirements into the upgrade panel.
        /// </summary>
        private void OnSelectNobility(int NobilityId)
        {
            this.mSelectNobilityId = NobilityId;
            OnSelectNobilityUI(NobilityId);
            OnSelectNobilityUpgrade(NobilityId);
        }

        /// <summary>
        /// Creates a slot for each child path built from "Nobility/Nobility" and index i, and gives
        /// it nobility id i + nNobilityStart. Ids that already have a slot are skipped, so repeated
        /// shows reuse existing slots. A missing child leaves that id without a slot.
        /// </summary>
        private void OnInitNobilityUIs()
        {
            for (int i = 0; i < NobilityNumInPanel; i++)
            {
                int nobilityId = i + nNobilityStart;
                if (mNobilityDic.ContainsKey(nobilityId))
                {
                    continue;
                }
                string strName = API.StringHelper.StringBuilder("Nobility/Nobility", i);
                var go = GetChild(strName);
                if (go != null)
                {
                    NobilitySubUI mNubilitySubUI = new NobilitySubUI(go);
                    mNubilitySubUI.AddEventListener(ON_CLICK_NOBILITY, OnClickNobility);
                    VarStore store = VarStore.CreateVarStore();
                    // The slot receives the rank's config as object 0; a null config makes the
                    // slot close itself in its Open.
                    store.AddObject(mNobilityConfSerial.GetNobilityInfoById(nobilityId));
                    mNubilitySubUI.Open(store);
                    mNobilityDic.Add(nobilityId, mNubilitySubUI);
                }
            }
        }
        
        /// <summary>
        /// Fills the summary board. If the honour rank (read from the role when -1 is passed) is
        /// above the regular rank, the honour name and icon are shown; otherwise the regular rank's
        /// are. In both branches, an id below nNobilityStart shows the icon of nNobilityStart
        /// instead. The three progress lines always compare role values with the requirements of
        /// NobilityId, not of the honour rank.
        /// </summary>
        public void OnInitCurrentBoard(int NobilityId, int honourNobility = -1)
        {
            var info = mNobilityConfSerial.GetNobilityInfoById(NobilityId);
            if (honourNobility == -1)
            {
                honourNobility = API.Role.HonourNobility;
            }
            if (honourNobility > NobilityId)
            {
                var HonourInfo = mNobilityConfSerial.GetNobilityInfoById(honourNobility);
                if (honourNobility < nNobilityStart)
                {
                    NobilityConfInfo m = mNobilityConfSerial.GetNobilityInfoById(nNobilityStart);
                    mCrown.ChangeSprite(m.IconSprite);
                }
                else
                {
                    mCrown.ChangeSprite(HonourInfo.IconSprite);
                }
                // The current-rank label and the title get the same localized name.
                mtxtCur.text = API.Text.GetUIString(HonourInfo.HonourName);
                mTitle.text  = API.Text.GetUIString(HonourInfo.HonourName);
            }
            else
            {
                if (NobilityId < nNobilityStart)
                {
                    NobilityConfInfo m = mNobilityConfSerial.GetNobilityInfoById(nNobilityStart);
                    mCrown.ChangeSprite(m.IconSprite);
                }
                else
                {
                    mCrown.ChangeSprite(info.IconSprite);
                }
                mtxtCur.text = API.Text.GetUIString(info.Name);
                mTitle.text  = API.Text.GetUIString(info.Name);
            }
            mAtkCityTxt.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(API.Role.HistoryAtkCityValue), "/", API.Tools.CurrencyToString(info.AtkCityValue));
            mExploit.text    = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(API.Role.ExploitTotal), "/", API.Tools.CurrencyToString(info.ExploitMaxLimit));
            // The city count numerator is shown raw, while the other numerators pass through
            // CurrencyToString.
            mCityCount.text  = API.StringHelper.StringBuilder(API.Role.PlayerCityCounts, "/", API.Tools.CurrencyToString(info.CityAmountLimit));
        }

        /// <summary>
        /// Honour ids below 4 show an empty honour title; after that, the honour-up target is
        /// recomputed.
        /// </summary>
        public void SetCurrentHonourNobility(int HonourNobility)
        {
            var info = mNobilityConfSerial.GetNobilityInfoById(HonourNobility);
            if (info.NobilityID < 4)
            {
                mHonourTitle.text = string.Empty;
            }
            else
            {
                mHonourTitle.text  = API.Text.GetUIString(info.HonourName);
            }

            SetHonourUpNobility(HonourNobility);
        }

        /// <summary>
        /// The target honour rank is one above the higher of the honour and regular ranks, clamped
        /// to 4..10. For example, honour 6 and rank 5 give 7, while honour 2 and rank 1 give 2 and
        /// then 4. Re-selecting the current selection refreshes the honour-up button against the
        /// new state.
        /// </summary>
        private void SetHonourUpNobility(int HonourNobilityId)
        {
            var nSelect = HonourNobilityId > mNobilityId ? HonourNobilityId + 1 : mNobilityId + 1;
            nSelect = nSelect > 10 ? 10 : nSelect;
            nSelect = nSelect < 4 ? 4 : nSelect;
            this.mHonourUpInfo = mNobilityConfSerial.GetNobilityInfoById(nSelect);
            OnSelectNobility(this.mSelectNobilityId);
        }

        /// <summary>
        /// The panel is built on first use and reopened on each init, so it gets the freshly loaded
        /// buff and effect serializers at object indexes 0 and 1.
        /// </summary>
        private void OnInitNobilityUpgrade()
        {
            if (mNobilityUpgradeUI == null)
            {
                var go = GetChild("Upgrade");
                mNobilityUpgradeUI = new NobilityUpgradeUI(go);
                mNobilityUpgradeUI.AddEventListener(ON_SEND_NOBILITY_MSG, OnSendMsgNobility);
            }
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(mBuffSerial);
            store.AddObject(mEffectTypeSerial);
            mNobilityUpgradeUI.Open(store);
        }

        /// <summary>
        /// The popup is built once only; OnClickHonourUp opens it later with full data.
        /// </summary>
        private void OnInitHonourNobilityUpgrade()
        {
            if (mHonourNobilityUpgradeUI != null)
            {
                return;
            }
            var go = GetChild("HonorUp");
            mHonourNobilityUpgradeUI = new HonourNobilityUpgradeUI(go);
            mHonourNobilityUpgradeUI.AddEventListener(ON_SEND_NOBILITY_MSG, OnSendMsgNobility);
        }

        private void OnClickBtnCloseHandler()
        {
            // Closing is requested from the owner by an event rather than done here.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Reads the clicked slot's id from int index 0 of the event store and selects it. Events
        /// without data are ignored.
        /// </summary>
        private void OnClickNobility(BubbleEventBase bEvent)
        {
            var uieEvent = bEvent as UIEvent;
            if (uieEvent != null && uieEvent.data != null)
            {
                int NobilityId = uieEvent.data.GetInt(0);
                OnSelectNobility(NobilityId);
            }
        }

        /// <summary>
        /// Re-raises the sub-panel's request unchanged, so one listener on the panel handles both
        /// regular and honour upgrades.
        /// </summary>
        private void OnSendMsgNobility(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// The store layout must match HonourNobilityUpgradeUI.Open: buff serializer, effect
        /// serializer, target config, then the current honour id at index 3.
        /// </summary>
        private void OnClickHonourUp()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(mBuffSerial);
            store.AddObject(mEffectTypeSerial);
            store.AddObject(mHonourUpInfo);
            store.AddInt(mHonourNobilityId);
            mHonourNobilityUpgradeUI.Open(store);
        }

        /// <summary>
        /// Repeats the channel and online checks at click time; the Android check is applied only
        /// in OnStart.
        /// </summary>
        private void OnClickShowGooglePlay()
        {
            if (LaunchInfo.bInternet && Launch.Utils.Config.strChannelUniqueName.Equals("android_northAGoogle"))
            {
                Helper.Sdk.Abroad.OnShowAchievements();
            }
        }

        /// <summary>
        /// An id above the last slot (nNobilityStart + 7) leaves the previous highlight untouched.
        /// Any other id clears every highlight except the slot with that id, if one exists.
        /// </summary>
        private void OnSelectNobilityUI(int NobilityId)
        {
            var nAmount = nNobilityStart + NobilityNumInPanel - 1;
            if (NobilityId > nAmount)
            {
                return;
            }
            foreach (var value in mNobilityDic.Values)
            {
                if (value.NobilityId == NobilityId)
                {
                    value.SetSelect(true);
                }
                else
                {
                    value.SetSelect(false);
                }
            }
        }

        /// <summary>
        /// Returns early when the id has no config, for example a selection past the last rank.
        /// Otherwise the upgrade panel shows that rank judged against mNobilityId, and the
        /// honour-up button's visibility is recomputed.
        /// </summary>
        private void OnSelectNobilityUpgrade(int NoblilityId)
        {
            var info = mNobilityConfSerial.GetNobilityInfoById(NoblilityId);
            if (info == null)
            {
                return;
            }

            if (mNobilityUpgradeUI != null)
            {
                this.mNobilityUpgradeUI.SetData(info, mNobilityId);
            }

            // maxHonour becomes the first id from 4 to 10 with a config whose requirements the
            // role has not fully met. It stays 0 when every such rank is met or has no config.
            int maxHonour = 0;
            for (int i = 4; i < 11; i++)
            {
                var h_info = mNobilityConfSerial.GetNobilityInfoById(i);
                if (h_info != null
                    && (API.Role.HistoryAtkCityValue < h_info.AtkCityValue
                    || API.Role.ExploitTotal < h_info.ExploitMaxLimit
                    || API.Role.PlayerCityCounts < h_info.CityAmountLimit
                    || API.Role.GuildState < h_info.GuildState))
                {
                    maxHonour = i;
                    break;
                }
            }
            // For example, with rank 5 and first unmet id 4, the value rises from 4 to 6; an
            // honour rank of 6 then pushes it to 7. The target therefore ends up above the current
            // honour rank.
            maxHonour = maxHonour < API.Role.Nobility + 1 ? API.Role.Nobility + 1 : maxHonour;
            maxHonour = maxHonour < 4 ? 4 : maxHonour;
            if (API.Role.HonourNobility >= maxHonour)
            {
                maxHonour = API.Role.HonourNobility + 1;
            }
            // The button is shown only when the selection equals that target and is above the
            // honour rank, its attack-city and exploit requirements are met, and at least one of
            // the city-count or guild requirements is not.
            mBtnHonourUp.gameObject.SetActive(API.Role.HonourNobility < NoblilityId && NoblilityId == maxHonour && API.Role.HistoryAtkCityValue >= info.AtkCityValue && API.Role.ExploitTotal >= info.ExploitMaxLimit && (API.Role.PlayerCityCounts < info.CityAmountLimit ||  API.Role.GuildState < info.GuildState));
        }

        /// <summary>
        /// Gives the active state only to the slot whose id equals NobilityId; a rank below
        /// nNobilityStart leaves every slot inactive.
        /// </summary>
        private void OnActiveNobilityUI(int NobilityId)
        {
            foreach (var value in mNobilityDic.Values)
            {
                if (value.NobilityId == NobilityId)
                {
                    value.SetActive(true);
                }
                else
                {
                    value.SetActive(false);
                }
            }
        }

        /// <summary>
        /// mNobilityId is updated first because the board, the selection and the honour target all
        /// read it. Selecting NobilityId + 1 past the last rank finds no config, so the upgrade
        /// panel keeps its previous rank.
        /// </summary>
        public void OnNobilityChange(int NobilityId)
        {
            this.mNobilityId = NobilityId;
            OnInitCurrentBoard(NobilityId);
            OnActiveNobilityUI(NobilityId);
            OnSelectNobility(NobilityId + 1);

            // Keeps the rank shown in the upgrade panel but re-checks its button against the new
            // current rank. This requires SetData with a config to have run earlier.
            this.mNobilityUpgradeUI.SetData(NobilityId);

            // SetHonourUpNobility re-runs the selection, so the honour target and the honour-up
            // button reflect the new regular rank.
            SetCurrentHonourNobility(API.Role.HonourNobility);
        }

        /// <summary>
        /// Closes the honour popup and redraws the board, passing the new honour id explicitly
        /// instead of reading it from the role.
        /// </summary>
        public void OnHonourNobilityChange(int HonourNobilityId)
        {
            mHonourNobilityId = HonourNobilityId;
            OnSelectNobility(HonourNobilityId + 1);
            SetCurrentHonourNobility(HonourNobilityId);
            mHonourNobilityUpgradeUI.OnSetData(HonourNobilityId);
            OnInitCurrentBoard(API.Role.Nobility, HonourNobilityId);
        }

		/// <summary>
		/// Popup for one honour rank-up. It shows the attack-city and exploit requirements,
		/// coloured by whether the role meets them, the four resource amounts from the rank's
		/// honour buff, and an up button that sends kind 1.
		/// </summary>
		public class HonourNobilityUpgradeUI : ISubUI
		{
            private Button   mShade       = null;
			private CText    mTitle       = null;
			private CText    mUpTitle     = null;

			private CText    mAtkCityTxt  = null;
			private CText    mExploit     = null;

			private CText    mAtkCityValTxt = null;
			private CText    mExploitVal    = null;

			private CText    mEffectText0 = null;
			private CText    mEffectText1 = null;

			private Button   mBtnUp       = null;
			private CText    mBtnUpText   = null;


			private NobilityConfInfo mNobility = null;
            /// <summary>
            /// The role's current honour id; when it equals the offered rank, the button is
            /// disabled.
            /// </summary>
            int mCurrentId = 0;

			private BufferSerializer mBuffSerial		= null;
			private EffectTypeSerializer mEffectTypeSerial = null;


			public HonourNobilityUpgradeUI(GameObject go) : base(go)
			{

			}

			/// <summary>
			/// Shade and BtnUp must exist, because their listeners are added without null checks.
			/// Clicking the shade closes the popup.
			/// </summary>
			public override void OnStart()
			{
                this.mTitle             = GetChild<CText>("Title/Text");
                this.mUpTitle           = GetChild<CText>("Layout/Condition");
                this.mAtkCityTxt        = GetChild<CText>("Layout/Condition/AtkCityScore");
                this.mExploit           = GetChild<CText>("Layout/Condition/Exploit");
                this.mAtkCityValTxt     = GetChild<CText>("Layout/Condition/AtkCityScore/txtNum");
                this.mExploitVal        = GetChild<CText>("Layout/Condition/Exploit/txtNum");
                this.mEffectText0       = GetChild<CText>("Layout/Award/Resource/txtNum");
                this.mEffectText1       = GetChild<CText>("Layout/Award/Food/txtNum");
                this.mBtnUpText         = GetChild<CText>("BtnUp/Text");
                this.mBtnUp             = GetChild<Button>("BtnUp");
                this.mBtnUp.onClick.AddListener(OnClickBtnUp);
                mShade                  = GetChild<Button>("Shade");
                mShade.onClick.AddListener(OnClickShade);
			}

			/// <summary>
			/// Reads the store by position, so callers must add entries in the order
			/// OnClickHonourUp uses. A missing config at index 2 fails at the NobilityID
			/// comparison.
			/// </summary>
			public override void Open(VarStore store)
			{
				base.Open(store);
				this.mBuffSerial		 = store.GetObject(0) as BufferSerializer;
				this.mEffectTypeSerial = store.GetObject(1) as EffectTypeSerializer;
                this.mNobility = store.GetObject(2) as NobilityConfInfo;
                mCurrentId = store.GetInt(3);

                // An offered rank equal to the current honour is already held: the button is
                // disabled and shows "UIPeeragePanel024"; otherwise it is enabled and shows
                // "UIPeeragePanel023".
                if (mCurrentId == mNobility.NobilityID)
                {
                    this.mBtnUp.interactable = false;
                    mBtnUpText.text = API.Text.GetUIString("UIPeeragePanel024");
                }
                else
                {
                    this.mBtnUp.interactable = true;
                    mBtnUpText.text = API.Text.GetUIString("UIPeeragePanel023");
                }

                // The heading is the "UIPeeragePanel007" template filled with the rank's localized
                // name.
                this.mUpTitle.text = API.Text.GetUIString("UIPeeragePanel007", API.Text.GetUIString(this.mNobility.Name));
                OnConditionAward();
			}

            public override void OnDestroy()
			{
				this.mTitle			   = null;
                this.mAtkCityTxt		   = null;
                this.mExploit             = null;
				this.mEffectText0	   = null;
				this.mEffectText1	   = null;
				this.mBtnUpText        = null;
                if(this.mBtnUp               !=null)
                {
                    this.mBtnUp.onClick.RemoveListener(this.OnClickBtnUp);
                    this.mBtnUp            = null;
                }
                if(this.mShade               !=null)
                {
                    this.mShade.onClick.RemoveListener(this.OnClickShade);
                    this.mShade            = null;
                }
				base.OnDestroy();
			}

			public override void Close()
			{
				base.Close();
			}

			/// <summary>
			/// Closes the popup whatever id is passed; the argument is not read.
			/// </summary>
			public void OnSetData(int nobilityId)
			{
                Close();
            }

			/// <summary>
			/// Each label is wrapped in a colour key: green when the role value reaches the
			/// requirement, red otherwise. The value texts show only the requirement, not the
			/// role's progress.
			/// </summary>
			private void OnConditionAward()
			{
				string atkCityFont = "StaticsFontColorGreen";
				if (API.Role.HistoryAtkCityValue < this.mNobility.AtkCityValue)
				{
					atkCityFont = "StaticsFontColorRed2";
				}
				    
				string exploitFont = "StaticsFontColorGreen";
				if (API.Role.ExploitTotal < this.mNobility.ExploitMaxLimit)
				{
					exploitFont = "StaticsFontColorRed2";
				}

                this.mAtkCityTxt.text  = API.Text.GetUIString(atkCityFont, API.Text.GetUIString("CurAtkCityValue"));   
                this.mExploit.text     = API.Text.GetUIString(exploitFont, API.Text.GetUIString("UIPeeragePanel011_fit"));


                this.mAtkCityValTxt.text = API.Tools.CurrencyToString(this.mNobility.AtkCityValue);
				this.mExploitVal.text    = API.Tools.CurrencyToString(this.mNobility.ExploitMaxLimit);

				OnAward();
			}

			/// <summary>
			/// Sums the honour buff pack's values for four resource keys and ignores other prop
			/// names. A missing serializer or pack leaves the texts unchanged.
			/// </summary>
			private void OnAward()
			{
				var cityPropPackSerializer = API.Serial.GetSerializer<CityPropPackSerializer>();
				if (cityPropPackSerializer == null)
				{
					return;
				}
				var cityPropPackInfo = cityPropPackSerializer.GetPackInfo(this.mNobility.HonourNobilityBuff);
				if (cityPropPackInfo != null)
				{
					var metalValue = 0f;
					var cottonValue = 0f;
					var logValue = 0f;
					var footValue = 0f;
					if (cityPropPackInfo.PropList != null && cityPropPackInfo.PropList.Count > 0)
					{
						PropInfo info = null;
						for (int i = 0; i < cityPropPackInfo.PropList.Count; i++)
						{
							info = cityPropPackInfo.PropList[i];
							if (info == null)
							{
								continue;
							}
							switch (info.PropName)
							{
								case "PlayerRes_1":
									metalValue += info.PropVaule;
									break;
								case "PlayerRes_2":
									cottonValue += info.PropVaule;
									break;
								case "PlayerRes_3":
									logValue += info.PropVaule;
									break;
								case "PlayerRes_4":
									footValue += info.PropVaule;
									break;
							}
						}
					}

					// Values are summed as floats and truncated to long for display, so 1500.7
					// shows as 1500.
					this.mEffectText0.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString((long)metalValue), "|", API.Tools.CurrencyToString((long)cottonValue));
					this.mEffectText1.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString((long)logValue), "|", API.Tools.CurrencyToString((long)footValue));
				}
			}

			/// <summary>
			/// Kind 1 marks an honour upgrade to this rank.
			/// </summary>
			private void OnClickBtnUp()
			{
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(1);
                store.AddInt(this.mNobility.NobilityID);
                DispatchEvent(new UIEvent(ON_SEND_NOBILITY_MSG, store));
				
			}

            private void OnClickShade()
            {
                this.Close();
            }
		}

		/// <summary>
		/// Requirement and reward panel for the selected rank. SetData loads a config and the id it
		/// is judged against; OnAward shows up to three caps from the rank's buff pack;
		/// OnAttributeCondition colours each requirement and sets the up button.
		/// </summary>
		public class NobilityUpgradeUI : ISubUI
		{
			private CText       mTitle          = null;
			private CText       mAtkCityTxt     = null;
			private CText       mExploit        = null;
			private CText       mCityCount      = null;
            private CText       mGuild          = null;

			private CText       mAtkCityValTxt  = null;
			private CText       mExploitVal     = null;
			private CText       mCityCountVal   = null;
			private CText       mGuildVal       = null;

			private CText       mEffectText0    = null;
			private CText       mEffectText1    = null;
			private CText       mEffectTitle2   = null;

			private CText       mEffectVal0     = null;
			private CText       mEffectVal1     = null;
			private CText       mEffectVal2     = null;
			private Button      mBtnUp          = null;


			private NobilityConfInfo mNobility = null;
			int mCurrentId = 0;

			private BufferSerializer    mBuffSerial			= null;
			private EffectTypeSerializer mEffectTypeSerial	= null;

			public NobilityUpgradeUI(GameObject go) : base(go)
			{

			}

			public override void OnStart()
			{
				this.mTitle           = GetChild<CText>("Title");
				this.mAtkCityTxt      = GetChild<CText>("Layout/Condition/AtkCityScore");
				this.mExploit         = GetChild<CText>("Layout/Condition/Exploit");
				this.mCityCount       = GetChild<CText>("Layout/Condition/CityCount");
                this.mGuild           = GetChild<CText>("Layout/Condition/Guild");

				this.mAtkCityValTxt   = GetChild<CText>("Layout/Condition/AtkCityScore/txtNum");
				this.mExploitVal      = GetChild<CText>("Layout/Condition/Exploit/txtNum");
				this.mCityCountVal    = GetChild<CText>("Layout/Condition/CityCount/txtNum");
                this.mGuildVal        = GetChild<CText>("Layout/Condition/Guild/txtNum");

				this.mEffectText0     = GetChild<CText>("Layout/Award/SubCityMax");
				this.mEffectText1     = GetChild<CText>("Layout/Award/GridMax");
				this.mEffectTitle2    = GetChild<CText>("Layout/Award/ExtraCityMax");

				this.mEffectVal0      = GetChild<CText>("Layout/Award/SubCityMax/txtNum");
				this.mEffectVal1      = GetChild<CText>("Layout/Award/GridMax/txtNum");
				this.mEffectVal2      = GetChild<CText>("Layout/Award/ExtraCityMax/txtNum");
				this.mBtnUp           = GetChild<Button>("BtnUp");
                this.mBtnUp.onClick.AddListener(OnClickBtnUp);
			}

			/// <summary>
			/// Stores the serializers only; nothing is shown until SetData runs.
			/// </summary>
			public override void Open(VarStore store)
			{
				base.Open(store);
				this.mBuffSerial = store.GetObject(0) as BufferSerializer;
				this.mEffectTypeSerial = store.GetObject(1) as EffectTypeSerializer;
			}

			public override void OnDestroy()
			{
				this.mTitle            = null;
				this.mAtkCityTxt       = null;
				this.mCityCount        = null;
				this.mExploit          = null;
				this.mEffectText0      = null;
				this.mEffectText1      = null;
				this.mEffectTitle2     = null;
        
                if(this.mBtnUp               !=null)
                {
                    this.mBtnUp.onClick.RemoveListener(this.OnClickBtnUp);
                    this.mBtnUp            = null;
                }
				base.OnDestroy();
			}

			public override void Close()
			{
				base.Close();
			}

			/// <summary>
			/// Must run before SetData(int), which reuses the config stored here.
			/// </summary>
			public void SetData(NobilityConfInfo nobilityInfo, int currentId)
			{
				this.mNobility = nobilityInfo;
				this.mCurrentId = currentId;
                this.mTitle.text = API.Text.GetUIString("UIPeeragePanel007", API.Text.GetUIString(this.mNobility.Name));
				OnAward();
				OnAttributeCondition();
			}

			public void SetData(int currentId)
			{
                this.SetData(this.mNobility, currentId);
			}

			/// <summary>
			/// Only three prop names update a label and value; a pack without one of them leaves
			/// that row with whatever text it held before.
			/// </summary>
			private void OnAward()
			{
				var cityPropPackSerializer = API.Serial.GetSerializer<CityPropPackSerializer>();
				if (cityPropPackSerializer == null)
				{
					return;
				}
				var cityPropPackInfo = cityPropPackSerializer.GetPackInfo(mNobility.NobilityBuff);
				if (cityPropPackInfo != null)
				{
					if (cityPropPackInfo.PropList != null && cityPropPackInfo.PropList.Count > 0)
					{
						PropInfo info = null;
						for (int i = 0; i < cityPropPackInfo.PropList.Count; i++)
						{
							info = cityPropPackInfo.PropList[i];
							if (info == null)
							{
								continue;
							}
							switch (info.PropName)
							{
								case "PartCityMaxCounts":
									mEffectText0.text = API.Text.GetUIString(info.PropName);
									mEffectVal0.text = info.PropVaule.ToString();
									break;
								case "ExtraCityMaxCounts":
									mEffectText1.text = API.Text.GetUIString(info.PropName);
									mEffectVal1.text = info.PropVaule.ToString();
									break;
								case "GridMaxAmount":
									mEffectTitle2.text = API.Text.GetUIString(info.PropName);
									mEffectVal2.text = info.PropVaule.ToString();
									break;
							}
						}
					}
				}
		    }

			/// <summary>
			/// Returns without changes when either service is unavailable. The city requirement
			/// counts main and extra cities at or above CityLevelLimit: with a limit of 5, cities
			/// at levels 3, 5 and 7 and an extra city at 6 count as 3. Any unmet requirement clears
			/// isOk.
			/// </summary>
			public void OnAttributeCondition()
			{
                CityInfoService cInfoService = API.DataService.Get<CityInfoService>();
                AllianceService aService = API.DataService.Get<AllianceService>();
                if (aService == null || cInfoService == null)
                {
                    return;
                }
                bool isOk = true;
                long actCityValue = API.Role.ExploitTotal;
                var cityLevel = 0;
                for (var index = 0; index < cInfoService.CityList.Count; index++)
                {
                    if (cInfoService.CityList[index].Level >= mNobility.CityLevelLimit)
                    {
                        cityLevel++;
                    }
                }
                for (var index = 0; index < cInfoService.ExtraCityList.Count; index++)
                {
                    if (cInfoService.ExtraCityList[index].Level >= mNobility.CityLevelLimit)
                    {
                        cityLevel++;
                    }
                }
                int guildId = API.Role.GuildState;
                string atkCityFont = "StaticsFontColorGreen";
                if (API.Role.HistoryAtkCityValue < mNobility.AtkCityValue)
                {
                    isOk = false;
                    atkCityFont = "StaticsFontColorRed2";
                }
                string exploitFont = "StaticsFontColorGreen";
                if (actCityValue < mNobility.ExploitMaxLimit)
                {
                    isOk = false;
                    exploitFont = "StaticsFontColorRed2";
                }
                string cityCountFont = "StaticsFontColorGreen";
                if (cityLevel < mNobility.CityAmountLimit)
                {
                    isOk = false;
                    cityCountFont = "StaticsFontColorRed2";
                }
                string guildFont = "StaticsFontColorGreen";
                // A GuildLimit of 0 skips the guild check, even though the comparison itself uses
                // GuildState.
                if (mNobility.GuildLimit != 0 && guildId < mNobility.GuildState)
                {
                    isOk = false;
                    guildFont = "StaticsFontColorRed2";
                }

				this.mAtkCityTxt.text = API.Text.GetUIString(atkCityFont,
                                                                    API.Text.GetUIString("CurAtkCityValue"));
				this.mAtkCityValTxt.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(API.Role.HistoryAtkCityValue), "/",
					API.Tools.CurrencyToString(mNobility.AtkCityValue));

				this.mExploit.text = API.Text.GetUIString(exploitFont, API.Text.GetUIString("UIPeeragePanel011"));
				this.mExploitVal.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(actCityValue), "/",
					API.Tools.CurrencyToString(mNobility.ExploitMaxLimit));
				// Without a level limit the label uses the plain city-count text; otherwise it
				// uses a template filled with the required level.
				this.mCityCount.text = mNobility.CityLevelLimit == 0 ? API.Text.GetUIString(cityCountFont, API.Text.GetUIString("UIPeeragePanel012")) :
                API.Text.GetUIString(cityCountFont, API.Text.GetUIString("UIPeeragePanel031", mNobility.CityLevelLimit));
				this.mCityCountVal.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(cityLevel), "/",
					API.Tools.CurrencyToString(mNobility.CityAmountLimit));

                this.mGuild.text = API.Text.GetUIString(guildFont, API.Text.GetUIString("UIPeeragePanel1030"));
                // The guild value line is left blank when the rank requires no guild state.
                if (mNobility.GuildState > 0)
                {
                    this.mGuildVal.text = API.StringHelper.StringBuilder(aService.GetGuildName(guildId), "/", aService.GetGuildName(mNobility.GuildState));
                }
                else
                {
                    mGuildVal.text = string.Empty;
                }

                // The button is usable only when every requirement is met and the rank is above
                // the id it is judged against.
                if (isOk && mNobility.NobilityID > mCurrentId)
                {
                    mBtnUp.interactable = true;
                }
                else
                {
                    mBtnUp.interactable = false;
                }
            }

            /// <summary>
            /// Kind 0 marks a regular upgrade request for the shown rank.
            /// </summary>
            private void OnClickBtnUp()
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(0);
                store.AddInt(this.mNobility.NobilityID);
                DispatchEvent(new UIEvent(ON_SEND_NOBILITY_MSG, store));
            }
        }
		
		/// <summary>
		/// One rank slot in the row. It shows the rank's name and crown, toggles a selection
		/// overlay and an active/inactive state image, and reports clicks with its id.
		/// </summary>
		public class NobilitySubUI : ISubUI
		{
			private const int IN_ACTIVE_STATE = 0;

			private const int ACTIVE_STATE = 1;

			private CStateImage mState		= null;
			private CImage      mCrown		= null;
			private CImage      mSelect		= null;
			private CText       mName			= null;
            private Button      mButton       = null;
			
			private NobilityConfInfo mNobility = null;
			
			public NobilitySubUI (GameObject go) : base(go)
			{

			}

			public override void OnStart()
			{
				this.mState		= GetChild<CStateImage>("State");
				this.mCrown		= GetChild<CImage>("Crown");
				this.mSelect	= GetChild<CImage>("Select");
				this.mName		= GetChild<CText>("Text");
                // The click target is the Button on the slot's own object, so the whole slot
                // responds to clicks.
                this.mButton            = this.GetComponent<Button>();
                this.mButton.onClick.AddListener(this.OnClickNobility);
			}

			public override void Open(VarStore store)
			{
				base.Open(store);
				this.mNobility = store.GetObject(0) as NobilityConfInfo;
				if (this.mNobility == null)
				{
					this.Close();
					return;
				}
				this.mName.text = API.Text.GetUIString(this.mNobility.Name);
                this.mCrown.ChangeSprite(this.mNobility.IconSprite);
			}

			public override void OnDestroy()
			{
				this.mState		= null;
				this.mCrown		= null;
				this.mSelect	= null;
				this.mName		= null;
                if (this.mButton != null)
                {
                    this.mButton.onClick.RemoveListener(OnClickNobility);
                    this.mButton = null;
                }
				base.OnDestroy();
			}

			public override void Close()
			{
				base.Close();
			}

			/// <summary>
			/// Reads the config passed to Open, so it is valid only after an Open with a non-null
			/// config.
			/// </summary>
			public int NobilityId
			{
				get
				{
					return mNobility.NobilityID;
				}
			}

			/// <summary>
			/// Maps true to ACTIVE_STATE (1) and false to IN_ACTIVE_STATE (0) on the state image.
			/// </summary>
			public void SetActive(bool bActive)
			{
				if (bActive)
				{
					this.mState.SetState(ACTIVE_STATE);
				}
				else
				{
					this.mState.SetState(IN_ACTIVE_STATE);
				}
			}

			public void SetSelect(bool bSelect)
			{
				this.mSelect.gameObject.SetActive(bSelect);
			}

            /// <summary>
            /// The id goes in at int index 0, where the panel's OnClickNobility reads it.
            /// </summary>
            private void OnClickNobility()
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(this.mNobility.NobilityID);
                DispatchEvent(new UIEvent(ON_CLICK_NOBILITY, store));
            }
        }
    }
}
