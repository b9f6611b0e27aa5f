/*
 * A panel for gifting one collection item to a friend. OnShow takes the item ID, finds its card
 * and the gift cost for that card's colour, then shows the item and cost and fills the friend
 * list. Clicking a friend cell stores that friend and marks its index as selected. UpdateSelUI
 * enables the give button only when the cost is affordable and a friend is chosen. Giving sends a
 * request for one item to that friend and closes the panel; OnDestroy returns the pooled hero item
 * and unhooks the panel's listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using System.Text;
using System.Collections;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    //赠送
    public class GiveCollectionsPanel:IPanel
    {
        #region nodeDefine
        private LoopVerticalScrollRect mGive_Frien_FriendsScrollRect;
		private CText mGive_Cost_Amount;
        private CText mSendCountTxt;
		private Button mGive_Give_BtnGive;

        #endregion nodeDefine
        private HeroItem mGive_Give_CollectionsItem;
        private Button mCloseBtn;
        private Button mMaskBtn;
/// <summary>
/// Friend chosen in the list. While it is null the give button stays disabled, and a give click
/// shows a prompt instead of sending.
/// </summary>
private FriendsData mSelfriendData;
 private CStateImage mCostStateImg;
        /// <summary>
        /// Item ID taken from the store passed to OnShow; while it is empty a give click does
        /// nothing.
        /// </summary>
        private string sendItemID = string.Empty;
/// <summary>
/// Cost row for the shown card's colour. UpdateSelUI leaves the cost text alone while this is null.
/// </summary>
private Civilization.GameLogic.Xml.Serializer.DMedalGiftCostInfo mGiftCostInfo;
        public GiveCollectionsPanel()
        : base("GiveCollectionsPanel", true)
        {
        }

        public override void OnStart()
        {
            mGive_Frien_FriendsScrollRect = GetChild<LoopVerticalScrollRect>("Friends/FriendsScrollRect");
            if (mGive_Frien_FriendsScrollRect != null)
            {
                // Each list cell is a Give_Frien_FriendsScrollRectCellClass, and this panel
                // listens on the scroll rect for the cells' click events.
                mGive_Frien_FriendsScrollRect.SetCellClass<GiveCollectionsPanel.Give_Frien_FriendsScrollRectCellClass>();
                mGive_Frien_FriendsScrollRect.AddEventListener(GiveCollectionsPanel.Give_Frien_FriendsScrollRectCellClass.ON_CLICK_ITEM, OnClickGive_Frien_FriendsScrollRectCellClassHandler);
            }

            mGive_Cost_Amount = GetChild<CText>("Give/Cost/Amount");
            mGive_Give_BtnGive = GetChild<Button>("Give/BtnGive");
            if (mGive_Give_BtnGive != null)
            {
                mGive_Give_BtnGive.onClick.AddListener(OnClickGiveHandler);
            }
            mSendCountTxt = GetChild<CText>("Give/CollectionsSendNumberText");
            // The hero item is taken from a shared pool only once, under the CollectionsItem node,
            // and is given back in OnDestroy.
            if (mGive_Give_CollectionsItem == null)
            {
                GameObject itemObj = GetChild("Give/CollectionsItem");
                if (itemObj != null)
                {
                    mGive_Give_CollectionsItem = API.CommonUI.PopHeroItem(itemObj.transform);
                }
            }
            mCloseBtn = GetChild<Button>("UIFrame/btnClose");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickCloseHandler);
            }

            // Clicking the shade behind the dialog closes it the same way the close button does.
            mMaskBtn = GetChild<Button>("UIFrame/shade");
            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.AddListener(OnClickCloseHandler);
            }
            mCostStateImg = GetChild<CStateImage>("Give/Cost");
        }

        /// <summary>
        /// Expects the item ID as the first string in the store. The friend selection is cleared
        /// before any lookup, so a reopened panel starts with no friend chosen. If the card or its
        /// colour's cost row is missing, the method returns before the item, cost and friend list
        /// are refreshed.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            if(varStore==null)return;
            sendItemID = varStore.GetString(0);
            mSelfriendData = null;
            if (mGive_Frien_FriendsScrollRect != null)
            {
                mGive_Frien_FriendsScrollRect.SelectedIndex = -1;
            }
            DMedalGiftCostSer giftCostSer = API.Serial.GetXmlSerializer<DMedalGiftCostSer>(string.Empty);
            GeneralInfoService tpsData = API.DataService.Get<GeneralInfoService>();
            if(tpsData==null || giftCostSer==null) return;
            General tpsCard = tpsData.GetCard(sendItemID);
            if(tpsCard==null) return;
            // The gift cost depends only on the card's colour, not on which item it is.
            mGiftCostInfo = giftCostSer.GetByColor(tpsCard.nColor);
            if(mGiftCostInfo==null) return;
            if(mGive_Give_CollectionsItem != null){
                mGive_Give_CollectionsItem.SetData(tpsCard,false);
            }
            if(mCostStateImg!=null){
                // The cost type is used as the state index of the cost image, and UpdateSelUI uses
                // the same value to pick the currency.
                mCostStateImg.SetState(mGiftCostInfo.GiftCostTYPE,false);
            }
            UpdateSelUI();
            ShowFriends();
        }
        private void ShowFriends(){
            FriendsDataService friendsService = API.DataService.Get<FriendsDataService>();
            if(friendsService==null)return;
            if(mGive_Frien_FriendsScrollRect==null)return;
            // The friends are copied into a new ArrayList before the cells are filled from it.
            mGive_Frien_FriendsScrollRect.SetObjectsToFill(new ArrayList(friendsService.FriendsData));
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Requires a selected friend and a non-empty item ID. The request always asks to give one
        /// item, and the panel closes right after sending, without waiting for a reply.
        /// </summary>
        private void OnClickGiveHandler()
        {
            if (mSelfriendData == null)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("sys_please_select_one_friend"), Civilization.Lanuch.SystemText.SystemType.Text);
                return;
            }
            if (string.IsNullOrEmpty(sendItemID))return;
            PlayerMedalDataService pMedalData = API.DataService.Get<PlayerMedalDataService>();
            if(pMedalData==null)return;
            pMedalData.SendGiveMedal(mSelfriendData.uID,sendItemID, 1);
            OnClickCloseHandler();
        }

        private void OnClickCloseHandler()
        {
            this.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public override void OnDestroy()
        {
            if (mGive_Give_CollectionsItem != null)
            {
                API.CommonUI.PushHeroItem(mGive_Give_CollectionsItem);
                mGive_Give_CollectionsItem = null;
            }
            if (mGive_Frien_FriendsScrollRect != null)
            {
                mGive_Frien_FriendsScrollRect.ClearCells();
                mGive_Frien_FriendsScrollRect.RemoveEventListener(GiveCollectionsPanel.Give_Frien_FriendsScrollRectCellClass.ON_CLICK_ITEM, OnClickGive_Frien_FriendsScrollRectCellClassHandler);
                mGive_Frien_FriendsScrollRect = null;
            }

            if (mGive_Give_BtnGive != null)
            {
                mGive_Give_BtnGive.onClick.RemoveListener(OnClickGiveHandler);
                mGive_Give_BtnGive = null;
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseHandler);
                mCloseBtn = null;
            }

            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickCloseHandler);
                mMaskBtn = null;
            }
            base.OnDestroy();

        }

        //选择好友
        private void OnClickGive_Frien_FriendsScrollRectCellClassHandler(BubbleEventBase bEvent)
        {
            // The store holds the friend in slot 0 and the cell index in slot 1, in the order the
            // cell's OnClickItem writes them. An empty store or a non-friend object is ignored.
            // RefreshCells redraws the cells so the selection image follows the new index.
            UIEvent eve = bEvent as UIEvent;
            if (eve.data == null || eve.data.GetCount() == 0)
            {
                return;
            }
            FriendsData friendData = eve.data.GetObject(0) as FriendsData;
            if (friendData == null)
            {
                return;
            }
            int selIndex = eve.data.GetInt(1);
            mSelfriendData = friendData;
            mGive_Frien_FriendsScrollRect.SelectedIndex = selIndex;
            mGive_Frien_FriendsScrollRect.RefreshCells();
            UpdateSelUI();
        }
        /// <summary>
        /// Cost type 1 is compared against Silver and any other type against Copprer. With a cost
        /// of 500 and 300 held, the UICollect4 text is wrapped in the red colour string and the
        /// button is disabled; with a cost of 300 and 500 held, green is used. Missing capital or
        /// cost data leaves the cost text unchanged and does not disable the button. Having no
        /// friend selected does disable it.
        /// </summary>
        void UpdateSelUI(){
            bool isOk = true;
            CapitalService capitalData = API.DataService.Get<CapitalService>();
            if(mGive_Cost_Amount!=null && capitalData != null && mGiftCostInfo!=null){
                long needCost = mGiftCostInfo.GiftCost;
                long haveCost = mGiftCostInfo.GiftCostTYPE == 1 ? capitalData.Silver : capitalData.Copprer;
                if(needCost>haveCost){
                    mGive_Cost_Amount.text = API.Text.GetUIString("StaticsFontColorRed",API.Text.GetUIString("UICollect4",API.Tools.CurrencyToString(needCost),API.Tools.CurrencyToString(haveCost)));
                    isOk = false;
                }else{
                    mGive_Cost_Amount.text = API.Text.GetUIString("StaticsFontColorGreen",API.Text.GetUIString("UICollect4",API.Tools.CurrencyToString(needCost),API.Tools.CurrencyToString(haveCost)));
                }
            }
            if(mSelfriendData==null){
                isOk = false;
            }
            if(mSendCountTxt!=null){
                // The label is followed by the role's MedalGiftCount.
                mSendCountTxt.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_NumberOfSendCollections"),API.Role.MedalGiftCount);
            }
            mGive_Give_BtnGive.interactable = isOk;
        }
		/// <summary>
		/// Friend list cell that shows the friend's name, portrait and a selection marker, and
		/// reports clicks with the friend and the cell's index.
		/// </summary>
		public class Give_Frien_FriendsScrollRectCellClass : ScrollCellBase
        {
            public const int ON_CLICK_ITEM = 12345;
            #region nodeDefine
            private CImage mHead_HeadM_Head;
            private CImage mSelImg;
			private CButton mItemBtn;
			private CText mItem_Commo_txtPlayerName;
			
            #endregion nodeDefine
            private FriendsData mFriendData;
            public Give_Frien_FriendsScrollRectCellClass()
            {
            }
            
            public override void Init()
            {
                mSelImg = GetChild<CImage>("Item/imgSel");
                mItem_Commo_txtPlayerName = GetChild<CText>("Item/Common/txtPlayerName");
                mHead_HeadM_Head = GetChild<CImage>("Item/Common/Head/HeadMask/Head");
                mItemBtn = GetChild<CButton>("Item/Click");
                if (mItemBtn != null)
                {
                    mItemBtn.onClick.AddListener(OnClickItem);
                }

            }
 
            public override void Destroy()
            {
                base.Destroy();
                if (mItemBtn != null)
                {
                     mItemBtn.onClick.RemoveListener(OnClickItem);
                     mItemBtn = null;
                }

            }

            /// <summary>
            /// The marker follows the base cell's Selected state, so after the panel sets
            /// SelectedIndex and refreshes, the cells redraw to match it. The portrait is set only
            /// when the head info serializer is available.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                mFriendData = value as FriendsData;
                mItem_Commo_txtPlayerName.text = mFriendData.playerName;
                int headID = mFriendData.headID;
                RoleHeadInfoSerializer roleHeadinfo = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
                if(roleHeadinfo!=null) {
                    API.UITools.SetPortrait(mHead_HeadM_Head, headID);
                }
                mSelImg.gameObject.SetActive(Selected);
            }

            /// <summary>
            /// Writes the friend first and the index second; the panel reads them back in that
            /// order.
            /// </summary>
            public void OnClickItem()
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(mFriendData);
                varStore.AddInt(index);
                UIEvent eve = new UIEvent(ON_CLICK_ITEM, varStore);
                DispatchEvent(eve);
            }
 
        }
    }
}
