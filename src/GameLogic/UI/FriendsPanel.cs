/*
 * Runs a three-tab friends window: friends, contacts and blacklist. On the friends tab, the list
 * can be swapped for incoming applications or an add-friend form. Lists are filled lazily: the
 * TabState setter fills a tab's scroll list the first time that tab is selected after OnShow,
 * which clears the mShowed flags. OnStart looks up children and subscribes to the buttons and to
 * the red-point and apply-record events, and OnDestroy removes those subscriptions. When the
 * friends service is running and has application data, the application badge follows the local
 * count rather than the global red-point result.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using UnityEngine;
using Civilization.Core.Interface;
using Civilization.GameLogic;
using Civilization.Core.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.RedPoint;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    public class FriendsPanel : IPanel
    {
        private GameObject mFriends;
        private GameObject mContacts;
        private GameObject mBlackList;
        private LoopVerticalScrollRect mRectFriends;
        private LoopVerticalScrollRect mRectApplyFriends;
        private LoopVerticalScrollRect mRectContacts;
        private LoopVerticalScrollRect mRectBlackLists;
        private CInputField mNameInput;
        private CText mNameTxt;
        private CInputField mAdditional;
        private RectTransform mAddPanelTrans;

        private CToggleGroup mBtnToggles;
        private Button mBtnShowApply;
        private CText mTxtShowContact;
        private Button mBtnShowAddFriendPanel;
        private Button mBtnSendAddFriend;
        private CText mTxtSendAddFriend;

        private Button mbtnClose;
        protected Button mMaskBtn;
		/// <summary>
		/// Tab values match the toggle group's ToggleIndex, which OnToggleGroupChanged assigns to
		/// TabState directly.
		/// </summary>
		private const int TabFriend = 1;
		private const int TabContact = 2;
		private const int TabBlack = 3;

		/// <summary>
		/// -1 means no tab has been chosen yet, so the first assignment of any tab passes the
		/// equality check.
		/// </summary>
		private int mTabState = -1;
		private GameObject mFriendRedPoint;
        /// <summary>
        /// Each flag is set once its tab's list has been filled since the last OnShow.
        /// mShowedApplys works differently: it is true while the application list is open and flips
        /// on each OnClickShowApply.
        /// </summary>
        private bool mShowedFriends = false;
        private bool mShowedApplys = false;
        private bool mShowedContacts = false;
        private bool mShowedBlackList = false;

        public FriendsPanel() : base("FriendsPanel", true)
        {
        }
      
        private int TabState
        {
            get
            {
                return mTabState;
            }

            set
            {
				// Reselecting the current tab does nothing. Nothing is shown or hidden while the
				// friends service isn't running.
				if (mTabState == value)
				{
					return;
				}
				mTabState = value;

				if (!API.DataService.StateRunning<FriendsDataService>())
				{
					return;
				}

				// Each case fills its list once per OnShow and then shows only its own root. A
				// value outside 1 to 3 matches no case and leaves the visible tab as it is.
				switch(mTabState)
				{
				case TabFriend:
					if (!mShowedFriends)
					{
						mShowedFriends = true;
						ShowFriends(API.DataService.Get<FriendsDataService>().FriendsData);
					}
					
					mFriends.gameObject.SetActive(true);
					mContacts.gameObject.SetActive(false);
					mBlackList.gameObject.SetActive(false);
					break;
				case TabContact:
					if (!mShowedContacts)
					{
						mShowedContacts = true;
						ShowContacts(API.DataService.Get<FriendsDataService>().ContactsData);
					}
					mFriends.gameObject.SetActive(false);
					mContacts.gameObject.SetActive(true);
					mBlackList.gameObject.SetActive(false);
					break;
				case TabBlack:
					if (!mShowedBlackList)
					{
						mShowedBlackList = true;
						ShowBlackList(API.DataService.Get<FriendsDataService>().BlackListData);
					}
					mFriends.gameObject.SetActive(false);
					mContacts.gameObject.SetActive(false);
					mBlackList.gameObject.SetActive(true);
					break;
				}
            }
        }

        public override void OnStart()
        {
            // Paths are relative to the panel root, and every later handler uses these lookups
            // without null checks.
            mFriendRedPoint = GetChild("Friends/btnApplyList/RedPoint");
			mFriends = GetChild("Friends");
			mContacts = GetChild("Contacts");
			mBlackList = GetChild("BlackList");
            mNameInput = GetChild<CInputField>("Friends/AddPanel/InputName");
            mNameTxt = GetChild<CText>("Friends/AddPanel/InputName/Text");
            mAdditional = GetChild<CInputField>("Friends/AddPanel/InputAddition");
            mRectFriends = GetChild<LoopVerticalScrollRect>("Friends/FriendsScrollRect");
            mRectApplyFriends = GetChild<LoopVerticalScrollRect>("Friends/ApplyLoopVerticalScrollRect");
            mRectContacts = GetChild<LoopVerticalScrollRect>("Contacts/ContactsScrollRect");
            mRectBlackLists = GetChild<LoopVerticalScrollRect>("BlackList/BlackListScrollRect");
            mAddPanelTrans = GetChild<RectTransform>("Friends/AddPanel");

            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClose);
            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClose);

            mBtnToggles = GetChild<CToggleGroup>("UIFrame/TabGroup");
            mBtnToggles.OnNotifyToggleOnEvent.AddListener(OnToggleGroupChanged);
            mBtnShowApply = GetChild<Button>("Friends/btnApplyList");
            mBtnShowApply.onClick.AddListener(OnClickShowApply);
            mTxtShowContact = GetChild<CText>("Friends/btnApplyList/Text");
            mBtnShowAddFriendPanel = GetChild<Button>("Friends/btnAddFriend");
            mBtnShowAddFriendPanel.onClick.AddListener(OnClickShowAdd);
            mTxtSendAddFriend = GetChild<CText>("Friends/btnAddFriend/Text");
            mBtnSendAddFriend = GetChild<Button>("Friends/AddPanel/btnSend");
            mBtnSendAddFriend.onClick.AddListener(OnClickSendAdd);
			// Both subscriptions are removed in OnDestroy.
			API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);
			API.Event.Add(EventDefine.FriendApplyRecord_Change, OnApplyChangeHanlder);
        }

		private void OnRedPointChange(ObjectEvent oEvent)
		{
			if (oEvent != null)
			{
				VarStore vStore = oEvent.data;
				// The store holds the red-point type as an int at index 0 and its state as a bool
				// at index 1. Types other than the friend type are ignored here.
				if (vStore.GetCount() > 0)
				{
					RedPointType type = (RedPointType)vStore.GetInt(0);
					bool result = vStore.GetBool(1);
					switch(type)
					{
					case RedPointType.RED_TYPE_FRIEND:
						//从本地取
						if (API.DataService.StateRunning<FriendsDataService>())
						{
							FriendsDataService fds = API.DataService.Get<FriendsDataService>();
							// With the service running and application data present, the local
							// count wins: zero applications hides the badge even if the event said
							// it was on.
							if (fds.ApplyFriendsData != null)
							{
								result = fds.ApplyFriendsData.Count > 0;
							}
						}
						mFriendRedPoint.SetActive(result);
						break;
					}
				}
			}
		}

        private void OnApplyChangeHanlder(ObjectEvent oEvent)
        {
            if(oEvent != null)
            {
                VarStore vStore = oEvent.data;
                if(vStore.GetCount() > 0)
                {
                    // Index 0 is a read flag. An unread change while the application list is open
                    // calls OnClickShowApply, which takes its closing branch because the list is
                    // active. That hides the list and shows friends again, and the next open
                    // refills it.
                    bool isRead = vStore.GetBool(0);
                    if(!isRead && mShowedApplys)
                    {
                        //刷新界面
                        OnClickShowApply();
                    }
                }
            }
        }

		public void SetRedPoint()
		{
			bool result = false;
			// The global red-point result is the fallback when the service isn't running or has no
			// application data.
			API.RedPoint.GetRedResult(RedPointType.RED_TYPE_FRIEND, ref result);
			//从本地取
			if (API.DataService.StateRunning<FriendsDataService>())
			{
				FriendsDataService fds = API.DataService.Get<FriendsDataService>();
				if (fds.ApplyFriendsData != null)
				{
					result = fds.ApplyFriendsData.Count > 0;
				}
			}
			mFriendRedPoint.gameObject.SetActive(result);
		}

        private void OnClose()
        {
            API.UIService.Close<FriendsPanelService>();
        }

		private void OnClickShowApply()
		{
            // The toggle is keyed on the application list's own active state, and the add form is
            // always hidden. Each open refills the list from the service, because mShowedApplys is
            // false at that point.
            bool show = !mRectApplyFriends.gameObject.activeSelf;
			mRectApplyFriends.gameObject.SetActive(show);
            mRectFriends.gameObject.SetActive(!show);
            mAddPanelTrans.gameObject.SetActive(false);
            mTxtShowContact.text = show ? API.Text.GetUIString("UI_Friends_01") : API.Text.GetUIString("UI_Friends_05");
			mTxtSendAddFriend.text = API.Text.GetUIString("UI_Friends_04");

            if(!mShowedApplys)
            {
                ShowFriendsApply(API.DataService.Get<FriendsDataService>().ApplyFriendsData);
            }

            // mShowedApplys still holds the old state here: false on open hides the tab toggles,
            // and true on close shows them again.
            mBtnToggles.gameObject.SetActive(mShowedApplys);
            mShowedApplys = !mShowedApplys;
        }

        private void ShowAddGUI(string playerName, string additional = "")
        {
            // OnClickShowAdd toggles, so the form opens only if it was closed; the fields are
            // filled either way.
            OnClickShowAdd();
            mNameInput.text = playerName;
            mAdditional.text = additional;
        }

        private void OnClickShowAdd()
        {
            // While the form is open, the friends list and tab toggles are hidden and the add
            // button's label becomes UI_Friends_01. Closing restores the list, the toggles and
            // UI_Friends_04.
            bool show = !mAddPanelTrans.gameObject.activeSelf;
            mRectApplyFriends.gameObject.SetActive(false);
            mRectFriends.gameObject.SetActive(!show);
            mAddPanelTrans.gameObject.SetActive(show);
            mBtnToggles.gameObject.SetActive(!show);
            mTxtShowContact.text = API.Text.GetUIString("UI_Friends_05");
            mTxtSendAddFriend.text = show? API.Text.GetUIString("UI_Friends_01") : API.Text.GetUIString("UI_Friends_04");
        }

        private void OnClickSendAdd()
        {

            if(mNameInput == null)
            {
                return;
            }
            else if(Debug.isDebugBuild && mNameInput.text == "ATTACKQUICKLY")
            {
                API.Setting.QuickAttack = true;
                return;
            }
            
			// Validation runs only while the service is running. The name is checked through the
			// input's text child, mNameTxt, while AddFriend receives mNameInput.text. An empty or
			// filtered name shows UI_Friends_16, and an empty or filtered note shows
			// UI_Friends_15, so a note is required.
			if (API.DataService.StateRunning<FriendsDataService>())
			{
                if(string.IsNullOrEmpty(mNameTxt.text)
                    || API.mFilterManager.IsContainFilterWords(mNameTxt.text))
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_Friends_16"), MessageBoxType.OK);
                    return;
                }
                if(string.IsNullOrEmpty(mAdditional.text)
                    || API.mFilterManager.IsContainFilterWords(mAdditional.text))
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_Friends_15"), MessageBoxType.OK);
                    return;
                }
                
				API.DataService.Get<FriendsDataService>().AddFriend(mNameInput.text, mAdditional.text);
			}
        }

        public override void OnShow(VarStore varStore = null)
        {
			base.OnShow();

            // Clearing the flags makes each tab refill from the service on its first selection
            // after this show.
            mShowedFriends = false;
            mShowedApplys = false;
            mShowedContacts = false;
            mShowedBlackList = false;

            // The mode is at index 0. Null or 0 opens the friends tab, 1 opens it with the add
            // form prefilled with the name at index 1, and any other value changes no tab.
            if (varStore == null || varStore.GetInt(0) == 0) //null or friend
            {
                TabState = TabFriend;
            }
            else if (null != varStore && varStore.GetInt(0) == 1) //add
            {
                TabState = TabFriend;
                string playerName = varStore.GetString(1);
                ShowAddGUI(playerName);
            }
            // The badge is recomputed on each show rather than waiting for a red-point event.
            SetRedPoint();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Each removal matches an AddListener in OnStart, and the null checks let this run
            // even for a control that was never found.
            if(mBtnToggles != null)
            {
                mBtnToggles.OnNotifyToggleOnEvent.RemoveListener(OnToggleGroupChanged);
                mBtnToggles = null;
            }
            if(mBtnShowApply != null)
            {
                mBtnShowApply.onClick.RemoveListener(OnClickShowApply);
                mBtnShowApply = null;
            }
            if(mBtnShowAddFriendPanel != null)
            {
                mBtnShowAddFriendPanel.onClick.RemoveListener(OnClickShowAdd);
                mBtnShowAddFriendPanel = null;
            }
            if(mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClose);
                mbtnClose = null;
            }
            if(mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClose);
                mMaskBtn = null;
            }
            if(mBtnSendAddFriend != null)
            {
                mBtnSendAddFriend.onClick.RemoveListener(OnClickSendAdd);
                mBtnSendAddFriend = null;
            }
            API.Event.Remove(EventDefine.FriendApplyRecord_Change, OnApplyChangeHanlder);
            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);
            base.OnDestroy();
        }

		private void OnToggleGroupChanged(CToggle toggle)
		{
			// ToggleIndex is used directly as the tab value, so the toggles must be numbered 1 to
			// 3 in the order friends, contacts, blacklist.
			Debug.Log("toggle.ToggleIndex: " + toggle.ToggleIndex);
			TabState = toggle.ToggleIndex;
		}

		//好友
		public void ShowFriends(List<FriendsData> friendsData)
		{
			// All four Show methods follow the same sequence: set the cell type, reset the
			// selection to 0, clear the existing cells, hand over the list's items in a new
			// ArrayList, and refill. A null list throws from the ArrayList constructor.
			mRectFriends.SetCellClass<FriendsItemCell>();
			mRectFriends.SelectedIndex = 0;

			mRectFriends.ClearCells(false);	
			mRectFriends.SetObjectsToFill(new ArrayList(friendsData));
			mRectFriends.RefillCells();
		}

        //好友申请
        public void ShowFriendsApply(List<FriendsApplyData> apply)
        {
            // Unlike the tab lists, this one is filled each time the application view opens rather
            // than once per OnShow.
            mRectApplyFriends.SetCellClass<FriendApplyCell>();
            mRectApplyFriends.SelectedIndex = 0;

            mRectApplyFriends.ClearCells(false);
            mRectApplyFriends.SetObjectsToFill(new ArrayList(apply));
            mRectApplyFriends.RefillCells();
        }

		//联系人
		public void ShowContacts(List<ContactsData> contacts)
		{
			// Filled once per OnShow, on the first selection of the contacts tab.
			mRectContacts.SetCellClass<ContactItemCell>();
			mRectContacts.SelectedIndex = 0;

			mRectContacts.ClearCells(false);
			mRectContacts.SetObjectsToFill(new ArrayList(contacts));
			mRectContacts.RefillCells();
		}

        //黑名单
		public void ShowBlackList(List<BlackListData> blackList)
		{
			// Filled once per OnShow, on the first selection of the blacklist tab.
			mRectBlackLists.SetCellClass<BlackListItemCell>();
			mRectBlackLists.SelectedIndex = 0;

			mRectBlackLists.ClearCells(false);
			mRectBlackLists.SetObjectsToFill(new ArrayList(blackList));
			mRectBlackLists.RefillCells();
		}
    }
}
