/*
 * Runs the alliance member panel, which has three tabs: members, groups and join applications.
 * Each tab owns a sub-UI stored in mUIObjList at the position given by its TAB constant. Picking a
 * tab asks for data by dispatching SEND_CSMSG_ALLIANCE with a sub-message id. The replies come
 * back through OnMemberList, OnGroupList and OnApplierList, which hand the data to the sub-UI at
 * the matching index. Events from the sub-UIs are dispatched again from this panel; a
 * main-position change is dispatched only from the confirmation box callback. OnShow reads fields
 * that OnStart fills in, so OnStart must have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Define;
using Civilization.Launch.Event;


namespace Civilization.GameLogic.UI
{
    public class AllianceMember : IPanel
    {
        public AllianceMember() : base("AllianceMember", true) { }

        /// <summary>
        /// Saves sortType in mSortTabIndex so the sort bar handler can reuse it later. The var
        /// store holds an int and then a bool, so whoever handles ON_CLICK_SORT must read them in
        /// that order.
        /// </summary>
        public void SortMember(AllianceService.MemberSortType sortType, bool sortMe)
        {
            mSortTabIndex = sortType;

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)mSortTabIndex);
            varStore.AddBool(sortMe);
            DispatchEvent(new UIEvent(ON_CLICK_SORT, varStore));
        }

        public override void OnStart()
        {
            base.OnStart();

            // Background and mask are optional children: each gets the shared background texture
            // only if it exists.
            mBg = GetChild<RawImage>("Bg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mMask = GetChild<RawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mbtnClose = GetChild<Button>("UIFrame/btnClose"); 
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mSortToogle = GetChild<CToggleGroup>("SortTabGroup");
            mSortToogle.OnNotifyToggleOnEvent.AddListener(OnSortToggleGroupChanged);

            mMainSortToogle = GetChild<CToggleGroup>("Member/Title");
            mMainSortToogle.OnNotifyToggleOnEvent.AddListener(OnMainSortGroupChanged);

            mTabMember = GetChild<Button>("TabGroup/TabButtonMember");
            // Each imgSelected object is the highlight for its tab button; OnClickTabCallBack
            // turns it on or off.
            GameObject tab1 = GetChild("TabGroup/TabButtonMember/imgSelected");
            mTabMember.onClick.AddListener(OnClickBtnMemberHandler);

            mTabGroup = GetChild<Button>("TabGroup/TabButtonGroup");
            GameObject tab2 = GetChild("TabGroup/TabButtonGroup/imgSelected");
            mTabGroup.onClick.AddListener(OnClickBtnGroupHandler);

            mTabApply = GetChild<Button>("TabGroup/TabButtonApply");
            GameObject tab3 = GetChild("TabGroup/TabButtonApply/imgSelected");
            mTabApply.onClick.AddListener(OnClickBtnApplyHandler);

            // Both lists are filled in TAB_MEMBER, TAB_GROUP, TAB_APPLY order (0, 1, 2), because
            // OnClickTabCallBack uses one index across all of them.
            mTabList.Add(mTabMember);
            mTabList.Add(mTabGroup);
            mTabList.Add(mTabApply);

            mTabSelectList.Add(tab1);
            mTabSelectList.Add(tab2);
            mTabSelectList.Add(tab3);

            mApplyRedPoint = GetChild<CImage>("TabGroup/TabButtonApply/RedPoint");
            

            //创建菜单对象
            mMemberObj = GetChild("Member");
            // The order of adds to mUIObjList sets the indices: MemberUI is 0, GroupUI is 1,
            // ApplyUI is 2. OnMemberList, OnGroupList and OnApplierList read these fixed slots.
            MemberUI mMemberUI = new MemberUI(mMemberObj);
            mMemberUI.AddEventListener(ON_CLICK_NAME, OnClickName);
            mMemberUI.AddEventListener(ON_CLICK_MAINPOS, OnClickMainPos);
            mMemberUI.AddEventListener(ON_CLICK_MANAGER, OnClickManager);
            mMemberUI.AddEventListener(ON_DEMISE_OVER, OnDemiseOver);
            mUIObjList.Add(mMemberUI);

            mGroupObj = GetChild("Group");
            GroupUI mGroupUI = new GroupUI(mGroupObj);
            mGroupUI.AddEventListener(ON_CLICK_GROUP_NAME, OnClickGroupName);
            mUIObjList.Add(mGroupUI);

            mApplyObj = GetChild("Apply");
            ApplyUI mApplyUI = new ApplyUI(mApplyObj);
            // ApplyUI shares the name and main-position handlers with the member list. Its
            // SEND_CSMSG_ALLIANCE events are passed upward unchanged.
            mApplyUI.AddEventListener(ON_CLICK_NAME, OnClickName);
            mApplyUI.AddEventListener(ON_CLICK_MAINPOS, OnClickMainPos);
            mApplyUI.AddEventListener(SEND_CSMSG_ALLIANCE, OnSendCustMsg);
            mUIObjList.Add(mApplyUI);
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            
            // mAllianceInfo becomes null when there is no var store or its object is not an
            // AllianceInfo. In that case the panel returns early, sets no red point and selects no
            // tab.
            mAllianceInfo = varStore != null ? varStore.GetObject() as AllianceInfo : null;
            if (mAllianceInfo == null)
            {
                return;
            }
            // The red point reflects the pending count given to OnShow. The apply tab is hidden
            // when the role lacks the GUILD_AUZ_ADD_MEMBER right.
            mApplyRedPoint.gameObject.SetActive(mAllianceInfo.ApplyNum > 0);
            mTabApply.gameObject.SetActive(API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_ADD_MEMBER));
            // Each show opens the member tab again, which also sends a fresh data request.
            OnClickBtnMemberHandler();
           
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Each listener is removed and its field set to null, so a second OnDestroy skips those
        /// steps. Clearing mUIObjList makes later data callbacks fail their Count checks and
        /// return.
        /// </summary>
        public override void OnDestroy()
        {
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }
            if (mTabMember != null)
            {
                mTabMember.onClick.RemoveListener(OnClickBtnMemberHandler);
                mTabMember = null;
            }
            if (mTabGroup != null)
            {
                mTabGroup.onClick.RemoveListener(OnClickBtnGroupHandler);
                mTabGroup = null;
            }
            if (mTabApply != null)
            {
                mTabApply.onClick.RemoveListener(OnClickBtnApplyHandler);
                mTabApply = null;
            }

            if (mSortToogle != null)
            {
                mSortToogle.OnNotifyToggleOnEvent.RemoveListener(OnSortToggleGroupChanged);
                mSortToogle = null;
            }

            if (mMainSortToogle != null)
            {
                mMainSortToogle.OnNotifyToggleOnEvent.RemoveListener(OnMainSortGroupChanged);
                mMainSortToogle = null;
            }

            for (int i = 0; i < mUIObjList.Count; i++)
            {
                if (mUIObjList[i] != null)
                {
                    mUIObjList[i].RemoveEventListeners();
                    mUIObjList[i].OnDestroy();
                }
            }
            mUIObjList.Clear();

            base.OnDestroy();
        }

        void OnSortToggleGroupChanged(CToggle toggle)
        {
            // The toggle argument is ignored: the sort type last saved by SortMember is sent
            // again, with sortMe set to true.
            SortMember(mSortTabIndex, true);
        }

        void OnMainSortGroupChanged(CToggle toggle)
        {
            // The header toggle's index is cast straight to MemberSortType, so toggle positions
            // must follow the enum's numeric order. For example, toggle 2 becomes sort type value
            // 2. sortMe is false here.
            SortMember((AllianceService.MemberSortType)toggle.ToggleIndex, false);
        }

        void OnClickGroupName(Launch.Event.BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        void OnClickName(Launch.Event.BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// The event must be a UIEvent with data, where int 0 is the old position and int 1 the new
        /// one. Both go into the AllianceMember023 text. The original event is dispatched only from
        /// inside the message box callback; if there is no data, nothing is sent.
        /// </summary>
        void OnClickMainPos(Launch.Event.BubbleEventBase bEvent)
        {
           UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                if (uiEvent.data != null)
                {
                    int oldPos = uiEvent.data.GetInt(0);
                    int newPos = uiEvent.data.GetInt(1);
                    string msg = API.Text.GetUIString("AllianceMember023",new object[] { oldPos, newPos });
                    API.CommonUI.ShowMsgBox(msg, MessageBoxType.OK_CANCEL,
                    store =>
                    {
                        //转换二级菜单事件为一级菜单事件并抛出
                        DispatchEvent(bEvent);
                    });
                }
                
            }
        }

        void OnClickManager(Launch.Event.BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        void OnDemiseOver(Launch.Event.BubbleEventBase bEvent)
        {
            // Once a demise is complete, the member list is requested again to show the new roles.
            QueryMemberList();
        }

        void OnSendCustMsg(Launch.Event.BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// Any positive demiseTime sets the flag to 1, and zero or a negative value sets it to 0.
        /// The flag decides what the next member-tab click requests. This needs mAllianceInfo,
        /// which only OnShow sets.
        /// </summary>
        public void SetUnderLeaderTrans(long demiseTime)
        {
            if (demiseTime > 0)
            {
                mAllianceInfo.UnderLeaderTrans = 1;
            }
            else
            {
                mAllianceInfo.UnderLeaderTrans = 0;
            }
        }

        void OnClickBtnCloseHandler()
        {
            // The close request carries no data.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        void OnClickBtnMemberHandler()
        {
            if (mSortToogle != null)
            {
                mSortToogle.gameObject.SetActive(true);//排序栏为成员界面独有
            }
            // While a leader transfer is underway (flag 1), the demise info is requested instead
            // of the member list.
            if (mAllianceInfo.UnderLeaderTrans == 1)
            {
                QueryDemiseInfo();
            }
            else
            {
                QueryMemberList();
            }
           
            OnClickTabCallBack(TAB_MEMBER);
        }

        void OnClickBtnGroupHandler()
        {
            if (mSortToogle != null)
            {
                mSortToogle.gameObject.SetActive(false);//排序栏为成员界面独有
            }
            QueryGroupList();
            OnClickTabCallBack(TAB_GROUP);
        }

        void OnClickBtnApplyHandler()
        {
            if (mSortToogle != null)
            {
                mSortToogle.gameObject.SetActive(false);//排序栏为成员界面独有
            }
            QueryApplyList();
            OnClickTabCallBack(TAB_APPLY);
        }

        /// <summary>
        /// For the chosen index, the sub-UI is shown, its tab button is made non-interactable and
        /// its highlight is turned on; the other tabs get the opposite. For example, index 1 shows
        /// GroupUI, hides the member and apply views, and disables only the group button. Active is
        /// written only when it actually changes.
        /// </summary>
        void OnClickTabCallBack(int index)
        {
            for (var i = 0; i < mUIObjList.Count; i++)
            {
                if (i == index)
                {//激活选中items
                    if (!mUIObjList[i].Active)
                    {
                        mUIObjList[i].Active = true;
                    }
                }
                else
                {//隐藏其他
                    if (mUIObjList[i].Active)
                    {
                        mUIObjList[i].Active = false;
                    }
                }
            }

            for (var i = 0; i < mTabList.Count; i++)
            {//切糕按钮可交互
                if (i == index)
                {
                    mTabList[i].interactable = false;
                }
                else
                {
                    mTabList[i].interactable = true;
                }
            }

            for (var i = 0; i < mTabSelectList.Count; i++)
            {//切糕选中背景框颜色
                if (i == index)
                {
                    mTabSelectList[i].SetActive(true);
                }
                else
                {
                    mTabSelectList[i].SetActive(false);
                }
            }
        }

        public void OnGroupList(ArrayList groupInfos)
        {
            // The check ensures index 1 exists before reading GroupUI from it.
            if (mUIObjList == null || mUIObjList.Count < 2)
            {
                return;
            }

            GroupUI ui = mUIObjList[1] as GroupUI;
            if (ui != null)
            {
                ui.OnGroupInfos(groupInfos);
            }
        }

        public void OnMemberList(List<MemberInfo> members)
        {
            if (mUIObjList == null || mUIObjList.Count < 1)
            {
                return;
            }
            MemberUI ui = mUIObjList[0] as MemberUI;
            if (ui != null)
            {
                // MemberUI takes an ArrayList, so the typed list is copied into a new one.
                ui.OnMemberList(new ArrayList(members));
            }
        }

        /// <summary>
        /// 始终保证自己在首位
        /// </summary>
        public void OnFindMe(List<MemberInfo> members, bool sortMe)
        {
            // Nothing happens unless sortMe is true. Otherwise MemberUI is given the current
            // role's name through TargetName.
            if (!sortMe)
            {
                return;
            }
            MemberUI ui = mUIObjList[0] as MemberUI;
            if (ui != null)
            {
                ui.TargetName(API.Role.Name);
            }
        }

        public void OnApplierList(ArrayList appliers)
        {
            if (mUIObjList == null || mUIObjList.Count < 3)
            {
                return;
            }
            ApplyUI ui = mUIObjList[2] as ApplyUI;
            if (ui != null)
            {                
                // The red point follows the live applier count, so it clears when the last
                // application is handled.
                mApplyRedPoint.gameObject.SetActive(appliers.Count > 0);
                ui.OnApplierList(appliers);
            }

            // An empty list also notifies the AlliancePanel, but only if that panel is currently
            // shown.
            if (appliers.Count == 0 && Civilization.Core.Helpers.Helper.GUI.TryGetShowPanel<AlliancePanel>(out AlliancePanel panel))
            {
                panel.OnApplyZeor();
            }
        }

        public void OnAccept(string name)
        {
            // After an accept the apply list is fetched again so the view stays in step with the
            // server. OnRefuse does the same.
            QueryApplyList();
        }

        public void OnRefuse(string name)
        {
            QueryApplyList();
        }

        /// <summary>
        /// Each Query method sends a var store holding only the sub-message id as its first int.
        /// The listener uses that int to tell the requests apart.
        /// </summary>
        public void QueryDemiseInfo()
        {            
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_DEMISE_INFO);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, vs));
        }

        public void QueryMemberList()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_MEMBER_LIST);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, vs));
        }

        public void QueryGroupList()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_GROUP_NUM);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, vs));
        }

        void QueryApplyList()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_APPLY_LIST); 
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, vs));
        }

        //关闭按钮
        Button mbtnClose;

        //开关
        CToggle mSortMeTop;
        CToggle mSortDefault;

        //Tab按钮
        Button mTabMember;
        Button mTabGroup;
        Button mTabApply;

        GameObject mMemberObj;
        GameObject mGroupObj;
        GameObject mApplyObj;

        // 排序栏
        CToggleGroup mSortToogle;
        CToggleGroup mMainSortToogle;

        /// <summary>
        /// These indices address mUIObjList, mTabList and mTabSelectList in the same way.
        /// </summary>
        private const int TAB_MEMBER = 0;
        private const int TAB_GROUP = 1;
        private const int TAB_APPLY = 2;

        public const int ON_CLICK_GROUP_NAME = 2001;
        public const int ON_CLICK_NAME = 2002;
        public const int ON_CLICK_MAINPOS = 2003;
        public const int ON_CLICK_MANAGER = 2004;
        /// <summary>
        /// ON_DEMISE_OVER works out to 2005, one more than ON_CLICK_MANAGER.
        /// </summary>
        public const int ON_DEMISE_OVER = ON_CLICK_MANAGER + 1;//禅让完成
        public const int ON_CLICK_SORT = 2011;

        public const int PageNumber = 8;

        public const int SEND_CSMSG_ALLIANCE = 1001;

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum EventID
        {
            close = 99001,
            /// <summary>
            /// Most members take their values from the int constants, so an int event id and its
            /// enum member compare equal after a cast.
            /// </summary>
            SendCustomMsgAlliance = SEND_CSMSG_ALLIANCE,
            ClickGroupName = ON_CLICK_GROUP_NAME,
            ClickName = ON_CLICK_NAME,
            ClickMainPos = ON_CLICK_MAINPOS,
            ClickManager = ON_CLICK_MANAGER,
            ClickSort = ON_CLICK_SORT,
        }

        AllianceInfo mAllianceInfo;

        CImage mApplyRedPoint;

        /// <summary>
        /// Until SortMember runs, this holds the enum's zero value, which the sort bar handler
        /// sends as-is.
        /// </summary>
        AllianceService.MemberSortType mSortTabIndex;

        RawImage mBg;
        RawImage mMask;


        //Tab分页列表
        List<Button> mTabList = new List<Button>();
        //切糕按钮选中边框图片
        List<GameObject> mTabSelectList = new List<GameObject>();

        /// <summary>
        /// Sub-UIs are found by position, so the add order in OnStart must match the TAB constants.
        /// </summary>
        List<ISubUI> mUIObjList = new List<ISubUI>();
    }
}
