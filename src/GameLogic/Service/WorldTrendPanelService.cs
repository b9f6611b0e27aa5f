/*
 * Builds the rows of the world trend panel from the world trend table, one per era, sorted by era
 * index. Each row is marked History, Now or Future against WorldTrendDataService's current age id.
 * Every row gets the current day and city counts, the alliance count for its era's alliance level
 * and its matching reward record. Start registers three listeners, builds the rows and hands them
 * to the panel, and PANELEVENT_START hands them over again. InitGuildSumsInfo rebuilds the rows,
 * and RefreshItem updates the reward state of the existing rows in place. Stop unhooks the
 * listeners, hides the panel and empties the rows.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// The world trend panel: one row per era of the world trend table, marked past, current or
    /// future against WorldTrendDataService's current era, with its reward state from the reward
    /// record. Claiming sends the era index on custom message 116.
    /// </summary>
    public class WorldTrendPanelService : BaseService
    {
        private WorldTrendPanel mPanel;
        /// <summary>
        /// This list is cleared and refilled but never replaced. RefreshItem changes its cells in
        /// place and then calls RefreshItems without passing the list again.
        /// </summary>
        private List<WorldTrendHelper.TrendCellData> mCellList = new List<WorldTrendHelper.TrendCellData>();

        public WorldTrendPanelService()
        {
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<WorldTrendPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(WorldTrendPanel.CLICK_RECEIVE, OnReceiveHandler);
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_START, OnPanelStartHandler);
                BuildCellList();
                mPanel.SetTrendList(mCellList);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                    mPanel.RemoveEventListener(WorldTrendPanel.CLICK_RECEIVE, OnReceiveHandler);
                    mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_START, OnPanelStartHandler);
                    Helper.GUI.HidePanel<WorldTrendPanel>();
                    mPanel = null;
                }
                // The rows are emptied even when no panel was held, so the next Start builds them
                // from fresh data.
                mCellList.Clear();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<WorldTrendPanel>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// New era and alliance counts from the server: every row is rebuilt.
        /// </summary>
        public void InitGuildSumsInfo()
        {
            BuildCellList();
            if (mPanel != null)
            {
                mPanel.SetTrendList(mCellList);
            }
        }

        /// <summary>
        /// The reward of the era at index was claimed; the rows take the reward record's states
        /// again and are redrawn.
        /// </summary>
        public void RefreshItem(int index)
        {
            WorldTrendDataService dataService = API.DataService.Get<WorldTrendDataService>();
            // If the data service is missing, rewards is null and ApplyReward leaves every row as
            // it was.
            List<WorldTrendRewardData> rewards = dataService != null ? dataService.GetRewardList() : null;
            // Every row is matched against the records again, so any era whose record changed is
            // updated, not only the claimed one.
            for (int i = 0; i < mCellList.Count; i++)
            {
                ApplyReward(mCellList[i], rewards);
            }
            if (mPanel != null)
            {
                mPanel.RefreshItems();
            }
        }

        private void BuildCellList()
        {
            // The list is cleared first, so an early return below leaves the panel with no rows
            // rather than stale ones.
            mCellList.Clear();
            WorldTrendDataService dataService = API.DataService.Get<WorldTrendDataService>();
            if (dataService == null)
            {
                return;
            }
            WorldTrendSer ser = dataService.GetSerializer;
            if (ser == null || ser.GetDic() == null)
            {
                return;
            }
            // The dictionary values are copied to a list and sorted ascending by EraIndex, because
            // the dictionary's order is not the era order. For example, eras 3, 1, 2 become 1, 2,
            // 3.
            List<WorldTrendInfoExt> infos = new List<WorldTrendInfoExt>(ser.GetDic().Values);
            infos.Sort((a, b) => a.EraIndex.CompareTo(b.EraIndex));
            List<WorldTrendRewardData> rewards = dataService.GetRewardList();
            // Example with a current age of 2: age 1 becomes History, age 2 becomes Now and gets
            // the current era's begin time, and age 3 becomes Future.
            int curAge = (int)dataService.CurAgeId;
            for (int i = 0; i < infos.Count; i++)
            {
                WorldTrendHelper.TrendCellData cell = new WorldTrendHelper.TrendCellData();
                cell.CloneConfigInfo(infos[i]);
                if (cell.mAgeID < curAge)
                {
                    cell.mAgeState = WorldTrendHelper.AgeState.History;
                }
                else if (cell.mAgeID == curAge)
                {
                    cell.mAgeState = WorldTrendHelper.AgeState.Now;
                    cell.mAgeBeginTime = dataService.CurAgeBeginTime;
                }
                else
                {
                    cell.mAgeState = WorldTrendHelper.AgeState.Future;
                }
                // The day and city counts describe the current era, yet they are written into
                // every row whatever its state.
                cell.mAgeDay = dataService.CurAgeDay;
                cell.mCurCityNums = dataService.CurCityNums;
                cell.mCurGuildNums = GetGuildNums(dataService, infos[i].GuildLevel);
                ApplyReward(cell, rewards);
                mCellList.Add(cell);
            }
        }

        private static void ApplyReward(WorldTrendHelper.TrendCellData cell, List<WorldTrendRewardData> rewards)
        {
            if (rewards == null)
            {
                return;
            }
            // The first record whose age id matches wins, and later duplicates are ignored. If
            // none matches, the cell keeps the values CloneConfigInfo gave it.
            for (int i = 0; i < rewards.Count; i++)
            {
                if (rewards[i] != null && rewards[i].mAgeID == cell.mAgeID)
                {
                    cell.CloneRewardRecordInfo(rewards[i]);
                    return;
                }
            }
        }

        /// <summary>
        /// Number of alliances at the era's alliance level, from the server's counts.
        /// </summary>
        private static int GetGuildNums(WorldTrendDataService dataService, int guildLevel)
        {
            // Returns the count of the first entry whose state, taken as an int, equals the level,
            // and returns 0 if the list is null or no entry matches. For example, level 3 with
            // entries (2, 5) and (3, 7) gives 7.
            List<WorldTrendHelper.GuildSumsInfo> sums = dataService.GetCuildSumsInfoList;
            if (sums == null)
            {
                return 0;
            }
            for (int i = 0; i < sums.Count; i++)
            {
                if (sums[i] != null && (int)sums[i].mGuildState == guildLevel)
                {
                    return sums[i].mNums;
                }
            }
            return 0;
        }

        private void OnReceiveHandler(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            // The event must carry at least the era index; events with no data are ignored and
            // nothing is sent.
            if (evt == null || evt.data == null || evt.data.GetCount() == 0)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            // The sub message id goes first, followed by the era index taken from the event's
            // first int.
            varStore.AddInt((int)WorldTrendHelper.CS_Award.CS_SUB_MSG_RECEIVE_REWARD);
            varStore.AddInt(evt.data.GetInt(0));
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_WORLD_TREND, varStore);
        }

        /// <summary>
        /// The panel's prefab loads after Start: the rows are shown once it has started.
        /// </summary>
        private void OnPanelStartHandler(BubbleEventBase bEvent)
        {
            if (mPanel != null)
            {
                mPanel.SetTrendList(mCellList);
            }
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<WorldTrendPanelService>();
        }
    }
}
