/*
 * Runs the alliance member screen: Start shows the AllianceMember panel, connects its UI events to
 * handlers, and subscribes to the guild server messages. Stop undoes both before it hides the
 * panel and drops the reference. Server payloads are read from a VarStore starting at index 3.
 * Member list pages are collected into mMemberList, deduplicated by name, then sorted through
 * AllianceService and pushed to the panel. A successful position, demise or cancel result makes
 * the panel request the member list again. Destroy clears the cached list and asks a running
 * AlliancePanelService to query the alliance position again.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class AllianceMemberService : BaseService
    {
        /// <summary>
        /// Set in Start and set to null in Stop. Every server handler returns early while it is
        /// null, so replies that arrive outside that window do not touch the UI.
        /// </summary>
        private AllianceMember mPanel;
        /// <summary>
        /// Holds the members gathered across paged member-list messages. It is reset when a page
        /// with handler id 0 arrives and cleared in Destroy.
        /// </summary>
        private List<MemberInfo> mMemberList = new List<MemberInfo>();
        /// <summary>
        /// Copy of API.Role.GuildOperator, taken when page 0 arrives and written into each parsed
        /// MemberInfo.Operated.
        /// </summary>
        private bool bOperator;
        /// <summary>
        /// Demise value from the last demise-info message, with 0 meaning none pending. It is set
        /// back to 0 on a successful cancel and copied onto header rows while pages are parsed.
        /// </summary>
        private long mDemiseTime = 0;

        /// <summary>
        /// Last sort type applied, reused whenever a new page arrives so that a refreshed list
        /// keeps the chosen order. It starts at the enum's default value.
        /// </summary>
        private AllianceService.MemberSortType mMemberSortType;

        /// <summary>
        /// Filled in Start from the first object of the start VarStore. It is null when that object
        /// is not an AllianceInfo or the store is empty.
        /// </summary>
        private AllianceInfo mAllianceInfo;

        // WorldMap
        private int mCoordX;
        /// <summary>
        /// Saved by OnClickMainPos because, outside the main scene, the map jump runs later in
        /// OnEffectPlayCompleteReverse.
        /// </summary>
        private int mCoordY;

        /// <summary>
        /// Page id expected next from the server. Pages whose handler id differs are not appended.
        /// </summary>
        private int currentIndex;

        public AllianceMemberService() { }

        #region BaseService

        public override bool Create()
        {
            if (!base.Create())
                return false;
            return true;
        }

        /// <summary>
        /// Starts the service only if the base Start succeeds. It passes the same VarStore on to
        /// the panel and stays subscribed to every message listed here until Stop.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
                return false;

            if (varStore != null)
            {
                // The store is optional; without it or with no entries, mAllianceInfo keeps its
                // previous value.
                if (varStore.GetCount() > 0)
                {
                    mAllianceInfo = varStore.GetObject() as AllianceInfo;
                }
            }

            mPanel = Helper.GUI.ShowPanel<AllianceMember>(varStore);
            mPanel.AddEventListener((int)AllianceMember.EventID.close, OnCloseHandler);
            mPanel.AddEventListener((int) AllianceMember.EventID.ClickGroupName, OnClickGroupName);
            mPanel.AddEventListener((int) AllianceMember.EventID.SendCustomMsgAlliance, OnSendCustomMsgAlliance);
            mPanel.AddEventListener((int) AllianceMember.EventID.ClickName, OnClickName);
            mPanel.AddEventListener((int)AllianceMember.EventID.ClickMainPos, OnClickMainPos);
            mPanel.AddEventListener((int) AllianceMember.EventID.ClickManager, OnClickManager);
            mPanel.AddEventListener((int) AllianceMember.EventID.ClickSort, OnClickSort);
            
            // The handlers registered here read nothing but the payload and mPanel, so the panel
            // must already exist before any of these messages can be handled.
            API.Event.Add(EventDefine.SC_GUILD_MEMBER_LIST, OnMemberList);
            API.Event.Add(EventDefine.SC_GUILD_APPLY_LIST, OnApplierList);
            API.Event.Add(EventDefine.SC_GUILD_RESPONSE_GROUP_NUM_INFO, OnGroupList);
            API.Event.Add(EventDefine.SC_GUILD_ACCEPT_RESULT, OnAcceptResult);
            API.Event.Add(EventDefine.SC_GUILD_REFUSE_RESULT, OnRefuseResult);
            API.Event.Add(EventDefine.SC_GUILD_DISMISS_RESULT, OnDismissAlliance);
            API.Event.Add(EventDefine.SC_GUILD_QUIT_RESULT, OnQuitAlliance);

            API.Event.Add(EventDefine.SC_GUILD_DEMISE_INFO, OnResponseDemiseInfo);

            // Eight different result messages share OnMemberChangeResult, because each of them
            // needs the same refresh when it succeeds.
            API.Event.Add(EventDefine.SC_GUILD_LEAVE_POS_RESULT, OnMemberChangeResult);
            API.Event.Add(EventDefine.SC_GUILD_ASSIGN_POS, OnMemberChangeResult);
            API.Event.Add(EventDefine.SC_GUILD_REPLACE_POS_RESULT, OnMemberChangeResult);
            API.Event.Add(EventDefine.SC_GUILD_EXPEL_POS_RESULT, OnMemberChangeResult);
            API.Event.Add(EventDefine.SC_GUILD_IDENTITY_CHANGE_RESULT, OnMemberChangeResult);
            API.Event.Add(EventDefine.SC_GUILD_FIRE_RESULT, OnMemberChangeResult);
            API.Event.Add(EventDefine.SC_GUILD_BE_MOVE_TO_GROUP_RESULT, OnMemberChangeResult);
            API.Event.Add(EventDefine.SC_GUILD_DEMISE_HEADER, OnMemberChangeResult);
            API.Event.Add(EventDefine.SC_GUILD_REQUEST_DEMISE, OnResponseDemiseResult);
            API.Event.Add(EventDefine.SC_GUILD_CANCEL_DEMISE_RESULT, OnResponseCancelDemise);
            return true;
        }

        /// <summary>
        /// Removes the same server handlers and panel listeners that Start added, then hides the
        /// panel. The reference is cleared last so the handlers' null checks skip UI work
        /// afterwards.
        /// </summary>
        public override bool Stop()
        {
            if (!base.Stop())
                return false;
            API.Event.Remove(EventDefine.SC_GUILD_CANCEL_DEMISE_RESULT, OnResponseCancelDemise);
            API.Event.Remove(EventDefine.SC_GUILD_BE_MOVE_TO_GROUP_RESULT, OnMemberChangeResult);
            API.Event.Remove(EventDefine.SC_GUILD_FIRE_RESULT, OnMemberChangeResult);
            API.Event.Remove(EventDefine.SC_GUILD_IDENTITY_CHANGE_RESULT, OnMemberChangeResult);
            API.Event.Remove(EventDefine.SC_GUILD_LEAVE_POS_RESULT, OnMemberChangeResult);
            API.Event.Remove(EventDefine.SC_GUILD_REPLACE_POS_RESULT, OnMemberChangeResult);
            API.Event.Remove(EventDefine.SC_GUILD_ASSIGN_POS, OnMemberChangeResult);
            API.Event.Remove(EventDefine.SC_GUILD_DEMISE_HEADER, OnMemberChangeResult);
            API.Event.Remove(EventDefine.SC_GUILD_EXPEL_POS_RESULT, OnMemberChangeResult);

            API.Event.Remove(EventDefine.SC_GUILD_DEMISE_INFO, OnResponseDemiseInfo);

            API.Event.Remove(EventDefine.SC_GUILD_MEMBER_LIST, OnMemberList);
            API.Event.Remove(EventDefine.SC_GUILD_APPLY_LIST, OnApplierList);
            API.Event.Remove(EventDefine.SC_GUILD_RESPONSE_GROUP_NUM_INFO, OnGroupList);
            API.Event.Remove(EventDefine.SC_GUILD_ACCEPT_RESULT, OnAcceptResult);
            API.Event.Remove(EventDefine.SC_GUILD_REFUSE_RESULT, OnRefuseResult);
            API.Event.Remove(EventDefine.SC_GUILD_DISMISS_RESULT, OnDismissAlliance);
            API.Event.Remove(EventDefine.SC_GUILD_QUIT_RESULT, OnQuitAlliance);

            API.Event.Remove(EventDefine.SC_GUILD_REQUEST_DEMISE, OnResponseDemiseResult);

            mPanel.RemoveEventListener((int) AllianceMember.EventID.SendCustomMsgAlliance, OnSendCustomMsgAlliance);
            mPanel.RemoveEventListener((int)AllianceMember.EventID.close, OnCloseHandler);
            mPanel.RemoveEventListener((int) AllianceMember.EventID.ClickGroupName, OnClickGroupName);
            mPanel.RemoveEventListener((int) AllianceMember.EventID.ClickName, OnClickName);
            mPanel.RemoveEventListener((int) AllianceMember.EventID.ClickMainPos, OnClickMainPos);
            mPanel.RemoveEventListener((int) AllianceMember.EventID.ClickManager, OnClickManager);
            mPanel.RemoveEventListener((int) AllianceMember.EventID.ClickSort, OnClickSort);
            Helper.GUI.HidePanel<AllianceMember>();
            mPanel = null;
            return true;
        }

        /// <summary>
        /// Clears the member cache and destroys the panel. If the alliance panel service is still
        /// running, it asks that service to query the alliance position again so that screen is
        /// current once this one is gone.
        /// </summary>
        public override bool Destroy()
        {
            if (!base.Destroy())
                return false;

            if (mMemberList != null)
            {
                mMemberList.Clear();
            }

            Helper.GUI.DestroyPanel<AllianceMember>();
            if (API.UIService.StateRunning<AlliancePanelService>())
            {
                API.UIService.Get<AlliancePanelService>().OnQueryAlliancePosition();
            }
            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
                return false;
            return true;
        }

        #endregion

        /// <summary>
        /// Handles the panel's close event by closing this service through the UI service.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<AllianceMemberService>();
        }

        #region Click

        /// <summary>
        /// Opens the group service with the clicked entry's data. No group service opens when the
        /// event or its data is missing; the same holds for the name and manager clicks.
        /// </summary>
        private void OnClickGroupName(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                API.UIService.Open<AllianceGroupService>(uiEvent.data);
            }
        }

        private void OnClickName(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                API.UIService.Open<RoleInfoPanelService>(uiEvent.data);
            }
        }

        /// <summary>
        /// Moves the world map to the clicked member's main city. X and Y are read from the
        /// COORD_PARAM slots of the event data.
        /// </summary>
        private void OnClickMainPos(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                mCoordX = uiEvent.data.GetInt((int)COORD_PARAM.ID_X);
                mCoordY = uiEvent.data.GetInt((int)COORD_PARAM.ID_Y);

                // Closes the city panel and, if the alliance data service runs, its panel
                // services, so the map is not covered when the camera arrives.
                API.UIService.Close<AllianceCityPanelService>();
                if (API.DataService.StateRunning<AllianceService>())
                {
                    API.DataService.Get<AllianceService>().ClosePanelService();
                }

                // Outside the main scene the world scene is loaded first, and the jump waits for
                // the transition effect to finish. Inside it, the original data is forwarded at
                // once as WorldMap_GotoPos.
                if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                {
                    API.CommonUI.GotoWorldScene(mCoordX, mCoordY);
                    API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
                }
                else
                {
                    API.Event.Send(EventDefine.WorldMap_GotoPos, uiEvent.data);
                }
            }
        }

        /// <summary>
        /// Runs once after the scene transition effect. It jumps to the saved coordinates and
        /// unsubscribes itself, so later effect completions do not move the map again.
        /// </summary>
        private void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            WorldMapManager.Instance.OnWorldMapGotoPos(mCoordX, mCoordY);
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
        }

        private void OnClickManager(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                API.UIService.Open<AllianceManagerService>(uiEvent.data);
            }
        }

        /// <summary>
        /// Reads the panel's sort request. Slot 0 holds the sort type and slot 1 a flag asking the
        /// panel to find the player's own row instead of re-sorting.
        /// </summary>
        private void OnClickSort(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                VarStore varStore = uiEvent.data;
                OnSortMembersToUI((AllianceService.MemberSortType)varStore.GetInt(0), varStore.GetBool(1));
            }
        }

        // 发公会邮件
        private void OnSendCustomMsgAlliance(BubbleEventBase bEvent)
        {
            // Unlike the other click handlers, only the event is checked here. Its data, which may
            // be null, is sent as a MailGroupSend custom message.
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                Helper.Net.SendCustom((int)Protocal.MailGroupSend, uiEvent.data);
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Parses one page of the member list. The payload holds the user id, the page id and the
        /// item count, followed by sixteen values per member. Parsing stops silently when the
        /// event, the data or the panel is missing.
        /// </summary>
        private void OnMemberList(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore dataCacheStore = oEvent.data;
            if (dataCacheStore == null || mPanel == null)
                return;

            // The first three payload values are skipped, so fields start at index 3; the other
            // server handlers use the same layout.
            int index = 3;

            int userID = dataCacheStore.GetInt(index++);
            int handlerID = dataCacheStore.GetInt(index++);
            // Page 0 starts a new listing: the collected members are dropped, the expected page is
            // reset and the operator flag is read again.
            if (handlerID == 0)
            {
                mMemberList.Clear();
                currentIndex = 0;
                bOperator = API.Role.GuildOperator;
            }

            PositionConfSerializer mPositionSerializer = API.Serial.GetSerializer<PositionConfSerializer>();

            int itemCount = dataCacheStore.GetInt(index++);
            // Only the expected page is appended. For example, after pages 0 and 1 currentIndex is
            // 2, so a repeated page 1 adds nothing, yet the list is still sorted and shown below.
            if (handlerID == currentIndex)
            {
                currentIndex++;
                if (itemCount > 0)
                {
                    for (int i = 0; i < itemCount; i++)
                    {
                        MemberInfo tMemberInfo = new MemberInfo();
                        tMemberInfo.Name = dataCacheStore.GetWideStr(index++);
                        tMemberInfo.TotalContri = dataCacheStore.GetInt(index++);
                        tMemberInfo.WeekContri = dataCacheStore.GetInt(index++);
                        tMemberInfo.TotalExploit = dataCacheStore.GetInt(index++);
                        tMemberInfo.WeekExploit = dataCacheStore.GetInt(index++);
                        tMemberInfo.Influence = dataCacheStore.GetInt(index++);
                        tMemberInfo.Area = dataCacheStore.GetInt(index++);
                        tMemberInfo.MainPosX = dataCacheStore.GetInt(index++);
                        tMemberInfo.MainPosY = dataCacheStore.GetInt(index++);
                        tMemberInfo.Identity = dataCacheStore.GetInt(index++);
                        // The demise value goes onto the header row every time, and onto a
                        // header-select row only while a demise is pending. Because it comes from
                        // mDemiseTime, the demise info must have arrived before this page for the
                        // value to appear.
                        if (tMemberInfo.Identity == (int) AllianceService.VOTE_WAY.GUILD_POS_HEADER ||
                            (tMemberInfo.Identity == (int) AllianceService.VOTE_WAY.GUILD_POS_HEADER_SELECT &&
                             mDemiseTime > 0))
                        {
                            tMemberInfo.DemiseTime = mDemiseTime;
                        }
                        
                        // The position arrives as "id;name;type". With fewer than three parts, the
                        // position fields keep their defaults and the string is only consumed.
                        string strPosition = dataCacheStore.GetWideStr(index++);
                        string[] posParams = strPosition.Split(';');
                        if (posParams.Length > 2)
                        {
                            tMemberInfo.PositionID = API.Tools.IntParse(posParams[0]);
                            tMemberInfo.PositionName = posParams[1];
                            tMemberInfo.PositionType = API.Tools.IntParse(posParams[2]);
                            // For guild-type positions with a matching config entry, the name sent
                            // by the server is replaced by AllianceService.ConvertGuildPos of the
                            // config Desc. Without the config entry or the running service, the
                            // raw name stays.
                            if (tMemberInfo.PositionType == (int) AllianceService.POS_TYPE.POS_GUILD &&
                                mPositionSerializer != null)
                            {
                                var posConfig = mPositionSerializer.GetPositionConfInfoByID(tMemberInfo.PositionID);
                                if (posConfig != null && API.DataService.StateRunning<AllianceService>())
                                {
                                    tMemberInfo.PositionName = API.DataService.Get<AllianceService>().ConvertGuildPos(posConfig.Desc);
                                }
                            }
                            
                        }
                        
                        tMemberInfo.GroupName = dataCacheStore.GetWideStr(index++);
                        tMemberInfo.Operated = bOperator;
                        tMemberInfo.Nobility = dataCacheStore.GetInt(index++);
                        tMemberInfo.Level = dataCacheStore.GetInt(index++);
                        tMemberInfo.WeekAtkScore = dataCacheStore.GetInt(index++);
                        tMemberInfo.HistoryAtkScore = dataCacheStore.GetInt(index++);
                        // 查重
                        bool isRepeated = false;
                        for (int j = 0; j < mMemberList.Count; j++)
                        {
                            if (mMemberList[j].Name == tMemberInfo.Name)
                            {
                                isRepeated = true;
                            }
                        }

                        if (!isRepeated)
                        {
                            mMemberList.Add(tMemberInfo);
                        }
                    }
                }
            }

            // Runs after every page, appended or skipped, with the last chosen sort type, so the
            // panel always shows the current list in that order.
            OnSortMembersToUI(mMemberSortType, false);
        }

        /// <summary>
        /// Does nothing while AllianceService is not running, so the list is then neither sorted
        /// nor shown. With sortMe the panel only searches the current list for the player, and the
        /// stored sort type stays unchanged.
        /// </summary>
        private void OnSortMembersToUI(AllianceService.MemberSortType sortType, bool sortMe)
        {
            if (!API.DataService.StateRunning<AllianceService>())
            {
                return;
            }

            if (sortMe)
            {
                mPanel.OnFindMe(mMemberList, true);
                return;
            }

            // The type is stored before sorting, so later pages reuse it. A type outside the five
            // cases below is stored, but it neither sorts the list nor refreshes the panel.
            mMemberSortType = sortType;
            AllianceService mService = API.DataService.Get<AllianceService>();
            switch (sortType)
            {
                case AllianceService.MemberSortType.Default:
                    mService.SortMembersList(mMemberList, AllianceService.MemberSortType.Default);
                    mPanel.OnMemberList(mMemberList);
                    break;
                case AllianceService.MemberSortType.Level:
                    mService.SortMembersList(mMemberList, AllianceService.MemberSortType.Level);
                    mPanel.OnMemberList(mMemberList);
                    break;
                case AllianceService.MemberSortType.AtkScore:
                    mService.SortMembersList(mMemberList, AllianceService.MemberSortType.AtkScore);
                    mPanel.OnMemberList(mMemberList);
                    break;
                case AllianceService.MemberSortType.Exploit:
                    mService.SortMembersList(mMemberList, AllianceService.MemberSortType.Exploit);
                    mPanel.OnMemberList(mMemberList);
                    break;
                case AllianceService.MemberSortType.Nobility:
                    mService.SortMembersList(mMemberList, AllianceService.MemberSortType.Nobility);
                    mPanel.OnMemberList(mMemberList);
                    break;
            }
        }

        /// <summary>
        /// Builds the group list from a count at index 3, followed by three values per group: the
        /// group string, the manager name and the member count. The whole list is handed to the
        /// panel in one call.
        /// </summary>
        private void OnGroupList(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore dataCacheStore = oEvent.data;
            if (dataCacheStore == null || mPanel == null)
                return;
            
            PositionConfSerializer mPositionSerializer = API.Serial.GetSerializer<PositionConfSerializer>();

            int index = 3;

            int groupNum = dataCacheStore.GetInt(index++);
            ArrayList mListGroupInfo = new ArrayList(groupNum);
            for (int i = 0; i < groupNum; i++)
            {
                GroupInfo tGroup = new GroupInfo();
                string strGroup = dataCacheStore.GetWideStr(index++);
                tGroup.GroupName = strGroup;
                // An empty group string stands for the ungrouped entry. Its label uses the
                // "AllianceMember026" text key for roles holding the group-manager right and
                // "AllianceMember022" otherwise.
                if (string.IsNullOrEmpty(strGroup))
                {
                    if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_GROUP_MANAGER))
                    {
                        tGroup.Name = API.Text.GetUIString("AllianceMember026");
                    }
                    else
                    {
                        tGroup.Name = API.Text.GetUIString("AllianceMember022");
                    }
                    
                }
                else
                {
                    // posid;posname;pos_type
                    string[] posParams = strGroup.Split(';');
                    // A group string with fewer than three parts leaves Name unset, while
                    // GroupName still holds the raw text.
                    if (posParams.Length > 2)
                    {
                        int posID = API.Tools.IntParse(posParams[0]);
                        string posName = posParams[1];
                        int posType = API.Tools.IntParse(posParams[2]);
                        tGroup.Name = posName;
                        // Guild-type positions with a config entry show the localized config Desc.
                        // When AllianceService runs, that text is also passed through
                        // ConvertGuildPos.
                        if (posType == (int) AllianceService.POS_TYPE.POS_GUILD && mPositionSerializer != null)
                        {
                            var posConfig = mPositionSerializer.GetPositionConfInfoByID(posID);
                            if (posConfig != null)
                            {
                                tGroup.Name = API.Text.GetUIString(posConfig.Desc);
                                if (API.DataService.StateRunning<AllianceService>())
                                {
                                    tGroup.Name = API.DataService.Get<AllianceService>().ConvertGuildPos(tGroup.Name);
                                }
                            }
                        }
                        
                    }
                }
                tGroup.ManagerName = dataCacheStore.GetWideStr(index++);
                tGroup.Number = dataCacheStore.GetInt(index++);
                mListGroupInfo.Add(tGroup);
            }
            mPanel.OnGroupList(mListGroupInfo);
        }

        /// <summary>
        /// Reads a count at index 3, then five values per applicant: name, level, area and the main
        /// city's X and Y.
        /// </summary>
        private void OnApplierList(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore dataCacheStore = oEvent.data;
            if (dataCacheStore == null || mPanel == null)
                return;

            int index = 3;

            int appliersNumber = dataCacheStore.GetInt(index++);
            ArrayList appliers = new ArrayList(appliersNumber);

            // When the count is zero or negative, no entries are read and the panel receives an
            // empty list, which lets it clear its applicant view.
            if (appliersNumber > 0)
            {
                for (int i = 0; i < appliersNumber; i++)
                {
                    ApplierInfo tApplierInfo = new ApplierInfo();
                    tApplierInfo.Name = dataCacheStore.GetWideStr(index++);
                    tApplierInfo.Level = dataCacheStore.GetInt(index++);
                    tApplierInfo.Area = dataCacheStore.GetInt(index++);
                    tApplierInfo.MainPosX = dataCacheStore.GetInt(index++);
                    tApplierInfo.MainPosY = dataCacheStore.GetInt(index++);
                    appliers.Add(tApplierInfo);
                }
            }
            else if (appliers != null)
            {
                appliers.Clear();
            }

            mPanel.OnApplierList(appliers);
        }

        /// <summary>
        /// Reads a result at index 3. 0 is only logged; 1 reads the applicant's name as a wide
        /// string, updates the panel and asks a running alliance panel service to query the
        /// alliance info again. Other values are ignored.
        /// </summary>
        private void OnAcceptResult(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore dataCacheStore = oEvent.data;
            if (dataCacheStore == null || mPanel == null)
                return;

            int index = 3;

            int resultNum = dataCacheStore.GetInt(index++);

            if (resultNum == 0)
            {
                LogHelper.Log("Alliance Accept Failare");
            }
            else if (resultNum == 1)
            {
                string applayerName = dataCacheStore.GetWideStr(index++);

                mPanel.OnAccept(applayerName);

                if (API.UIService.StateRunning<AlliancePanelService>())
                {
                    API.UIService.Get<AlliancePanelService>().OnQueryAllianceInfo();
                }
            }
        }

        /// <summary>
        /// Same result codes as the accept handler, but the name is read with GetString and no
        /// alliance info query follows.
        /// </summary>
        private void OnRefuseResult(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore dataCacheStore = oEvent.data;
            if (dataCacheStore == null || mPanel == null)
                return;

            int index = 3;

            int resultNum = dataCacheStore.GetInt(index++);

            if (resultNum == 0)
            {
                LogHelper.Log("Alliance Refuse Failare");
            }
            else if (resultNum == 1)
            {
                string applayerName = dataCacheStore.GetString(index++);

                mPanel.OnRefuse(applayerName);
            }
        }

        /// <summary>
        /// A result of 1 closes the alliance panel services through AllianceService, which is
        /// skipped when that service is not running. Other results do nothing; quitting is handled
        /// the same way below.
        /// </summary>
        private void OnDismissAlliance(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore dataCacheStore = oEvent.data;
            if (dataCacheStore == null || mPanel == null)
                return;

            int index = 3;

            int ret = dataCacheStore.GetInt(index++);
            if (ret == 1 && API.DataService.StateRunning<AllianceService>())
            {
                API.DataService.Get<AllianceService>().ClosePanelService();
            }
        }

        private void OnQuitAlliance(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore dataCacheStore = oEvent.data;
            if (dataCacheStore == null || mPanel == null)
                return;

            int index = 3;

            int ret = dataCacheStore.GetInt(index++);
            if (ret == 1 && API.DataService.StateRunning<AllianceService>())
            {
                API.DataService.Get<AllianceService>().ClosePanelService();
            }
        }
        #region 禅让

        /// <summary>
        /// On success the panel asks for demise info; that reply arrives through
        /// OnResponseDemiseInfo, which then requests the member list again. The manager service is
        /// closed if it is open.
        /// </summary>
        private void OnResponseDemiseResult(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore dataCacheStore = oEvent.data;
            if (dataCacheStore == null || mPanel == null)
                return;

            int index = 3;

            int ret = dataCacheStore.GetInt(index++);
            if (ret == 1)
            {
                mPanel.QueryDemiseInfo();
                if (API.UIService.StateRunning<AllianceManagerService>())
                {
                    API.UIService.Close<AllianceManagerService>();
                }
            }
        }

        /// <summary>
        /// Stores the 64-bit demise value before asking for the member list, so the rows parsed
        /// from that reply carry the new value.
        /// </summary>
        private void OnResponseDemiseInfo(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore dataCacheStore = oEvent.data;
            if (dataCacheStore == null || mPanel == null)
                return;

            int index = 3;

            mDemiseTime = dataCacheStore.GetInt64(index++);
            mPanel.SetUnderLeaderTrans(mDemiseTime);
            mPanel.QueryMemberList();
        }

        /// <summary>
        /// On success the demise value is reset before the member list is requested again, so
        /// header rows parsed afterwards carry none. The manager service is closed if it is open.
        /// </summary>
        private void OnResponseCancelDemise(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore dataCacheStore = oEvent.data;
            if (dataCacheStore == null || mPanel == null)
                return;

            int index = 3;

            int ret = dataCacheStore.GetInt(index++);
            if (ret == 1)
            {
                mDemiseTime = 0;
                mPanel.QueryMemberList();
                if (API.UIService.StateRunning<AllianceManagerService>())
                {
                    API.UIService.Close<AllianceManagerService>();
                }
            }
        }
        #endregion

        /// <summary>
        /// Shared by the position, identity, fire, group-move and demise-header results. A result
        /// of 1 requests a fresh member list and closes the assign and manager services if they are
        /// running.
        /// </summary>
        private void OnMemberChangeResult(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore dataCacheStore = oEvent.data;
            if (dataCacheStore == null || mPanel == null)
                return;

            int index = 3;

            int ret = dataCacheStore.GetInt(index++);
            if (ret == 1)
            {
                mPanel.QueryMemberList();
                if (API.UIService.StateRunning<AllianceAssignService>())
                {
                    API.UIService.Close<AllianceAssignService>();
                }
                                
                if (API.UIService.StateRunning<AllianceManagerService>())
                {
                    API.UIService.Close<AllianceManagerService>();
                }
            }
        }
        #endregion

        /// <summary>
        /// Lets other services make the panel request the group list. It is only valid between
        /// Start and Stop, while mPanel is set.
        /// </summary>
        public void OnQueryGroupInfos()
        {
            mPanel.QueryGroupList();
        }
    }
}
