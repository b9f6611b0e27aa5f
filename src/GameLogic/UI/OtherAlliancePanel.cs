/*
 * Shows another alliance's details and lets the player view or change the diplomatic relation
 * between that alliance and the player's own. OnStart binds the child widgets and click listeners.
 * OnShow takes an AllianceInfo from object slot 0 of its VarStore and keeps it in mAllianceInfo.
 * OnAllianceInfo then fills the texts and chooses which of the InRelation, NonRelation, InApply
 * and NoAlliance groups is visible. Requests are not sent from here: buttons build VarStores and
 * dispatch SEND_CSMSG_ALLIANCE or SEND_APPLY_ALLIANCE UIEvents, and the nested ConfirmBoardUI
 * raises its own SEND_CSMSG_ALLIANCE event, which the panel re-dispatches. OnConfrimCallBack and
 * OnCancelCallBack update mAllianceInfo and the groups once a result is known, and a global
 * translation event refreshes the notice text.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
	/// <summary>
	/// The click handlers after OnShow read mAllianceInfo, so OnShow must have stored a non-null
	/// AllianceInfo before any button is used; when none is passed the panel asks to close itself
	/// instead.
	/// </summary>
	public class OtherAlliancePanel : IPanel
	{
		//协议
		//请求发送CSMSG_ALLIANCE
		public const int SEND_CSMSG_ALLIANCE = 1001;
        //申请结盟
        public const int SEND_APPLY_ALLIANCE = 1002;

		/// <summary>
		/// The colour row is shown only when GuildState is above 1 and the alliance has a ColorId
		/// other than -1.
		/// </summary>
		private GameObject mAllianceClr;
		private Image mAllianceClrImage;
		private Button mLeaderBtn;
		private Button mInApplyBtnClose;
		private Button mNonRelationBtnClose;
		private Button mbtnClose;
		private CText mNoticeTxt;
		private CText mAncientCountry;
		private CText mLeaderName;
		private CText mName;
		private CText mLevel;
		private CText mCivilTitle;
		private CText mCivil;
		private CText mMemberCount;
		private CText mCapitalName;
		//该联盟是否与玩家联盟处于“现有关系状态”，显示为盟友/附属/敌对/同盟                 现有关系和关系申请是关系状态
		private CImage mImgState;
		/// <summary>
		/// This notice under InRelation appears in place of the relation badge. It shows
		/// AllianceDiplomacy030 while an application is pending and AllianceDiplomacy033 when there
		/// is no relation.
		/// </summary>
		private CText mNonRelationNotifyText;

		/// <summary>
		/// These four groups are toggled with SetActive. InRelation holds the badge plus the cancel
		/// and setting buttons, NonRelation holds the three request buttons, InApply holds the
		/// pending request and its cancel button, and NoAlliance holds the apply button.
		/// </summary>
		private GameObject mInRelation;
		private GameObject mNonRelation;
		private GameObject mInApply;
		private GameObject mNoAlliance;
		/// <summary>
		/// OnRelationType writes into one of these two labels: mRelation under the badge for a
		/// current relation, or mRelationInApply inside InApply for a pending request.
		/// </summary>
		private CText mRelation;
		private CText mRelationInApply;
		private Button mBtnCancelApply;
		private Button mBtnCancelRelation;
		private Button mBtnSetting;
		private Button mBtnToFriend;
		private Button mBtnToEnemy;
		private Button mBtnToAffiliated;
		private Button mBtnApplyAlliance;
        private Button mBtnTranslationAno;

        private CText mTextTranslationAno;
        private GameObject mConfirmBoard;
		private ConfirmBoardUI mConfirmBoardUI;

        /// <summary>
        /// Both the frame background and the mask load the same default background texture in
        /// OnStart.
        /// </summary>
        private CRawImage mBg;
        private CRawImage mMask;

        /// <summary>
        /// The key is rebuilt on every read from the prefix AllianceNotice_ and the current notice
        /// text, so it follows whatever mAllianceInfo holds. It is empty when no info is loaded,
        /// and the translation handler treats an empty key as nothing to do.
        /// </summary>
        private string mTranslationKey
        {
            get
            {
                if (mAllianceInfo != null)
                {
                    return API.UITools.GetTranslationKey(API.StringHelper.StringBuilder("AllianceNotice_", mAllianceInfo.Notice));
                }

                return string.Empty;
            }
        }

        public OtherAlliancePanel() : base("OtherAlliancePanel", true) { }

		private OtherAlliancePanelService.AllianceInfo mAllianceInfo;

		/// <summary>
		/// Binds each widget by its path under the panel and attaches the click listeners, so the
		/// handlers below rely on these fields; OnDestroy removes the same listeners.
		/// </summary>
		public override void OnStart()
		{
            mBg = this.GetChild<CRawImage>("UIFrame/Bg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }

            mMask = this.GetChild<CRawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }

            mAllianceClr = GetChild("Right/Info/AllianceColor");
			mAllianceClrImage = GetChild<Image>("Right/Info/AllianceColor/imgColor");
			mbtnClose = GetChild<Button>("UIFrame/btnClose");
			if (mbtnClose != null)
				mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

			mAncientCountry = GetChild<CText>("Right/Info/AncientCountry/Value");
			mNoticeTxt = GetChild<CText>("Left/Notice/TxTScrollView/Viewport/Content");
			mLeaderName = GetChild<CText>("Right/Info/LeaderName/Value");
			mName = GetChild<CText>("Right/Info/AllianceName/Name");
			mLevel = GetChild<CText>("Right/Info/Lvl/Value");
			mCivilTitle = GetChild<CText>("Right/Info/Civil");
			mCivil = GetChild<CText>("Right/Info/Civil/Value");
			mMemberCount = GetChild<CText>("Right/Info/MemberCount/Value");
			mCapitalName = GetChild<CText>("Right/Info/CapitalName/Value");


			mInRelation = GetChild("Left/InRelation");
			// NonRelation and InApply sit at the panel root rather than under Left, and they are
			// opened as overlays by OnClickSetting.
			mNonRelation = GetChild("NonRelation");
			mInApply = GetChild("InApply");
			mNoAlliance = GetChild("Left/NoAlliance");
			mConfirmBoard = GetChild("ConfirmBoard");
			mRelation = GetChild<CText>("Left/InRelation/imgState/RelatonContent");
			mRelationInApply = GetChild<CText>("InApply/Relation");
			mImgState = GetChild<CImage>("Left/InRelation/imgState");
			mNonRelationNotifyText = GetChild<CText>("Left/InRelation/NonRelationNotify");

			mInApplyBtnClose = GetChild<Button>("InApply/btnClose");
			if (mInApplyBtnClose != null)
			{
				// Both overlay close buttons share OnClickNonRelationClose, which rebuilds the
				// InRelation state from mAllianceInfo.
				mInApplyBtnClose.onClick.AddListener(OnClickNonRelationClose);
			}

			// The leader value text also carries a Button, so clicking the leader name opens that
			// player's role info.
			mLeaderBtn = GetChild<Button>("Right/Info/LeaderName/Value");
			mLeaderBtn.onClick.AddListener(OnClickLeader);

			mNonRelationBtnClose = GetChild<Button>("NonRelation/btnClose");
			if (mNonRelationBtnClose != null)
			{
				mNonRelationBtnClose.onClick.AddListener(OnClickNonRelationClose);
			}

			mBtnCancelApply = GetChild<Button>("InApply/BtnCancel");
			if (mBtnCancelApply != null)
			{
				mBtnCancelApply.onClick.AddListener(OnClickCancelApply);
			}

			mBtnCancelRelation = GetChild<Button>("Left/InRelation/BtnCancel");
			if (mBtnCancelRelation != null)
			{
				mBtnCancelRelation.onClick.AddListener(OnClickCancelRelation);
			}

			mBtnSetting = GetChild<Button>("Left/InRelation/BtnSetting");
			if (mBtnSetting != null)
			{
				mBtnSetting.onClick.AddListener(OnClickSetting);
			}

			mBtnToFriend = GetChild<Button>("NonRelation/ToFriend");
			if (mBtnToFriend != null)
			{
				mBtnToFriend.onClick.AddListener(OnClickToFriend);
			}

			mBtnToEnemy = GetChild<Button>("NonRelation/ToEnemy");
			if (mBtnToEnemy != null)
			{
				mBtnToEnemy.onClick.AddListener(OnClickToEnemy);
			}

			mBtnToAffiliated = GetChild<Button>("NonRelation/ToAffiliated");
			if (mBtnToAffiliated != null)
			{
				mBtnToAffiliated.onClick.AddListener(OnClickToAffiliated);
			}

			if (mConfirmBoard != null)
			{
				mConfirmBoardUI = new ConfirmBoardUI(mConfirmBoard);
				// Confirmations from the board come back as SEND_CSMSG_ALLIANCE events and are
				// passed on by OnSendCusMsgAlliance.
				mConfirmBoardUI.AddEventListener(SEND_CSMSG_ALLIANCE, OnSendCusMsgAlliance);
			}

			mBtnApplyAlliance = GetChild<Button>("Left/NoAlliance/BtnApply");
			mBtnApplyAlliance.onClick.AddListener(OnClickApplyAlliance);

            mBtnTranslationAno = GetChild<Button>("Left/Notice/Translation");
            if (mBtnTranslationAno != null)
            {
                mBtnTranslationAno.onClick.AddListener(OnClickBtnTransAnoHandler);
            }

            mTextTranslationAno = GetChild<CText>("Left/Notice/Translation/TranslationText");

            // Translation state changes arrive as one global event, so the handler filters by this
            // panel's own key. The listener is removed again in OnDestroy.
            API.Event.Add(EventDefine.Reserved_Message_Define_24, OnTranslateStateChangeHandler);
		}


		/// <summary>
		/// Reachable only from the NoAlliance group, which is shown when the player's guild name is
		/// empty.
		/// </summary>
		private void OnClickApplyAlliance()
		{
			VarStore var = VarStore.CreateVarStore();
			var.AddWideStr(mAllianceInfo.Name);
			DispatchEvent(new UIEvent(SEND_APPLY_ALLIANCE, var));
		}

		private void OnClickLeader()
		{
			VarStore var = VarStore.CreateVarStore();
			//PanelShowType.Other
			var.AddInt(3);
			var.AddString(mAllianceInfo.LeaderName);
			// Opens the role info panel with the show type from the comment above and the leader's
			// name as a plain string.
			API.UIService.Open<RoleInfoPanelService>(var);
		}

        /// <summary>
        /// 翻译
        /// </summary>
        public void OnClickBtnTransAnoHandler()
        {
            if (mAllianceInfo == null)
            {
                return;
            }

            TranslationDataManager.OnTranslationStateChange(mTranslationKey, mAllianceInfo.Notice, 0L, null);
        }

        /// <summary>
        /// Runs for every translation state change in the game and always updates the button label
        /// to the current state. The notice shows the translated text only when the state is
        /// TranslatedSuccess and the content is non-empty; otherwise the original notice is
        /// restored.
        /// </summary>
        private void OnTranslateStateChangeHandler(ObjectEvent oEvent)
        {
            if (string.IsNullOrEmpty(mTranslationKey))
            {
                return;
            }

            if (mTextTranslationAno == null)
            {
                return;
            }

            string translateContent = TranslationDataManager.GetTranslateContent(mTranslationKey);
            TranslationDataManager.TranslationState translateState = TranslationDataManager.GetTranslateState(mTranslationKey);
            mTextTranslationAno.text = TranslationDataManager.GetStateContent(translateState);
            if (translateState == TranslationDataManager.TranslationState.TranslatedSuccess && !string.IsNullOrEmpty(translateContent))
            {
                mNoticeTxt.text = translateContent;
            }
            else
            {
                mNoticeTxt.text = mAllianceInfo.Notice;
            }
        }

        /// <summary>
        /// Expects the AllianceInfo in object slot 0. If it is missing or of another type, the as
        /// cast yields null and the panel closes itself with UIEVENT_CLOSE.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
		{
			base.OnShow();
			mAllianceInfo = varStore.GetObject(0) as OtherAlliancePanelService.AllianceInfo;
			if (mAllianceInfo != null)
			{
				OnAllianceInfo(mAllianceInfo);
			}
			else
				DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		public override void OnDestroy()
		{
            // The global translation listener is removed first, then the listeners added in
            // OnStart, and the confirm board is torn down before base.OnDestroy.
            API.Event.Remove(EventDefine.Reserved_Message_Define_24, OnTranslateStateChangeHandler);
            if (mbtnClose != null)
			{
				mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
				mbtnClose = null;
			}
			mNoticeTxt = null;
			mLeaderName = null;
			mName = null;
			mLevel = null;
			mCivil = null;
			mCivilTitle = null;
			mMemberCount = null;
			mCapitalName = null;

			mInRelation = null;
			mNonRelation = null;
			mInApply = null;
			mConfirmBoard = null;
			mRelation = null;
			mRelationInApply = null;

			if (mInApplyBtnClose != null)
			{
				mInApplyBtnClose.onClick.RemoveListener(OnClickNonRelationClose);
			}
			if (mNonRelationBtnClose != null)
			{
				mNonRelationBtnClose.onClick.RemoveListener(OnClickNonRelationClose);
			}

			if (mBtnCancelApply != null)
			{
				mBtnCancelApply.onClick.RemoveListener(OnClickCancelApply);
				mBtnCancelApply = null;
			}

			if (mBtnCancelRelation != null)
			{
				mBtnCancelRelation.onClick.RemoveListener(OnClickCancelRelation);
				mBtnCancelRelation = null;
			}

			if (mBtnSetting != null)
			{
				mBtnSetting.onClick.RemoveListener(OnClickSetting);
			}

			if (mBtnToFriend != null)
			{
				mBtnToFriend.onClick.RemoveListener(OnClickToFriend);
				mBtnToFriend = null;
			}

			if (mBtnToEnemy != null)
			{
				mBtnToEnemy.onClick.RemoveListener(OnClickToEnemy);
				mBtnToEnemy = null;
			}

			if (mBtnToAffiliated != null)
			{
				mBtnToAffiliated.onClick.RemoveListener(OnClickToAffiliated);
				mBtnToAffiliated = null;
			}

			if (mConfirmBoardUI != null)
			{
				mConfirmBoardUI.RemoveEventListener(SEND_CSMSG_ALLIANCE, OnSendCusMsgAlliance);
				mConfirmBoardUI.OnDestroy();
				mConfirmBoardUI = null;
			}

			if (mBtnApplyAlliance != null)
			{
				mBtnApplyAlliance.onClick.RemoveListener(OnClickApplyAlliance);
				mBtnApplyAlliance = null;
			}

			if (mLeaderBtn != null)
			{
				mLeaderBtn.onClick.RemoveListener(OnClickLeader);
			}

			if (mBtnTranslationAno != null)
            {
				mBtnTranslationAno.onClick.RemoveListener(OnClickBtnTransAnoHandler);
				mBtnTranslationAno = null;
            }

			base.OnDestroy();
		}

		private void OnClickBtnCloseHandler()
		{
			DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
		}

		/// <summary>
		/// Fills the info texts first, then chooses visibility. With no guild name, only NoAlliance
		/// is shown. A member with the relationship right gets one of three editable states, and a
		/// member without it gets a read-only InRelation view.
		/// </summary>
		private void OnAllianceInfo(OtherAlliancePanelService.AllianceInfo allianceInfo)
		{
			if (allianceInfo == null)
			{
				return;
			}
			if (mNoticeTxt != null)
			{
				mNoticeTxt.text = allianceInfo.Notice;
            }

            if (mBtnTranslationAno != null)
            {
                // The translate button appears only when the notice is non-empty,
                // LaunchInfo.bInternet is true and LaunchInfo.bMiddleEast is false.
                mBtnTranslationAno.gameObject.SetActive(!string.IsNullOrEmpty(allianceInfo.Notice) &&
                    LaunchInfo.bInternet && !LaunchInfo.bMiddleEast);
            }

            if (mLeaderName != null)
			{
				mLeaderName.text = allianceInfo.LeaderName;
			}

			if (mName != null)
			{
				// With a short name the display is the name in brackets followed by the short
				// name, e.g. Name "Alpha" and ShortName "AL" give "[Alpha]AL".
				if (string.IsNullOrEmpty(allianceInfo.ShortName))
				{
					mName.text = allianceInfo.Name;
				}
				else
				{
					string namestr= API.StringHelper.StringBuilder("[", allianceInfo.Name, "]", allianceInfo.ShortName);
					mName.text = namestr;
				}

			}

            // The civil value and its title both need AllianceService; when that service is not
            // running, both keep their previous text.
            if (API.DataService.StateRunning<AllianceService>())
            {
                if (mCivil != null)
                {
                    string guildText = API.DataService.Get<AllianceService>().GetGuildName(allianceInfo.GuildState);
                    mCivil.text = guildText;
                }
                if (mCivilTitle != null)
                {
                    mCivilTitle.text = API.Text.GetUIString("UIAlliance047", API.DataService.Get<AllianceService>().GuildTitleName);
                }
            }
			if (mAncientCountry != null)
			{
				// A positive value selects the localized string AncientCountry_ plus the number,
				// e.g. 2 reads AncientCountry_2. Zero or a negative value hides the whole row
				// through the label's parent.
				if (allianceInfo.AncientCountry > 0)
				{
					mAncientCountry.transform.parent.gameObject.SetActive(true);
					mAncientCountry.text = API.Text.GetUIString(API.StringHelper.StringBuilder("AncientCountry_", allianceInfo.AncientCountry.ToString()));
				}
				else
				{
					mAncientCountry.transform.parent.gameObject.SetActive(false);
				}
			}

			if (mCapitalName != null)
			{
				// The CapitalName label shows the alliance's city count.
				mCapitalName.text = allianceInfo.CityCount.ToString();
			}

			if (mLevel != null)
			{
				mLevel.text = allianceInfo.Level.ToString();
			}

			if (mMemberCount != null)
			{
				mMemberCount.text = allianceInfo.MemberCount.ToString();
			}

			if (allianceInfo.GuildState > 1)
			{
				mAllianceClr.gameObject.SetActive(true);

                if (mAllianceInfo.ColorId != -1)
                {
                    // Reads ColorId from mAllianceInfo, which OnShow set to the same object passed
                    // in as allianceInfo.
                    mAllianceClrImage.color = API.DataService.Get<AllianceService>().GetAllianceClrByID(mAllianceInfo.ColorId);
                }
                else
                {
                    mAllianceClr.gameObject.SetActive(false);
                }
            }
			else
			{
				mAllianceClr.gameObject.SetActive(false);
			}


			// All three groups must exist; if any is missing, visibility is left exactly as it
			// was.
			if (mInRelation != null && mNonRelation != null && mInApply != null)
			{
				// An empty guild name is taken to mean the player belongs to no alliance.
				if (!string.IsNullOrEmpty(API.Role.GuildName))
				{
					mNoAlliance.SetActive(false);

					// Apply is checked before Relation, so a pending application hides any current
					// relation. For example, Apply 1 with Relation 2 shows the pending notice 030
					// rather than the badge.
					if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_HANDLE_RELATIONSHIP))
					{
						if (allianceInfo.Apply > 0)
						{
							mImgState.gameObject.SetActive(false);
							mInApply.SetActive(false);
							mInRelation.SetActive(true);
							mNonRelation.SetActive(false);
							mBtnCancelRelation.gameObject.SetActive(false);
							mBtnSetting.gameObject.SetActive(true);
							mNonRelationNotifyText.gameObject.SetActive(true);
							mRelation.transform.parent.gameObject.SetActive(false);
							mNonRelationNotifyText.text = API.Text.GetUIString("AllianceDiplomacy030");
							// Fills the InApply label now while InApply stays hidden, so
							// OnClickSetting can open it already filled in. This call also changes
							// mImgState's sprite while the badge is hidden.
							OnRelationType(mAllianceInfo.Relation, mRelationInApply);
						}
						else if (allianceInfo.Relation > 0 && allianceInfo.Relation < 5)
						{
							mImgState.gameObject.SetActive(true);
							mBtnCancelRelation.gameObject.SetActive(true);
							mBtnSetting.gameObject.SetActive(false);
							mNonRelationNotifyText.gameObject.SetActive(false);
							mInRelation.SetActive(true);
							mNonRelation.SetActive(false);
							mInApply.SetActive(false);
							mRelation.transform.parent.gameObject.SetActive(true);
							OnRelationType(mAllianceInfo.Relation, mRelation);
						}
						else
						{
							mImgState.gameObject.SetActive(false);
							mBtnCancelRelation.gameObject.SetActive(false);
							mBtnSetting.gameObject.SetActive(true);
							mRelation.transform.parent.gameObject.SetActive(false);
							mInRelation.SetActive(true);
							mNonRelation.SetActive(false);
							mNonRelationNotifyText.gameObject.SetActive(true);
							mNonRelationNotifyText.text = API.Text.GetUIString("AllianceDiplomacy033");
						}
					}
					else
					{
						mInRelation.SetActive(true);
						mNonRelation.SetActive(false);
						mInApply.SetActive(false);
						mBtnSetting.gameObject.SetActive(false);
						// A pending application is shown as relation 0, which matches no case in
						// OnRelationType. The label text stays unchanged, and only the colour from
						// AllianceRalationColor0 is applied.
						if (allianceInfo.Apply > 0)
						{
							OnRelationType(0, mRelation);
						}
						else
						{
							OnRelationType(mAllianceInfo.Relation, mRelation);
						}
						mBtnCancelRelation.gameObject.SetActive(false);
					}
				}
				else
				{
					mInRelation.SetActive(false);
					mNonRelation.SetActive(false);
					mInApply.SetActive(false);
					mNoAlliance.SetActive(true);
				}
			}

		}

		/// <summary>
		/// Closes whichever overlay is open by repeating the same three-way choice that
		/// OnAllianceInfo makes for the rights holder. Apart from the notify line, no texts are
		/// refilled.
		/// </summary>
		private void OnClickNonRelationClose()
		{
			if (mAllianceInfo.Apply > 0)
			{
				mImgState.gameObject.SetActive(false);
				mBtnCancelRelation.gameObject.SetActive(false);
				mBtnSetting.gameObject.SetActive(true);
				mNonRelationNotifyText.gameObject.SetActive(true);
				mNonRelationNotifyText.text = API.Text.GetUIString("AllianceDiplomacy030");

				mInApply.SetActive(false);
				mInRelation.SetActive(true);
				mNonRelation.SetActive(false);
				mRelation.transform.parent.gameObject.SetActive(false);
			}
			else if (mAllianceInfo.Relation > 0 && mAllianceInfo.Relation < 5)
			{
				mImgState.gameObject.SetActive(true);
				mBtnCancelRelation.gameObject.SetActive(true);
				mBtnSetting.gameObject.SetActive(false);
				mNonRelationNotifyText.gameObject.SetActive(false);
				mInRelation.SetActive(true);
				mNonRelation.SetActive(false);
				mInApply.SetActive(false);
				mRelation.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				mImgState.gameObject.SetActive(false);
				mBtnCancelRelation.gameObject.SetActive(false);
				mBtnSetting.gameObject.SetActive(true);
				mNonRelationNotifyText.gameObject.SetActive(true);
				mNonRelationNotifyText.text = API.Text.GetUIString("AllianceDiplomacy033");
				mInRelation.SetActive(true);
				mNonRelation.SetActive(false);
				mInApply.SetActive(false);
				mRelation.transform.parent.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Sends command 36 with the target alliance's name.
		/// </summary>
		private void OnClickCancelApply()
		{
			VarStore var = VarStore.CreateVarStore();
			//ALLIANCE_CHANGEAPPLY
			var.AddInt(36);
			var.AddWideStr(mAllianceInfo.Name);
			DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, var));
		}

		/// <summary>
		/// Sends command 39 with the target alliance's name.
		/// </summary>
		private void OnClickCancelRelation()
		{
			VarStore var = VarStore.CreateVarStore();
			//ALLIANCE_CANCELRELATION
			var.AddInt(39);
			var.AddWideStr(mAllianceInfo.Name);
			DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, var));
		}

		/// <summary>
		/// Opens InApply when an application is pending, or NonRelation when Relation is outside 1
		/// to 4. With a current relation it does nothing, which matches the setting button being
		/// hidden in that state.
		/// </summary>
		private void OnClickSetting()
		{
			if (mAllianceInfo.Apply > 0)
			{
				mInRelation.SetActive(true);
				mNonRelation.SetActive(false);
				mInApply.SetActive(true);
			}
			else if (mAllianceInfo.Relation <= 0 || mAllianceInfo.Relation >= 5)
			{
				mInRelation.SetActive(true);
				mNonRelation.SetActive(true);
				mInApply.SetActive(false);
			}
		}

		/// <summary>
		/// Forwards the board's event unchanged, so listeners on the panel receive the board's
		/// requests as the panel's own events.
		/// </summary>
		private void OnSendCusMsgAlliance(BubbleEventBase bEvent)
		{
			DispatchEvent(bEvent);
		}

		private void OnClickToFriend()
		{
			// A CloseDiplomacy value of 1 blocks friend and affiliated requests with a system
			// message built from the alliance name and UIAllianceSetting02. The ToEnemy handler
			// has no such check.
			if (mAllianceInfo.CloseDiplomacy == 1)
			{
				API.CommonUI.ShowSystemText(API.StringHelper.StringBuilder(mAllianceInfo.Name, API.Text.GetUIString("UIAllianceSetting02")), Civilization.Lanuch.SystemText.SystemType.Text, false);
				return;
			}
			if (mConfirmBoardUI != null)
			{
				// ConfirmBoardUI.Open reads the AllianceInfo from object slot 0 and the requested
				// relation type from int slot 1: 1 here, 2 for ToEnemy and 3 for ToAffiliated.
				VarStore var = VarStore.CreateVarStore();
				var.AddObject(mAllianceInfo);
				var.AddInt(1);
				mConfirmBoardUI.Open(var);
			}
		}

		private void OnClickToEnemy()
		{
			if (mConfirmBoardUI != null)
			{
				VarStore var = VarStore.CreateVarStore();
				var.AddObject(mAllianceInfo);
				var.AddInt(2);
				mConfirmBoardUI.Open(var);
			}
		}

		private void OnClickToAffiliated()
		{
			if (mAllianceInfo.CloseDiplomacy == 1)
			{
				API.CommonUI.ShowSystemText(API.StringHelper.StringBuilder(mAllianceInfo.Name, API.Text.GetUIString("UIAllianceSetting02")), Civilization.Lanuch.SystemText.SystemType.Text, false);
				return;
			}
			if (mConfirmBoardUI != null)
			{
				VarStore var = VarStore.CreateVarStore();
				var.AddObject(mAllianceInfo);
				var.AddInt(3);
				mConfirmBoardUI.Open(var);
			}
		}

		/// <summary>
		/// Closes the board and stores apply and relationType in mAllianceInfo, so later clicks and
		/// overlay closes see the new state. Type 2 is shown at once as a current relation; any
		/// other type is shown as pending, with InApply open.
		/// </summary>
		public void OnConfrimCallBack(int apply, int relationType)
		{
			if (mConfirmBoardUI != null)
			{
				mConfirmBoardUI.Close();
			}

			mAllianceInfo.Apply = apply;
			mAllianceInfo.Relation = relationType;
			if (relationType == 2)
			{
				OnRelationType(relationType, mRelation);
				mInRelation.SetActive(true);
				mNonRelation.SetActive(false);
				mInApply.SetActive(false);
				mBtnCancelRelation.gameObject.SetActive(true);
				mBtnSetting.gameObject.SetActive(false);
				mImgState.gameObject.SetActive(true);
				mRelation.transform.parent.gameObject.SetActive(true);
				mNonRelationNotifyText.gameObject.SetActive(false);
			}
			else
			{
				OnRelationType(relationType, mRelationInApply);
				mInRelation.SetActive(true);
				mNonRelation.SetActive(false);
				mInApply.SetActive(true);
				mBtnCancelRelation.gameObject.SetActive(false);
				mBtnSetting.gameObject.SetActive(true);
				mImgState.gameObject.SetActive(false);
				mRelation.transform.parent.gameObject.SetActive(false);
				mNonRelationNotifyText.gameObject.SetActive(true);
				mNonRelationNotifyText.text = API.Text.GetUIString("AllianceDiplomacy030");
			}
		}

		/// <summary>
		/// Returns the view to the no-relation state and clears Apply and Relation to 0, so
		/// OnClickSetting will open NonRelation next.
		/// </summary>
		public void OnCancelCallBack()
		{
			mRelation.transform.parent.gameObject.SetActive(false);
			mImgState.gameObject.SetActive(false);
			mBtnCancelRelation.gameObject.SetActive(false);
			mBtnSetting.gameObject.SetActive(true);
			mNonRelationNotifyText.gameObject.SetActive(true);
			mNonRelationNotifyText.text = API.Text.GetUIString("AllianceDiplomacy033");

			mInRelation.SetActive(true);
			mNonRelation.SetActive(false);
			mInApply.SetActive(false);
			mAllianceInfo.Apply = 0;
			mAllianceInfo.Relation = 0;
		}

		/// <summary>
		/// Sets the label text and badge sprite for types 1 to 4; types 3 and 4 share one sprite,
		/// and other values leave both unchanged. The colour is always applied, from the hex string
		/// under AllianceRalationColor plus the type, e.g. type 3 reads AllianceRalationColor3. The
		/// badge sprite changes even when the label passed in is mRelationInApply.
		/// </summary>
		private void OnRelationType(int relationType, CText RetationText)
		{
			switch (relationType)
			{
				case 1:
					RetationText.text = API.Text.GetUIString("AllianceDiplomacy010");
					mImgState.ChangeSprite("UI_Alliance_Relationship_02");
					break;
				case 2:
					RetationText.text = API.Text.GetUIString("AllianceDiplomacy011");
					mImgState.ChangeSprite("UI_Alliance_Relationship_01");
					break;
				case 3:
					RetationText.text = API.Text.GetUIString("AllianceDiplomacy012");
					mImgState.ChangeSprite("UI_Alliance_Relationship_05");
					break;
				case 4:
					RetationText.text = API.Text.GetUIString("AllianceDiplomacy013");
					mImgState.ChangeSprite("UI_Alliance_Relationship_05");
					break;
			}
			Color color = API.Tools.ColorHx16toRGB(API.Text.GetUIString(API.StringHelper.StringBuilder("AllianceRalationColor", relationType)));
			RetationText.color = color;
		}

		/// <summary>
		/// A confirmation dialog for a relation request. It is opened with the AllianceInfo and the
		/// relation type, and on confirm it dispatches its own SEND_CSMSG_ALLIANCE event, which the
		/// panel forwards.
		/// </summary>
		public class ConfirmBoardUI : ISubUI
		{
			private Button mBtnClose;
			private CText mTitle;
			private CText mContent;
			private CText mBtnText;
			private Button mBtnConfirm;
			private OtherAlliancePanelService.AllianceInfo mAllianceInfo;
			private int mRelationType;


			public ConfirmBoardUI(GameObject go) : base(go, 0, false, false) { }

			public override void OnStart()
			{
				mBtnClose = GetChild<Button>("btnClose");
				if (mBtnClose != null)
				{
					mBtnClose.onClick.AddListener(OnClickClose);
				}

				mBtnConfirm = GetChild<Button>("BtnConfirm");
				if (mBtnConfirm != null)
				{
					mBtnConfirm.onClick.AddListener(OnClickConfirm);
				}

				mTitle = GetChild<CText>("Title");
				mContent = GetChild<CText>("Content");
				mBtnText = GetChild<CText>("BtnConfirm/Text");
			}

			/// <summary>
			/// Types 1 and 3 share the same title and button text and differ only in content. A
			/// type outside 1 to 3 leaves the texts from the previous opening.
			/// </summary>
			public override void Open(VarStore store)
			{
				base.Open(store);
				mAllianceInfo = store.GetObject(0) as OtherAlliancePanelService.AllianceInfo;
				mRelationType = store.GetInt(1);
				switch (mRelationType)
				{
					case 1:
						mTitle.text = API.Text.GetUIString("AllianceDiplomacy017");
						mContent.text = API.Text.GetUIString("AllianceDiplomacy018");
						mBtnText.text = API.Text.GetUIString("AllianceDiplomacy019");
						break;
					case 2:
						mTitle.text = API.Text.GetUIString("AllianceDiplomacy011");
						mContent.text = API.Text.GetUIString("AllianceDiplomacy021");
						mBtnText.text = API.Text.GetUIString("AllianceDiplomacy022");
						break;
					case 3:
						mTitle.text = API.Text.GetUIString("AllianceDiplomacy017");
						mContent.text = API.Text.GetUIString("AllianceDiplomacy020");
						mBtnText.text = API.Text.GetUIString("AllianceDiplomacy019");
						break;
				}
			}


			public override void OnDestroy()
			{
				if (mBtnClose != null)
				{
					mBtnClose.onClick.RemoveListener(OnClickClose);
					mBtnClose = null;
				}

				if (mBtnConfirm != null)
				{
					mBtnConfirm.onClick.RemoveListener(OnClickConfirm);
					mBtnConfirm = null;
				}
				mTitle = null;
				mContent = null;
				mBtnText = null;

				base.OnDestroy();
			}

			private void OnClickClose()
			{
				Close();
			}

			/// <summary>
			/// Sends command 35 with the alliance name and the stored relation type. For types
			/// other than 2 aimed at an alliance whose CloseDiplomacy is 1, a system message is
			/// shown before the request is built.
			/// </summary>
			private void OnClickConfirm()
			{
				if (mAllianceInfo == null)
				{
					return;
				}

				if (mRelationType != 2 && mAllianceInfo.CloseDiplomacy == 1)
				{
					API.CommonUI.ShowSystemText(API.StringHelper.StringBuilder(mAllianceInfo.Name, API.Text.GetUIString("不接受其他联盟的外交申请")), Civilization.Lanuch.SystemText.SystemType.Text, false);
				}
				VarStore var = VarStore.CreateVarStore();
				//ALLIANCE_CHANGERELATION
				var.AddInt(35);
				var.AddWideStr(mAllianceInfo.Name);
				var.AddInt(mRelationType);
				DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, var));
			}
		}

	}
}
