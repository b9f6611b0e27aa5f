/*
 * Runs the alliance group panel: Start shows the panel and subscribes to its UI events and to the
 * server's group-member and group-change replies, and Stop undoes both and drops the panel
 * reference, so reply handlers that find a null panel do nothing. Member data arrives in numbered
 * packets that OnGroupMemberList stitches into mMemberList, keyed by name; once the last expected
 * packet is in, the list is sorted through AllianceService and a copy goes to the panel. Clicks on
 * names, main positions and manager buttons open other services or move the world map, and a
 * successful group change re-queries the members.
 */
using Civilization.Core.Timer;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Core.Interface;
using Civilization.GameLogic.Event;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Civilization.GameLogic.Delegate;
using UnityEngine;

namespace Civilization.GameLogic.Service {
    public class AllianceGroupService : BaseService{
        /// <summary>
        /// Set only between Start and Stop; the server-reply handlers check it for null before
        /// reading anything.
        /// </summary>
        private AllianceGroup mPanel;
        /// <summary>
        /// Number of the next member packet expected; reset to 0 whenever packet 0 arrives.
        /// </summary>
        private int currentIndex = 0;
        /// <summary>
        /// Members gathered across packets for the current query; cleared when packet 0 arrives and
        /// on Destroy.
        /// </summary>
        private List<GroupMemberInfo> mMemberList = new List<GroupMemberInfo>();

        public AllianceGroupService() {

        }

        public override bool Create() {
            if (!base.Create()) {
                return false;
            } 
            return true;
        }

        public override bool Start(VarStore varStore = null) {
            if (!base.Start(varStore)) {
                return false;
            }
            // The panel must exist before listeners are attached, and Stop removes these same
            // listeners before hiding it.
            mPanel = Helper.GUI.ShowPanel<AllianceGroup>(varStore);
            mPanel.AddEventListener((int)AllianceGroup.Events.Event_ClosePanel, OnCloseHandler);
            mPanel.AddEventListener((int)AllianceGroup.Events.Event_SendCustomMsgAlliance, OnSendCustomMsgAlliance);
            mPanel.AddEventListener((int)AllianceGroup.Events.Event_ClickName, OnClickName);
            mPanel.AddEventListener((int)AllianceGroup.Events.Event_ClickMainPos, OnClickMainPos);
            mPanel.AddEventListener((int)AllianceGroup.Events.Event_ClickManager, OnClickManager);
            mPanel.AddEventListener((int)AllianceGroup.Events.Event_MemberSort, OnClickSort);
            // The three group-change replies share one handler; Stop removes all four of these
            // subscriptions.
            API.Event.Add(EventDefine.SC_GUILD_RESPONSE_GROUP_MEM_INFO, OnGroupMemberList);
            API.Event.Add(EventDefine.SC_GUILD_BE_MOVE_OUT_GROUP_RESULT, OnMemberChangeResult);
            API.Event.Add(EventDefine.SC_GUILD_BE_MOVE_TO_GROUP_RESULT, OnMemberChangeResult);
            API.Event.Add(EventDefine.SC_GUILD_CLEAR_GROUP_RESULT, OnMemberChangeResult);
            return true;
        }

        public override bool Stop() {
            if (!base.Stop()) {
                return false;
            }
            API.Event.Remove(EventDefine.SC_GUILD_CLEAR_GROUP_RESULT, OnMemberChangeResult);
            API.Event.Remove(EventDefine.SC_GUILD_BE_MOVE_OUT_GROUP_RESULT, OnMemberChangeResult);
            API.Event.Remove(EventDefine.SC_GUILD_BE_MOVE_TO_GROUP_RESULT, OnMemberChangeResult);
            API.Event.Remove(EventDefine.SC_GUILD_RESPONSE_GROUP_MEM_INFO, OnGroupMemberList);
            mPanel.RemoveEventListener((int)AllianceGroup.Events.Event_ClickName, OnClickName);
            mPanel.RemoveEventListener((int)AllianceGroup.Events.Event_ClickMainPos, OnClickMainPos);
            mPanel.RemoveEventListener((int)AllianceGroup.Events.Event_ClickManager, OnClickManager);
            mPanel.RemoveEventListener((int)AllianceGroup.Events.Event_SendCustomMsgAlliance, OnSendCustomMsgAlliance);
            mPanel.RemoveEventListener((int)AllianceGroup.Events.Event_ClosePanel, OnCloseHandler);
            mPanel.RemoveEventListener((int)AllianceGroup.Events.Event_MemberSort, OnClickSort);
            // Only hidden here; the panel is destroyed in Destroy.
            Helper.GUI.HidePanel<AllianceGroup>();
            mPanel = null;
            return true;
        }

        public override bool Destroy() {
            if (!base.Destroy()) {
                return false;
            }
            if (mMemberList != null) {
                mMemberList.Clear();
            }
            Helper.GUI.DestroyPanel<AllianceGroup>();
            return true;
        }

        public override bool Reset() {
            if (!base.Reset()) {
                return false;
            }
            return true;
        }

        private void OnClickName(BubbleEventBase bEvent) {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent && null != uiEvent.data) {
                // The event data is passed on unchanged as the role panel's start data.
                API.UIService.Open<RoleInfoPanelService>(uiEvent.data);
            }
        }

        private void OnClickMainPos(BubbleEventBase bEvent) {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent && null != uiEvent.data) {
                // Closes this service first, then the main alliance panel when its service is
                // running, and only then asks the world map to move to the position carried in the
                // event data.
                API.UIService.Close<AllianceGroupService>();
                if (API.DataService.StateRunning<AllianceService>()) {
                    API.DataService.Get<AllianceService>().ClosePanelService();
                }
                API.Event.Send(EventDefine.WorldMap_GotoPos, uiEvent.data);
            }
        }

        private void OnClickManager(BubbleEventBase bEvent) {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent && null != uiEvent.data) {
                API.UIService.Open<AllianceManagerService>(uiEvent.data);
            }
        }

        private void OnSendCustomMsgAlliance(BubbleEventBase bEvent) {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent) {
                // Unlike the click handlers, the data is not checked for null here; it is
                // forwarded as-is on the alliance UI channel.
                Helper.Net.SendCustom(UITypeDefine.kAllianceUI, uiEvent.data);
            }
        }

        private void OnCloseHandler(BubbleEventBase bEvent) {
            API.UIService.Close<AllianceGroupService>();
        }

        private void OnGroupMemberList(ObjectEvent oEvent) {
            if (null == oEvent) {
                return;
            }
            if (mMemberList == null) {
                return;
            }
            VarStore varStore = oEvent.data;
            if (null == varStore || mPanel == null) {
                return;
            }
            // Slots before 3 are not read. Header: slot 3 is the total packet count, slot 4 this
            // packet's number, slot 5 its member count; members follow from slot 6.
            int index = 3;
            int totalQuery = varStore.GetInt(index++);
            int currentSend = varStore.GetInt(index++);
            // Packet 0 starts a new query, so gathering restarts even if an earlier query never
            // finished.
            if (currentSend == 0) {
                currentIndex = 0;
                mMemberList.Clear();
            }
            int count = varStore.GetInt(index++);
            // Only the next expected packet is read; any other is dropped without touching the
            // list. Example: with a total of 3, packets 0, 1 and 2 move currentIndex to 1, 2 and
            // 3, and the third one triggers the update.
            if (currentSend == currentIndex) {
                currentIndex++;
                if (count > 0) {
                    for (int i = 0; i < count; i++) {
                        // Each member occupies 16 consecutive slots, so member k starts at slot 6
                        // + 16k; the reads must stay in this order.
                        GroupMemberInfo memberInfo = new GroupMemberInfo();
                        memberInfo.Name = varStore.GetWideStr(index++);
                        memberInfo.TotalContri = varStore.GetInt(index++);
                        memberInfo.WeekContri = varStore.GetInt(index++);
                        memberInfo.TotalExploit = varStore.GetInt(index++);
                        memberInfo.WeekExploit = varStore.GetInt(index++);
                        memberInfo.Influence = varStore.GetInt(index++);
                        memberInfo.Area = varStore.GetInt(index++);
                        memberInfo.MainPosX = varStore.GetInt(index++);
                        memberInfo.MainPosY = varStore.GetInt(index++);
                        memberInfo.Identity = varStore.GetInt(index++);
                        memberInfo.Leader = varStore.GetInt(index++);
                        memberInfo.Level = varStore.GetInt(index++);
                        memberInfo.Nobility = varStore.GetInt(index++);
                        // Read here but parsed below, after the two attack scores that follow it
                        // in the stream.
                        string ass = varStore.GetWideStr(index++);
                        memberInfo.WeekAtkScore = varStore.GetInt(index++); //当前周的攻城值
                        memberInfo.HistoryAtkScore = varStore.GetInt(index++); //历史累计攻城值
                        // PositionID is set only when the string holds at least one ';', using the
                        // text before the first one; otherwise it keeps its default.
                        string[] values = ass.Split(char.Parse(";"));
                        if (values.Length > 1) {
                            memberInfo.PositionID = int.Parse(values[0]);
                        }
                        // Every member is tagged with whatever group name the panel holds at the
                        // time.
                        memberInfo.GroupName = mPanel.GroupName;
                        bool isExite = false;
                        // A name already in the list keeps its first entry; later copies are
                        // discarded.
                        for (int j = 0; j < mMemberList.Count; j++) {
                            if (mMemberList[j].Name == memberInfo.Name) {
                                isExite = true;
                            }
                        }
                        if (!isExite) {
                            mMemberList.Add(memberInfo);
                        }
                    }
                }
                // Once all expected packets are in, the list is shown with the default sort.
                if (currentIndex >= totalQuery) {
                    OnSortMembersToUI(AllianceService.MemberSortType.Default,false);
                }
            }
        }

        private void OnClickSort(BubbleEventBase bEvent) {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent && null != uiEvent.data) {
                VarStore var = uiEvent.data;
                // Slot 0 of the panel's data is the sort type and slot 1 a flag.
                OnSortMembersToUI((AllianceService.MemberSortType)var.GetInt(0), var.GetBool(1));
            }
        }
        //Be_MOVE_TO_GROUP，Be_MOVE_OUT_GROUP，CLEAR_GROUP
        private void OnMemberChangeResult(ObjectEvent oEvent) {
            // On a result of 1 in slot 3, re-queries this group's members, refreshes
            // AllianceMemberService if it is running and closes AllianceManagerService if it is
            // open; any other result is ignored.
            if (null == oEvent) {
                return;
            }
            VarStore varStore = oEvent.data;
            if (null == varStore || mPanel == null) {
                return;
            }
            int index = 3;
            int result = varStore.GetInt(index++);
            if (result == 1) {
                mPanel.QueryGroupMemberInfo();
                if (API.UIService.StateRunning<AllianceMemberService>()) {
                    API.UIService.Get<AllianceMemberService>().OnQueryGroupInfos();
                }
                if (API.UIService.StateRunning<AllianceManagerService>()) {
                    API.UIService.Close<AllianceManagerService>();
                }
            }
        }

        /// <summary>
        /// Needs AllianceService running, otherwise nothing is sorted or shown. Each listed type
        /// hands mMemberList to that service's sort and then gives the panel a new ArrayList copy
        /// of it; a type not listed here does nothing.
        /// </summary>
        private void OnSortMembersToUI(AllianceService.MemberSortType sortType, bool sortMe) {
            if (!API.DataService.StateRunning<AllianceService>()) {
                return;
            }
            AllianceService service = API.DataService.Get<AllianceService>();
            switch (sortType) {
                case AllianceService.MemberSortType.Default:
                    service.SortMembersList(mMemberList, AllianceService.MemberSortType.Default);
                    mPanel.OnGroupMemberList(new ArrayList(mMemberList));
                    break;
                case AllianceService.MemberSortType.Level:
                    service.SortMembersList(mMemberList, AllianceService.MemberSortType.Level);
                    mPanel.OnGroupMemberList(new ArrayList(mMemberList));
                    break;
                case AllianceService.MemberSortType.AtkScore:
                    service.SortMembersList(mMemberList, AllianceService.MemberSortType.AtkScore);
                    mPanel.OnGroupMemberList(new ArrayList(mMemberList));
                    break;
                case AllianceService.MemberSortType.Exploit:
                    service.SortMembersList(mMemberList, AllianceService.MemberSortType.Exploit);
                    mPanel.OnGroupMemberList(new ArrayList(mMemberList));
                    break;
                case AllianceService.MemberSortType.Nobility:
                    service.SortMembersList(mMemberList, AllianceService.MemberSortType.Nobility);
                    mPanel.OnGroupMemberList(new ArrayList(mMemberList));
                    break;
            }
        }
    }
}
