/*
 * Runs the alliance activity panel. Start shows the panel, hooks its bubble events, registers four
 * server callbacks and a role property binding, creates two paged rank loaders and sends the first
 * hegemony and wonder-rank requests. Stop undoes the callbacks, loaders and binding. Destroy
 * removes the panel's listeners and the panel itself. Server replies and rank pages are cached in
 * fields such as CityData, mTreRankList and the two rank-info lists, and most handlers end in
 * FreshDetailData. FreshDetailData writes a level, count, yes/no text or locally computed rank
 * into each activity's UI entries and then asks the panel to redraw. The rank helpers use 0 to
 * mean not ranked, and FreshDetailData shows a localized text for it.
 */
using Civilization.Lanuch.Serializer;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class AllianceActivityPanelService : BaseService
    {
        public AllianceActivityPanelService()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }

            return base.Create();
        }

        /// <summary>
        /// Setup runs only when base.Start reports success. Any ints passed in varStore are
        /// appended to startFunIndexList, which reaches the panel through InitUIData once the panel
        /// raises its Create event. Reset calls Start(null) after Stop, so entries from an earlier
        /// start are kept and not added again.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (varStore != null && varStore.GetCount() > 0)
                {
                    for (int i = 0; i < varStore.GetCount(); i++)
                    {
                        startFunIndexList.Add(varStore.GetInt(i));
                    }
                }

                // ShowPanel may return null. In that case no panel listeners are added, but the
                // network callbacks, loaders and requests below are still set up.
                mAllianceActivityPanel = Helper.GUI.ShowPanel<AllianceActivityPanel>(null);

                if (mAllianceActivityPanel != null)
                {
                    // The panel's Create event runs AllianceActivityPanelOnNextFrameShow, which
                    // loads mAllianceActivityData. Until it runs, FreshDetailData and
                    // OnMenuItemClick find that field null and do nothing.
                    mAllianceActivityPanel.AddEventListener((uint)AllianceActivityBubbleEventType.Create, AllianceActivityPanelOnNextFrameShow);
                    mAllianceActivityPanel.AddEventListener((uint)AllianceActivityBubbleEventType.Close, OnCloseAllianceActivityPanel);
                    mAllianceActivityPanel.AddEventListener((uint)AllianceActivityBubbleEventType.ActivityMenuClick, OnMenuItemClick);
                    mAllianceActivityPanel.AddEventListener((uint)AllianceActivityBubbleEventType.ActivityShowTimeBtnClick, OnShowTimeBtnClick);
                    mAllianceActivityPanel.AddEventListener((uint)AllianceActivityBubbleEventType.ActivityRankBtnClick, OnRankBtnClick);
                    mAllianceActivityPanel.AddEventListener((uint)AllianceActivityBubbleEventType.ActivityRankBtnClick2, OnRankBtnClick2);
                }

                // Callbacks are keyed by receive protocol id, and Stop unregisters the same four
                // id and handler pairs. Any callback added here needs a matching removal there.
                API.Recived.RegistCustomCallback((int)RecvProtoType.recvTellWWGuildRank000, OnWonderwarRankHandler);
                API.Recived.RegistCustomCallback((int)RecvProtoType.recvSyncGuildInfo000, OnAllianceHandler);
                API.Recived.RegistCustomCallback((int)RecvProtoType.recvHegemonySync000, OnHegemony);
                API.Recived.RegistCustomCallback((int)RecvProtoType.recvTellGuildProInt000, OnGuildPro);
                // Each loader gets a result callback and the number 20 and is started by Init. Its
                // pages arrive through OnReciveRankInfo or OnReciveExploitRankInfo, which append
                // to the cached rank lists.
                mAllianceLevelRankData = new AllianceLevelRankData(OnReciveRankInfo, 20);
                mAllianceLevelRankData.Init();
                mAllianceRankData = new AllianceRankData("exploit_rank_list", OnReciveExploitRankInfo, 20);
                mAllianceRankData.Init();

                // A change to the HegemonyFlag role property rebuilds the panel data through
                // OnPropertyChange, the same path the panel's Create event takes.
                API.Role.BindProp("HegemonyFlag", OnPropertyChange);
                // Two hegemony-info requests go out, the first with argument 1 and the second with
                // 2, each in a freshly created VarStore.
                VarStore hegemonyRequest = VarStore.CreateVarStore();
                hegemonyRequest.AddInt(1);
                Helper.Net.SendCustom((int)SendProtoType.sendHegemonyInfo, hegemonyRequest);

                hegemonyRequest = VarStore.CreateVarStore();
                hegemonyRequest.AddInt(2);
                Helper.Net.SendCustom((int)SendProtoType.sendHegemonyInfo, hegemonyRequest);

                // The wonder-war rank is also queried again on every menu click, so mTreRankList
                // is rebuilt often.
                QueryWonderWarRank();

                return true;
            }

            return base.Start(varStore);
        }

        /// <summary>
        /// 请求世界奇观占领排名
        /// </summary>
        private void QueryWonderWarRank()
        {
            // Sent with no arguments. The reply is handled by OnWonderwarRankHandler, which
            // rebuilds mTreRankList.
            Helper.Net.SendCustom((int)SendProtoType.sendWonderRank, null);
        }

        /// <summary>
        /// Passes null as the event because AllianceActivityPanelOnNextFrameShow does not read its
        /// argument.
        /// </summary>
        private void OnPropertyChange()
        {
            AllianceActivityPanelOnNextFrameShow(null);
        }

        /// <summary>
        /// Stop hides the panel but does not destroy it and keeps its bubble listeners, so the
        /// removals in Destroy are what detach them. CityData, mTreRankList and the synced guild
        /// values are also left as they are.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mAllianceActivityPanel != null)
                {
                    Helper.GUI.HidePanel<AllianceActivityPanel>();
                }

                API.Recived.UnRegistCustomCallback((int)RecvProtoType.recvTellWWGuildRank000, OnWonderwarRankHandler);
                API.Recived.UnRegistCustomCallback((int)RecvProtoType.recvSyncGuildInfo000, OnAllianceHandler);
                API.Recived.UnRegistCustomCallback((int)RecvProtoType.recvHegemonySync000, OnHegemony);
                API.Recived.UnRegistCustomCallback((int)RecvProtoType.recvTellGuildProInt000, OnGuildPro);

                // Nulling the loaders makes the null check in OnReciveRankInfo skip CheckRequest
                // after Stop.
                if (mAllianceLevelRankData != null)
                {
                    mAllianceLevelRankData.Destroy();
                    mAllianceLevelRankData = null;
                }

                if (mAllianceRankData != null)
                {
                    mAllianceRankData.Destroy();
                    mAllianceRankData = null;
                }

                API.Role.UnBindProp("HegemonyFlag", OnPropertyChange);
                return true;
            }

            return base.Stop();
        }

        /// <summary>
        /// A successful base.Reset is followed by a full Stop and a Start with no arguments. The
        /// panel is shown again through ShowPanel and the loaders and callbacks are created anew.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start(null);
                return true;
            }

            return base.Reset();
        }

        /// <summary>
        /// Listeners are removed from the same panel instance they were added to in Start, and only
        /// then is the panel destroyed and the reference cleared.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (startFunIndexList != null)
                {
                    startFunIndexList.Clear();
                    startFunIndexList = null;
                }

                if (mAllianceActivityPanel != null)
                {
                    mAllianceActivityPanel.RemoveEventListener((uint)AllianceActivityBubbleEventType.Create, AllianceActivityPanelOnNextFrameShow);
                    mAllianceActivityPanel.RemoveEventListener((uint)AllianceActivityBubbleEventType.Close, OnCloseAllianceActivityPanel);
                    mAllianceActivityPanel.RemoveEventListener((uint)AllianceActivityBubbleEventType.ActivityMenuClick, OnMenuItemClick);
                    mAllianceActivityPanel.RemoveEventListener((uint)AllianceActivityBubbleEventType.ActivityShowTimeBtnClick, OnShowTimeBtnClick);
                    mAllianceActivityPanel.RemoveEventListener((uint)AllianceActivityBubbleEventType.ActivityRankBtnClick, OnRankBtnClick);
                    mAllianceActivityPanel.RemoveEventListener((uint)AllianceActivityBubbleEventType.ActivityRankBtnClick2, OnRankBtnClick2);

                    Helper.GUI.DestroyPanel<AllianceActivityPanel>();
                    mAllianceActivityPanel = null;
                }

                return true;
            }

            return base.Destroy();
        }

        /// <summary>
        /// Opens the rank panel service with 1 as its single argument. OnRankBtnClick2 differs only
        /// in passing 0.
        /// </summary>
        private void OnRankBtnClick(BubbleEventBase bEvent)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(1);
            API.UIService.Open<RankPanelService>(varStore);
        }

        private void OnRankBtnClick2(BubbleEventBase bEvent)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(0);
            API.UIService.Open<RankPanelService>(varStore);
        }

        /// <summary>
        /// Appends each level-rank row to mAllianceRankInfo_LevelList and drops entries of other
        /// types. If the first row's nLevel is above 17, the method calls CheckRequest(0, 3) on the
        /// level loader instead of refreshing. Otherwise, and for an empty or null page, it calls
        /// FreshDetailData. For example, a page whose first row has level 18 goes to CheckRequest,
        /// and one starting at level 17 refreshes at once.
        /// </summary>
        private void OnReciveRankInfo(List<object> item)
        {
            if (item != null && item.Count > 0)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    var info = item[i] as AllianceRankInfo_Level;
                    if (mAllianceRankInfo_LevelList != null && info != null)
                    {
                        mAllianceRankInfo_LevelList.Add(info);
                    }
                }
                var firstInfo = item[0] as AllianceRankInfo_Level;
                if (firstInfo != null && firstInfo.nLevel > 17)
                {
                    if (mAllianceLevelRankData != null)
                    {
                        mAllianceLevelRankData.CheckRequest(0, 3);
                    }
                }
                else
                {
                    FreshDetailData();
                }
            }
            else
            {
                FreshDetailData();
            }
        }

        /// <summary>
        /// A null page is ignored but still causes a refresh. Rows are appended without removing
        /// earlier rows of the same guild, so GetAllianceExploitRank(string) ends up with the value
        /// of the last matching row.
        /// </summary>
        private void OnReciveExploitRankInfo(List<object> item)
        {
            if (item != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    var info = item[i] as AllianceRankInfo_Exploit;
                    if (info != null)
                    {
                        mAllianceRankInfo_ExploitList.Add(info);
                    }
                }
            }
            FreshDetailData();
        }

        /// <summary>
        /// 世界奇观占领排名
        /// </summary>
        /// <param name="args"></param>
        private void OnWonderwarRankHandler(VarStore args)
        {
            // A reply with fewer than 4 values leaves mTreRankList as it was. Reading starts at
            // index 2, as in the other receive handlers in this class.
            if (args == null || args.GetCount() < 4)
            {
                return;
            }

            int startIdx = 2;

            // The list is rebuilt from scratch on each reply, replacing the previous ranking.
            mTreRankList = new List<KeyValuePair<string, int>>();
            // The first value read is the amount given to the local guild when it has to be
            // appended below. The second is read to move the index past it.
            int mOccupyHour = args.GetInt(startIdx++);
            int mBeatHour = args.GetInt(startIdx++);

            // Name and value pairs follow. The condition admits a pair only while both of its
            // slots exist. Example: with 8 values, pairs are read at 4-5 and 6-7. With 7 values,
            // only 4-5 is read and the last value is left.
            while (startIdx < args.GetCount() - 1)
            {
                mTreRankList.Add(new KeyValuePair<string, int>(args.GetWideStr(startIdx++), args.GetInt(startIdx++)));
            }

            // Pads the list to at least three entries with empty names and value 0. Example: one
            // received pair gives one real entry plus two blanks, so the first three wonder rows
            // in FreshDetailData always have an entry to copy.
            for (int i = mTreRankList.Count; i < 3; i++)
            {
                mTreRankList.Add(new KeyValuePair<string, int>(string.Empty, 0));
            }

            // Sorted highest value first through SortRankList. List.Sort is not stable, so entries
            // with equal values may swap places.
            mTreRankList.Sort(SortRankList);

            // If the local guild's name is not among the entries, it is appended after the sort
            // and so sits last whatever its value. An empty GuildName matches a blank padding
            // entry, and then nothing is appended.
            bool has = false;
            for (int i = 0; i < mTreRankList.Count; i++)
            {
                if (mTreRankList[i].Key == API.Role.GuildName)
                {
                    has = true;
                    break;
                }
            }
            if (!has)
            {
                mTreRankList.Add(new KeyValuePair<string, int>(API.Role.GuildName, mOccupyHour));
            }

            FreshDetailData();
        }

        /// <summary>
        /// Compares the right value to the left one, which reverses the natural order. Example:
        /// values 5 and 9 give 9.CompareTo(5) &gt; 0, so 9 sorts ahead of 5.
        /// </summary>
        private int SortRankList(KeyValuePair<string, int> l, KeyValuePair<string, int> r)
        {
            return r.Value.CompareTo(l.Value);
        }

        /// <summary>
        /// 同盟属性发生变更
        /// </summary>
        /// <param name="args"></param>
        private void OnGuildPro(VarStore args)
        {
            // The layout from index 2 is property name, type, then value. Only Tre_Score with type
            // 2 updates mTre_Score, and any other reply still refreshes. The type is cast to byte,
            // so only its low 8 bits are compared.
            int startIdx = 2;

            string name = args.GetString(startIdx++);
            byte type = (byte)args.GetInt(startIdx++);
            if (!string.IsNullOrEmpty(name) && name.Equals("Tre_Score"))
            {
                if (type == 2)
                {
                    mTre_Score = args.GetInt(startIdx++);
                }
            }

            FreshDetailData();
        }

        private void OnHegemony(VarStore args)
        {
            // Only type 0 is handled. It reads an open time and a close time as 64-bit values and
            // copies them onto every activity whose MainID is "13" or "14". Times that arrive
            // before mAllianceActivityData is loaded are not stored, and this handler does not
            // call FreshDetailData.
            int startIdx = 2;
            int type = args.GetInt(startIdx++);
            switch (type)
            {
                case 0:
                    {
                        long openTime = args.GetInt64(startIdx++);
                        long closeTime = args.GetInt64(startIdx++);

                        if (mAllianceActivityData != null && mAllianceActivityData.Data != null)
                        {
                            for (int i = 0; i < mAllianceActivityData.Data.Count; i++)
                            {
                                AllianceActivityMain activity = mAllianceActivityData.Data[i];
                                if (activity.MainID == "13" || activity.MainID == "14")
                                {
                                    activity.BeginTime = openTime;
                                    activity.EndTime = closeTime;
                                }
                            }
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Only guild info of type 72 is parsed. CityData is cleared and then filled with every
        /// listed city, so a repeated sync replaces the earlier cities used by the rank helpers.
        /// </summary>
        private void OnAllianceHandler(VarStore args)
        {
            // After the type come state, super region, level, exploit total, gold mines, overlord
            // guild name and city count, then four values per city: x, y, level and guild name.
            int startIdx = 2;
            int guildIDType = args.GetInt(startIdx++);
            if (guildIDType == 72)
            {
                mCurState = args.GetInt(startIdx++);
                mSuperRegion = args.GetInt(startIdx++);
                mLevel = args.GetInt(startIdx++);
                // If GetInt gives 0 for the exploit slot, the same slot is read again with
                // GetInt64. Either way exactly one slot is consumed before gold mines are read.
                mGuildExploitTotal = args.GetInt(startIdx);
                if (mGuildExploitTotal == 0)
                {
                    mGuildExploitTotal = args.GetInt64(startIdx++);
                }
                else
                {
                    startIdx++;
                }

                mGoldMines = args.GetInt(startIdx++);

                mwsOverloadGuild = args.GetWideStr(startIdx++);

                int cityCount = args.GetInt(startIdx++);
                CityData.Clear();
                for (int i = 0; i < cityCount; i++)
                {
                    int x = args.GetInt(startIdx++);
                    int y = args.GetInt(startIdx++);
                    int level = args.GetInt(startIdx++);
                    string guildName = args.GetWideStr(startIdx++);
                    CityInfo cityInfo = new CityInfo();
                    cityInfo.X = x;
                    cityInfo.Y = y;
                    cityInfo.Level = level;
                    // The state label comes from the world-area table. The part of level1ID before
                    // the first '-' has every "S" replaced by "Born_SuperRigon" and is then looked
                    // up as UI text. Example: "S3-7" gives section "S3" and key
                    // "Born_SuperRigon3". If any step finds nothing, StateType stays null.
                    WorldAreaSerializer areaSerializer = API.Serial.GetSerializer<WorldAreaSerializer>();
                    if (areaSerializer != null)
                    {
                        WorldAreaInfo areInfo = areaSerializer.GetWorldAreaInfo(x, y);
                        if (areInfo != null)
                        {
                            string info = areInfo.level1ID;
                            if (!string.IsNullOrEmpty(info))
                            {
                                string[] split = API.StringHelper.Split(info, '-', System.StringSplitOptions.RemoveEmptyEntries);
                                if (split != null && split.Length > 0)
                                {
                                    string section = split[0];
                                    if (!string.IsNullOrEmpty(section))
                                    {
                                        section = section.Replace("S", "Born_SuperRigon");
                                        cityInfo.StateType = API.Text.GetUIString(section);
                                    }
                                }
                            }
                        }
                    }

                    cityInfo.GuildName = guildName;
                    CityData.Add(cityInfo);
                }

                FreshDetailData();
            }
        }

        /// <summary>
        /// One synced city: its map coordinates, level, owning guild name and the localized state
        /// label set in OnAllianceHandler.
        /// </summary>
        public class CityInfo
        {
            public int X;
            public int Y;
            public int Level;
            public string GuildName;
            public string StateType;
        }

        /// <summary>
        /// Counts the CityData entries whose owner name equals guildName with an ordinal,
        /// case-sensitive comparison. FreshDetailData shows the count through
        /// AllianceActivityPanel005.
        /// </summary>
        private int GetCityNum(string guildName)
        {
            int cityCount = 0;
            if (CityData != null)
            {
                for (int i = 0; i < CityData.Count; i++)
                {
                    CityInfo cityInfo = CityData[i];
                    if (cityInfo != null && cityInfo.GuildName.Equals(guildName))
                    {
                        cityCount++;
                    }
                }
            }

            return cityCount;
        }

        /// <summary>
        /// Groups CityData by owner, then gives guildName a rank of 1 plus the number of other
        /// guilds owning strictly more cities. Guilds with equal counts share a rank, and owners
        /// with an empty name are not counted as rivals. The result is 0 when the guild owns no
        /// city. Example: counts A=5, B=3, C=3 give B rank 2 and C rank 2.
        /// </summary>
        private int GetCityNumWorldRank(string guildName)
        {
            int rank = 0;
            Dictionary<string, List<CityInfo>> cityInfoDic = new Dictionary<string, List<CityInfo>>();
            if (CityData != null)
            {
                for (int i = 0; i < CityData.Count; i++)
                {
                    CityInfo cityInfo = CityData[i];
                    if (cityInfo != null)
                    {
                        if (!cityInfoDic.ContainsKey(cityInfo.GuildName))
                        {
                            List<CityInfo> cityInfoList = new List<CityInfo>();
                            cityInfoList.Add(cityInfo);
                            cityInfoDic.Add(cityInfo.GuildName, cityInfoList);
                        }
                        else
                        {
                            cityInfoDic[cityInfo.GuildName].Add(cityInfo);
                        }
                    }
                }
                if (cityInfoDic.ContainsKey(guildName))
                {
                    rank = 1;
                    List<CityInfo> cityInfoList = cityInfoDic[guildName];
                    if (cityInfoList != null)
                    {
                        foreach (var item in cityInfoDic)
                        {
                            if (!string.IsNullOrEmpty(item.Key) && !item.Key.Equals(guildName))
                            {
                                if (item.Value.Count > cityInfoList.Count)
                                {
                                    rank++;
                                }
                            }
                        }
                    }
                }
            }

            return rank;
        }

        private int GetCityNumStateRank(string guildName, ref string State)
        {
            // Splits CityData by state label, ranks the guild inside each state with the list
            // overload, and returns the lowest nonzero rank with that state's label written to
            // State. States where the guild owns nothing give 0 and are left out before the
            // minimum is taken. On equal ranks the state met first in dictionary order wins,
            // because only a strictly smaller rank replaces it. Example: rank 3 in state X and
            // rank 1 in state Y give 1 and Y.
            int rank = 0;
            Dictionary<string, List<CityInfo>> cityInfoDic = new Dictionary<string, List<CityInfo>>();
            if (CityData != null)
            {
                for (int i = 0; i < CityData.Count; i++)
                {
                    CityInfo cityInfo = CityData[i];
                    if (cityInfo != null)
                    {
                        // A city whose StateType stayed null is skipped, because null cannot be a
                        // dictionary key.
                        if (cityInfo.StateType == null)
                        {
                            continue;
                        }
                        if (!cityInfoDic.ContainsKey(cityInfo.StateType))
                        {
                            List<CityInfo> cityInfoList = new List<CityInfo>();
                            cityInfoList.Add(cityInfo);
                            cityInfoDic.Add(cityInfo.StateType, cityInfoList);
                        }
                        else
                        {
                            cityInfoDic[cityInfo.StateType].Add(cityInfo);
                        }
                    }
                }
            }

            List<int> rankList = new List<int>();
            List<string> stateList = new List<string>();
            foreach (var item in cityInfoDic)
            {
                int stateRank = GetCityNumStateRank(item.Value, guildName);
                if (stateRank != 0)
                {
                    rankList.Add(stateRank);
                    stateList.Add(item.Key);
                }
            }

            // If the guild owns no city in any state, rankList is empty, the result is 0 and State
            // keeps the value the caller passed in.
            for (int i = 0; i < rankList.Count; i++)
            {
                if (i == 0)
                {
                    rank = rankList[i];
                    State = stateList[i];
                }
                else
                {
                    if (rankList[i] < rank)
                    {
                        rank = rankList[i];
                        State = stateList[i];
                    }
                }
            }

            return rank;
        }

        /// <summary>
        /// Uses the same counting as GetCityNumWorldRank but over one state's cities: 1 plus each
        /// other named guild with strictly more cities there. The result is 0 if guildName owns
        /// none in that state.
        /// </summary>
        private int GetCityNumStateRank(List<CityInfo> stateCityData, string guildName)
        {
            int rank = 0;
            Dictionary<string, List<CityInfo>> cityInfoDic = new Dictionary<string, List<CityInfo>>();
            if (stateCityData != null)
            {
                for (int i = 0; i < stateCityData.Count; i++)
                {
                    CityInfo cityInfo = stateCityData[i];
                    if (cityInfo != null)
                    {
                        if (!cityInfoDic.ContainsKey(cityInfo.GuildName))
                        {
                            List<CityInfo> cityInfoList = new List<CityInfo>();
                            cityInfoList.Add(cityInfo);
                            cityInfoDic.Add(cityInfo.GuildName, cityInfoList);
                        }
                        else
                        {
                            cityInfoDic[cityInfo.GuildName].Add(cityInfo);
                        }
                    }
                }
                if (cityInfoDic.ContainsKey(guildName))
                {
                    rank = 1;
                    List<CityInfo> cityInfoList = cityInfoDic[guildName];
                    if (cityInfoList != null)
                    {
                        foreach (var item in cityInfoDic)
                        {
                            if (!string.IsNullOrEmpty(item.Key) && !item.Key.Equals(guildName))
                            {
                                if (item.Value.Count > cityInfoList.Count)
                                {
                                    rank++;
                                }
                            }
                        }
                    }
                }
            }

            return rank;
        }

        /// <summary>
        /// Counts the guild's cities whose Level is at least the given level. Grouping all of
        /// CityData by owner first gives the same count as filtering directly. FreshDetailData
        /// calls it with 20, 25 and 30.
        /// </summary>
        private int GetLevelCityNum(string guildName, int Level)
        {
            int cityCount = 0;
            Dictionary<string, List<CityInfo>> cityInfoDic = new Dictionary<string, List<CityInfo>>();
            if (CityData != null)
            {
                for (int i = 0; i < CityData.Count; i++)
                {
                    CityInfo cityInfo = CityData[i];
                    if (cityInfo != null)
                    {
                        if (!cityInfoDic.ContainsKey(cityInfo.GuildName))
                        {
                            List<CityInfo> cityInfoList = new List<CityInfo>();
                            cityInfoList.Add(cityInfo);
                            cityInfoDic.Add(cityInfo.GuildName, cityInfoList);
                        }
                        else
                        {
                            cityInfoDic[cityInfo.GuildName].Add(cityInfo);
                        }
                    }
                }
                if (cityInfoDic.ContainsKey(guildName))
                {
                    List<CityInfo> cityInfoList = cityInfoDic[guildName];
                    if (cityInfoList != null)
                    {
                        for (int i = 0; i < cityInfoList.Count; i++)
                        {
                            CityInfo cityInfo = cityInfoList[i];
                            if (cityInfo != null && cityInfo.Level >= Level)
                            {
                                cityCount++;
                            }
                        }
                    }
                }
            }

            return cityCount;
        }

        /// <summary>
        /// Ranks by the number of cities at or above Level. Each other named guild adds one if it
        /// has more such cities, or the same number and a higher exploit value. Exploit values come
        /// from GetAllianceExploitRank(string), which gives 0 for a guild absent from the exploit
        /// rows. Example, threshold 20: own count 2 and exploit 500. A rival with 2 cities and
        /// exploit 800 adds one, a rival with 2 and 500 does not.
        /// </summary>
        private int GetLevelCityNumRank(string guildName, int Level)
        {
            int rank = 0;
            Dictionary<string, List<CityInfo>> cityInfoDic = new Dictionary<string, List<CityInfo>>();
            if (CityData != null)
            {
                for (int i = 0; i < CityData.Count; i++)
                {
                    CityInfo cityInfo = CityData[i];
                    if (cityInfo != null)
                    {
                        if (!cityInfoDic.ContainsKey(cityInfo.GuildName))
                        {
                            List<CityInfo> cityInfoList = new List<CityInfo>();
                            cityInfoList.Add(cityInfo);
                            cityInfoDic.Add(cityInfo.GuildName, cityInfoList);
                        }
                        else
                        {
                            cityInfoDic[cityInfo.GuildName].Add(cityInfo);
                        }
                    }
                }
                // The result is 0 only when the guild owns no city at all. A guild whose cities
                // are all below Level still gets a rank, comparing a count of 0 against its
                // rivals.
                if (cityInfoDic.ContainsKey(guildName))
                {
                    rank = 1;
                    int cityCount = 0;
                    long exploit = GetAllianceExploitRank(guildName);

                    List<CityInfo> cityInfoList = cityInfoDic[guildName];
                    if (cityInfoList != null)
                    {
                        for (int i = 0; i < cityInfoList.Count; i++)
                        {
                            CityInfo cityInfo = cityInfoList[i];
                            if (cityInfo != null && cityInfo.Level >= Level)
                            {
                                cityCount++;
                            }
                        }
                    }
                    if (cityInfoList != null)
                    {
                        foreach (var item in cityInfoDic)
                        {
                            if (!string.IsNullOrEmpty(item.Key) && !item.Key.Equals(guildName))
                            {
                                int myOwnLevel = 0;
                                List<CityInfo> itemInfo = item.Value;
                                if (itemInfo != null)
                                {
                                    for (int i = 0; i < itemInfo.Count; i++)
                                    {
                                        CityInfo cityInfo = itemInfo[i];
                                        if (cityInfo != null && cityInfo.Level >= Level)
                                        {
                                            myOwnLevel++;
                                        }
                                    }
                                }
                                if (myOwnLevel > cityCount)
                                {
                                    rank++;
                                }
                                else if (myOwnLevel == cityCount)
                                {
                                    long tempExploit = GetAllianceExploitRank(item.Key);
                                    if (tempExploit > exploit)
                                    {
                                        rank++;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return rank;
        }

        /// <summary>
        /// Returns 0 unless guildName occurs in data. Otherwise it counts, in list order, the rows
        /// with nLevel at least Level that come before the guild's row, plus one. The order is the
        /// arrival order from OnReciveRankInfo, since nothing is sorted here. Example: rows A 25, B
        /// 22, C 18, D 21 with Level 20 and guild D give 1 + A + B = 3.
        /// </summary>
        private int GetAllianceRank(List<AllianceRankInfo_Level> data, string guildName, int Level)
        {
            int rank = 0;
            int num = 0;
            bool con = false;
            if (data != null)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    AllianceRankInfo_Level info = data[i];
                    if (info != null && info.strName.Equals(guildName))
                    {
                        con = true;
                    }
                }

                if (con)
                {
                    num = 1;

                    for (int i = 0; i < data.Count; i++)
                    {
                        AllianceRankInfo_Level info = data[i];
                        // If the guild's own row is below Level, the break is not reached and
                        // every qualifying row in the list is counted.
                        if (info != null && info.nLevel >= Level)
                        {
                            if (info.strName.Equals(guildName))
                            {
                                break;
                            }
                            else
                            {
                                num++;
                            }
                        }
                    }
                }
            }

            if (num < data.Count + 1)
            {
                rank = num;
            }

            return rank;
        }

        /// <summary>
        /// World rank over every level-rank row received so far. FreshDetailData passes the guild's
        /// synced mLevel as the threshold.
        /// </summary>
        private int GetAllianceWorldRank(string guildName, int Level)
        {
            int rank = GetAllianceRank(mAllianceRankInfo_LevelList, guildName, Level);

            return rank;
        }

        /// <summary>
        /// Rows are bucketed by each name in strRegionName, split on '、'. A row listed under
        /// several regions is counted in each. The lowest nonzero rank is kept.
        /// </summary>
        private int GetAllianceStateRank(string guildName, int Level, ref string State)
        {
            int rank = 0;
            Dictionary<string, List<AllianceRankInfo_Level>> dataList = new Dictionary<string, List<AllianceRankInfo_Level>>();
            if (mAllianceRankInfo_LevelList != null)
            {
                for (int i = 0; i < mAllianceRankInfo_LevelList.Count; i++)
                {
                    AllianceRankInfo_Level info = mAllianceRankInfo_LevelList[i];
                    if (info != null)
                    {
                        // strRegionName may list several regions. RemoveEmptyEntries drops blanks
                        // such as those from doubled separators.
                        string[] infoList = API.StringHelper.Split(info.strRegionName, '、', System.StringSplitOptions.RemoveEmptyEntries);
                        if (infoList != null)
                        {
                            for (int k = 0; k < infoList.Length; k++)
                            {
                                string name = infoList[k];
                                if (!string.IsNullOrEmpty(name))
                                {
                                    if (!dataList.ContainsKey(name))
                                    {
                                        List<AllianceRankInfo_Level> subInfo = new List<AllianceRankInfo_Level>();
                                        subInfo.Add(info);
                                        dataList.Add(name, subInfo);
                                    }
                                    else
                                    {
                                        dataList[name].Add(info);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            List<int> rankList = new List<int>();
            List<string> stateList = new List<string>();
            foreach (var item in dataList)
            {
                // Unlike the city version, zero ranks stay in the list, and the first entry is
                // taken even when it is 0. The check below lets any later nonzero rank replace it.
                int stateRank = GetAllianceRank(item.Value, guildName, Level);
                rankList.Add(stateRank);
                stateList.Add(item.Key);
            }

            // If every region gives 0, the result is 0 and State ends up as the first region's
            // name. FreshDetailData then shows the label built from mSuperRegion instead.
            for (int i = 0; i < rankList.Count; i++)
            {
                if (i == 0)
                {
                    rank = rankList[i];
                    State = stateList[i];
                }
                else
                {
                    // A region where the guild is absent gives 0. That 0 never replaces a real
                    // rank.
                    if (rankList[i] != 0 && (rank == 0 || rank > rankList[i]))
                    {
                        rank = rankList[i];
                        State = stateList[i];
                    }
                }
            }

            return rank;
        }

        /// <summary>
        /// The exploit rank is 1 plus each row of another guild whose nExploit is strictly above
        /// Exploit, and the guild itself need not appear in the rows. The result is kept only while
        /// it is below the row count plus one. Example: other rows 900, 700 and 400 with Exploit
        /// 500 give 3. Exploit 100 gives num 4, which is not below 4, so the result is 0. Repeated
        /// rows of the same guild each count.
        /// </summary>
        private int GetAllianceExploitRank(string guildName, long Exploit)
        {
            int rank = 0;
            int num = 1;

            if (mAllianceRankInfo_ExploitList != null)
            {
                for (int i = 0; i < mAllianceRankInfo_ExploitList.Count; i++)
                {
                    AllianceRankInfo_Exploit info = mAllianceRankInfo_ExploitList[i];
                    if (info != null)
                    {
                        if (!info.strName.Equals(guildName) && info.nExploit > Exploit)
                        {
                            num++;
                        }
                    }
                }
            }

            if (num < mAllianceRankInfo_ExploitList.Count + 1)
            {
                rank = num;
            }

            return rank;
        }

        /// <summary>
        /// Looks up the guild's exploit in the exploit rows. The last matching row wins, and 0 is
        /// returned when none matches. GetLevelCityNumRank uses it as its tie-breaker.
        /// </summary>
        private long GetAllianceExploitRank(string guildName)
        {
            long exploit = 0;
            if (mAllianceRankInfo_ExploitList != null)
            {
                for (int i = 0; i < mAllianceRankInfo_ExploitList.Count; i++)
                {
                    AllianceRankInfo_Exploit info = mAllianceRankInfo_ExploitList[i];
                    if (info != null && info.strName.Equals(guildName))
                    {
                        exploit = info.nExploit;
                    }
                }
            }

            return exploit;
        }

        /// <summary>
        /// Static. Scans the model's activity list and returns the position of the last activity
        /// whose MainID matches, or 0 when none matches. A missing id therefore gives the same
        /// result as the first entry.
        /// </summary>
        public static int GetActivityIndex(string mainID)
        {
            int index = 0;
            List<AllianceActivityMain> activityData = AllianceActivityModel.GetAllianceActivityMainList();
            for (int i = 0; i < activityData.Count; i++)
            {
                AllianceActivityMain activity = activityData[i];
                if (activity != null && activity.MainID.Equals(mainID))
                {
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Reloads the activity data from the model, attaches the main activity list and passes
        /// both, with startFunIndexList, to the panel. It then sends a jump-info request with 57, a
        /// level-rank request with 0 and a guild property request for Tre_Score, and refreshes from
        /// whatever is cached. The Tre_Score reply returns through OnGuildPro, which refreshes
        /// again.
        /// </summary>
        private void AllianceActivityPanelOnNextFrameShow(BubbleEventBase bEvent)
        {
            mAllianceActivityData = AllianceActivityModel.GetAllianceActivityData();
            List<AllianceActivityMain> activityData = AllianceActivityModel.GetAllianceActivityMainList();
            mAllianceActivityData.Data = activityData;

            if (mAllianceActivityData != null && mAllianceActivityPanel != null)
            {
                mAllianceActivityPanel.InitUIData(mAllianceActivityData, startFunIndexList);
            }

            VarStore varstore1 = VarStore.CreateVarStore();
            varstore1.AddInt(57);
            Helper.Net.SendCustom((int)SendProtoType.sendJumpInfo, varstore1);

            varstore1 = VarStore.CreateVarStore();
            varstore1.AddInt(0);
            Helper.Net.SendCustom((int)SendProtoType.sendRankAllianceInLevel, varstore1);

            varstore1 = VarStore.CreateVarStore();
            varstore1.AddString("Tre_Score");
            Helper.Net.SendCustom((int)SendProtoType.sendGuildProInt, varstore1);

            FreshDetailData();
        }

        /// <summary>
        /// Closes through the UI service for this service type, and only while a panel reference is
        /// held.
        /// </summary>
        private void OnCloseAllianceActivityPanel(BubbleEventBase bEvent)
        {
            if (mAllianceActivityPanel != null)
            {
                API.UIService.Close<AllianceActivityPanelService>();
            }
        }

        /// <summary>
        /// Each click first queries the wonder-war rank again. The clicked position comes as the
        /// event's first int and must be below the activity count. The chosen activity is shown in
        /// the panel, and its details are requested with 1 and its MainID parsed as an int.
        /// </summary>
        private void OnMenuItemClick(BubbleEventBase bEvent)
        {
            QueryWonderWarRank();

            var evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                int itemIndex = evt.data.GetInt(0);
                if (mAllianceActivityData != null && mAllianceActivityData.Data != null && mAllianceActivityData.Data.Count > itemIndex)
                {
                    AllianceActivityMain activity = mAllianceActivityData.Data[itemIndex];
                    if (activity != null)
                    {
                        if (mAllianceActivityPanel != null)
                        {
                            mAllianceActivityPanel.InitTaskData(activity);
                        }

                        VarStore varstore1 = VarStore.CreateVarStore();
                        varstore1.AddInt(1);
                        varstore1.AddInt(API.StringHelper.IntParse(activity.MainID));
                        Helper.Net.SendCustom((int)SendProtoType.sendActivityInfo, varstore1);
                    }
                }
            }
        }

        private void OnShowTimeBtnClick(BubbleEventBase bEvent)
        {
            API.UIService.Open<WorldTrendPanelService>();
        }

        /// <summary>
        /// Public entry for selecting a menu entry. It does nothing while no panel is held.
        /// </summary>
        public void SelectMenuIndex(int index)
        {
            if (mAllianceActivityPanel != null)
            {
                mAllianceActivityPanel.SelectMenuIndex(index);
            }
        }

        /// <summary>
        /// Writes cached values into the activity data in place, then asks the panel to redraw.
        /// Nothing happens before the panel's Create event has loaded mAllianceActivityData.
        /// </summary>
        private void FreshDetailData()
        {
            int rank = 0;

            string guildName = API.Role.GuildName;
            if (mAllianceActivityData != null)
            {
                if (mAllianceActivityData.Data != null)
                {
                    for (int i = 0; i < mAllianceActivityData.Data.Count; i++)
                    {
                        AllianceActivityMain activity = mAllianceActivityData.Data[i];
                        if (activity != null)
                        {
                            // For activities with MainID "44" or "45", the sorted wonder ranking
                            // fills their data rows in order: row j gets entry j's name and value,
                            // for as many rows as both lists have.
                            if (activity.MainID == "44" || activity.MainID == "45")
                            {
                                if (mTreRankList != null && activity.Data != null)
                                {
                                    for (int j = 0; j < activity.Data.Count && j < mTreRankList.Count; j++)
                                    {
                                        activity.Data[j].occupyGuild = mTreRankList[j].Key;
                                        activity.Data[j].occupySecond = mTreRankList[j].Value;
                                    }
                                }
                            }
                        }
                        if (activity != null && activity.UITypes != null)
                        {
                            for (int j = 0; j < activity.UITypes.Count; j++)
                            {
                                UIType type = activity.UITypes[j];
                                if (type != null)
                                {
                                    // Each UI entry's Type chooses the value shown. The rank cases
                                    // show the not-ranked text AllianceActivityPanel002 when the
                                    // rank is 0, and the count cases format through
                                    // AllianceActivityPanel005.
                                    switch (type.Type)
                                    {
                                        case 0:
                                            type.Content = mLevel.ToString();
                                            break;

                                        case 1:
                                            rank = GetAllianceWorldRank(guildName, mLevel);
                                            if (rank == 0)
                                            {
                                                type.Content = API.Text.GetUIString("AllianceActivityPanel002");
                                            }
                                            else
                                            {
                                                type.Content = rank.ToString();
                                            }
                                            break;

                                        case 2:
                                            // The state cases also set Title. It is the best
                                            // state's label when ranked, or else the label for the
                                            // guild's own super region built from Born_SuperRigon
                                            // and mSuperRegion.
                                            string State = string.Empty;
                                            rank = GetAllianceStateRank(guildName, mLevel, ref State);
                                            if (rank == 0)
                                            {
                                                string StateID = API.StringHelper.StringBuilder("Born_SuperRigon", mSuperRegion);
                                                type.Title = API.Text.GetUIString(StateID);
                                                type.Content = API.Text.GetUIString("AllianceActivityPanel002");
                                            }
                                            else
                                            {
                                                type.Title = State;
                                                type.Content = rank.ToString();
                                            }
                                            break;

                                        case 3:
                                            type.Content = API.Text.GetUIString("AllianceActivityPanel005", mGoldMines);
                                            break;

                                        case 4:
                                            type.Content = API.Text.GetUIString("AllianceActivityPanel005", GetCityNum(guildName));
                                            break;

                                        case 5:
                                            rank = GetCityNumWorldRank(guildName);
                                            if (rank == 0)
                                            {
                                                type.Content = API.Text.GetUIString("AllianceActivityPanel002");
                                            }
                                            else
                                            {
                                                type.Content = rank.ToString();
                                            }
                                            break;

                                        case 6:
                                            string DestState = string.Empty;
                                            rank = GetCityNumStateRank(guildName, ref DestState);
                                            if (rank == 0)
                                            {
                                                string StateID = API.StringHelper.StringBuilder("Born_SuperRigon", mSuperRegion);
                                                type.Title = API.Text.GetUIString(StateID);
                                                type.Content = API.Text.GetUIString("AllianceActivityPanel002");
                                            }
                                            else
                                            {
                                                type.Title = DestState;
                                                type.Content = rank.ToString();
                                            }
                                            break;

                                        case 7:
                                            rank = GetAllianceExploitRank(guildName, mGuildExploitTotal);
                                            if (rank == 0)
                                            {
                                                type.Content = API.Text.GetUIString("AllianceActivityPanel002");
                                            }
                                            else
                                            {
                                                type.Content = rank.ToString();
                                            }
                                            break;

                                        // The level thresholds come in pairs: cases 8 and 9 use
                                        // 20, 10 and 11 use 25, and 15 and 16 use 30, each a count
                                        // followed by its rank.
                                        case 8:
                                            type.Content = API.Text.GetUIString("AllianceActivityPanel005", GetLevelCityNum(guildName, 20));
                                            break;

                                        case 9:
                                            rank = GetLevelCityNumRank(guildName, 20);
                                            if (rank == 0)
                                            {
                                                type.Content = API.Text.GetUIString("AllianceActivityPanel002");
                                            }
                                            else
                                            {
                                                type.Content = rank.ToString();
                                            }
                                            break;

                                        case 10:
                                            type.Content = API.Text.GetUIString("AllianceActivityPanel005", GetLevelCityNum(guildName, 25));
                                            break;

                                        case 11:
                                            rank = GetLevelCityNumRank(guildName, 25);
                                            if (rank == 0)
                                            {
                                                type.Content = API.Text.GetUIString("AllianceActivityPanel002");
                                            }
                                            else
                                            {
                                                type.Content = rank.ToString();
                                            }
                                            break;

                                        case 12:
                                            type.Content = mCurState.ToString();
                                            break;

                                        case 13:
                                            // Compares the role's guild name with the overlord
                                            // name from the last guild sync. Before any sync
                                            // mwsOverloadGuild is empty.
                                            if (guildName.Equals(mwsOverloadGuild))
                                            {
                                                type.Content = API.Text.GetUIString("UIYes");
                                            }
                                            else
                                            {
                                                type.Content = API.Text.GetUIString("UINo");
                                            }
                                            break;

                                        case 14:
                                            type.Content = mGuildExploitTotal.ToString();
                                            break;

                                        case 15:
                                            type.Content = API.Text.GetUIString("AllianceActivityPanel005", GetLevelCityNum(guildName, 30));
                                            break;

                                        case 16:
                                            rank = GetLevelCityNumRank(guildName, 30);
                                            if (rank == 0)
                                            {
                                                type.Content = API.Text.GetUIString("AllianceActivityPanel002");
                                            }
                                            else
                                            {
                                                type.Content = rank.ToString();
                                            }
                                            break;

                                        case 17:
                                            type.Content = mTre_Score.ToString();
                                            break;

                                        // Reads the role's own exploit total, not the guild's
                                        // synced mGuildExploitTotal shown by cases 7 and 14.
                                        case 18:
                                            type.Content = API.Role.ExploitTotal.ToString();
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The panel is redrawn once after all entries are updated, not once per entry.
                if (mAllianceActivityPanel != null)
                {
                    mAllianceActivityPanel.FreshDetailScrollView();
                }
            }
        }

        /// <summary>
        /// Both rank lists only ever grow while the service lives, and CityData is refilled on
        /// each guild sync. Destroy does not clear them.
        /// </summary>
        private List<CityInfo> CityData = new List<CityInfo>();
        /// <summary>
        /// Overlord guild name from the last guild sync of type 72, compared with the role's guild
        /// name by case 13.
        /// </summary>
        private string mwsOverloadGuild = string.Empty;
        /// <summary>
        /// Level-rank rows in arrival order. GetAllianceRank counts positions in this order.
        /// </summary>
        private List<AllianceRankInfo_Level> mAllianceRankInfo_LevelList = new List<AllianceRankInfo_Level>();
        /// <summary>
        /// Exploit-rank rows, used for the exploit rank and as the tie-breaker for the level-city
        /// ranks.
        /// </summary>
        private List<AllianceRankInfo_Exploit> mAllianceRankInfo_ExploitList = new List<AllianceRankInfo_Exploit>();

        /// <summary>
        /// Values from the last guild sync, shown by FreshDetailData. They stay 0 until the first
        /// sync arrives.
        /// </summary>
        private int mCurState;
        private int mSuperRegion;
        private long mGuildExploitTotal;
        private int mGoldMines;
        private int mLevel;
        /// <summary>
        /// Set only by a Tre_Score property reply of type 2.
        /// </summary>
        private int mTre_Score;

        /// <summary>
        /// Ints passed to Start, handed to the panel together with the activity data.
        /// </summary>
        private List<int> startFunIndexList = new List<int>();

        /// <summary>
        /// Null until the first wonder-war reply. FreshDetailData skips the wonder rows while it is
        /// null.
        /// </summary>
        private List<KeyValuePair<string, int>> mTreRankList;

        /// <summary>
        /// Set only when ShowPanel returned a panel. Handlers check it before touching the UI.
        /// </summary>
        private AllianceActivityPanel mAllianceActivityPanel;
        /// <summary>
        /// Loaded on the panel's Create event. OnHegemony, OnMenuItemClick and FreshDetailData all
        /// check it for null first.
        /// </summary>
        private AllianceActivityData mAllianceActivityData;

        /// <summary>
        /// Created in Start, then destroyed and nulled in Stop.
        /// </summary>
        private AllianceLevelRankData mAllianceLevelRankData;
        private AllianceRankData mAllianceRankData;
    }
}
