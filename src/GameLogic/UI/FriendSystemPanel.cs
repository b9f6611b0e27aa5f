/*
 * Provides the scroll-list cells for the friend system: the blacklist, the contact list and the
 * friend-apply list. Each cell binds its child widgets in Init and fills the name, alliance and
 * portrait from its data object in SetData. Button presses become calls on FriendsDataService
 * keyed by player name, or open RoleInfoPanelService for that player. The contact and blacklist
 * cells also attach a FriendsItemBase to their Item child and link it to the
 * LoopVerticalScrollRect two parents up. The contact cell also sends a common button-click event
 * when the item itself is pressed.
 */
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;

// 好友系统类

namespace Civilization.GameLogic.UI
{
    // 黑名单List项
    public class BlackListItemCell : ScrollCellBase
    {
        private CText mName;
        private CText mAllianName;
        private CImage mHeadImage;
        private Button mDelBtn;
        private Button mHeadBtn;
        private FriendsItemBase mItemB;

        private BlackListData mBlackListData;

        /// <summary>
        /// A FriendsItemBase is added only while mItemB is null, after the Item child is activated.
        /// It is linked to the grandparent's LoopVerticalScrollRect and to this cell's
        /// RectTransform.
        /// </summary>
        public override void Init()
        {
            if(mItemB == null)
            {
                Transform tran = GetChild("Item").transform;
                if(tran != null)
                {
                    tran.gameObject.SetActive(true);
                    mItemB = tran.gameObject.AddComponent<FriendsItemBase>();
                    mItemB.targetGraphic = GetChild<CImage>("Item");
                    mItemB.interactable = true;
                    mItemB.anotherScrollRect = transform.parent.parent.GetComponent<LoopVerticalScrollRect>();
                    mItemB.rectTrans = GetComponent<RectTransform>();
                }
            }

            mHeadImage = GetChild<CImage>("Item/Common/Head/HeadMask/Head");
            mName = GetChild<CText>("Item/Common/txtPlayerName");
            mAllianName = GetChild<CText>("Item/Common/txtPlayerAlliance");
            mDelBtn = GetChild<Button>("Item/Common/btnDelete");
            mDelBtn.onClick.AddListener(OnClickDel);

            mHeadBtn = GetChild<Button>("Item/Common/Head/imgHeadBg");
            mHeadBtn.onClick.AddListener(OnClickHead);
            // The component is read back from Item, so mItemB ends up as the FriendsItemBase the
            // child now carries, including one just added above.
            mItemB = GetChild<FriendsItemBase>("Item");
        }

        public override void Destroy()
        {
            mName = null;
            mAllianName = null;
            mHeadImage = null;
            mDelBtn = null;
            mBlackListData = null;
            mHeadBtn = null;
            base.Destroy();

        }

        public override void SetData(object value)
        {
            base.SetData(value);

            // The value is expected to be BlackListData. It is kept because the delete and head
            // handlers use its playerName.
            mBlackListData = value as BlackListData;
            mName.text = mBlackListData.playerName;
            mAllianName.text = mBlackListData.allianName;

            int headID = mBlackListData.headID;
            var serializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
            // The portrait is set only when RoleHeadInfoSerializer is available. Otherwise the
            // head image keeps whatever it already shows.
            if (serializer != null)
            {
                API.UITools.SetPortrait(mHeadImage, headID);
            }

        }

        private void OnClickDel()
        {
            // Deletion goes through FriendsDataService by player name. If that service is not
            // running, the click does nothing.
            if (API.DataService.StateRunning<FriendsDataService>())
            {
                API.DataService.Get<FriendsDataService>().DelBlackList(mBlackListData.playerName);
            }
        }

        private void OnClickHead()
        {
            VarStore para = VarStore.CreateVarStore();
            // Passes int 6 and then the player name, the same pair the contact cell sends. The
            // apply cell sends 5 plus an extra string instead.
            para.AddInt(6);
            para.AddString(mBlackListData.playerName);
            API.UIService.Open<RoleInfoPanelService>(para);
        }
    }
    
    // 联系人item
    public class ContactItemCell : ScrollCellBase
    {
        private CText mName;
        private CText mAllianName;
        private CImage mHeadImage;
        private FriendsItemBase mItemBtn;
        private Button mDelBtn;
        private Button mHeadBtn;
        private FriendsItemBase mItemB;

        private ContactsData mContactData;

        public override void Init()
        {

            // An existing FriendsItemBase on Item is reused, and one is added only if none is
            // found, so the component is not duplicated.
            mItemB = GetChild<FriendsItemBase>("Item");
            if (mItemB == null)
            {
                Transform tran = GetChild("Item").transform;
                if (tran != null)
                {
                    mItemB = tran.gameObject.AddComponent<FriendsItemBase>();
                    mItemB.targetGraphic = GetChild<CImage>("Item");
                    mItemB.interactable = true;
                    mItemB.anotherScrollRect = transform.parent.parent.GetComponent<LoopVerticalScrollRect>();
                    mItemB.rectTrans = GetComponent<RectTransform>();
                }
            }

            mHeadImage = GetChild<CImage>("Item/Common/Head/HeadMask/Head");
            mName = GetChild<CText>("Item/Common/txtPlayerName");
            mAllianName = GetChild<CText>("Item/Common/txtPlayerAlliance");
            // mItemBtn is the same FriendsItemBase as mItemB, so pressing the item itself runs
            // OnClickItem.
            mItemBtn = GetChild<FriendsItemBase>("Item");
            mItemBtn.onClick.AddListener(OnClickItem);
            mDelBtn = GetChild<Button>("Item/Common/btnDelete");
            mDelBtn.onClick.AddListener(OnClickDel);

            mHeadBtn = GetChild<Button>("Item/Common/Head/imgHeadBg");
            mHeadBtn.onClick.AddListener(OnClickHead);

        }

        public override void Destroy()
        {
            mName = null;
            mAllianName = null;
            mHeadImage = null;
            mItemBtn = null;
            mDelBtn = null;
            mContactData = null;
            mHeadBtn = null;
            base.Destroy();

        }

        public override void SetData(object value)
        {
            base.SetData(value);

            mContactData = value as ContactsData;
            mName.text = mContactData.playerName;
            mAllianName.text = mContactData.allianName;

            int headID = mContactData.headID;
            // This uses the blacklist cell's portrait rule, so the portrait is set only when
            // RoleHeadInfoSerializer is available.
            var serializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
            if (serializer != null)
            {
                API.UITools.SetPortrait(mHeadImage, headID);
            }
        }

        private void OnClickDel()
        {
            // The contact is removed through FriendsDataService by name. If that service is not
            // running, nothing happens.
            if (API.DataService.StateRunning<FriendsDataService>())
            {
                API.DataService.Get<FriendsDataService>().DelContact(mContactData.playerName);
            }
        }

        private void OnClickItem()
        {
            // Sends OnCommonButtonClick with int 10002 and a nested VarStore holding the contact's
            // name as a wide string, then their uID. The receiver of that event decides the
            // outcome.
            VarStore varStore = VarStore.CreateVarStore();
            VarStore sender = VarStore.CreateVarStore();
            sender.AddWideStr(mContactData.playerName);
            sender.AddString(mContactData.uID);
            varStore.AddInt(10002);
            varStore.AddObject(sender);
            API.Event.Send(Civilization.Launch.Event.EventDefine.OnCommonButtonClick, varStore);
        }

        private void OnClickHead()
        {
            VarStore para = VarStore.CreateVarStore();
            para.AddInt(6);
            para.AddString(mContactData.playerName);
            API.UIService.Open<RoleInfoPanelService>(para);
        }
    }

    // 好友申请item
    public class FriendApplyCell : ScrollCellBase
    {
        private CText mName;
        private CText mAllianName;
        private CText mAdditional;
        private Button mbtnConfrim;
        private Button mbtnRefuse;
        private Button mHeadBtn;
        private CImage mHeadImage;

        private FriendsApplyData mApplyData;

        public override void Init()
        {
            // Paths here start directly at Common and ApplyList. Unlike the other two cells, there
            // is no Item wrapper and no FriendsItemBase.
            mName = GetChild<CText>("Common/txtPlayerName");
            mAllianName = GetChild<CText>("Common/txtPlayerAlliance");
            mAdditional = GetChild<CText>("ApplyList/txtApplyDesc");
            mbtnConfrim = GetChild<Button>("ApplyList/btnConfirm");
            mbtnRefuse = GetChild<Button>("ApplyList/btnRefuse");
            mbtnRefuse.onClick.AddListener(OnClickRefuse);
            mbtnConfrim.onClick.AddListener(OnClickConfirm);
            mHeadBtn = GetChild<Button>("Common/Head/imgHeadBg");
            mHeadBtn.onClick.AddListener(OnClickHead);
            mHeadImage = GetChild<CImage>("Common/Head/HeadMask/Head");
        }

        public override void Destroy()
        {
            mName = null;
            mbtnConfrim = null;
            mbtnRefuse = null;
            mApplyData = null;
            mHeadBtn = null;
            base.Destroy();
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            mApplyData = value as FriendsApplyData;
            mName.text = mApplyData.playerName;
            mAllianName.text = mApplyData.allianName;
            // The additional text is shown in txtApplyDesc and is also passed to the role info
            // panel when the head is clicked.
            mAdditional.text = mApplyData.additional;

            var serializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
            if (serializer != null)
            {
                API.UITools.SetPortrait(mHeadImage, mApplyData.headID);
            }
        }

        public void OnClickRefuse()
        {
            // Refuse and confirm both go through FriendsDataService by player name and do nothing
            // when it is not running.
            if (API.DataService.StateRunning<FriendsDataService>())
            {
                API.DataService.Get<FriendsDataService>().RefuseAddPlayer(mApplyData.playerName);
            }
        }

        public void OnClickConfirm()
        {
            if (API.DataService.StateRunning<FriendsDataService>())
            {
                API.DataService.Get<FriendsDataService>().ConfirmAddPlayer(mApplyData.playerName);
            }
        }

        private void OnClickHead()
        {
            VarStore para = VarStore.CreateVarStore();
            // Sends int 5, the name and the additional text, which is one more argument than the
            // int 6 calls in the other cells.
            para.AddInt(5);
            para.AddString(mApplyData.playerName);
            para.AddString(mApplyData.additional);
            API.UIService.Open<RoleInfoPanelService>(para);
        }

    }

}
