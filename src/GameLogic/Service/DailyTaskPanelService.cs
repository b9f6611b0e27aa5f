/*
 * Runs a daily-affairs conversation panel. Start stores an affair ID, a row index and an NpcInfo,
 * then asks the server for that affair's option IDs. OnDailyAffairsMsg handles the server's reply
 * in one of two ways: a type-1 reply caches the option IDs and opens the panel, and a type-2 reply
 * shows an award and rebuilds the panel. GetVarStore combines the cached options, the affair's
 * configured lines and the task data's history of chosen option IDs into a flat list of
 * DailyAffairsItemData entries, which the panel shows as a transcript. Create and Destroy own the
 * network callback, while Start and Stop own the panel and its listeners.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Net;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Lanuch.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Each lifecycle override does its own work only when the base call returns true, and
    /// otherwise returns false.
    /// </summary>
    public class DailyTaskPanelService : BaseService
    {
        /// <summary>
        /// Stays null until the first type-1 reply opens the panel, and is reset to null in Stop.
        /// FreshPanel does nothing while it is null.
        /// </summary>
        private DailyTaskPanel mPanel;
        private AffairsOptionSerializer _affairsOptionSerializer;
        /// <summary>
        /// Fetched from API.Serial on first use and then cached. While the lookup returns null it
        /// is retried on every access, and GetVarStore builds no list in that case.
        /// </summary>
        private AffairsOptionSerializer affairsOptionSerializer
        {
            get
            {
                if (_affairsOptionSerializer == null)
                {
                    _affairsOptionSerializer = API.Serial.GetSerializer<AffairsOptionSerializer>();
                }
                return _affairsOptionSerializer;
            }
        }

        /// <summary>
        /// Maps an affair ID to the option IDs from the latest type-1 reply. Entries are only added
        /// or replaced, and Stop does not clear them.
        /// </summary>
        private Dictionary<int, List<int>> OpptionsDic = new Dictionary<int, List<int>>();

        /// <summary>
        /// Start sets these three fields from slots 0 to 2 of its VarStore, and GetVarStore and
        /// OnSelectOption read them later.
        /// </summary>
        private int DailyAffairID = default(int);
        private NpcInfo mNpcInfo = null;
        private int DailyRow = default(int);

        public DailyTaskPanelService(){}

        public override bool Create()
        {
            if (base.Create())
            {
                // Registered in Create and removed only in Destroy, so replies are still received
                // between Stop and the next Start.
                API.Recived.RegistCustomCallback((int)CMDRetCustoms.DailyAffairsAsk,
                    OnDailyAffairsMsg);
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Start expects the affair ID in slot 0, the row in slot 1 and the NpcInfo in slot
                // 2. Any other object in slot 2 leaves mNpcInfo null, and GetVarStore then adds no
                // list.
                DailyAffairID = varStore.GetInt(0);
                DailyRow = varStore.GetInt(1);
                mNpcInfo = varStore.GetObject(2) as NpcInfo;
                // The panel is not opened here. It opens when the reply to this query reaches
                // OnDailyAffairsMsg.
                QueryOptions(DailyAffairID);
                return true;
            }
            return false;
        }

        private void OnDailyAffairsMsg(VarStore args)
        {
            // Reading starts at slot 2, skipping the first two entries, and slot 2 holds the reply
            // type.
            int index = 2; 
            int type = args.GetInt(index++);
            if (type == 1)
            {
                // Every remaining int is taken as an option ID. For example, a reply whose slots
                // from 2 onward are 1, 7, 11, 12 stores [11, 12] under affair 7.
                int affairsID = args.GetInt(index++);
                List<int> optionIDs = new List<int>();
                optionIDs.Clear();
                while (index < args.GetCount())
                {
                    optionIDs.Add(args.GetInt(index++));
                }

                // A newer reply replaces any earlier list for the same affair.
                if (OpptionsDic.ContainsKey(affairsID))
                {
                    OpptionsDic[affairsID] = optionIDs;
                }
                else
                {
                    OpptionsDic.Add(affairsID, optionIDs);
                }
                // Every type-1 reply calls OpenPanel, which shows the panel and adds its three
                // listeners.
                OpenPanel();
            }

            else if (type == 2)
            {
                // A type-2 reply carries a single award ID, which is shown as a one-item award
                // list. The commit-success event is sent, and then the transcript is rebuilt from
                // the current task data.
                int id = args.GetInt(index++);
                List<string> awardIDs = new List<string>();
                awardIDs.Add(id.ToString());
                API.CommonUI.ShowAwardPanel(awardIDs);
                API.Event.Send(Launch.Event.EventDefine.OnCommitTaskSuccess, null);
                FreshPanel();
            }
        }

        private void OpenPanel()
        {
            VarStore varStore = GetVarStore();
            // mPanel is used without a null check, so ShowPanel is expected to return the panel
            // here.
            mPanel = Helper.GUI.ShowPanel<DailyTaskPanel>(varStore);
            mPanel.AddEventListener((int)DailyTaskPanel.ScrollCenterEvent.OnItemCenter, OnSelectOption);
            mPanel.AddEventListener((int)MessageBox.eSuccess, OnShowHandler);
            mPanel.AddEventListener((int)MessageBox.eClose, OnCloseHandler);
        }

        /// <summary>
        /// The entry list is added to the returned VarStore only when all of these are available:
        /// the serializer, the NpcInfo, the main-city scene helper, the affair info, the task data
        /// service, and affair data with a non-null history. Otherwise the VarStore comes back with
        /// nothing in it.
        /// </summary>
        private VarStore GetVarStore()
        {
            VarStore varStore = VarStore.CreateVarStore();
            if (affairsOptionSerializer != null && mNpcInfo != null && API.SceneService.StateRunning<MainCitySceneService>())
            {
                MainCitySceneService mainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                if(mainCitySceneService != null && mainCitySceneService.SceneHelper !=null)
                {
                    DailyAffairsInfo dailyAffairsInfo = mainCitySceneService.SceneHelper.GetDailyAffairsInfo(DailyAffairID);
                    if (dailyAffairsInfo != null && API.DataService.StateRunning<TaskDataService>())
                    {
                        TaskDataService taskDataService = API.DataService.Get<TaskDataService>();
                        if (taskDataService != null)
                        {
                            DailyAffairsData dailyAffairsData = taskDataService.GetDailyAffairsData(DailyAffairID, DailyRow);
                            if (dailyAffairsData != null)
                            {
                                List<DailyAffairsItemData> list = new List<DailyAffairsItemData>();
                                if (dailyAffairsData.HistoryDailyAffairs != null)
                                {
                                    List<int> Options =  null;
                                    bool isPanel = OpptionsDic.TryGetValue(DailyAffairID, out Options);
                                    // If no options are cached for this affair, the list stays
                                    // empty but is still added below.
                                    if (isPanel && Options != null && Options.Count > 0)
                                    {
                                        // The opening NPC entry uses id -1, the NPC's head and
                                        // name, and the affair's StartSoliloquy. It is the only
                                        // entry built with the affair's BG instead of an empty
                                        // string.
                                        DailyAffairsItemData itemCellData = new DailyAffairsItemData(
                                            -1,
                                            false,
                                            GetHeadID(mNpcInfo.HeadIcon),
                                            mNpcInfo.Name,
                                            dailyAffairsInfo.StartSoliloquy,
                                            false,
                                            false,
                                            true,
                                            dailyAffairsInfo.BG);

                                        // An empty history gets the opening line plus the server's
                                        // options. Otherwise the transcript is replayed from the
                                        // history.
                                        if (dailyAffairsData.HistoryDailyAffairs.Count == 0)
                                        {
                                            SetEmptyDialog(itemCellData, Options, ref list);
                                        }
                                        else
                                        {
                                            SetHistoryDialog(dailyAffairsData, itemCellData, Options, ref list);
                                        }
                                    }
                                    varStore.AddObject(list);
                                }
                            }
                        }
                    }
                }
            }
            return varStore;
        }

        /// <summary>
        /// Adds the opening entry, then one player entry for each option ID the serializer
        /// resolves, in server order. Only the entry built from Options[0] gets true in the sixth
        /// argument, so if Options[0] does not resolve, no entry gets it.
        /// </summary>
        private void SetEmptyDialog(DailyAffairsItemData itemCellData, List<int> Options,
            ref List<DailyAffairsItemData> list)
        {
            list.Add(itemCellData);
            AffairsOptionInfo affairsOptionInfo = null;
            for (int i = 0; i < Options.Count; i++)
            {
                affairsOptionInfo = affairsOptionSerializer.GetAffairsOptionInfo(Options[i]);
                if (affairsOptionInfo != null)
                {
                    DailyAffairsItemData itemCellData1 = new DailyAffairsItemData(
                        affairsOptionInfo.ID,
                        true,
                        API.Role.RoleIconID,
                        API.Role.Name,
                        affairsOptionInfo.Context,
                        i == 0,
                        false,
                        false,
                        string.Empty);
                    list.Add(itemCellData1);
                }
            }
        }

        /// <summary>
        /// Replays the history of chosen option IDs as player picks interleaved with NPC lines. For
        /// example, with history [5, 8] and server options [5, 6], i = 0 adds the opening line and
        /// option 5 as a picked entry. Then i = 1 adds 5's EndSoliloquy, 5's SatrtSoliloquy, option
        /// 8 from 5's sub-options as a picked entry, and 8's EndSoliloquy. If CanChoose is 0, it
        /// also adds 8's SatrtSoliloquy and 8's sub-options as open choices.
        /// </summary>
        private void SetHistoryDialog(DailyAffairsData dailyAffairsData, DailyAffairsItemData itemCellData, 
            List<int> Options,ref List<DailyAffairsItemData> list)
        {
            int histID = 0;
            for (int i = 0; i < dailyAffairsData.HistoryDailyAffairs.Count; i++)
            {
                histID = dailyAffairsData.HistoryDailyAffairs[i];
                // The first history entry is matched against the server's option list. Later
                // entries are matched against the previous pick's sub-options.
                if (i < 1)
                {
                    list.Add(itemCellData);
                    AffairsOptionInfo affairsOptionInfo = null;
                    for (int j = 0; j < Options.Count; j++)
                    {
                        affairsOptionInfo = affairsOptionSerializer.GetAffairsOptionInfo(Options[j]);
                        // Only the server option equal to the first pick is added, and it has all
                        // three flag slots true, unlike the open choices.
                        if (affairsOptionInfo != null && Options[j] == histID)
                        {
                            DailyAffairsItemData itemCellData1 = new DailyAffairsItemData(
                                affairsOptionInfo.ID,
                                true,
                                API.Role.RoleIconID,
                                API.Role.Name,
                                affairsOptionInfo.Context,
                                true,
                                true,
                                true,
                                string.Empty);
                            list.Add(itemCellData1);
                        }
                    }
                    // With a one-entry history the else branch never runs, so the reply to the
                    // first pick and any follow-up choices are added here.
                    if (dailyAffairsData.HistoryDailyAffairs.Count == 1 &&
                        i == dailyAffairsData.HistoryDailyAffairs.Count - 1)
                    {
                        AffairsOptionInfo affairsOptionInfo2 = null;

                        affairsOptionInfo2 = affairsOptionSerializer.GetAffairsOptionInfo(histID);
                        if (affairsOptionInfo2 != null)
                        {
                           DailyAffairsItemData itemCellData1
                                = new DailyAffairsItemData(-1, false,
                                    GetHeadID(mNpcInfo.HeadIcon), mNpcInfo.Name, affairsOptionInfo2.EndSoliloquy,
                                    false, false, true, string.Empty);
                            list.Add(itemCellData1);
                            // When CanChoose is 0, the next prompt and its open choices are
                            // appended. Any other value ends the transcript after the reply.
                            if (dailyAffairsData.CanChoose == 0)
                            {
                                DailyAffairsItemData itemCellData2
                                    = new DailyAffairsItemData(-1, false, GetHeadID(mNpcInfo.HeadIcon),
                                        mNpcInfo.Name, affairsOptionInfo2.SatrtSoliloquy,
                                        false, false, true, string.Empty);
                                list.Add(itemCellData2);

                                if (affairsOptionInfo2.Option != null && affairsOptionInfo2.Option.Count > 0)
                                {
                                    AffairsOptionInfo affairsOptionInfo3 = null;
                                    for (int j = 0; j < affairsOptionInfo2.Option.Count; j++)
                                    {
                                        affairsOptionInfo3 =
                                            affairsOptionSerializer.GetAffairsOptionInfo(affairsOptionInfo2.Option[j]);
                                        if (affairsOptionInfo3 != null)
                                        {
                                            DailyAffairsItemData itemCellData3 = new DailyAffairsItemData(
                                                affairsOptionInfo3.ID,
                                                true,
                                                API.Role.RoleIconID,
                                                API.Role.Name,
                                                affairsOptionInfo3.Context,
                                                j == 0,
                                                false,
                                                false,
                                                string.Empty);
                                            list.Add(itemCellData3);
                                        }
                                    }
                                }
                            }
                          
                        }
                    }
                }
                else
                {
                    // Each later step pairs the previous pick with the current one. If either ID
                    // fails to resolve, the whole step is skipped.
                    AffairsOptionInfo affairsOptionInfo2 = affairsOptionSerializer.GetAffairsOptionInfo(dailyAffairsData.HistoryDailyAffairs[i - 1]);

                    AffairsOptionInfo affairsOptionInfo3 = affairsOptionSerializer.GetAffairsOptionInfo(dailyAffairsData.HistoryDailyAffairs[i]);
                    if (affairsOptionInfo2 != null && affairsOptionInfo3 != null)
                    {
                        // The reply to the first pick is added here only, because the i = 0 branch
                        // adds it only for a one-entry history.
                        if (i == 1)
                        {
                            DailyAffairsItemData itemCellData1
                                = new DailyAffairsItemData(-1, false, GetHeadID(mNpcInfo.HeadIcon), mNpcInfo.Name,
                                    affairsOptionInfo2.EndSoliloquy, false, false, true, string.Empty);
                            list.Add(itemCellData1);
                        }

                        DailyAffairsItemData itemCellData2
                            = new DailyAffairsItemData(-1, false, GetHeadID(mNpcInfo.HeadIcon), mNpcInfo.Name,
                                affairsOptionInfo2.SatrtSoliloquy, false, false, true, string.Empty);
                        list.Add(itemCellData2);
                    
                        if (affairsOptionInfo2.Option != null && affairsOptionInfo2.Option.Count > 0)
                        {
                            AffairsOptionInfo affairsOptionInfo4 = null;
                            for (int j = 0; j < affairsOptionInfo2.Option.Count; j++)
                            {
                                affairsOptionInfo4 = affairsOptionSerializer.GetAffairsOptionInfo(affairsOptionInfo2.Option[j]);
                                // histID holds HistoryDailyAffairs[i] for this iteration, so this
                                // finds the current pick among the previous pick's sub-options.
                                // The current pick's EndSoliloquy is added only when that match is
                                // found.
                                if (affairsOptionInfo4 != null && affairsOptionInfo2.Option[j] == histID)
                                {
                                    DailyAffairsItemData itemCellData3 = new DailyAffairsItemData(
                                        affairsOptionInfo4.ID,
                                        true,
                                        API.Role.RoleIconID,
                                        API.Role.Name,
                                        affairsOptionInfo4.Context,
                                        true,
                                        true,
                                        true,
                                        string.Empty);
                                    list.Add(itemCellData3);
                                    DailyAffairsItemData itemCellData4
                                        = new DailyAffairsItemData(-1, false, GetHeadID(mNpcInfo.HeadIcon),
                                        mNpcInfo.Name, affairsOptionInfo3.EndSoliloquy,
                                        false, false, true, string.Empty);
                                    list.Add(itemCellData4);

                                }
                            }
                        }
                        // Open choices appear only after the last history entry and only when
                        // CanChoose is 0. The first listed sub-option gets true in the sixth
                        // argument.
                        if (dailyAffairsData.CanChoose == 0 && i == dailyAffairsData.HistoryDailyAffairs.Count - 1)
                        {
                            DailyAffairsItemData itemCellData5
                                = new DailyAffairsItemData(-1, false, GetHeadID(mNpcInfo.HeadIcon),
                                    mNpcInfo.Name, affairsOptionInfo3.SatrtSoliloquy,
                                    false, false, true, string.Empty);
                            list.Add(itemCellData5);
                            AffairsOptionInfo affairsOptionInfo5 = null;
                            for (int j = 0; j < affairsOptionInfo3.Option.Count; j++)
                            {
                                affairsOptionInfo5 = affairsOptionSerializer.GetAffairsOptionInfo(affairsOptionInfo3.Option[j]);
                                if (affairsOptionInfo5 != null)
                                {
                                    DailyAffairsItemData itemCellData4 = new DailyAffairsItemData(
                                        affairsOptionInfo5.ID,
                                        true,
                                        API.Role.RoleIconID,
                                        API.Role.Name,
                                        affairsOptionInfo5.Context,
                                        j == 0,
                                        false,
                                        false,
                                        string.Empty);
                                    list.Add(itemCellData4);
                                }
                            }
                        }
                       
                    }
                }
               
            }
        }

        /// <summary>
        /// Converts an icon name to a head ID through RoleHeadInfoSerializer, and returns 0 when
        /// the serializer is unavailable.
        /// </summary>
        private int GetHeadID(string headIcon)
        {
            int headID = 0;
            RoleHeadInfoSerializer roleHeadInfoSerializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
            if (roleHeadInfoSerializer != null)
            {
                headID = roleHeadInfoSerializer.GetHeadId(headIcon);
            }
            return headID;
        }

        /// <summary>
        /// Does nothing. OpenPanel attaches it for eSuccess and Stop detaches it.
        /// </summary>
        private void OnShowHandler(BubbleEventBase bEvent)
        {
        }

        /// <summary>
        /// Rebuilds the entry list from the current task data and passes it to the open panel. It
        /// does nothing before the panel opens or after Stop.
        /// </summary>
        public void FreshPanel()
        {
            VarStore varStore = GetVarStore();
            if (mPanel != null)
            {
                mPanel.FreshPanel(varStore);
            }
           
        }

        /// <summary>
        /// The parameter shadows the DailyAffairID field, so any affair can be queried, and the
        /// reply is cached under the affair ID the server sends back.
        /// </summary>
        public void QueryOptions(int DailyAffairID)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)ClientToServerType.Query);
            varStore.AddInt(DailyAffairID);
           Helper.Net.SendCustom((int) CMD.DailyAffairsAsk, varStore);
        }

        /// <summary>
        /// Reads the chosen option ID from slot 0 of the UI event's data and passes it to
        /// TaskDataService together with the stored row. The event is ignored if it has no data or
        /// TaskDataService is not running.
        /// </summary>
        private void OnSelectOption(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                Civilization.Core.Event.UIEvent e = bEvent as Civilization.Core.Event.UIEvent;
                if (e != null && e.data != null)
                {
                    VarStore varStore = e.data;
                    if (varStore != null && varStore.GetCount() > 0)
                    {
                        int optionID = varStore.GetInt(0);

                        if (API.DataService.StateRunning<TaskDataService>())
                        {
                            TaskDataService taskDataService = API.DataService.Get<TaskDataService>();
                            if (taskDataService != null)
                            {
                                taskDataService.SelectOption(DailyRow, optionID);
                            }
                        }
                    }
                }
            }
        }

           
        /// <summary>
        /// If Stop runs before the server reply arrives, mPanel is still null and its listeners
        /// are not removed.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener((int)MessageBox.eClose, OnCloseHandler);
                    mPanel.RemoveEventListener((int)MessageBox.eSuccess, OnShowHandler);
                    mPanel.RemoveEventListener((int)DailyTaskPanel.ScrollCenterEvent.OnItemCenter, OnSelectOption);
                }
                // The panel is only hidden here, and it is destroyed in Destroy.
                Helper.GUI.HidePanel<DailyTaskPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Undoes the registration made in Create.
                API.Recived.UnRegistCustomCallback((int)CMDRetCustoms.DailyAffairsAsk,
                    OnDailyAffairsMsg);
                Helper.GUI.DestroyPanel<DailyTaskPanel>();
                return true;
            }
            return false;
        }
        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing is routed through API.UIService rather than hiding the panel directly.
            API.UIService.Close<DailyTaskPanelService>();
        }
    }
    
}
