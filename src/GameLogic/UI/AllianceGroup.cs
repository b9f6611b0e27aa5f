/*
 * Shows the members of one alliance group in a recycling scroll list and turns clicks into events
 * for the panel's listener. OnShow reads a group key and a display name from the VarStore, sets
 * the title and dispatches a member query. The member list arrives through OnGroupMemberInfos or
 * OnGroupMemberList, which hand the ArrayList to the LoopScrollRect so that each item is shown in
 * a GroupMemberCell. Each cell raises name, coordinate or manager events that bubble through the
 * scroll rect to the panel, which forwards them; coordinate events are forwarded only from a
 * confirm box callback. Sort toggles dispatch event 2011 with the chosen sort index.
 */
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Object = UnityEngine.Object;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 联盟小组成员界面.
    /// </summary>
    public class AllianceGroup : IPanel
    {
        /// <summary>
        /// One row of the member list. Init binds child widgets by path and wires the buttons, and
        /// SetData fills them from the GroupMemberInfo assigned to the row.
        /// </summary>
        public class GroupMemberCell : ScrollCellBase
        {
            Button mBtnName;
            CText mName;
            CText mLevel;
            CText mTotalContri;
            CText mWeekContri;
            CText mTotalAtkTxt;
            CText mWeekAtkTxt;
            CText mTotalExploit;
            CText mWeekExploit;
            CText mNobility;
            CText mJobPos;
            CText mManager;
            Button mBtnMainPos;
            CText mMainPos;
            GameObject mLeaderTag;
            Button mBtnManager;

            /// <summary>
            /// Member shown by this row, kept so the click handlers can read its name, coordinates
            /// and the whole object.
            /// </summary>
            GroupMemberInfo mMemberInfo;

            /// <summary>
            /// The viewer's own row is detected by comparing names with the current role. For that
            /// row the personal resource panel opens directly with the int 0. Any other row
            /// dispatches ON_CLICK_NAME carrying the int 2, the member name, the viewer's guild
            /// name, and the member's main city X and Y, in that order, so a listener can read them
            /// by index.
            /// </summary>
            void OnClickName()
            {
                //点击玩家自己,进入个人资源信息界面
                if(mMemberInfo.Name.Equals(API.Role.Name))
                {
                    VarStore param = VarStore.CreateVarStore();
                    param.AddInt(0);

                    API.UIService.Open<PlayerResInfoPanelService>(param);
                }
                else
                {
                    VarStore param = VarStore.CreateVarStore();
                    param.AddInt(2);
                    param.AddWideStr(mMemberInfo.Name);
                    param.AddWideStr(API.Role.GuildName);
                    param.AddInt(mMemberInfo.MainPosX);
                    param.AddInt(mMemberInfo.MainPosY);
                    DispatchEvent(new UIEvent(ON_CLICK_NAME, param));
                }
            }
            /// <summary>
            /// Packs X then Y; the panel's OnClickMainPos reads them back as GetInt(0) and
            /// GetInt(1) for its confirm text.
            /// </summary>
            void OnClickMainPos()
            {
                VarStore param = VarStore.CreateVarStore();
                param.AddInt(mMemberInfo.MainPosX);
                param.AddInt(mMemberInfo.MainPosY);
                DispatchEvent(new UIEvent(ON_CLICK_MAINPOS, param));
            }
            /// <summary>
            /// Sends the whole GroupMemberInfo object followed by the int 1; the panel forwards
            /// this event unchanged.
            /// </summary>
            void OnClickManager()
            {
                VarStore param = VarStore.CreateVarStore();
                param.AddObject(mMemberInfo);
                param.AddInt(1);
                DispatchEvent(new UIEvent(ON_CLICK_MANAGER, param));
            }
            public GroupMemberCell()
                : base()
            {

            }

            /// <summary>
            /// Any lookup may return null, so buttons get listeners only when found and SetData
            /// null-checks each text. "Name" is both the button and the parent of the name text.
            /// </summary>
            public override void Init()
            {
                mBtnName = GetChild<Button>("Name");
                if(mBtnName != null)
                {
                    mBtnName.onClick.AddListener(OnClickName);
                }
                mManager = GetChild<CText>("Manager");
                mName = GetChild<CText>("Name/Text");
                mLevel = GetChild<CText>("Level");
                mTotalContri = GetChild<CText>("Contri/Total");
                mWeekContri = GetChild<CText>("Contri/Week");
                mTotalAtkTxt = GetChild<CText>("AtkCityScore/Total");
                mWeekAtkTxt = GetChild<CText>("AtkCityScore/Week");
                mTotalExploit = GetChild<CText>("Exploit/Total");
                mWeekExploit = GetChild<CText>("Exploit/Week");
                mNobility = GetChild<CText>("Nobilbity");
                mJobPos = GetChild<CText>("Position");
                mBtnMainPos = GetChild<Button>("MainCoord");
                if(mBtnMainPos != null)
                {
                    mBtnMainPos.onClick.AddListener(OnClickMainPos);
                }
                mMainPos = GetChild<CText>("MainCoord/Text");
                mLeaderTag = GetChild("Position");
                mBtnManager = GetChild<Button>("BtnManager");
                if(mBtnManager != null)
                {
                    mBtnManager.onClick.AddListener(OnClickManager);
                }
            }

            /// <summary>
            /// Removes the three click listeners that Init added before the base teardown runs, so
            /// the handlers are not left attached to the buttons.
            /// </summary>
            public override void Destroy()
            {
                if(mBtnName != null)
                {
                    mBtnName.onClick.RemoveListener(OnClickName);
                }
                mName = null;
                mTotalContri = null;
                mWeekContri = null;
                mTotalAtkTxt = null;
                mWeekAtkTxt = null;
                mTotalExploit = null;
                mWeekExploit = null;
                if(mBtnMainPos != null)
                {
                    mBtnMainPos.onClick.RemoveListener(OnClickMainPos);
                    mBtnMainPos = null;
                }
                mMainPos = null;
                mLeaderTag = null;
                if(mBtnManager != null)
                {
                    mBtnManager.onClick.RemoveListener(OnClickManager);
                    mBtnManager = null;
                }
                base.Destroy();
            }

            /// <summary>
            /// Fills the row in sections, skipping each one whose widget was not found. It returns
            /// before writing anything, so earlier texts stay in place, when the value is not a
            /// GroupMemberInfo or the AllianceService cannot be obtained.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                mMemberInfo = value as GroupMemberInfo;
                if(mMemberInfo == null)
                {
                    return;
                }

                var pAllianceService = API.DataService.Get<AllianceService>();
                if(pAllianceService == null)
                {
                    return;
                }
                // Position table for this member's group. It is used below as a dictionary keyed
                // by position id to decide manager rights and the manager label.
                var dicGuildPositions = pAllianceService.PositionName(mMemberInfo.GroupName);

                //军衔
                if(mNobility != null)
                {
                    var posSerializer = API.Serial.GetSerializer<NobilityConfSerializer>();
                    if(posSerializer != null)
                    {
                        var posInfo = posSerializer.GetNobilityInfoById(mMemberInfo.Nobility);
                        // An unknown Nobility id leaves the rank text empty.
                        mNobility.text = posInfo != null ? API.Text.GetUIString(posInfo.Name) : string.Empty;
                    }
                }

                //职务
                if(mJobPos != null)
                {
                    var posSerializer = API.Serial.GetSerializer<PositionConfSerializer>();
                    if(posSerializer != null && pAllianceService != null)
                    {
                        // Job text is the position config's Desc passed through the alliance
                        // service's conversion; an unknown PositionID clears the text.
                        var posInfo = posSerializer.GetPositionConfInfoByID(mMemberInfo.PositionID);
                        if(posInfo != null)
                        {
                            mJobPos.text = pAllianceService.ConvertGuildPos(posInfo.Desc);
                        }
                        else
                        {
                            mJobPos.text = string.Empty;
                        }

                    }
                }

                //名字
                if(mName != null)
                {
                    // The localisation key is "AllianceMemberIdentityID" with Identity appended,
                    // so Identity 3 gives "AllianceMemberIdentityID3". That format string is then
                    // filled with the member name.
                    var strOfficialPos = API.StringHelper.StringBuilder("AllianceMemberIdentityID", mMemberInfo.Identity);
                    mName.text = API.Text.GetUIString(strOfficialPos,mMemberInfo.Name);
                }

                //等级
                if(mLevel != null)
                {
                    mLevel.text = mMemberInfo.Level.ToString();
                }

                //(破坏)城市攻击力
                if(mTotalAtkTxt != null)
                {
                    // Total and weekly values share the format keys AllianceMember013 and
                    // AllianceMember014 for attack score, construction and mining;
                    // CurrencyToString formats each number before it is inserted.
                    mTotalAtkTxt.text = API.Text.GetUIString("AllianceMember013", API.Tools.CurrencyToString(mMemberInfo.HistoryAtkScore));
                }
                if(mWeekAtkTxt != null)
                {
                    mWeekAtkTxt.text = API.Text.GetUIString("AllianceMember014", API.Tools.CurrencyToString(mMemberInfo.WeekAtkScore));
                }

                #region 城市建设,采矿,采集技能贡献
                //城市建设
                if(mTotalContri != null)
                {
                    mTotalContri.text = API.Text.GetUIString("AllianceMember013", API.Tools.CurrencyToString(mMemberInfo.TotalContri));
                }
                if(mWeekContri != null)
                {
                    mWeekContri.text = API.Text.GetUIString("AllianceMember014", API.Tools.CurrencyToString(mMemberInfo.WeekContri));
                }

                //采矿
                if(mTotalExploit != null)
                {
                    mTotalExploit.text = API.Text.GetUIString("AllianceMember013", API.Tools.CurrencyToString(mMemberInfo.TotalExploit));
                }
                if(mWeekExploit != null)
                {
                    mWeekExploit.text = API.Text.GetUIString("AllianceMember014", API.Tools.CurrencyToString(mMemberInfo.WeekExploit));
                }

                #endregion


                //主城坐标
                if(mMainPos != null)
                {
                    // Shows the coordinates as "(X,Y)"; X 120 and Y 45 give "(120,45)".
                    mMainPos.text = API.StringHelper.StringBuilder("(", mMemberInfo.MainPosX, ",", mMemberInfo.MainPosY, ")");
                }

                // The button is shown when the viewer's GuildPosition is a key in this group's
                // table and the viewer holds GUILD_AUZ_GROUP_MANAGER, or when the member has no
                // GroupName. Otherwise the button is hidden and the Manager label is shown only
                // for Leader == 2 with a PositionID in the table. For example, a viewer without
                // the right sees a member of group "A" with Leader 2 and a listed position as a
                // label, not a button.
                if(mBtnManager != null)
                {
                    //团长对团员(非自己)有管理权限
                    //管理员对自己也有权限
                    bool bGroupLeader = dicGuildPositions != null
                        && dicGuildPositions.ContainsKey(API.Role.GuildPosition)
                        && API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_GROUP_MANAGER);
                    // True whenever the member's GroupName is non-empty; the viewer's identity is
                    // not checked here.
                    bool bSelf = !string.IsNullOrEmpty(mMemberInfo.GroupName);
                    if(bGroupLeader || !bSelf)
                    {
                        if(mManager != null)
                        {
                            mManager.gameObject.SetActive(false);
                        }
                        mBtnManager.gameObject.SetActive(true);
                    }
                    else
                    {
                        mBtnManager.gameObject.SetActive(false);
                        if(mManager != null)
                        {
                            mManager.gameObject.SetActive(mMemberInfo.Leader == 2 && dicGuildPositions != null && dicGuildPositions.ContainsKey(mMemberInfo.PositionID));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recycling list of GroupMemberCell rows, and also the event source through which the
        /// cells' bubbled clicks arrive.
        /// </summary>
        private LoopScrollRect mRect = null;
        private CToggleGroup mMainSortToogle = null;

        /// <summary>
        /// Group key from OnShow's first string, sent with every member query; the title uses the
        /// second string instead.
        /// </summary>
        private string mGroupName;
        /// <summary>
        /// Sort type last requested through SortMember.
        /// </summary>
        private AllianceService.MemberSortType mSortTabIndex;
        private CText mTitle;
        private Button mbtnClose;

        /// <summary>
        /// Event ids: 1001 is sent upward by the panel, while the 200x ids are raised by cells and
        /// then re-dispatched. The Events enum mirrors these values for listeners.
        /// </summary>
        public const int ON_QUERY_GROUP_MEMBER = 1001;
        public const int ON_CLICK_NAME = 2002;
        public const int ON_CLICK_MAINPOS = 2003;
        public const int ON_CLICK_MANAGER = 2004;

        /// <summary>
        /// The panel's events as its service listens for them; the member sort is event 2011.
        /// </summary>
        public enum Events
        {
            Event_ClosePanel = 99001,
            Event_SendCustomMsgAlliance = ON_QUERY_GROUP_MEMBER,
            Event_ClickName = ON_CLICK_NAME,
            Event_ClickMainPos = ON_CLICK_MAINPOS,
            Event_ClickManager = ON_CLICK_MANAGER,
            Event_MemberSort = 2011,
        }

        /// <summary>
        /// Group key from the most recent OnShow that carried a VarStore and a key.
        /// </summary>
        public string GroupName
        {
            get { return mGroupName; }
        }


        //ui背景
        private CRawImage mBg = null;
        //ui的遮罩
        private CRawImage mMask = null;

        public AllianceGroup()
            : base("AllianceGroup", true)
        {
        }

        /// <summary>
        /// Binds the frame widgets and the list. The background and mask load the same texture
        /// path. mMainSortToogle is used without a null check, so the "Member/Title" child must
        /// exist.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            //背景图片
            mBg = GetChild<CRawImage>("UIFrame/Bg");
            if(null != mBg)
            {
                API.UITools.SetRawImage((RawImage)mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }
            //ui的遮罩
            mMask = GetChild<CRawImage>("UIFrame/Mask");
            if(null != mMask)
            {
                API.UITools.SetRawImage((RawImage)mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            mTitle = GetChild<CText>("UIFrame/Text");

            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            if(mbtnClose != null)
            {
                mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            }

            mMainSortToogle = GetChild<CToggleGroup>("Member/Title");
            mMainSortToogle.OnNotifyToggleOnEvent.AddListener(OnSortToggleGroupChanged);

            mRect = GetChild<LoopScrollRect>("Member/Scroll");
            if(mRect != null)
            {
                // Rows are created as GroupMemberCell; their bubbled click events are caught here
                // by the panel's private handlers of the same names.
                mRect.SetCellClass<GroupMemberCell>();
                mRect.AddEventListener(ON_CLICK_NAME, OnClickName);
                mRect.AddEventListener(ON_CLICK_MAINPOS, OnClickMainPos);
                mRect.AddEventListener(ON_CLICK_MANAGER, OnClickManager);
            }
        }

        /// <summary>
        /// Expects wide string 0 as the group key and wide string 1 as the title name. With no
        /// VarStore or no key it changes nothing and sends no query.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            if(varStore == null)
            {
                return;
            }

            mGroupName = varStore.GetWideStr(0);
            string strGroupName = varStore.GetWideStr(1);

            if(mGroupName == null)
            {
                return;
            }

            //更新标题
            if(mTitle != null)
            {
                // Title is the localized AllianceMember001 text, then a space, then the display
                // name.
                mTitle.text = API.StringHelper.StringBuilder(API.Text.GetUIString("AllianceMember001"), " ", strGroupName);
            }

            QueryGroupMemberInfo();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Undoes OnStart's listeners and empties the list before the base teardown. Fields are
        /// nulled, so later calls such as OnGroupMemberInfos do nothing.
        /// </summary>
        public override void OnDestroy()
        {
            if(mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if(mMainSortToogle != null)
            {
                mMainSortToogle.OnNotifyToggleOnEvent.RemoveListener(OnSortToggleGroupChanged);
                mMainSortToogle = null;
            }

            if(mRect != null)
            {
                mRect.ClearCells(false);
                mRect.RemoveEventListener(ON_CLICK_NAME, OnClickName);
                mRect.RemoveEventListener(ON_CLICK_MAINPOS, OnClickMainPos);
                mRect.RemoveEventListener(ON_CLICK_MANAGER, OnClickManager);
                mRect = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// 加载联盟小组成员数据
        /// </summary>
        public void OnGroupMemberInfos(System.Collections.ArrayList groupMembers)
        {
            //填充到LoopList
            if(mRect != null)
            {
                // Replaces the list's data with the given members and rebuilds the cells starting
                // at index 0.
                mRect.SetObjectsToFill(groupMembers);
                mRect.RefillCells(0);
            }
        }

        /// <summary>
        /// Name clicks on other members are passed on unchanged to the panel's listener.
        /// </summary>
        private void OnClickName(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }
        /// <summary>
        /// Asks for confirmation first: the coordinates are inserted into the AllianceMember023
        /// text, and the original event is re-dispatched only from the message box's callback.
        /// Events without data are dropped.
        /// </summary>
        private void OnClickMainPos(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if(evt != null && evt.data != null)
            {
                string strPos = API.Text.GetUIString("AllianceMember023", evt.data.GetInt(0), evt.data.GetInt(1));
                API.CommonUI.ShowMsgBox(strPos, MessageBoxType.OK_CANCEL, delegate (VarStore store)
                {
                    DispatchEvent(bEvent);
                });
            }
        }
        private void OnClickManager(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// Requests closing by dispatching UIEVENT_CLOSE; the panel does not hide itself here.
        /// </summary>
        void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        /// <summary>
        /// 请求加载小组成员数据
        /// </summary>
        public void QueryGroupMemberInfo()
        {
            // Sends the sort value 29 as the first int and the group key as a wide string under
            // ON_QUERY_GROUP_MEMBER.
            VarStore param = VarStore.CreateVarStore();
            //排序  MemberSortType
            param.AddInt(29);
            //小组名称
            param.AddWideStr(mGroupName);
            DispatchEvent(new UIEvent(ON_QUERY_GROUP_MEMBER, param));
        }

        /// <summary>
        /// Same refill as OnGroupMemberInfos; a null mRect, as after OnDestroy, makes it do
        /// nothing.
        /// </summary>
        public void OnGroupMemberList (System.Collections.ArrayList groupMembers)
        {
            if (null != mRect)
            {
                mRect.SetObjectsToFill (groupMembers);
                mRect.RefillCells (0);
            }
        }

        /// <summary>
        /// The toggle index is cast straight to MemberSortType, so the toggle order under
        /// "Member/Title" must match that enum's values. Sorts started from a toggle pass false for
        /// sortMe.
        /// </summary>
        void OnSortToggleGroupChanged(CToggle toggle)
        {
            SortMember((AllianceService.MemberSortType)toggle.ToggleIndex, false);
        }

        /// <summary>
        /// 重新排序
        /// </summary>
        /// <param name="sortType"></param>
        public void SortMember(AllianceService.MemberSortType sortType, bool sortMe)
        {
            mSortTabIndex = sortType;
            VarStore param = VarStore.CreateVarStore();
            //排序  MemberSortType
            param.AddInt((int)mSortTabIndex);
            param.AddBool(sortMe);
            DispatchEvent(new UIEvent(2011, param));
        }

    }
}
