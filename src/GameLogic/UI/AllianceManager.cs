/*
 * Builds the action menu for one selected alliance member. Each show reads the member and a mode
 * from the VarStore, picks one of four layouts by mode and by whether the member is the local
 * role, and fills a container with buttons cloned from a template. Each button handler packs a
 * VarStore, whose leading int differs per action and is usually followed by the member's name, and
 * dispatches it as a SEND_CSMSG_ALLIANCE event; some actions first ask for OK/Cancel. OnStart must
 * run before OnShow, because it resolves the template, container and position config that button
 * creation needs.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Core.Var;
using UnityEngine.UI;
using Civilization.GameLogic.Service;
using UnityEngine.Events;
using Civilization.GameLogic.Manager;
using Civilization.Core.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel whose state belongs to the latest OnShow: the click handlers later read mMemberInfo,
    /// and the buttons in mButtons are the ones destroyed on the next show or on destroy.
    /// </summary>
    public class AllianceManager : IPanel
    {
        public const int SEND_CSMSG_ALLIANCE = 1001;
        public const int ON_OPEN_ASSIGN = 1002;

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum Events
        {
            Event_ClosePanel = 99001,
            /// <summary>
            /// These two members share values with the public constants, so code comparing against
            /// either the enum or the int matches the same dispatched event.
            /// </summary>
            Event_SendCustomMsgAlliance = SEND_CSMSG_ALLIANCE,
            Event_OpenAssignPos = ON_OPEN_ASSIGN,
        }

        private Button mbtnShade;
        private Button mbtnClose;
        /// <summary>
        /// Template object cloned by CreateItemButton; mBtnsParent is the container the clones are
        /// parented under.
        /// </summary>
        private GameObject mButton;
        private Transform mBtnsParent;

        //选中的成员
        private MemberBase mMemberInfo;
        //创建的button集合
        private List<Button> mButtons;

        /// <summary>
        /// Position config used by SytleOperateOther to compare ColorLv ranks; it is set to null in
        /// OnDestroy.
        /// </summary>
        private PositionConfSerializer mPositionConfSerial;


        public AllianceManager() : base("AllianceManager", true)
        {

        }

        public override void OnStart()
        {
            // The shade and the close button share one handler, so tapping the backdrop also
            // closes the panel.
            mbtnShade = GetChild<Button>("UIFrame/shade");
            mbtnShade.onClick.AddListener(OnClickBtnCloseHandler);
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mButton = GetChild("Button");
            mBtnsParent = GetChild<Transform>("Btns");

            mPositionConfSerial = API.Serial.GetSerializer<PositionConfSerializer>();
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            // Slot 0 holds the selected member; if it is missing or not a MemberBase, the method
            // returns before clearing, so buttons from the previous show stay on screen.
            mMemberInfo = varStore.GetObject(0) as MemberBase;
            if (mMemberInfo == null)
            {
                return;
            }

            // A fresh list on each show. Buttons made by an earlier show are destroyed first,
            // and the latest list is cleaned up in OnDestroy.
            if (mButtons != null)
            {
                for (int i = 0; i < mButtons.Count; i++)
                {
                    DestroyButton(mButtons[i]);
                }
            }
            mButtons = new List<Button>();
            //创建按钮的方式 0：全联盟直接操作  1：组内编辑操作
            int opType = varStore.GetInt(1);
            // The self check compares names, not ids, and any opType other than 0 or 1 creates no
            // buttons at all.
            if (opType == 0)
            {
                //是本人
                if (API.Role.Name == mMemberInfo.Name)
                {
                    //你自己
                    SytleOperateSelf();
                }
                else
                {
                    SytleOperateOther();
                }
            }
            else if (opType == 1)
            {
                if (API.Role.Name == mMemberInfo.Name)
                {
                    SytleOperateSelfInGroup();
                }
                else
                {
                    SytleOperateOtherInGroup();
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Each listener is removed before its reference is dropped, and base.OnDestroy is
            // called only after the panel's own cleanup.
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if(mbtnShade != null)
            {
                mbtnShade.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnShade = null;
            }

            if(mButtons != null)
            {
                for(int i = 0; i < mButtons.Count; i++)
                {
                    DestroyButton(mButtons[i]);
                }
            }

            if(mPositionConfSerial != null)
            {
                mPositionConfSerial = null;
            }

            base.OnDestroy();
        }

        private void SytleOperateSelf()
        {
            // A leader gets dismiss instead of exit; the cancel-demise option appears only while
            // the member's DemiseTime is above zero.
            if (API.Role.GuildPosition == AllianceService.LeaderID)
            {
                CreateItemButton(API.Text.GetUIString("AllianceManager005"), OnClickDismissHandler);
                if (mMemberInfo.DemiseTime > 0)
                {
                    CreateItemButton(API.Text.GetUIString("AllianceManager013"), OnClickCancelDemiseHandler);
                }
            }
            else
            {
                CreateItemButton(API.Text.GetUIString("AllianceManager003"), OnClickExitHandler);
                // Only positions numbered above LeaderID get the dimission button; a role at
                // LeaderID takes the other branch, and lower values get exit alone.
                if (API.Role.GuildPosition > AllianceService.LeaderID)
                {
                    CreateItemButton(API.Text.GetUIString("AllianceManager004"), OnClickDimissionHandler);
                }
            }
        }

        private void SytleOperateOther()
        {
            var allianceService = API.DataService.Get<AllianceService>();
            // Either the member or the service being absent leaves this layout with no buttons.
            if (mMemberInfo == null || allianceService == null)
            {
                return;
            }
            //这个人的组别中的职位
            Dictionary<int, string> groupNames = allianceService.PositionName(mMemberInfo.GroupName);

            //改变组
            if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_GROUP_MANAGER))
            {
                // groupNames is keyed by position id, so the viewer's own GuildPosition being a
                // key decides remove-from-group versus invite-to-group.
                if (groupNames.ContainsKey(API.Role.GuildPosition))   //如果在组里，则显示组内踢人
                {
                    CreateItemButton(API.Text.GetUIString("AllianceManager011"), OnClickRemoveInGroupHandler);
                }
                else
                {
                    CreateItemButton(API.Text.GetUIString("AllianceManager001"), OnClickGroupHandler);
                }
            }

            //盟主剔除权限为全部,其他人需要有文案
            if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_EXPEL_MEMBER) && (mMemberInfo.PositionID == AllianceService.MemberID))
            {
                // Expel needs both the right and a target whose PositionID equals MemberID, so
                // members holding any other position cannot be expelled from this menu.
                CreateItemButton(API.Text.GetUIString("AllianceManager002"), OnClickRemoveHandler);
            }

            if (API.Role.GuildPosition == AllianceService.LeaderID)
            {
                // Transfer is offered only when the viewer's position equals LeaderID, with no
                // right check.
                CreateItemButton(API.Text.GetUIString("AllianceManager006"), OnClickTransferLeaderHandler);
            }

            //盟主和左护法右护法可以改变职位
            if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_TABLE_MODIFY) || API.Role.GuildPosition == AllianceService.LeaderID)
            {
                bool enable = false;
                // Both ranks default to 5 when the config has no entry for a position, so two
                // unconfigured positions compare equal.
                int selfColorLv = 5;
                PositionConfInfo selfPositionInfo = mPositionConfSerial.GetPositionConfInfoByID(API.Role.GuildPosition);
                if(selfPositionInfo != null)
                {
                    selfColorLv = selfPositionInfo.ColorLv;
                }
                int otherColorLv = 5;
                PositionConfInfo otherPositionInfo = mPositionConfSerial.GetPositionConfInfoByID(mMemberInfo.PositionID);
                if(otherPositionInfo != null)
                {
                    otherColorLv = otherPositionInfo.ColorLv;
                }
                
                // Lower ColorLv outranks higher: self 1 against other 3 enables the buttons, while
                // 3 against 3 or 5 against 5 leaves them shown but not interactable.
                enable = selfColorLv < otherColorLv;

                CreateItemButton(API.Text.GetUIString("AllianceManager009"), OnClickPostionAssignHandler, enable);

                // Removing a position is offered only for targets whose PositionID is above
                // LeaderID, and it uses the same enable flag as assignment.
                if (mMemberInfo.PositionID > AllianceService.LeaderID)
                {
                    CreateItemButton(API.Text.GetUIString("AllianceManager010"), OnClickExpelPositionHandler, enable);
                }
            }
        }

        //是本人，在组内操作
        private void SytleOperateSelfInGroup()
        {
            // The only action in group mode for yourself is dismissing the group.
            CreateItemButton(API.Text.GetUIString("AllianceManager012"), OnClickDismissGroupHandler);
        }

        //不是本人，在组内操作
        private void SytleOperateOtherInGroup()
        {
            // Group mode offers only the group invite or removal buttons, using the same
            // membership test as SytleOperateOther.
            var allianceService = API.DataService.Get<AllianceService>();
            if(allianceService == null)
            {
                return;
            }

            //这个人的组别中的职位
            Dictionary<int, string> groupNames = allianceService.PositionName(mMemberInfo.GroupName);

            //改变组
            if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_GROUP_MANAGER))
            {
                if (groupNames.ContainsKey(API.Role.GuildPosition))   //如果在组里，则显示踢出组
                {
                    CreateItemButton(API.Text.GetUIString("AllianceManager011"), OnClickRemoveInGroupHandler);
                }
                else
                {
                    CreateItemButton(API.Text.GetUIString("AllianceManager001"), OnClickGroupHandler);
                }
            }
        }

        private void OnClickBtnCloseHandler()
        {
            // Closing is requested by event rather than hiding the panel directly.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        private void OnClickIdentityUpHandler()
        {
            // The up and down handlers build the same request and differ only in the trailing int,
            // 1 here and 0 in the down handler.
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(22);
            store.AddWideStr(mMemberInfo.Name);
            store.AddInt(1);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, store));
        }

        private void OnClickIndentityDownHandler()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(22);
            store.AddWideStr(mMemberInfo.Name);
            store.AddInt(0);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, store));
        }
        //转让盟主
        private void OnClickTransferLeaderHandler()
        {
            string msg = API.Text.GetUIString("AllianceManager006");
            // The request is built and sent only inside okCallBack, so Cancel sends nothing, and
            // mMemberInfo is read when OK is pressed.
            API.CommonUI.ShowMsgBox(msg, MessageBoxType.OK_CANCEL, okCallBack: (store) =>
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(31);
                vs.AddWideStr(mMemberInfo.Name);
                DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, vs));

            });
        }

        //解散联盟
        private void OnClickDismissHandler()
        {
            // The confirm text embeds the cooldown string from GetQuitAllianceTimeStr, which is
            // empty if that lookup fails.
            string msg = API.Text.GetUIString("UIAlliance053", GetQuitAllianceTimeStr());
            API.CommonUI.ShowMsgBox(msg, MessageBoxType.OK_CANCEL, okCallBack: (store) =>
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(12);
                vs.AddWideStr(mMemberInfo.Name);
                DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, vs));
            });
        }

        // 请求Member的信息
        public void QueryMemberList()
        {
            // This request carries only its leading int and is sent after the group actions so the
            // member list is fetched again.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(8);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, var));
        }

        private string GetQuitAllianceTimeStr()
        {
            // Returns an empty string when either the world-trend service or the config serializer
            // is unavailable.
            string quitTimeStr = string.Empty;

            var gameConfigSer = API.Serial.GetSerializer<GameConfigSerializer>();

            var worldSer = API.DataService.Get<WorldTrendDataService>();
            if (worldSer == null || gameConfigSer == null)
            {
                return quitTimeStr;
            }

            // The era id picks both the text key and the config key, TimeType7 with
            // PeaceEraGuildCD at zero or below and TimeType8 with OtherEraGuildCD otherwise.
            if(worldSer.CurAgeId <= 0)//和平年代
            {
                quitTimeStr = API.Text.GetUIString("TimeType7", gameConfigSer.GetGameConfigById("PeaceEraGuildCD"));
            }
            else//非和平年代
            {
                quitTimeStr = API.Text.GetUIString("TimeType8", gameConfigSer.GetGameConfigById("OtherEraGuildCD"));
            }

            return quitTimeStr;
        }

        //退出联盟
        private void OnClickExitHandler()
        {
            // Exit shares the cooldown text but sends no name, so the request concerns the local
            // role.
            string msg = API.Text.GetUIString("UIAlliance051", GetQuitAllianceTimeStr()); 
            API.CommonUI.ShowMsgBox(msg, MessageBoxType.OK_CANCEL, okCallBack: (store) =>
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(10);
                DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, vs));
            });
        }

        //禅让
        private void OnClickDimissionHandler()
        {
            // Sent without confirmation and without a name, so the request concerns only the local
            // role.
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt(23);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, vs));
        }

        //请离联盟
        private void OnClickRemoveHandler()
        {
            // Unlike exit, removal sends the selected member's name after the leading int.
            string msg = API.Text.GetUIString("UIAlliance052", GetQuitAllianceTimeStr());  
            API.CommonUI.ShowMsgBox(msg, MessageBoxType.OK_CANCEL, okCallBack: (store) =>
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(11);
                vs.AddWideStr(mMemberInfo.Name);
                DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, vs));
            });
        }

        //解散自己所在的组 注:调用sendMsg发消息的时候，必须要填写自己的职位
        private void OnClickDismissGroupHandler()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(21);
            // The second value is the local role's position string, not a member name.
            store.AddWideStr(API.Role.GuildPositionStr);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, store));

            QueryMemberList();
        }

        //邀请加入组
        private void OnClickGroupHandler()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(18);
            var.AddWideStr(mMemberInfo.Name);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, var));

            // The invite is followed at once by a member-list request; the panel stays open.
            QueryMemberList();
        }

        //剔除出组
        private void OnClickRemoveInGroupHandler()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(20);
            var.AddWideStr(mMemberInfo.Name);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, var));

            QueryMemberList();

            // Removal is the only group action that also closes the panel, after the refresh
            // request is dispatched.
            OnClickBtnCloseHandler();
        }

        //联盟职位
        private void OnClickPostionAssignHandler()
        {
            // Unlike the other handlers this sends ON_OPEN_ASSIGN with only the name and no
            // leading int, leaving the assignment to whatever handles that event.
            VarStore var = VarStore.CreateVarStore();
            var.AddWideStr(mMemberInfo.Name);
            DispatchEvent(new UIEvent(ON_OPEN_ASSIGN, var));
        }

        //职位免除
        private void OnClickExpelPositionHandler()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(24);
            store.AddWideStr(mMemberInfo.Name);
            // Sent without confirmation; the button may be present but not interactable per the
            // ColorLv check.
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, store));
        }

        private void OnClickCancelDemiseHandler()
        {
            // Carries only its leading int; the button is shown only to a leader whose own
            // DemiseTime is above zero.
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt(32);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, vs));
        }

        protected void CreateItemButton(string name, UnityAction action, bool interactable = true)
        {
            // mButton must have been resolved by OnStart and mButtons created by OnShow, or this
            // clone cannot be made or tracked.
            GameObject btnItem = Helper.Asset.Instantiate(mButton) as GameObject;
            // The clone is activated explicitly so it shows whatever the template's own active
            // state is.
            btnItem.SetActive(true);
            btnItem.transform.SetParent(mBtnsParent);
            // SetParent keeps the world transform by default, so scale and local position are
            // reset to sit cleanly in the container.
            btnItem.transform.localScale = Vector3.one;
            btnItem.transform.localPosition = Vector3.zero;

            CText text = btnItem.GetComponentInChildren<CText>();
            if (text != null)
            {
                text.text = name;
            }
            Button btn = btnItem.GetComponent<Button>();
            // Only clones carrying a Button are given the action and added to mButtons, so only
            // those are later removed by DestroyButton.
            if (btn != null)
            {
                btn.interactable = interactable;
                btn.onClick.AddListener(action);
                mButtons.Add(btn);
            }
        }

        protected void DestroyButton(Button button)
        {
            // Listeners are cleared before the object is destroyed so no handler stays attached to
            // the discarded button.
            button.onClick.RemoveAllListeners();
            Helper.Asset.Destroy(button.gameObject);
        }

    }
}
