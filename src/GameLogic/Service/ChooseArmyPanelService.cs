/*
 * Runs the panel where the player picks an army to send to a target tile. Start takes the chooser
 * logic out of the passed VarStore, shows the panel and subscribes to its events. The army list is
 * rebuilt from ArmyInfoService when the panel opens or army data changes. Each army becomes an
 * ArmyItem holding reachability, travel time and path, and the list is sorted by a chain of
 * comparers before the panel gets it. Armies far from the target get a long.MaxValue placeholder
 * time, and their path is computed only when the player clicks one. Create and Destroy own the
 * server callback and the army dictionary, and Start and Stop own the panel listeners, so Create
 * must run before Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Civilization.Launch;
using Civilization.GameLogic.UI;
using Civilization.Core.Helpers;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Net;
using Civilization.GameLogic.Net;
using Civilization.Launch.Delegate;
using Civilization.Lanuch.Utils;
using Civilization.Core.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Lifetime pairs: Create/Destroy handle the army-management server callback and mCityArmyList;
    /// Start/Stop handle the panel and its listeners. Stop only hides the panel, so a later Start
    /// can show it again without a new Create.
    /// </summary>
    public class ChooseArmyPanelService : BaseService
    {
        /// <summary>
        /// How the chooser is started; the value is the march type the chooser logic reads first.
        /// An inner-city fight opened with no panel of its own behind it is a plain fight.
        /// </summary>
        public enum ChooseType
        {
            ChooseNonUI = MarchType.PURPOSE_TYPE_FIGHT,
        }

        /// <summary>
        /// What the army is chosen for; the value is the march type the chooser logic reads first.
        /// </summary>
        public enum ChooseArmyForType
        {
            CAFT_NPC = MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY,
        }

        /// <summary>
        /// Placeholder Timer for items whose path search was skipped in ShowArmy. The click
        /// handlers compare Timer against long.MaxValue to spot such items, and SortByTimer places
        /// them after any item with a computed time.
        /// </summary>
        readonly private long MaxTime = long.MaxValue;
        private int Grid_Len = 304;
        private ChooseArmyPanel mPanel = null;
        /// <summary>
        /// Armies that can be offered, keyed by army strUID. InitArmyData clears and refills it on
        /// every refresh, and it is null after Destroy.
        /// </summary>
        private DictionaryEx<string, ArmyInfo> mCityArmyList;
        /// <summary>
        /// Written by OnCityArmyCountHandler: true when no reported city has a current count below
        /// its max, false as soon as one does; it stays at its default false until a reply arrives.
        /// </summary>
        private bool CityArmyIsFull;
        /// <summary>
        /// Supplies the target tile, march type, inner-city flag and target building. While it is
        /// null, ShowArmy and the click handlers do nothing, and InitArmyData uses the current-city
        /// filter.
        /// </summary>
        private ChooseArmyLogicBase mChooseArmy;
        public ChooseArmyPanelService()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                // The callback is registered before the query below is sent, so the reply to that
                // query is caught.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnCityArmyCountHandler);
                mCityArmyList = new DictionaryEx<string, ArmyInfo>();
                // Sent once per Create, not per Start, so reopening the panel after Stop does not
                // refresh the queue counts.
                QueryCityCanArmyCount();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Rewinds the store because GetObject reads from the current position; the chooser
                // logic must be the first object in the store. The same store is then handed to
                // the panel.
                varStore.Position = 0;
                mChooseArmy = varStore.GetObject() as ChooseArmyLogicBase;
                mPanel = Helper.GUI.ShowPanel<ChooseArmyPanel>(varStore);
                // Each of these listeners is removed one for one in Stop; any listener added here
                // also needs a matching removal there.
                mPanel.AddEventListener((int)EventID.EVENT_PANEL_INTO, OnShowPanelHandler);
                mPanel.AddEventListener((int)EventID.EVENT_SURE_BUTTONUP, OnCloseHandler);
                mPanel.AddEventListener((int)EventID.EVENT_SHOWARMYINFO, OnShowArmyInfo);
                mPanel.AddEventListener((int)EventID.EVENT_STUDYSINGULARITY, OnStudySingularity);
                mPanel.AddEventListener((int)EventID.EVENT_TRANSPORT, OnShowTransport);
                mPanel.AddEventListener((int)EventID.EVENT_AVTIVE_GUIDE, OnCreteArmy);
                // Global event, not tied to the panel; it drives OnChangeArmy while the service is
                // started.
                API.Event.Add(EventDefine.ArmyInfoDataView_Change, OnChangeArmy);
                return true;
            }
            return false;
        }

        //请求行军加速
        private void QueryArmySpeedAddition()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)BUFF_CALC_TYPE.BUFF_CALC_MARCH_SPEED);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MARCH, vs);
        }
        //当打开出征面板时请求当前所在城市的最大/当前行军队列数目
        private void QueryCityCanArmyCount()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)FormationService.CS_SUB_MSG.CS_SUB_MSG_QUERY_CREATE_ARMIES_COUNT);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, vs);
        }
        //收到当前所在城市的最大/当前行军队列数目
        private void OnCityArmyCountHandler(VarStore args)
        {
            // Reading starts at index 2, where the sub-message id sits; entries before it are not
            // read here.
            int idx = 2;
            FormationService.SC_SUB_MSG sub = (FormationService.SC_SUB_MSG)args.GetInt(idx++);
            if (sub == FormationService.SC_SUB_MSG.SC_SUB_MSG_QUERY_CREATE_ARMIES_COUNT) //收到当前所在城市的最大/当前行军队列数目
            {
                // Assumes full, then clears the flag at the first city with room. Each city record
                // takes three entries (key, current, max), so 9 entries give (9-2)/3 = 2 cities,
                // and any leftover entry is dropped by integer division.
                CityArmyIsFull = true;
                int citys = (args.GetCount() - idx) / 3;

                while (citys > 0)
                {
                    string strKey = args.GetString(idx++);
                    int cur = args.GetInt(idx++);
                    int max = args.GetInt(idx++);
                    citys--;
                    if (cur < max)
                    {
                        CityArmyIsFull = false;
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Opens the army panel service when the panel raises its guide event; this service stays
        /// open behind it.
        /// </summary>
        private void OnCreteArmy(BubbleEventBase bEvent)
        {
            API.UIService.Open<ArmyPanelService>(null);
        }

        #region 出征、军队列表

        //根据武将的UID值获取武将的数据
        private General GetGeneralByUID(string strUID)
        {
            // Returns null when the general data service is not running or not found.
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService generalDataSerivce = API.DataService.Get<GeneralInfoService>();
                if (generalDataSerivce != null)
                {
                    return generalDataSerivce.GetGeneralByUID(strUID);
                }
            }
            return null;
        }

        /// <summary>
        /// Event data holds an int view mode, then the ArmyInfo. The dictionary is rebuilt for
        /// every mode once the ArmyInfo is present. Add and remove rebuild and re-sort the whole
        /// list, since ShowArmy(true) rebuilds the dictionary a second time; an update only
        /// refreshes that one army's row.
        /// </summary>
        private void OnChangeArmy(ObjectEvent oEvent)
        {
            if (mPanel != null && oEvent != null)
            {
                oEvent.data.Position = 0;
                int mode = oEvent.data.GetInt();
                ArmyInfo armyInfo = oEvent.data.GetObject() as ArmyInfo;
                if (armyInfo == null)
                {
                    return;
                }
                InitArmyData();
                switch ((ViewMode)mode)
                {
                    case ViewMode.CREATE:

                        break;
                    case ViewMode.DELETAVIEW:

                        break;
                    case ViewMode.PROPUPDATE:

                        break;
                    case ViewMode.ADDVIEWOBJ:
                    case ViewMode.REMOVEOBJ:
                        ShowArmy(true);
                        break;
                    case ViewMode.UPDATEVIEWOBJ:
                        mPanel.UpdateArmyInfo(armyInfo);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Entry of the comparer chain: CanMarch descending, then distance ascending, then health,
        /// movement state, travel time ascending, and CanReach descending. Each step falls through
        /// to the next only on a tie.
        /// </summary>
        private int SortArmy(ArmyItem x, ArmyItem y)
        {
            return SortByMarch(x, y);
        }

        /// <summary>
        /// Builds one item with a full path search from the army's return tile to the target, using
        /// the chooser's march type and the army's speed.
        /// </summary>
        private ArmyItem CreatArmyItem(ArmyInfo armyInfo)
        {
            if (armyInfo != null && mChooseArmy != null)
            {
                long timer = 0;
                List<IntVector2> list = new List<IntVector2>();
                IntVector2 curPos = new IntVector2(armyInfo.nReturnX, armyInfo.nReturnY);
                // GetReachTime fills the timer and path by ref; its int result is stored as the
                // item's CanReach.
                int bRes = FighterHelper.Instance.GetReachTime(curPos, new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY), mChooseArmy.MarchT, armyInfo.Speed, ref timer, ref list);
                return new ArmyItem(armyInfo, bRes, timer, list, new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY), mChooseArmy);
            }
            return null;
        }

        /// <summary>
        /// The flag only decides whether the dictionary is refilled first. The list itself is
        /// rebuilt from scratch on every call and passed to the panel.
        /// </summary>
        private void ShowArmy(bool bReinitArmyData)
        {
            if (bReinitArmyData)
            {
                InitArmyData();
            }
            if (mPanel != null && mChooseArmy != null)
            {
                List<ArmyItem> armyList = new List<ArmyItem>();
                // Caches one item per return tile, so armies returning to the same tile share a
                // single path search.
                Dictionary<IntVector2, ArmyItem> posList = new Dictionary<IntVector2, ArmyItem>();
                for (int index = 0; index < mCityArmyList.Count; index++)
                {
                    ArmyInfo item = mCityArmyList.GetValue(index);
                    ArmyItem push = null;
                    if (item != null)
                    {
                        IntVector2 curPos = new IntVector2(item.nReturnX, item.nReturnY);
                        // Far armies skip the search: CanReach 1, the MaxTime placeholder and no
                        // path. The click handlers compute the real path later.
                        if (!bNeedFind(item))
                        {
                            push = new ArmyItem(item, 1, MaxTime, null, new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY), mChooseArmy);
                        }
                        else
                        {
                            if (posList.ContainsKey(curPos))
                            {
                                ArmyItem findItem = posList[curPos];
                                long timer = findItem.Timer;
                                // The time is recomputed along the cached path only when that path
                                // is reachable and the speeds differ. Otherwise the first army's
                                // timer is reused as is.
                                if (findItem.CanReach == 1 && findItem.army.Speed != item.Speed)
                                {
                                    timer = FighterHelper.Instance.GetReachTime(findItem.areaList, item.Speed);
                                }
                                // Passes the cached item's path list instance, so both items refer
                                // to the same list object.
                                push = new ArmyItem(item, findItem.CanReach, timer, findItem.areaList, new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY), mChooseArmy);
                            }
                            else
                            {
                                long timer = 0;
                                List<IntVector2> list = new List<IntVector2>();
                                IntVector2 targetPos=new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY);
                                int bRes = FighterHelper.Instance.GetReachTime(curPos, targetPos, mChooseArmy.MarchT, item.Speed, ref timer, ref list);
                                push = new ArmyItem(item, bRes, timer, list, new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY), mChooseArmy);
                                posList.Add(curPos, push);
                            }
                            // The army cannot march when its return tile already belongs to the
                            // target's building (same non-zero BuildId) outside the main city
                            // scene. Defend and auto-defend marches are exempt. This check runs
                            // only for armies that went through the path search.
                            TileInfo targetTile = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mChooseArmy.TargetX, (ushort)mChooseArmy.TargetY);
                            TileInfo curTile = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)item.nReturnX, (ushort)item.nReturnY);
                            if (null != targetTile && null != curTile &&
                                API.Scene.CurSceneType != SceneManager.SceneType.MainCityScene &&
                                targetTile.BuildId != 0 && curTile.BuildId == targetTile.BuildId &&
                                mChooseArmy.MarchT != MarchType.PURPOSE_TYPE_Defend &&
                                mChooseArmy.MarchT != MarchType.PURPOSE_TYPE_AUTO_DEFEND)
                            {
                                push.CanMarch = 0;
                            }
                        }
                        // For alliance transport into a main or sub city, armies stationed at a
                        // guild fort are barred. This check applies to far armies as well.
                        if ((null != mChooseArmy.WorldBuildInfo) &&
                           (MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT == mChooseArmy.MarchT))
                        {
                            if ((WorldBuildInfo.eCitySort.MainCity == mChooseArmy.WorldBuildInfo.CitySort) ||
                                (WorldBuildInfo.eCitySort.SubCity == mChooseArmy.WorldBuildInfo.CitySort))
                            {
                                if (push.army.ArmyPos == ARMY_POS.GUILD_FORT)
                                {
                                    push.CanMarch = 0;
                                }
                            }
                        }
                        armyList.Add(push);
                    }
                }
                // Sorted before display so the marchable, nearest armies come first.
                armyList.Sort(SortArmy);
                mPanel.ShowArmy(armyList);
            }
        }

        /// <summary>
        /// True when there is no chooser, when the army returns to the main city, or when its
        /// return tile is within 200 straight-line units of the target. Example: return (0,0) and
        /// target (150,150) give about 212.1, so the result is false unless that tile is the main
        /// city.
        /// </summary>
        private bool bNeedFind(ArmyInfo armyInfo)
        {
            if (mChooseArmy == null || (armyInfo.nReturnX == API.Role.MainCityPos.x && armyInfo.nReturnY == API.Role.MainCityPos.y))
            {
                return true;
            }
            float dis = Vector2.Distance(new Vector2(armyInfo.nReturnX, armyInfo.nReturnY), new Vector2(mChooseArmy.TargetX, mChooseArmy.TargetY));
            if (dis > 200f)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A higher CanMarch sorts first, so armies barred in ShowArmy (CanMarch 0) drop below the
        /// rest.
        /// </summary>
        private int SortByMarch(ArmyItem x, ArmyItem y)
        {
            if (x.CanMarch > y.CanMarch)
            {
                return -1;
            }
            else if (x.CanMarch < y.CanMarch)
            {
                return 1;
            }
            return SortByDis(x, y);
        }

        /// <summary>
        /// Nearer return tiles sort first, by straight-line distance to the target. Without a
        /// chooser every pair compares equal.
        /// </summary>
        private int SortByDis(ArmyItem x, ArmyItem y)
        {
            if(mChooseArmy==null)
            {
                return 0;
            }
            float disX = Vector2.Distance(new Vector2(x.army.nReturnX, x.army.nReturnY), new Vector2(mChooseArmy.TargetX, mChooseArmy.TargetY));
            float disY = Vector2.Distance(new Vector2(y.army.nReturnX, y.army.nReturnY), new Vector2(mChooseArmy.TargetX, mChooseArmy.TargetY));
            if (disX > disY)
            {
                return 1;
            }
            else if (disX < disY)
            {
                return -1;
            }
            return SortByStatus(x, y);
        }

        //军队状态的排序依据（重伤 疲劳 未受伤）
        private int SortByStatus(ArmyItem left, ArmyItem right)
        {
            if (left == null || right == null || left.army == null || right.army == null)
            {
                return 0;
            }
            ARMY_STATIC_STATUS xStatus = left.army.Status;
            ARMY_STATIC_STATUS yStatus = right.army.Status;
            bool xOk = (xStatus != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_HURT && xStatus != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED);
            bool yOk = (yStatus != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_HURT && yStatus != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED);
            if (xOk && !yOk)
            {
                return -1;
            }
            else if (!xOk && yOk)
            {
                return 1;
            }
            return SortByMoveStatus(left, right);
        }

        //军队移动状态的排序系
        private int SortByMoveStatus(ArmyItem x, ArmyItem y)
        {
            ARMY_DYNAMIC_STATUS xStatus = x.army.GetMoveStatus();
            ARMY_DYNAMIC_STATUS yStatus = y.army.GetMoveStatus();
            bool xOk = xStatus == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL || xStatus == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH || xStatus == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_PRE_FIGHT;
            bool yOk = yStatus == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL || yStatus == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH || yStatus == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_PRE_FIGHT;
            int res = 0;
            if (!xOk && !yOk)
            {
                res = xStatus.CompareTo(yStatus);
                if (res == 0)
                {
                    res = SortByTimer(x, y);
                }
            }
            else if (!xOk && yOk)
            {
                res = 1;
            }
            else if (xOk && !yOk)
            {
                res = -1;
            }
            else if (xOk && yOk)
            {
                res = SortByTimer(x, y);
            }
            return res;
        }

        /// <summary>
        /// Shorter travel time sorts first. Placeholder items with MaxTime tie with each other and
        /// fall through to CanReach.
        /// </summary>
        private int SortByTimer(ArmyItem x, ArmyItem y)
        {
            if (x.Timer > y.Timer) //要花时间
            {
                return 1;
            }
            else if (x.Timer < y.Timer)
            {
                return -1;
            }
            return SortByReach(x, y);
        }

        /// <summary>
        /// A higher CanReach sorts first; an equal value ends the chain with 0.
        /// </summary>
        private int SortByReach(ArmyItem x, ArmyItem y)
        {
            if (x.CanReach > y.CanReach)
            {
                return -1;
            }
            else if (x.CanReach < y.CanReach)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Euclidean distance between two tile points, e.g. (1,2) to (4,6) gives sqrt(9+16) = 5.
        /// </summary>
        public float Distance(IntVector2 v1, IntVector2 v2)
        {
            float disX = v2.x - v1.x;
            float disY = v2.y - v1.y;
            return (Mathf.Sqrt(disX * disX + disY * disY));
        }

        /// <summary>
        /// Reads army and hero counts from the first two slots of the event data and sends them
        /// with the count sub-message on the map channel.
        /// </summary>
        private void QueryArmyCount(BubbleEventBase bEvent)
        {
            BubbleEvent bevent = bEvent as BubbleEvent;
            if (bevent != null && bevent.data != null)
            {
                int army = bevent.data.GetInt(0);
                int hero = bevent.data.GetInt(1);
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt((int)FormationService.CS_SUB_MSG.CS_SUB_MSG_QUERY_ARMIES_COUNT);
                vs.AddInt(army);
                vs.AddInt(hero);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, vs);
            }
        }

        /// <summary>
        /// Closes this service first, then brings the main panel back: it shows part of it when it
        /// is already running, or opens it as the ground panel when it is not.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<ChooseArmyPanelService>();
            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().ShowPart();
            }
            else
            {
                API.UIService.OpenGround<MainPanelService>(null);
            }
        }

        //给面板注册信息
        private void OnShowPanelHandler(BubbleEventBase bEvent)
        {
            // Runs when the panel reports it has opened, which fills the list for the first time.
            if (mPanel != null)
            {
                InitAllArmy();
            }
        }

        public void InitAllArmy()
        {
            if (mPanel != null)
            {
                ShowArmy(true);
            }
        }

        /// <summary>
        /// Inner-city or chooser-less use keeps only armies belonging to the current main city.
        /// Otherwise every army with a general is kept. Armies without a generalUID are always
        /// skipped. In the city branch, an empty city UID or a stopped army service leaves the
        /// dictionary unchanged rather than cleared.
        /// </summary>
        private void InitArmyData()
        {
            if (null == mChooseArmy || mChooseArmy.bInnerCity)
            {
                string curCId = GetCurentUID();
                if (!string.IsNullOrEmpty(curCId) && API.DataService.StateRunning<ArmyInfoService>())
                {
                    DictionaryEx<int, ArmyInfo> aInfos = API.DataService.Get<ArmyInfoService>().ArmyList;
                    mCityArmyList.Clear();
                    foreach (ArmyInfo item in aInfos.Values)
                    {
                        if (!string.IsNullOrEmpty(item.generalUID))
                        {
                            if (item.strCityUID.Equals(curCId))
                            {
                                // When two entries share a strUID, the later one overwrites the
                                // earlier.
                                if (mCityArmyList.ContainsKey(item.strUID))
                                {
                                    mCityArmyList[item.strUID] = item;
                                }
                                else
                                {
                                    mCityArmyList.Add(item.strUID, item);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (API.DataService.StateRunning<ArmyInfoService>())
                {
                    DictionaryEx<int, ArmyInfo> aInfos = API.DataService.Get<ArmyInfoService>().ArmyList;
                    mCityArmyList.Clear();
                    foreach (ArmyInfo item in aInfos.Values)
                    {
                        if (!string.IsNullOrEmpty(item.generalUID))
                        {
                            if (mCityArmyList.ContainsKey(item.strUID))
                            {
                                mCityArmyList[item.strUID] = item;
                            }
                            else
                            {
                                mCityArmyList.Add(item.strUID, item);
                            }

                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Returns an empty string when the main-city data service is not running, which makes
        /// InitArmyData skip its city branch.
        /// </summary>
        private string GetCurentUID()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mainData = API.DataService.Get<MainCityDataService>();
                if (mainData != null)
                {
                    return mainData.strCityUID;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The clicked item sits in slot 3 of the event data. A placeholder item gets its path
        /// computed, its row refreshed and the new item written back, so the next panel receives
        /// real values. The sure panel opens even when the computed path is unreachable.
        /// </summary>
        private void OnStudySingularity(BubbleEventBase bEvent)
        {
            UIEvent uieve = bEvent as UIEvent;
            if (uieve != null && mChooseArmy != null)
            {
                ArmyItem aItem = uieve.data.GetObject(3) as ArmyItem;
                if (aItem != null)
                {
                    if (aItem.Timer == long.MaxValue) //这个时间表明并没有算好那啥路径什么的
                    {
                        long timer = 0;
                        List<IntVector2> list = new List<IntVector2>();
                        int bRes = FighterHelper.Instance.GetReachTime(new IntVector2(aItem.army.nReturnX, aItem.army.nReturnY), new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY), mChooseArmy.MarchT, aItem.army.Speed, ref timer, ref list);
                        aItem = new ArmyItem(aItem.army, bRes, timer, list, new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY), mChooseArmy);
                        mPanel.UpdateArmy(aItem);
                        uieve.data.SetObject(3, aItem);
                    }
                }

                API.UIService.Open<SingularityArmySurePanelService>(uieve.data);
            }
        }

        /// <summary>
        /// Same flow as the singularity handler. The unreachable check runs only for placeholder
        /// items: it shows the path-blocked text and stops before the sure panel opens.
        /// </summary>
        private void OnShowArmyInfo(BubbleEventBase bEvent)
        {
            UIEvent uieve = bEvent as UIEvent;
            if (uieve != null && mChooseArmy!=null)
            {
                ArmyItem aItem = uieve.data.GetObject(3) as ArmyItem;
                if (aItem != null)
                {
                    if (aItem.Timer == long.MaxValue) //这个时间表明并没有算好那啥路径什么的
                    {
                        long timer = 0;
                        List<IntVector2> list = new List<IntVector2>();
                        int bRes = FighterHelper.Instance.GetReachTime(new IntVector2(aItem.army.nReturnX, aItem.army.nReturnY), new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY), mChooseArmy.MarchT, aItem.army.Speed, ref timer, ref list);
                        aItem = new ArmyItem(aItem.army, bRes, timer, list, new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY), mChooseArmy);
                        mPanel.UpdateArmy(aItem);
                        if (aItem.CanReach == 0)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("ChooseArmyPanel_PathBlock"), Lanuch.SystemText.SystemType.Text, false);
                            return;
                        }
                        uieve.data.SetObject(3, aItem);
                    }
                }
                
                API.UIService.Open<ChooseArmySurePanelService>(uieve.data);

            }
        }

        /// <summary>
        /// Same flow as the army-info handler, but the item sits in slot 1 of the event data and
        /// the transport panel is opened.
        /// </summary>
        private void OnShowTransport(BubbleEventBase bEvent)
        {
            UIEvent uieve = bEvent as UIEvent;
            if (uieve != null && mChooseArmy != null)
            {
                ArmyItem aItem = uieve.data.GetObject(1) as ArmyItem;
                if (aItem != null)
                {
                    if (aItem.Timer == long.MaxValue) //这个时间表明并没有算好那啥路径什么的
                    {
                        long timer = 0;
                        List<IntVector2> list = new List<IntVector2>();
                        int bRes = FighterHelper.Instance.GetReachTime(new IntVector2(aItem.army.nReturnX, aItem.army.nReturnY), new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY), mChooseArmy.MarchT, aItem.army.Speed, ref timer, ref list);
                        aItem = new ArmyItem(aItem.army, bRes, timer, list, new IntVector2(mChooseArmy.TargetX, mChooseArmy.TargetY), mChooseArmy);
                        mPanel.UpdateArmy(aItem);
                        if (aItem.CanReach == 0)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("ChooseArmyPanel_PathBlock"), Lanuch.SystemText.SystemType.Text, false);
                            return;
                        }
                        uieve.data.SetObject(1, aItem);
                    }
                }
                
                API.UIService.Open<AllianceTransportPanelService>(uieve.data);
            }
        }
        #endregion
        /// <summary>
        /// Removes every listener Start added and hides the panel. The panel and the dictionary are
        /// kept until Destroy.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener((int)EventID.EVENT_STUDYSINGULARITY, OnStudySingularity);
                mPanel.RemoveEventListener((int)EventID.EVENT_SURE_BUTTONUP, OnCloseHandler);
                mPanel.RemoveEventListener((int)EventID.EVENT_PANEL_INTO, OnShowPanelHandler);
                mPanel.RemoveEventListener((int)EventID.EVENT_SHOWARMYINFO, OnShowArmyInfo);
                mPanel.RemoveEventListener((int)EventID.EVENT_TRANSPORT, OnShowTransport);
                mPanel.RemoveEventListener((int)EventID.EVENT_AVTIVE_GUIDE, OnCreteArmy);
                API.Event.Remove(EventDefine.ArmyInfoDataView_Change, OnChangeArmy);
                Helper.GUI.HidePanel<ChooseArmyPanel>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Undoes Create: unregisters the server callback, drops the dictionary and destroys the
        /// panel. A later Start needs a new Create first.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnCityArmyCountHandler);
                mCityArmyList.Clear();
                mCityArmyList = null;
                Helper.GUI.DestroyPanel<ChooseArmyPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only forwards the base result; this service keeps no state of its own to reset.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset()) return true;
            return false;
        }
    }
}
