/*
 * Builds and tracks the NPC objects and marching armies of an inner-city scene. Init stores the
 * city data, loads the scene point list and a root object, then StartCreat runs one creation pass
 * per NPC kind and subscribes to record-change events. Each pass tests an NPC's birth point
 * against the camera rect: visible NPCs are built at once by the script-name dispatcher, and the
 * rest wait in WaitLoding until CreatOutVisual, which a frame later announces load-complete and
 * hands out daily-affairs tasks. Built NPCs are kept per script name and NPC ID, and marches per
 * line ID. Destroy unsubscribes and tears all of this down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Define;
using Civilization.Lanuch.Serializer;
using System.IO;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Utils;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Task;
using Civilization.Launch.Tools;
using Civilization.Core.Net;
using ClientNet.VirtualObejct;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Pools;
using Civilization.Core.Var;
using API = Civilization.GameLogic.API;
using SoldierType = Civilization.Launch.Define.GameDefine.SoldierType;

namespace Civilization.Logic.InnerCity
{
    public class ScenePathingHelper
    {

        NpcSerializer m_npcSerializer = null;
        /// <summary>
        /// The NPC table is read once and cached. Its path is XMLPath, then the current
        /// InnerCityStyle cast to BuildStyle and written as a name, then "/Npc". So the style in
        /// effect at first access decides which table is used for the life of this helper. If
        /// GetSerializer returns null, the field stays null and the next access tries again.
        /// </summary>
        private NpcSerializer npcSerializer
        {
            get
            {
                if (m_npcSerializer == null)
                {
                    m_npcSerializer = API.Serial.GetSerializer<NpcSerializer>(API.StringHelper.StringBuilder( ResourceDefine.XMLPath ,  ((BuildStyle)API.Role.InnerCityStyle).ToString(),"/", "Npc"));
                }
                return m_npcSerializer;
            }
        }
        DailyAffairsSerializer m_affairsSerializer = null;
        /// <summary>
        /// Daily-affairs table, cached the same way and under the same style folder as the NPC
        /// table. It maps an affair ID to the NPC job that should carry it. HookTask and
        /// OnDailyAffairsRecordChange use it to match affairs to task NPCs.
        /// </summary>
        private DailyAffairsSerializer affairsSerializer
        {
            get
            {
                if (m_affairsSerializer == null)
                {
                    m_affairsSerializer =  API.Serial.GetSerializer<DailyAffairsSerializer>(API.StringHelper.StringBuilder(ResourceDefine.XMLPath, ((BuildStyle)API.Role.InnerCityStyle).ToString(), "/", "DailyAffairs"));
                }
                return m_affairsSerializer;
            }
        }
        InnerArmyLineSerializer m_areaLineSerializer = null;
        /// <summary>
        /// March-line table, cached like the other two. The unlock-line handlers and the
        /// challenge-march methods both look lines up in it by line ID, through
        /// GetUnlockAreaLineInfo.
        /// </summary>
        private InnerArmyLineSerializer areaLineSerializer
        {
            get
            {
                if (m_areaLineSerializer == null)
                {
                    m_areaLineSerializer =  API.Serial.GetSerializer<InnerArmyLineSerializer>(API.StringHelper.StringBuilder(ResourceDefine.XMLPath ,  ((BuildStyle)API.Role.InnerCityStyle).ToString(),"/",  "InnerArmyLine"));
                }
                return m_areaLineSerializer;
            }
        }
        /// <summary>
        /// Parent for every NPC built by the dispatcher, and for the path lines and armies built by
        /// the challenge methods. It is created in Init and destroyed in Destroy, so any create
        /// call made before Init or after Destroy has no parent to attach to.
        /// </summary>
        GameObject mNpcRoot;
        /// <summary>
        /// Two-level registry of built NPCs. The outer key is NpcInfo.Script and the inner key is
        /// the NPC ID. RemoveTask, FreeNpcAddTask and the formation and transfer handlers look
        /// buckets up by literal script strings, so those strings must match the ones the
        /// dispatcher compares against.
        /// </summary>
        Dictionary<string, DictionaryEx<int, PathingObject>> Npclist;
        /// <summary>
        /// Keyed by march line ID. Entries are added only in CreateChallengeArmy. They are removed
        /// by RemoveChallengeArmy and RemoveInnerCityArmy.
        /// </summary>
        DictionaryEx<int, InnerArmyObject> InnerCityMoveArmy;        //在内城行进的军队path
        /// <summary>
        /// By-ID create requests made while bCanCreat is false, keyed by NPC ID and holding the
        /// caller's VarStore. Only the first request for an ID is kept. CreateCache replays the
        /// requests and clears this at the start of StartCreat.
        /// </summary>
        Dictionary<int, VarStore> mCacheCreater;

        /// <summary>
        /// Line IDs that have been claimed for a march. A line is added here before any army object
        /// exists, so a repeated create for the same line is ignored. RemoveInnerCityArmy empties
        /// this list from the front.
        /// </summary>
        List<int> OncreatMoveArmy;
        /// <summary>
        /// NPCs whose birth point was outside the camera rect when their pass ran, keyed by NPC ID.
        /// The value is the VarStore to hand on; table-driven NPCs store null. CreatOutVisual
        /// builds all of them and clears this.
        /// </summary>
        Dictionary<int, VarStore> WaitLoding;

        #region 数据
        /// <summary>
        /// Set at the end of Init and cleared by Destroy. GetPathingObject and RemoveNpcObject do
        /// nothing while it is false.
        /// </summary>
        bool bInit;
        string cityUID;
        /// <summary>
        /// Chooses the NPC set. Every Get*Npcs call passes 0 when this is true and 1 otherwise. It
        /// also chooses which fixed NPC IDs the training and ruins passes use.
        /// </summary>
        bool bMaincity;
        /// <summary>
        /// Gate for the public by-ID create. While it is false, requests go to mCacheCreater
        /// instead of being built. StartCreat sets it and Destroy clears it.
        /// </summary>
        bool bCanCreat;
        /// <summary>
        /// Birth points and area point lists, loaded in Init. The passes and most builders read it,
        /// several without a null check, so they depend on Init having run first.
        /// </summary>
        ScenePointList scenePointArray;
        /// <summary>
        /// City record holder, filled by ResetMainCityData. It stays null when the main-city
        /// service is not running, and then CreatArmy and CreatTranferArmy build nothing.
        /// </summary>
        VirtualCityObject cityObject;
        /// <summary>
        /// Visibility window used by InVisual. In this class it is only assigned in Init, so the
        /// same rect applies to every later pass and handler.
        /// </summary>
        Rect mCameraRect;
        #endregion

        #region 方法

        const int NpcModelWidth = 64;
        const int NpcModelHeight = 64;


        /// <summary>
        /// The collections are allocated here rather than in Init. That lets the public by-ID
        /// create run before Init and queue into mCacheCreater, which StartCreat later replays.
        /// </summary>
        public ScenePathingHelper()
        {
            Npclist = new Dictionary<string, DictionaryEx<int, PathingObject>>();
            InnerCityMoveArmy = new DictionaryEx<int, InnerArmyObject>();
            OncreatMoveArmy = new List<int>();
            mCacheCreater = new Dictionary<int, VarStore>();
            WaitLoding = new Dictionary<int, VarStore>();
        }
        /// <summary>
        /// The order of steps matters. ResetMainCityData must fill cityObject before CreatArmy and
        /// CreatTranferArmy read it. The scene points must be loaded before any pass looks up a
        /// birth point. The root must exist before any built object is parented to it, and
        /// StartCreat needs all three.
        /// </summary>
        public void Init(string cityuid, bool ismain, Rect rect)
        {
            cityUID = cityuid;
            bMaincity = ismain;
            mCameraRect = rect;
            // Fills cityObject from the main-city service if that service is running. Otherwise
            // cityObject keeps whatever value it had before.
            ResetMainCityData();
            // The scene point list is loaded as an asset from the serializer folder. It is not a
            // style-specific XML like the three tables above.
            scenePointArray =  Helper.Asset.LoadAsset<ScenePointList>(API.StringHelper.StringBuilder( ResourceDefine.Serializer_Path,   "ScenePoint" ));
            bInit = true;
            mNpcRoot = new GameObject("Npc");
            // Init ends by running the whole creation pass. Callers therefore get a populated
            // scene and live event subscriptions from a single call.
            StartCreat();

        }


        /// <summary>
        /// Public so a caller can refresh cityObject after the main-city service starts. If the
        /// service is not running, or Get returns null, the previous value is left in place.
        /// </summary>
        public void ResetMainCityData()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mainCityDsv = API.DataService.Get<MainCityDataService>();
                if (mainCityDsv != null)
                {
                    cityObject = mainCityDsv.GetVirtualCityObject();
                }
            }
        }
        /// <summary>
        /// Gives a square 0.64 units wide centred on the point, using only x and y. For example, a
        /// point at (2, 3) yields x from 1.68 to 2.32 and y from 2.68 to 3.32.
        /// </summary>
        private Rect GetRect(Vector3 position)
        {
            return new Rect(position.x - 0.32f, position.y - 0.32f, 0.64f, 0.64f);
        }
        /// <summary>
        /// Axis-aligned overlap test between the model square and the camera rect. The comparisons
        /// are strict, so a square that only touches the rect's edge still counts as visible. With
        /// a camera xMax of 10, a point at x 10.3 gives a square xMin of 9.98, which is visible; a
        /// point at x 10.4 gives 10.08, which is not.
        /// </summary>
        bool InVisual(Vector3 position)
        {
            Rect modelRect = GetRect(position);
            if (modelRect.xMax < mCameraRect.xMin || modelRect.xMin > mCameraRect.xMax)
            {
                return false;
            }
            if (modelRect.yMax < mCameraRect.yMin || modelRect.yMin > mCameraRect.yMax)
            {
                return false;
            }
            return true;
        }
        #region 创建NPC对象
        /// <summary>
        /// Npc
        /// TaskNpc          走两步随机动
        /// UNLockAreaNpc    解锁区域NPC
        /// ChallengeNpc     挑战NPC
        /// FormationNpc     阵型
        /// TranferNpc       调动
        /// CommonNpc        静态建筑
        /// BuildNpc         动态建筑
        /// BattleArenaNpc   战斗场
        /// TrainGeneralNpc  练兵场
        /// </summary>
        public void StartCreat()
        {
            // Set first so that creates triggered during the passes, and any later by-ID requests,
            // are built directly instead of cached.
            bCanCreat = true;
            // Replays requests queued before StartCreat ahead of the table passes. If a table pass
            // later builds the same ID, the registry keeps the first object and rejects the
            // second.
            CreateCache();
            CreatNpcObject();                         //Task Npc
            CheckExistArmy();                         //主公城,内城行军部队
            CreatArmy();                              //主公城, 阵型 
            CreatTranferArmy();
            // Common NPCs come from the table with no extra data, so their queued entries carry a
            // null VarStore.
            CreatCommonObject();
            CreatBattleNpc();
            CreatTrainGeneralNpc();     
            CreatRuinsBattleNpc();

            // Handlers are subscribed only after the passes. The passes read the current records
            // directly, so the handlers only need to react to later changes.
            API.Event.Add(EventDefine.OnDailyAffairsRecordChange, OnDailyAffairsRecordChange);
            API.Event.Add(EventDefine.OnUnlockLineRecordChange, OnUnlockLineRecordChange);         //所有区域类型的  行军队伍
            API.Event.Add(EventDefine.OnCityArmyRecordChange, OnArmychange);                       //阵型发生变化
            API.Event.Add(EventDefine.OnTranferArmyRecordChange, OnTranferArmyChange);
            LogHelper.LogWarning( "Scene Npc Object Creat  Complete");
        }
        /// <summary>
        /// Builds every queued NPC regardless of visibility, then empties the queue. It goes
        /// through the public by-ID create, so if bCanCreat is false the entries move to
        /// mCacheCreater instead of being built. Formation and transfer entries keep their army
        /// data this way. The final step schedules NextExecute one frame ahead.
        /// </summary>
        public void CreatOutVisual()
        {
            if (WaitLoding != null && WaitLoding.Count > 0)
            {
                foreach (var VARPAIR in WaitLoding)
                {
                    CreatNpcObject(VARPAIR.Key,VARPAIR.Value);
                }
                WaitLoding.Clear();
            }
            API.NextFrame.Add(1, NextExecute);
        }
        /// <summary>
        /// Runs one frame after CreatOutVisual. It sends the load-complete event first and then
        /// assigns daily-affairs tasks, by which point the task NPCs queued as out of view have
        /// been built and registered.
        /// </summary>
        private void NextExecute(VarStore varStore)
        { 
            API.Event.Send(EventDefine.OnInnerNpcLoadComplete);
            HookTask();
        }
        /// <summary>
        ///  取消引导之后   解锁主公城的一些npc 或者解锁对应区域的npc
        /// </summary>
        public void CreateAllUnLockNpc()
        {       
            //NPC
            if (npcSerializer != null)
            {                
                Dictionary<int, NpcInfo> npcDicts = npcSerializer.GetUnLockNpcs(bMaincity ? 0 : 1);
                if (npcDicts != null && npcDicts.Count > 0)
                {
                    foreach (KeyValuePair<int, NpcInfo> VARPAIR in npcDicts)
                    {
                        if (VARPAIR.Value != null && VARPAIR.Value.ImmediatelyCreate)
                        {
                            // An NPC whose birth point is missing is logged and skipped. This
                            // keeps the builder from receiving a null point.
                            ScenePointData data = scenePointArray.GetPointData(VARPAIR.Value.BronAreaID, VARPAIR.Value.BronPointID);
                            if (data != null)
                            {
                                CreatNpcObject(VARPAIR.Value);
                            }
                            else
                            {
                                LogHelper.LogWarning( "Can't find ScenePointData, this npc id", VARPAIR.Key);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the NPC table did not load. Otherwise it returns whatever the table
        /// holds for the ID.
        /// </summary>
        public NpcInfo GetNpcInfo(int npcID)
        {
            if (npcSerializer != null)
            {
                return npcSerializer.GetNpcInfo(npcID);
            }
            return null;
        }

        /// <summary>
        /// Each cached request is sent through the visibility test. Visible ones are built with
        /// their stored VarStore and the rest move to WaitLoding with that same store. IDs the
        /// table does not know are dropped silently. The cache is cleared at the end, so each
        /// request is replayed once.
        /// </summary>
        private void CreateCache()
        {
            if (mCacheCreater != null && mCacheCreater.Count > 0)
            {
                foreach (KeyValuePair<int, VarStore> VARPAIR in mCacheCreater)
                {
                    NpcInfo npcInfo = GetNpcInfo(VARPAIR.Key);
                    if (npcInfo != null)
                    {
                        ScenePointData data = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                        if (data != null)
                        {
                            if (InVisual(data.Position))
                            {
                                CreatNpcObject(npcInfo, VARPAIR.Value);
                            }
                            else if (!WaitLoding.ContainsKey(VARPAIR.Key))
                            {
                                WaitLoding.Add(VARPAIR.Key, VARPAIR.Value);
                            }
                        }
                        else
                        {
                            LogHelper.LogWarning( "Can't find ScenePointData, this npc id", VARPAIR.Key);
                        }
                    }
                }
                mCacheCreater.Clear();
            }
        }

        /// <summary>
        /// Returns null before Init, after Destroy, or when the script bucket or the ID is absent.
        /// The script must be the exact NpcInfo.Script string the NPC was registered under.
        /// </summary>
        public PathingObject GetPathingObject(string script, int id)
        {
            if (bInit && Npclist != null && Npclist.Count > 0)
            {
                DictionaryEx<int, PathingObject> obj = null;
                if (Npclist.TryGetValue(script, out obj))
                {
                    PathingObject Scenepath = null;
                    if (obj != null && obj.Count > 0 && obj.TryGetValue(id, out Scenepath))
                    {
                        return Scenepath;
                    }

                }
            }            
            return null;
        }

        /// <summary>
        /// Every failure returns Vector3.zero: no table, unknown ID, no scene points, or no point.
        /// A real birth point at the origin therefore cannot be told apart from a missing one.
        /// </summary>
        public Vector3 GetNpcBronPosition(int mNpcID)
        {
            if (npcSerializer != null)
            {
                NpcInfo npcInfo = GetNpcInfo(mNpcID);
                if (npcInfo != null)
                {
                    if (scenePointArray != null)
                    {
                        ScenePointData pointData = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                        if (pointData != null)
                        {
                            return pointData.Position;
                        }
                    }
                }
            }
            return Vector3.zero;
        }
        /// <summary>
        /// Event slot 0 holds the changed affairs record. Only a record whose state became
        /// AFFAIRS_CANNOT_CHOOSE causes removal, and then the task is taken off a task NPC whose
        /// job equals the affair's NpcType.
        /// </summary>
        private void OnDailyAffairsRecordChange(ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                DailyAffairsData daData = oEvent.data.GetObject(0) as DailyAffairsData;
                if (daData != null)
                {
                    if (affairsSerializer != null && daData.CanChoose == AffairsChooseState.AFFAIRS_CANNOT_CHOOSE)
                    {
                        DailyAffairsInfo info = affairsSerializer.GetAffairsInfo(daData.DailyAffairsID);
                        if (info != null)
                        {
                            RemoveTask(info.NpcType, daData.DailyAffairsID);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing when no "TaskNpc" bucket exists yet. Only the first NPC with that job
        /// holding that task ID is cleared.
        /// </summary>
        private void RemoveTask(int Npcjob, int DailyAffairsID)
        {
            DictionaryEx<int, PathingObject> obj = null;
            Npclist.TryGetValue("TaskNpc", out obj);
            if (obj != null && obj.Count > 0)
            {
                TaskObject taskObj = null;
                foreach (KeyValuePair<int, PathingObject> VARPAIR in obj)
                {
                    taskObj = VARPAIR.Value as TaskObject;
                    if (taskObj != null)
                    {
                        if (taskObj.HaskTask && taskObj.npcInfo != null && taskObj.npcInfo.Job == Npcjob)
                        {
                            if (taskObj.TaskID == DailyAffairsID)
                            {
                                taskObj.RemoveTask();
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Called once from NextExecute. Every record with CanChoose equal to 0 is offered to a
        /// free task NPC of the matching job, in list order. When a job has more such affairs than
        /// free NPCs, the later affairs are not placed. Nothing happens if the task service is not
        /// running.
        /// </summary>
        private void HookTask()
        {
            if (API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService taskData = API.DataService.Get<TaskDataService>();
                if (taskData != null)
                {
                    List<DailyAffairsData> records = taskData.DailyAffairsList;
                    if (records != null && records.Count > 0)
                    {
                        DailyAffairsData item = null;
                        for (int i = 0; i < records.Count; i++)
                        {
                            item = records[i];
                            if(item!=null)
                            if (item.CanChoose == 0)
                            {
                                DailyAffairsInfo info = affairsSerializer.GetAffairsInfo(item.DailyAffairsID);
                                if (info != null)
                                {
                                    FreeNpcAddTask(info.NpcType, item.DailyAffairsID, item.Row);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the affair to the first task NPC of the given job that holds no task, then stops.
        /// The registry's iteration order decides which NPC that is. For example, with two job-3
        /// NPCs where one already has a task, the other gets it, and a further job-3 affair finds
        /// no free NPC and is dropped.
        /// </summary>
        private void FreeNpcAddTask(int Npcjob, int DailyAffairsID, int Row)
        {
            if (Npclist != null && Npclist.Count > 0)
            {
                if (Npclist.ContainsKey("TaskNpc"))
                {
                    DictionaryEx<int, PathingObject> obj = Npclist["TaskNpc"];
                    if (obj != null && obj.Count > 0)
                    {
                        TaskObject taskObj = null;
                        foreach (KeyValuePair<int, PathingObject> VARPAIR in obj)
                        {
                            taskObj = VARPAIR.Value as TaskObject;
                            if (taskObj != null)
                            {
                                if (taskObj.npcInfo != null)
                                {
                                    if (taskObj.npcInfo.Job == Npcjob)
                                    {
                                        if (!taskObj.HaskTask)
                                        {
                                            taskObj.AddTask(DailyAffairsID, Row);
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Pass for table-driven task NPCs. Only entries flagged ImmediatelyCreate are considered;
        /// the rest can still be built later through the public by-ID create. Visible NPCs are
        /// built now and out-of-view ones are queued with a null store.
        /// </summary>
        private void CreatNpcObject(VarStore varStore = null)
        {
            if (npcSerializer != null)
            {
                Dictionary<int, NpcInfo> npcDicts = npcSerializer.GetTaskNpcs(bMaincity ? 0 : 1);
                if (npcDicts != null && npcDicts.Count > 0)
                {
                    foreach (KeyValuePair<int, NpcInfo> VARPAIR in npcDicts)
                    {
                        if (VARPAIR.Value != null && VARPAIR.Value.ImmediatelyCreate)
                        {
                            ScenePointData data = scenePointArray.GetPointData(VARPAIR.Value.BronAreaID, VARPAIR.Value.BronPointID);
                            if (data != null)
                            {
                                if (InVisual(data.Position))
                                {
                                    CreatNpcObject(VARPAIR.Value);
                                }
                                else if (!WaitLoding.ContainsKey(VARPAIR.Key))
                                {
                                    WaitLoding.Add(VARPAIR.Key, null);
                                }
                            }
                            else
                            {
                                LogHelper.LogWarning( "Can't find ScenePointData, this npc id", VARPAIR.Key);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same visibility-or-queue pass as the task pass, applied to the table's common NPC set
        /// for this city kind.
        /// </summary>
        private void CreatCommonObject()
        {
            if (npcSerializer != null)
            {
                Dictionary<int, NpcInfo> npcDicts = npcSerializer.GetCommonNpcs(bMaincity ? 0 : 1);
                if (npcDicts != null && npcDicts.Count > 0)
                {
                    foreach (KeyValuePair<int, NpcInfo> VARPAIR in npcDicts)
                    {
                        if (VARPAIR.Value != null && VARPAIR.Value.ImmediatelyCreate)
                        {
                            ScenePointData data = scenePointArray.GetPointData(VARPAIR.Value.BronAreaID, VARPAIR.Value.BronPointID);
                            if (data != null)
                            {
                                if (InVisual(data.Position))
                                {
                                    CreatNpcObject(VARPAIR.Value);
                                }
                                else if (!WaitLoding.ContainsKey(VARPAIR.Key))
                                {
                                    WaitLoding.Add(VARPAIR.Key, null);
                                }
                            }
                            else
                            {
                                LogHelper.LogWarning( "Can't find ScenePointData, this npc id", VARPAIR.Key);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  根据NpcID创建对象
        /// </summary>
        public void CreatNpcObject(int NpcID, VarStore varStore = null)
        {
            if (!bCanCreat)
            {
                if (!mCacheCreater.ContainsKey(NpcID))
                {
                    mCacheCreater.Add(NpcID, varStore);
                }
                return;
            }
            if (npcSerializer != null)
            {
                NpcInfo npcInfo = GetNpcInfo(NpcID);
                if (npcInfo != null)
                {
                    CreatNpcObject(npcInfo, varStore);
                }
            }
        }

        /// <summary>
        /// Destroys the object and removes its entry from Npclist, so a later create for this ID
        /// builds it again.
        /// </summary>
        public void RemoveNpcObject(int NpcID)
        {
            // The bucket is found through the NPC's Script, so the ID must be in the table.
            // Nothing happens before Init.
            if (npcSerializer != null && bInit)
            {
                NpcInfo npcInfo = GetNpcInfo(NpcID);
                if (npcInfo != null)
                {
                    DictionaryEx<int, PathingObject> npclist = null;
                    if (Npclist.TryGetValue(npcInfo.Script, out npclist))
                    {
                        PathingObject obj = null;
                        if (npclist != null && npclist.Count > 0)
                        {                         
                            if (npclist.TryGetValue(NpcID, out obj))
                            {
                                if (obj != null)
                                {
                                    // OnRemove runs while the component and its GameObject still
                                    // exist, and only then is the GameObject destroyed.
                                    obj.OnRemove();
                                    Helper.Asset.Destroy(obj.gameObject);
                                }
                                // The entry is removed even when the stored object was null, so
                                // the ID can be built again afterwards.
                                npclist.Remove(NpcID);
                            }
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// The Script string chooses the builder. Note the spellings: "TranferNpc" builds a
        /// TransferObject, and "BattlefieldGuideNpc" builds a RuinsBattleObject. A script matching
        /// none of these builds nothing and registers nothing. The task builder ignores the
        /// VarStore; the others receive it.
        /// </summary>
        private void CreatNpcObject(NpcInfo npcInfo, VarStore varStore = null)
        {
            if (npcInfo != null)
            {
                PathingObject pathObj = null;
                if (npcInfo.Script.Equals("TaskNpc"))
                {
                    pathObj = CreatTaskObject(npcInfo);
                }
                else if (npcInfo.Script.Equals("UNLockAreaNpc"))
                {
                    pathObj = CreatUnLockObject(npcInfo, varStore);
                }
                else if (npcInfo.Script.Equals("ChallengeNpc"))
                {
                    pathObj = CreatChallengeObject(npcInfo, varStore);
                }
                else if (npcInfo.Script.Equals("FormationNpc"))
                {
                    pathObj = CreatFormationObject(npcInfo, varStore);
                }
                else if (npcInfo.Script.Equals("TranferNpc"))
                {
                    pathObj = CreatTransferObject(npcInfo, varStore);
                }
                else if (npcInfo.Script.Equals("CommonNpc"))
                {
                    pathObj = CreatCommonObject(npcInfo, varStore);
                }
                else if (npcInfo.Script.Equals("BuildNpc"))
                {
                    pathObj = CreatBuildObject(npcInfo, varStore);
                }
                else if (npcInfo.Script.Equals("BattleArenaNpc"))
                {
                    pathObj = CreatBattleArenaObject(npcInfo, varStore);
                }
                else if (npcInfo.Script.Equals("TrainGeneralNpc"))
                {
                    pathObj = CreatTrainGeneralObject(npcInfo, varStore);
                }
                else if (npcInfo.Script.Equals("BattlefieldGuideNpc"))
                {
                    pathObj = CreatRuinsBattleObject(npcInfo, varStore);
                }
                // The bucket for a script is created on its first NPC. If the ID is already
                // registered, the existing object is kept and the new one is passed to
                // Helper.Asset.Destroy.
                if (pathObj != null)
                {
                    if (Npclist.ContainsKey(npcInfo.Script))
                    {
                        DictionaryEx<int, PathingObject> npclist = Npclist[npcInfo.Script];
                        if (npclist != null)
                        {
                            if (!npclist.ContainsKey(pathObj.GetNpcID()))
                            {
                                npclist.Add(pathObj.GetNpcID(), pathObj);
                            }
                            else
                            {
                                Helper.Asset.Destroy(pathObj);
                            }
                        }
                    }
                    else
                    {
                        DictionaryEx<int, PathingObject> npclist = new DictionaryEx<int, PathingObject>();
                        if (!npclist.ContainsKey(pathObj.GetNpcID()))
                        {
                            npclist.Add(pathObj.GetNpcID(), pathObj);
                        }
                        else
                        {
                            Helper.Asset.Destroy(pathObj);
                        }
                        Npclist.Add(npcInfo.Script, npclist);
                    }
                    // Everything built here is parented under the root. Destroying the root in
                    // Destroy therefore removes these NPC GameObjects together with it.
                    pathObj.transform.SetParent(mNpcRoot.transform);
                }
            }
        }


        /// <summary>
        /// Public lookup into the daily-affairs table. It returns null when the table did not load.
        /// </summary>
        public DailyAffairsInfo GetDailyAffairsInfo(int DailyAffairID)
        {
            if (affairsSerializer != null)
            {
                return affairsSerializer.GetAffairsInfo(DailyAffairID);
            }
            return null;
        }

        #region 创建Model
        /// <summary>
        /// Takes an instance from the global prefab pool keyed by the model path, names it after
        /// that path, and activates it. It returns null when there is no pool or the pool yields
        /// nothing. The builders still add that null to their VarStore.
        /// </summary>
        GameObject CreateModel(string ModelPath)
        {
            GameObject Model = null;
            PrefabPools pool =  API.GlobalPool.PopPool(ModelPath);
            if (pool != null)
            {
                Model = pool.PopItem();
                if (Model != null)
                {
                    Model.name = ModelPath;
                    Model.SetActive(true);
                    return Model;
                }
            }
            return null;
        }
        #endregion
        #region 创建任务NPC    
        /// <summary>
        /// Creates an empty GameObject at the origin with identity rotation and unit scale, and
        /// adds the component. It fills the store in the fixed order point, area list, info, model,
        /// then initialises. The point is not null-checked here. The passes check it, but the
        /// public by-ID create does not.
        /// </summary>
        private TaskObject CreatTaskObject(NpcInfo npcInfo)
        {
            if (npcInfo != null)
            {

                GameObject obj = new GameObject();
                obj.transform.position = Vector3.zero;
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                ScenePointData pointData = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                AreaPointList list = scenePointArray.GetAreaList(npcInfo.BronAreaID);
                TaskObject m_Object = obj.AddComponent<TaskObject>();
                obj.name =  API.StringHelper.StringBuilder("TaskNpc_", npcInfo.NpcID);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(pointData);
                varStore.AddObject(list);
                varStore.AddObject(npcInfo);
                varStore.AddObject(CreateModel(npcInfo.Model));
                m_Object.Init(varStore);
                return m_Object;
            }
            return null;
        }
        #endregion
        #region 创建解锁NPC  
        /// <summary>
        /// Same four entries as the task builder. When the caller's store has any entries, its
        /// first int is appended as a fifth entry. For example, a store holding 7 gives point,
        /// list, info, model, 7.
        /// </summary>
        private UnLockObject CreatUnLockObject(NpcInfo npcInfo, VarStore store = null)
        {
            if (npcInfo != null && scenePointArray != null)
            {
                GameObject obj = new GameObject();
                obj.transform.position = Vector3.zero;
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                ScenePointData pointData = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                AreaPointList list = scenePointArray.GetAreaList(npcInfo.BronAreaID);
                UnLockObject m_Object = obj.AddComponent<UnLockObject>();
                obj.name =  API.StringHelper.StringBuilder("UnLockNpc_", npcInfo.NpcID);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(pointData);
                varStore.AddObject(list);
                varStore.AddObject(npcInfo);
                varStore.AddObject(CreateModel(npcInfo.Model));
                if (store != null && store.GetCount() > 0)
                {
                    varStore.AddInt(store.GetInt(0));
                }
                m_Object.Init(varStore);
                return m_Object;
            }
            return null;
        }
        #endregion

        #region 创建挑战区域NPC
        /// <summary>
        /// The caller's store is appended whole only when it holds more than 3 entries, and its
        /// Position is set to 0 before Append. A store with 1 to 3 entries is ignored, and the
        /// object gets only the four standard entries.
        /// </summary>
        private ChallengeObject CreatChallengeObject(NpcInfo npcInfo, VarStore store = null)
        {
            if (npcInfo != null && scenePointArray != null)
            {
                GameObject obj = new GameObject();
                obj.transform.position = Vector3.zero;
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                ScenePointData pointData = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                AreaPointList list = scenePointArray.GetAreaList(npcInfo.BronAreaID);
                ChallengeObject m_Object = obj.AddComponent<ChallengeObject>();
                obj.name =  API.StringHelper.StringBuilder("Challenge_", npcInfo.NpcID);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(pointData);
                varStore.AddObject(list);
                varStore.AddObject(npcInfo);
                varStore.AddObject(CreateModel(npcInfo.Model));
                if (store != null && store.GetCount()>3)
                {
                    store.Position = 0;
                    varStore.Append(store);
                }
                m_Object.Init(varStore);
                return m_Object;
            }
            return null;
        }
        #endregion

        #region 创建战斗场NPC
        /// <summary>
        /// Only the four standard entries are used; the store parameter is not read.
        /// </summary>
        private BattleArenaObject CreatBattleArenaObject(NpcInfo npcInfo, VarStore store = null)
        {
            if (npcInfo != null && scenePointArray != null)
            {
                GameObject obj = new GameObject();
                obj.transform.position = Vector3.zero;
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                ScenePointData pointData = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                AreaPointList list = scenePointArray.GetAreaList(npcInfo.BronAreaID);
                BattleArenaObject m_Object = obj.AddComponent<BattleArenaObject>();
                obj.name =  API.StringHelper.StringBuilder("BattleArena_", npcInfo.NpcID);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(pointData);
                varStore.AddObject(list);
                varStore.AddObject(npcInfo);
                varStore.AddObject(CreateModel(npcInfo.Model));
                m_Object.Init(varStore);
                return m_Object;
            }
            return null;
        }
        #endregion

        #region 创建练兵场NPC
        /// <summary>
        /// Only the four standard entries, like the arena builder; the store parameter is not read.
        /// </summary>
        private TrainGeneralObject CreatTrainGeneralObject(NpcInfo npcInfo, VarStore store = null)
        {
            if (npcInfo != null && scenePointArray != null)
            {
                GameObject obj = new GameObject();
                obj.transform.position = Vector3.zero;
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                ScenePointData pointData = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                AreaPointList list = scenePointArray.GetAreaList(npcInfo.BronAreaID);
                TrainGeneralObject m_Object = obj.AddComponent<TrainGeneralObject>();
                obj.name =  API.StringHelper.StringBuilder("TrainGeneral_", npcInfo.NpcID);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(pointData);
                varStore.AddObject(list);
                varStore.AddObject(npcInfo);
                varStore.AddObject(CreateModel(npcInfo.Model));
                m_Object.Init(varStore);
                return m_Object;
            }
            return null;
        }
        #endregion

        #region 创建剿灭战NPC
        /// <summary>
        /// Reached from the "BattlefieldGuideNpc" script. It uses the standard four entries and
        /// ignores the store.
        /// </summary>
        private RuinsBattleObject CreatRuinsBattleObject(NpcInfo npcInfo, VarStore store = null)
        {
            if (npcInfo != null && scenePointArray != null)
            {
                GameObject obj = new GameObject();
                obj.transform.position = Vector3.zero;
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                ScenePointData pointData = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                AreaPointList list = scenePointArray.GetAreaList(npcInfo.BronAreaID);
                RuinsBattleObject m_Object = obj.AddComponent<RuinsBattleObject>();
                obj.name =  API.StringHelper.StringBuilder("RuinsBattle_", npcInfo.NpcID);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(pointData);
                varStore.AddObject(list);
                varStore.AddObject(npcInfo);
                varStore.AddObject(CreateModel(npcInfo.Model));
                m_Object.Init(varStore);
                return m_Object;
            }
            return null;
        }
        #endregion

        #region 创建城建NPC
        /// <summary>
        /// Dispatched for "BuildNpc". It uses the standard four entries and ignores the store.
        /// </summary>
        private BuildObject CreatBuildObject(NpcInfo npcInfo, VarStore store = null)
        {
            if (npcInfo != null && scenePointArray != null)
            {
                GameObject obj = new GameObject();
                obj.transform.position = Vector3.zero;
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                ScenePointData pointData = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                AreaPointList list = scenePointArray.GetAreaList(npcInfo.BronAreaID);
                BuildObject m_Object = obj.AddComponent<BuildObject>();
                obj.name =  API.StringHelper.StringBuilder("BuildNpc_", npcInfo.NpcID);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(pointData);
                varStore.AddObject(list);
                varStore.AddObject(npcInfo);
                varStore.AddObject(CreateModel(npcInfo.Model));
                m_Object.Init(varStore);
                return m_Object;
            }
            return null;
        }
        #endregion
        #region 创建固定对象NPC
        //如书院，雷，签到等
        private CommonObject CreatCommonObject(NpcInfo npcInfo, VarStore store = null)
        {
            // Standard four entries; the store passed by the common pass is null and is not read
            // here anyway.
            if (npcInfo != null && scenePointArray != null)
            {
                GameObject obj = new GameObject();
                obj.transform.position = Vector3.zero;
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                ScenePointData pointData = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                AreaPointList list = scenePointArray.GetAreaList(npcInfo.BronAreaID);
                CommonObject m_Object = obj.AddComponent<CommonObject>();
                obj.name =  API.StringHelper.StringBuilder("CommonNpc_", npcInfo.NpcID);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(pointData);
                varStore.AddObject(list);
                varStore.AddObject(npcInfo);
                varStore.AddObject(CreateModel(npcInfo.Model));
                m_Object.Init(varStore);
                return m_Object;
            }
            return null;
        }
        #endregion

        #region 创建调整NPC
        /// <summary>
        /// No model is taken from the pool here. The fourth entry is instead the first object of
        /// the caller's store, which the transfer pass and its handler fill with a
        /// TransferArmyData. With no store, the object gets only three entries.
        /// </summary>
        private TransferObject CreatTransferObject(NpcInfo npcInfo, VarStore store = null)
        {
            if (npcInfo != null && scenePointArray != null)
            {
                GameObject obj = new GameObject();
                obj.transform.position = Vector3.zero;
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                ScenePointData pointData = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                AreaPointList list = scenePointArray.GetAreaList(npcInfo.BronAreaID);
                TransferObject m_Object = obj.AddComponent<TransferObject>();
                obj.name =  API.StringHelper.StringBuilder("TransferNpc_", npcInfo.NpcID);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(pointData);
                varStore.AddObject(list);
                varStore.AddObject(npcInfo);
                if (store != null && store.GetCount() > 0)
                {
                    varStore.AddObject(store.GetObject(0));
                }
                m_Object.Init(varStore);
                return m_Object;
            }
            return null;
        }
        #endregion

        #region 创建阵型NPC
        /// <summary>
        /// No model is taken from the pool here. When the store's first object is a CityArmyData,
        /// its ArmyUID and MainGeneralCfgID follow as two strings. Any other first object adds
        /// nothing.
        /// </summary>
        private FormationObject CreatFormationObject(NpcInfo npcInfo, VarStore store = null)
        {
            if (npcInfo != null && scenePointArray != null)
            {
                GameObject obj = new GameObject();
                obj.transform.position = Vector3.zero;
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                ScenePointData pointData = scenePointArray.GetPointData(npcInfo.BronAreaID, npcInfo.BronPointID);
                AreaPointList list = scenePointArray.GetAreaList(npcInfo.BronAreaID);
                FormationObject m_Object = obj.AddComponent<FormationObject>();
                obj.name =  API.StringHelper.StringBuilder("Formation_", npcInfo.NpcID);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(pointData);
                varStore.AddObject(list);
                varStore.AddObject(npcInfo);
                if (store != null && store.GetCount() > 0)
                {
                    store.Position = 0;
                    CityArmyData cityArmy = store.GetObject(0) as CityArmyData;
                    if (cityArmy != null)
                    {
                        varStore.AddString(cityArmy.ArmyUID);
                        varStore.AddString(cityArmy.MainGeneralCfgID);
                    }
                }
                m_Object.Init(varStore);
                return m_Object;
            }
            return null;
        }
        #endregion
        #endregion

        #region 工具方法
        /// <summary>
        /// 创建路径指示
        /// </summary>
        PathLine CreateMovePathsByArray(Vector3[] paths, string spriteName, Transform parent)
        {
            GameObject obj = new GameObject();
            obj.transform.SetParent(parent);
            LineRenderer linerenderer = obj.AddComponent<LineRenderer>();
            linerenderer.material = Helper.Asset.LoadAsset(spriteName) as Material;
            if (linerenderer.material != null)
            {
                linerenderer.material.color = Color.red;
            }
            linerenderer.textureMode = LineTextureMode.Tile;
            linerenderer.sortingOrder = 1000;
            linerenderer.widthMultiplier = 0.25f;   
            linerenderer.alignment = LineAlignment.View;
            linerenderer.positionCount = paths.Length;
            linerenderer.numCornerVertices = 10;
            linerenderer.SetPositions(paths);
            linerenderer.colorGradient = GreatGradient();
            obj.gameObject.layer = LayerMask.NameToLayer("MainCity");
            linerenderer.sortingLayerName = "Normal";

            PathLine line = obj.AddComponent<PathLine>();
            line.lineRender = linerenderer;
            return line;
        }

        /// <summary>
        /// 更新连线的路径点
        /// </summary>
        private void UpdateLineRender(LineRenderer renderer, Vector3[] paths)
        {
            if (renderer != null && paths != null)
            {
                renderer.positionCount = paths.Length;
                for (int i = 0; i < paths.Length; i++)
                {
                    renderer.SetPosition(i, paths[i]);
                }
            }
        }
        /// <summary>
        /// 计算出来一个颜色渐变
        /// </summary>
        private Gradient GreatGradient()
        {
            List<GradientAlphaKey> alphaList = new List<GradientAlphaKey>();
            alphaList.Add(new GradientAlphaKey(0, 0));
            alphaList.Add(new GradientAlphaKey(1, 1));
            List<GradientColorKey> colorList = new List<GradientColorKey>();
            colorList.Add(new GradientColorKey(Color.black, 0));
            colorList.Add(new GradientColorKey(Color.white, 1));
            Gradient gradient = new Gradient();
            gradient.SetKeys(colorList.ToArray(), alphaList.ToArray());
            return gradient;
        }
        #endregion

        #region 内城军队相关方法
        /// <summary>
        /// Sends each unlock-line record whose DueTime is later than the current server timestamp
        /// to CreatInnerCityArmy. Records that have already ended are skipped.
        /// </summary>
        void CheckExistArmy()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mainCityDsv = API.DataService.Get<MainCityDataService>();
                if (mainCityDsv != null)
                {
                    VirtualCityObject virtualObject = mainCityDsv.GetVirtualCityObject();
                    if (virtualObject != null && virtualObject.GetUnlockLineRecord != null && virtualObject.GetUnlockLineRecord.Data != null && virtualObject.GetUnlockLineRecord.Data.Count > 0)
                    {
                        UnlockLineData line = null;
                        for (int i = 0; i < virtualObject.GetUnlockLineRecord.Data.Count; i++)
                        {
                            line = virtualObject.GetUnlockLineRecord.Data[i];
                            if (line.DueTime > API.GameTime.GetServerTimestamp)
                            {
                                CreatInnerCityArmy(line);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Event slot 0 is a RecordMode as int, and slot 1 is the line record. On REMOVE the record
        /// is not used: RemoveInnerCityArmy takes down every claimed march line, challenge lines
        /// included. Other modes do nothing.
        /// </summary>
        void OnUnlockLineRecordChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                RecordMode rmType = (RecordMode)oEvent.data.GetInt(0);
                UnlockLineData lineData = oEvent.data.GetObject(1) as UnlockLineData;
                if (rmType == RecordMode.ADD)
                {
                    CreatInnerCityArmy(lineData);
                }
                else if (rmType == RecordMode.UPDATE)
                {
                    UpdateInnerCityArmy(lineData);
                }
                else if (rmType == RecordMode.REMOVE)
                {

                    RemoveInnerCityArmy();
                }
            }
        }
        /// <summary>
        /// Claims the line ID in OncreatMoveArmy the first time it is seen. It returns true when
        /// the line table knows that ID. A second call for the same ID returns false, and the claim
        /// stays even when the lookup fails.
        /// </summary>
        bool CreatInnerCityArmy(UnlockLineData lineData)
        {
            if (lineData != null && areaLineSerializer != null)
            {
                if (!OncreatMoveArmy.Contains(lineData.LineID))
                {
                    OncreatMoveArmy.Add(lineData.LineID);
                    InnerArmyLineInfo areaLineInfo = areaLineSerializer.GetUnlockAreaLineInfo(lineData.LineID);
                    if (areaLineInfo != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        void CreateUnLockArmy(InnerArmyLineInfo areaLineInfo)
        {
            if (mNpcRoot != null && areaLineInfo != null)
            {
                UnlockLineData lineData =  GetLineData(areaLineInfo.ID);
            }
        }
        /// <summary>
        /// Acts only on lines already registered in InnerCityMoveArmy. It rebuilds the time table
        /// from DueTime and restarts the tween, returning true whenever the registered entry
        /// exists, and false otherwise.
        /// </summary>
        bool UpdateInnerCityArmy(UnlockLineData lineData)
        {
            if (lineData != null && areaLineSerializer != null)
            {
                InnerArmyLineInfo areaLineInfo = areaLineSerializer.GetUnlockAreaLineInfo(lineData.LineID);
                if (areaLineInfo != null)
                {
                    if (InnerCityMoveArmy.ContainsKey(lineData.LineID))
                    {
                        InnerArmyObject army = InnerCityMoveArmy[lineData.LineID];
                        if (army != null)
                        {
                            long timestamp = API.GameTime.GetServerTimestamp;
                            List<Vector3> Paths;
                            List<long> Times;
                            GetPathsAndTimes(areaLineInfo, lineData, out Paths, out Times);                   //生成行进时间表
                            // Plays the first segment up front, so the army already faces along
                            // the path before the tween is started.
                            if (Paths.Count > 1)
                            {
                                army.Play(Paths[0], Paths[1]);
                            }
                            if (timestamp < lineData.DueTime)       //计算是否中途登入的
                            {
                                int loderTime = (int)(lineData.DueTime - timestamp);
                                if (loderTime > 0)
                                {
                                    // The bounds are strict. A timestamp equal to the first time
                                    // falls to the else branch and starts the tween from index 0
                                    // with the full table.
                                    if (timestamp > Times[0] && timestamp < Times[Times.Count - 1])
                                    {
                                        for (int i = 0; i < Times.Count; i++)
                                        {
                                            if (i + 1 < Times.Count)
                                            {
                                                long startnode = Times[i];
                                                long endnode = Times[i + 1];
                                                if (startnode <= timestamp && timestamp < endnode)            //计算现在应该播放哪一段 和 走过该段的多少距离
                                                {
                                                    Vector2 vStart = (Vector2)Paths[i];
                                                    Vector2 vEnd = (Vector2)Paths[i + 1];
                                                    army.Play(vStart, vEnd);
                                                    int lodertime = (int)timestamp - (int)(startnode);                   //计算出来应该走过该段的多少时间
                                                    float dis = Vector2.Distance(vStart, vEnd);
                                                    float rate = dis / (endnode - startnode);
                                                    float loderdis = rate * lodertime;
                                                    Vector2 newVector2 = MathTools.GetBetweenPoint(vStart, vEnd, loderdis);

                                                    Paths[i] = newVector2;
                                                    Times[i] = startnode + lodertime;

                                                    TweenMarchPaths.Begin(army.gameObject, Paths.ToArray(), Times.ToArray(), i, army, army.path);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        TweenMarchPaths.Begin(army.gameObject, Paths.ToArray(), Times.ToArray(), 0, army, army.path);
                                    }
                                }
                                else
                                {
                                    TweenMarchPaths.Begin(army.gameObject, Paths.ToArray(), Times.ToArray(), 0, army, army.path);
                                }
                                return true;
                            }
                            // Reached when the timestamp is not before DueTime. The tween is still
                            // started from index 0 with the full table.
                            TweenMarchPaths.Begin(army.gameObject, Paths.ToArray(), Times.ToArray(), 0, army, army.path);
                        }
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Drains OncreatMoveArmy from the front. For each ID, a registered army is destroyed and
        /// unregistered. IDs that were only claimed are simply dropped. It always returns true.
        /// </summary>
        bool RemoveInnerCityArmy()
        {
            //移除所有
         
            LogHelper.Log("RemoveInnerCityArmy");
            
            if (OncreatMoveArmy != null && OncreatMoveArmy.Count > 0)
            {
              while(OncreatMoveArmy.Count>0)
                {
                    int id = OncreatMoveArmy[0];
                    InnerArmyObject obj = null;
                    if (InnerCityMoveArmy.TryGetValue(id, out obj))
                    {
                        if (obj != null)
                        {
                            obj.Destroy();
                        }

                        InnerCityMoveArmy.Remove(id);
                    }
                    OncreatMoveArmy.RemoveAt(0);
                }
            }
            return true;
        }

        /// <summary>
        /// Linear search of the current unlock-line records by line ID. It returns null when the
        /// service is not running, there are no records, or none matches.
        /// </summary>
        UnlockLineData GetLineData(int LineID)
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mainCityDsv = API.DataService.Get<MainCityDataService>();
                if (mainCityDsv != null)
                {
                    VirtualCityObject virtualObject = mainCityDsv.GetVirtualCityObject();
                    if (virtualObject != null && virtualObject.GetUnlockLineRecord != null && virtualObject.GetUnlockLineRecord.Data != null && virtualObject.GetUnlockLineRecord.Data.Count > 0)
                    {
                        UnlockLineData line = null;
                        for (int i = 0; i < virtualObject.GetUnlockLineRecord.Data.Count; i++)
                        {
                            line = virtualObject.GetUnlockLineRecord.Data[i];
                            if (line != null)
                            {
                                if (line.LineID.Equals(LineID))
                                {
                                    return line;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns empty lists for a null line or record. Points follow table order for the forward
        /// direction and reverse order otherwise. Times end at DueTime and are built backwards,
        /// with each segment given a share of ForwardTime in proportion to its length.
        /// </summary>
        void GetPathsAndTimes(InnerArmyLineInfo areaLineInfo, UnlockLineData lineData, out List<Vector3> Paths, out List<long> Times)
        {
            Paths = new List<Vector3>();
            Times = new List<long>();
            if (areaLineInfo == null)
            {
                return;
            }
            if (lineData == null)
            {
                return;
            }
            if (lineData.Direction == UnlockLineData.UNLOCK_LINE_DIRECTION.UNLOCK_LINE_FORWARD)   //正向
            {
                float AllDis = 0;             //总路径长度
                List<float> PathDis = new List<float>();
                for (int i = 0; i < areaLineInfo.Paths.Count; i++)
                {
                    Paths.Add(areaLineInfo.Paths[i]);
                    if (i > 0)
                    {
                        float dis = Vector3.Distance(areaLineInfo.Paths[i - 1], areaLineInfo.Paths[i]);
                        AllDis += dis;
                        PathDis.Add(dis);
                    }
                }
                //生成行进时间
                List<long> time = new List<long>();
                time.Add(lineData.DueTime);
                long from = lineData.DueTime;
                // ForwardTime is divided by 1000 so the shares are in the same seconds scale as
                // DueTime. Worked example: segments 30 and 10, ForwardTime 8000, DueTime 1000
                // gives shares 6 and 2, so Times are 992, 998, 1000.
                float rate = ((float)areaLineInfo.ForwardTime * 1f / 1000f);
                for (int i = PathDis.Count - 1; i > -1; i--)
                {
                    // Each share is cast down to a whole number. A share of 2.7 becomes 2, so the
                    // summed shares can fall short of the total and the computed start lands
                    // later.
                    long loderTime = (long)(PathDis[i] / AllDis * rate);
                    from = from - loderTime;
                    time.Add(from);
                }

                for (int i = time.Count - 1; i > -1; i--)
                {
                    Times.Add(time[i]);
                }
            }
            else
            {
                float AllDis = 0;             //总路径长度
                List<float> PathDis = new List<float>();
                for (int i = areaLineInfo.Paths.Count - 1; i > -1; i--)
                {
                    Paths.Add(areaLineInfo.Paths[i]);
                    if (i < areaLineInfo.Paths.Count - 1)
                    {
                        float dis = Vector3.Distance(areaLineInfo.Paths[i + 1], areaLineInfo.Paths[i]);
                        AllDis += dis;
                        PathDis.Add(dis);
                    }
                }
                //生成行进时间
                List<long> time = new List<long>();
                time.Add(lineData.DueTime);
                long from = lineData.DueTime;
                float rate = ((float)areaLineInfo.ForwardTime * 1f / 1000f);             //因为配表是毫秒 
                // Segments are visited from last to first while times are subtracted from
                // DueTime, then time is reversed so Times ascends in walking order like Paths.
                for (int i = PathDis.Count - 1; i > -1; i--)
                {
                    long loderTime = (long)(PathDis[i] / AllDis * rate);
                    from = from - loderTime;
                    time.Add(from);
                }

                for (int i = time.Count - 1; i > -1; i--)
                {
                    Times.Add(time[i]);
                }
            }
        }

        /// <summary>
        /// If the line is not yet claimed, this creates the march instead. For a claimed line, the
        /// march state sets the window: MARCH and DELAY_RET run from ChallengeStartTime for
        /// ForwardTime, RETURN starts after ForwardTime and runs for BackTime, and any other state
        /// returns false. Example: start 1,000,000, ForwardTime 20,000, BackTime 30,000 in RETURN
        /// gives 1,020,000 to 1,050,000, an end of 1050.
        /// </summary>
        public bool UpdateChallengeArmy(int LineID, ChallengeMarchData challengeData)
        {
            if (challengeData != null)
            {
                if (areaLineSerializer != null)
                {
                    if (!OncreatMoveArmy.Contains(LineID))
                    {
                        CreatChallengeArmy(LineID, challengeData);
                    }
                    else
                    {
                        InnerArmyLineInfo areaLineInfo = areaLineSerializer.GetUnlockAreaLineInfo(LineID);
                        if (areaLineInfo != null)
                        {
                            if (InnerCityMoveArmy.ContainsKey(LineID))
                            {
                                InnerArmyObject army = InnerCityMoveArmy[LineID];
                                if (army != null)
                                {
                                    long EndTime = 0;
                                    long StartTime = 0;
                                    if (challengeData.ChallengeState == ChallengeState.CHALLENGE_MARCH || challengeData.ChallengeState == ChallengeState.CHALLENGE_DELAY_RET)
                                    {
                                        StartTime = challengeData.ChallengeStartTime;
                                        EndTime = StartTime + areaLineInfo.ForwardTime;
                                    }
                                    else if (challengeData.ChallengeState == ChallengeState.CHALLENGE_RETURN)
                                    {
                                        StartTime = challengeData.ChallengeStartTime + areaLineInfo.ForwardTime;
                                        EndTime = challengeData.ChallengeStartTime + areaLineInfo.ForwardTime + areaLineInfo.BackTime;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                    // EndTime is in milliseconds until here and is compared with
                                    // the server timestamp only after this division. StartTime
                                    // stays in milliseconds because the challenge GetPathsAndTimes
                                    // divides its own output.
                                    EndTime = EndTime / 1000;

                                    if (EndTime > API.GameTime.GetServerTimestamp)
                                    {
                                        long timestamp = API.GameTime.GetServerTimestamp;
                                        List<Vector3> Paths;
                                        List<long> Times;
                                        GetPathsAndTimes(areaLineInfo, challengeData, StartTime, out Paths, out Times);                   //生成行进时间表

                                        // An existing path line is reused and only its points are
                                        // rewritten. Otherwise a new green-arrow line is created
                                        // under the root.
                                        if (army.path != null)
                                        {
                                            UpdateLineRender(army.lineRenderer, Paths.ToArray());
                                        }
                                        else
                                        {
                                            army.path =  CreateMovePathsByArray(Paths.ToArray(), API.StringHelper.StringBuilder( ResourceDefine.TexturesPaths, "GreenArrow"), mNpcRoot.transform);
                                        }
                                        // Rebuilds the army's model when its GameObject is gone,
                                        // using the soldier types of the march's army UID.
                                        if (army.gameObject == null)
                                        {
                                            army.Create(challengeData.PlayerArmyUID, mNpcRoot.transform, GetArmySoldier(challengeData.PlayerArmyUID));
                                        }
                                        if (timestamp < EndTime)    
                                        {
                                            int loderTime = (int)(EndTime - timestamp);
                                            if (loderTime > 0)
                                            {
                                                if (timestamp > Times[0] && timestamp < Times[Times.Count - 1])
                                                {
                                                    for (int i = 0; i < Times.Count; i++)
                                                    {
                                                        if (i + 1 < Times.Count)
                                                        {
                                                            long startnode = Times[i];
                                                            long endnode = Times[i + 1];
                                                            if (startnode <= timestamp && timestamp < endnode)            //计算现在应该播放哪一段 和 走过该段的多少距离
                                                            {
                                                                Vector2 vStart = (Vector2)Paths[i];
                                                                Vector2 vEnd = (Vector2)Paths[i + 1];
                                                                army.Play(vStart, vEnd);
                                                                int lodertime = (int)timestamp - (int)(startnode);                   //计算出来应该走过该段的多少时间
                                                                float dis = Vector2.Distance(vStart, vEnd);
                                                                float rate = dis / (endnode - startnode);
                                                                float loderdis = rate * lodertime;
                                                                Vector2 newVector2 = MathTools.GetBetweenPoint(vStart, vEnd, loderdis);
                                                                Paths[i] = newVector2;
                                                                Times[i] = startnode + lodertime;
                                                                TweenMarchPaths.Begin(army.gameObject, Paths.ToArray(), Times.ToArray(), i, army, army.path);
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    TweenMarchPaths.Begin(army.gameObject, Paths.ToArray(), Times.ToArray(), 0, army, army.path);
                                                }
                                            }
                                            else
                                            {
                                                TweenMarchPaths.Begin(army.gameObject, Paths.ToArray(), Times.ToArray(), 0, army, army.path);
                                            }
                                        }
                                        else
                                        {
                                            TweenMarchPaths.Begin(army.gameObject, Paths.ToArray(), Times.ToArray(), 0, army, army.path);
                                        }
                                    }

                                    // Returns true for a registered live army even when EndTime
                                    // has already passed. In that case the army is left as it was
                                    // and no tween is started.
                                    return true;
                                }
                                else
                                {
                                    // A registered entry holding null only gives up the line
                                    // claim. The key stays in InnerCityMoveArmy.
                                    OncreatMoveArmy.Remove(LineID);
                                    return true;
                                }

                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Claims the line, then packs the line info, the march data and the line ID into a store
        /// in that order for CreateChallengeArmy. It returns true once the lookup succeeds, even if
        /// CreateChallengeArmy then builds nothing because the state is not handled or the march
        /// has ended. It returns false for a line already claimed.
        /// </summary>
        public bool CreatChallengeArmy(int LineID, ChallengeMarchData challengeData)
        {
            if (challengeData != null)
            {
                if (areaLineSerializer != null)
                {
                    if (!OncreatMoveArmy.Contains(LineID))
                    {
                        OncreatMoveArmy.Add(LineID);
                        InnerArmyLineInfo areaLineInfo = areaLineSerializer.GetUnlockAreaLineInfo(LineID);
                        if (areaLineInfo != null)
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(areaLineInfo);
                            varStore.AddObject(challengeData);
                            varStore.AddInt(LineID);
                            CreateChallengeArmy(varStore);
                            return true;
                        }
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Acts only when an army is registered for the line: it destroys the army and removes both
        /// the registration and the claim. A line that is claimed but not registered returns false
        /// and keeps its claim.
        /// </summary>
        public bool RemoveChallengeArmy(int LineID)
        {
            if (InnerCityMoveArmy.ContainsKey(LineID))
            {
                InnerArmyObject army = InnerCityMoveArmy[LineID];
                if (army != null)
                {
                    army.Destroy();
                }
                InnerCityMoveArmy.Remove(LineID);
                OncreatMoveArmy.Remove(LineID);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds an army named "TestArmy" under the root with rider, footman and archer types. It
        /// is not added to InnerCityMoveArmy, so the removal methods never reach it.
        /// </summary>
        public void TestArmy()
        {
            InnerArmyObject m_Object = new InnerArmyObject();
            m_Object.Create("TestArmy", mNpcRoot.transform,new SoldierType[]{SoldierType.SOLDIER_TYPE_RIDER , SoldierType.SOLDIER_TYPE_FOOTMAN , SoldierType.SOLDIER_TYPE_ARCHER });
        }

        /// <summary>
        /// Reads the three entries written by CreatChallengeArmy. It proceeds only when the line is
        /// claimed and no army is registered yet. The state-to-window rules match
        /// UpdateChallengeArmy. A march that has already ended gives up its claim and builds
        /// nothing.
        /// </summary>
        void CreateChallengeArmy(VarStore varStore)
        {
            if (mNpcRoot != null)
            {
                InnerArmyLineInfo areaLineInfo = varStore.GetObject(0) as InnerArmyLineInfo;
                ChallengeMarchData challengeData = varStore.GetObject(1) as ChallengeMarchData;
                int LineID = varStore.GetInt(2);
                if (areaLineInfo != null)
                {
                    if (challengeData != null)
                    {
                        if (OncreatMoveArmy.Contains(LineID) && !InnerCityMoveArmy.ContainsKey(LineID))
                        {
                            long EndTime = 0;
                            long StartTime = 0;
                            if (challengeData.ChallengeState == ChallengeState.CHALLENGE_MARCH || challengeData.ChallengeState == ChallengeState.CHALLENGE_DELAY_RET)
                            {
                                StartTime = challengeData.ChallengeStartTime;
                                EndTime = StartTime + areaLineInfo.ForwardTime;
                            }
                            else if (challengeData.ChallengeState == ChallengeState.CHALLENGE_RETURN)
                            {
                                StartTime = challengeData.ChallengeStartTime + areaLineInfo.ForwardTime;
                                EndTime = challengeData.ChallengeStartTime + areaLineInfo.ForwardTime + areaLineInfo.BackTime;
                            }
                            else
                            {
                                return;
                            }

                            EndTime = EndTime / 1000;
                            if (EndTime > API.GameTime.GetServerTimestamp)
                            {
                                // The army is registered before its path and model exist, so any
                                // later create for this line sees the registration and stops.
                                InnerArmyObject m_Object = new InnerArmyObject();
                                if (!InnerCityMoveArmy.ContainsKey(LineID))
                                {
                                    InnerCityMoveArmy.Add(LineID, m_Object);
                                }
                                else
                                {
                                    m_Object.Destroy();
                                    OncreatMoveArmy.Remove(LineID);
                                    return;
                                }
                              
                                long timestamp = API.GameTime.GetServerTimestamp;
                                List<Vector3> Paths;
                                List<long> Times;
                                GetPathsAndTimes(areaLineInfo, challengeData, StartTime, out Paths, out Times);                   //生成行进时间表
                                                                 
                                // The path line is created before the army model, so the tween
                                // receives an existing path to drive together with the army.
                                m_Object.path =  CreateMovePathsByArray(Paths.ToArray(), API.StringHelper.StringBuilder( ResourceDefine.TexturesPaths, "GreenArrow"), mNpcRoot.transform);
                                m_Object.Create(challengeData.PlayerArmyUID, mNpcRoot.transform,  GetArmySoldier(challengeData.PlayerArmyUID));
        
                                if (timestamp < EndTime)       //计算是否中途登入的
                                {
                                    int loderTime = (int)(EndTime - timestamp);
                                    if (loderTime > 0)
                                    {
                                        if (timestamp > Times[0] && timestamp < Times[Times.Count - 1])
                                        {
                                            for (int i = 0; i < Times.Count; i++)
                                            {
                                                if (i + 1 < Times.Count)
                                                {
                                                    long startnode = Times[i];
                                                    long endnode = Times[i + 1];
                                                    if (startnode <= timestamp && timestamp < endnode)            //计算现在应该播放哪一段 和 走过该段的多少距离
                                                    {
                                                        Vector2 vStart = (Vector2)Paths[i];
                                                        Vector2 vEnd = (Vector2)Paths[i + 1];
                                                        if (m_Object != null)
                                                        {
                                                            m_Object.Play(vStart, vEnd);
                                                        }
                                                        int lodertime = (int)timestamp - (int)(startnode);                   //计算出来应该走过该段的多少时间
                                                        float dis = Vector2.Distance(vStart, vEnd);
                                                        float rate = dis / (endnode - startnode);
                                                        float loderdis = rate * lodertime;
                                                        Vector2 newVector2 = MathTools.GetBetweenPoint(vStart, vEnd, loderdis);

                                                        Paths[i] = newVector2;
                                                        Times[i] = startnode + lodertime;

                                                        TweenMarchPaths.Begin(m_Object.gameObject, Paths.ToArray(), Times.ToArray(), i, m_Object, m_Object.path);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            TweenMarchPaths.Begin(m_Object.gameObject, Paths.ToArray(), Times.ToArray(), 0, m_Object, m_Object.path);
                                        }
                                    }
                                    else
                                    {
                                        TweenMarchPaths.Begin(m_Object.gameObject, Paths.ToArray(), Times.ToArray(), 0, m_Object, m_Object.path);
                                    }
                                }
                                else
                                {
                                    TweenMarchPaths.Begin(m_Object.gameObject, Paths.ToArray(), Times.ToArray(), 0, m_Object, m_Object.path);
                                } 
                            }
                            else
                            {
                                if (OncreatMoveArmy.Contains(LineID))
                                {
                                    OncreatMoveArmy.Remove(LineID);
                                }                               
                            }                        
                        }                        
                    }
                }
            }
        }


        /// <summary>
        /// Returns empty lists when StartTime is 0 or either argument is null. MARCH walks the
        /// table order and every other state walks it reversed. Times count forward from StartTime
        /// in milliseconds: RETURN spreads BackTime over the segments, while DELAY_RET, which also
        /// takes the reversed branch, spreads ForwardTime.
        /// </summary>
        void GetPathsAndTimes(InnerArmyLineInfo areaLineInfo, ChallengeMarchData lineData, long StartTime, out List<Vector3> Paths, out List<long> Times)
        {
            Paths = new List<Vector3>();
            Times = new List<long>();
            if (StartTime == 0)
            {
                return;
            }
            if (areaLineInfo == null)
            {
                return;
            }
            if (lineData == null)
            {
                return;
            }
            if (lineData.ChallengeState == ChallengeState.CHALLENGE_MARCH)   //正向
            {
                float AllDis = 0;             //总路径长度
                List<float> PathDis = new List<float>();
                for (int i = 0; i < areaLineInfo.Paths.Count; i++)
                {
                    Paths.Add(areaLineInfo.Paths[i]);
                    if (i > 0)
                    {
                        float dis = Vector3.Distance(areaLineInfo.Paths[i - 1], areaLineInfo.Paths[i]);
                        AllDis += dis;
                        PathDis.Add(dis);
                    }
                }
                //生成行进时间
                List<long> time = new List<long>();
                long from = StartTime;
                time.Add(from);
                // This branch spreads ForwardTime over the segments. In the return state the
                // reverse branch uses BackTime, matching the EndTime the callers compute.
                float rate = ((float)areaLineInfo.ForwardTime);             //因为配表是毫秒 
                for (int i = 0; i < PathDis.Count; i++)
                {
                    long loderTime = (long)(PathDis[i] / AllDis * rate);
                    from = from + loderTime;
                    time.Add(from);
                }

                for (int i = 0; i < time.Count; i++)
                {
                    // Example: StartTime 1,000,000 with segments 30 and 10 and ForwardTime 8000
                    // gives 1,000,000, 1,006,000 and 1,008,000, stored as 1000, 1006 and 1008.
                    // Summing before dividing keeps milliseconds in the running total, and each
                    // stored value is truncated to whole seconds.
                    Times.Add(time[i] / 1000);
                }
            }
            else
            {
                float AllDis = 0;             //总路径长度
                List<float> PathDis = new List<float>();
                for (int i = areaLineInfo.Paths.Count - 1; i > -1; i--)
                {
                    Paths.Add(areaLineInfo.Paths[i]);
                    if (i < areaLineInfo.Paths.Count - 1)
                    {
                        float dis = Vector3.Distance(areaLineInfo.Paths[i + 1], areaLineInfo.Paths[i]);
                        AllDis += dis;
                        PathDis.Add(dis);
                    }
                }
                //生成行进时间
                List<long> time = new List<long>();
                time.Add(StartTime);
                long from = StartTime;
                float rate = ((float)(lineData.ChallengeState == ChallengeState.CHALLENGE_RETURN ? areaLineInfo.BackTime : areaLineInfo.ForwardTime));             //因为配表是毫秒 
                for (int i = 0; i < PathDis.Count; i++)
                {
                    long loderTime = (long)(PathDis[i] / AllDis * rate);
                    from = from + loderTime;
                    time.Add(from);
                }

                for (int i = 0; i < time.Count; i++)
                {
                    Times.Add(time[i] / 1000);
                }
            }
        }

        /// <summary>
        /// Always returns three slots. Slot 0 becomes RIDER if any entry is 1, and slot 2 becomes
        /// ARCHER if any entry is 2. Slot 1 and any slot not set keep the enum's default value, and
        /// other entries are ignored. For example, the list 2, 2, 1 gives RIDER, default, ARCHER.
        /// </summary>
        SoldierType[] GetArmySoldier(string strArmyUID)
        {
            SoldierType[] Type = new SoldierType[3];
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService generalService = API.DataService.Get<GeneralInfoService>();
                if (generalService != null)
                {
                    List<int> generals = generalService.GetSoldierTypeByArmyUID(strArmyUID);
                    if (generals != null && generals.Count > 0)
                    {
                        int soldierType = 0;
                        for (int i = 0; i < generals.Count; i++)
                        {
                            soldierType = generals[i];
                            if (soldierType == 1)  //骑兵
                            {
                                Type[0] = SoldierType.SOLDIER_TYPE_RIDER;
                                continue;
                            }
                            else if (soldierType == 2) //弓兵
                            {
                                Type[2] = SoldierType.SOLDIER_TYPE_ARCHER;
                                continue;
                            }
                        }
                    }
                }
            }
            return Type;
        }
        #endregion

        #region 阵型
        /// <summary>
        /// 当前所有的阵列
        /// </summary>
        void CreatArmy()
        {
            // Pairs each non-null army record, in order, with the formation NPC at the same
            // running index, and passes the CityArmyData along so the builder can read its army
            // UID. The index advances only when an NPC was found, so after a null result the next
            // record tries the same slot.
            if (npcSerializer != null && cityObject != null)
            {
                CityArmyRecord armyRecord = cityObject.GetCityArmyRecord;
                if (armyRecord != null && armyRecord.Data.Count > 0)
                {
                    DictionaryEx<int, NpcInfo> npcDicts = npcSerializer.GetFormationNpcs(bMaincity ? 0 : 1);
                    int index = 0;
                    foreach (CityArmyData data in armyRecord.Data)
                    {
                        if (data != null)
                        {
                            NpcInfo info = npcDicts.GetValue(index);
                            if (info != null)
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddObject(data);
                                ScenePointData pointData = scenePointArray.GetPointData(info.BronAreaID, info.BronPointID);
                                if (pointData != null)
                                {
                                    if (InVisual(pointData.Position))
                                    {
                                        CreatNpcObject(info, varStore);
                                    }
                                    else if (!WaitLoding.ContainsKey(info.NpcID))
                                    {
                                        WaitLoding.Add(info.NpcID, varStore);
                                    }
                                }
                                else
                                {
                                    LogHelper.LogWarning( "Can't find ScenePointData, this npc id", info.NpcID);
                                }
                                index++;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// With a formation bucket present, returns the first formation NPC among the first N
        /// slots, N being the army record count, that is not yet registered. It returns null when
        /// all of those slots are taken. With no bucket yet, it returns the first non-null
        /// formation NPC. Example: three records with slots 0 and 1 built returns slot 2.
        /// </summary>
        NpcInfo GetEmptyFormationInfo()
        {
            if (cityObject != null)
            {
                CityArmyRecord armyRecord = cityObject.GetCityArmyRecord;
                if (armyRecord != null)
                {
                    if (Npclist.ContainsKey("FormationNpc"))
                    {
                        DictionaryEx<int, PathingObject> obj = Npclist["FormationNpc"];
                        if (obj != null)
                        {
                            DictionaryEx<int, NpcInfo> npcDicts = npcSerializer.GetFormationNpcs(bMaincity ? 0 : 1);

                            for (int i = 0; i < armyRecord.Data.Count; i++)
                            {
                                CityArmyData data = armyRecord.Data[i];
                                if (data != null)
                                {
                                    NpcInfo info = npcDicts.GetValue(i);
                                    if (info != null)
                                    {
                                        if (obj.ContainsKey(info.NpcID))
                                        {
                                            continue;
                                        }
                                        return info;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        DictionaryEx<int, NpcInfo> npcDicts = npcSerializer.GetFormationNpcs(bMaincity ? 0 : 1);
                        for (int i = 0; i < npcDicts.Count; i++)
                        {
                            NpcInfo info = npcDicts.GetValue(i);
                            if (info != null)
                            {
                                return info;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// ADD builds the new army on a free formation slot right away, with no visibility test.
        /// REMOVE ignores the event's record and checks each formation object against the current
        /// record: present ones are refreshed, missing ones run OnRemove. Their IDs are collected
        /// first because the bucket cannot change while it is being enumerated. UPDATE does
        /// nothing.
        /// </summary>
        void OnArmychange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                RecordMode rmType = (RecordMode)oEvent.data.GetInt(0);
                CityArmyData cityCaveItemData = oEvent.data.GetObject(1) as CityArmyData;
                if (rmType == RecordMode.ADD)
                {
                    if (cityCaveItemData != null)
                    {
                        NpcInfo info = GetEmptyFormationInfo();
                        if (info != null)
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(cityCaveItemData);
                            CreatNpcObject(info, varStore);
                        }
                    }
                }
                else if (rmType == RecordMode.REMOVE)
                {
                    if (Npclist.ContainsKey("FormationNpc"))
                    {
                        DictionaryEx<int, PathingObject> obj = Npclist["FormationNpc"];
                        if (obj != null)
                        {
                            List<int> keys = new List<int>();
                            foreach (KeyValuePair<int, PathingObject> VARPAIR in obj)
                            {
                                if (VARPAIR.Value != null)
                                {
                                    FormationObject Item = VARPAIR.Value as FormationObject;
                                    if (Item != null)
                                    {
                                        if (cityObject.GetCityArmyRecord != null)
                                        {
                                            if (cityObject.GetCityArmyRecord.Exists(Item.ArmyUID))
                                            {
                                                Item.ForceUpdate();
                                            }
                                            else
                                            {
                                                Item.OnRemove();
                                                keys.Add(Item.GetNpcID());
                                            }
                                        }
                                    }
                                }
                            }
                            if (keys.Count > 0)
                            {
                                for (int i = 0; i < keys.Count; i++)
                                {
                                    Helper.Asset.Destroy(obj[keys[i]].gameObject);
                                    obj.Remove(keys[i]);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region 调防
        /// <summary>
        /// Same index pairing as CreatArmy, using transfer records and the transfer NPC set. Each
        /// store carries the TransferArmyData that the transfer builder places in its fourth entry.
        /// </summary>
        void CreatTranferArmy()
        {
            if (npcSerializer != null && cityObject != null)
            {
                TransferArmyRecord armyRecord = cityObject.GetTransferArmyRecord;
                if (armyRecord != null && armyRecord.Data.Count > 0)
                {
                    DictionaryEx<int, NpcInfo> npcDicts = npcSerializer.GetTranferNpcs(bMaincity ? 0 : 1);
                    int index = 0;
                    foreach (TransferArmyData data in armyRecord.Data)
                    {
                        if (data != null)
                        {
                            NpcInfo info = npcDicts.GetValue(index);
                            if (info != null)
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddObject(data);
                                ScenePointData pointData = scenePointArray.GetPointData(info.BronAreaID, info.BronPointID);
                                if (pointData != null)
                                {
                                    if (InVisual(pointData.Position))
                                    {
                                        CreatNpcObject(info, varStore);
                                    }
                                    else if (!WaitLoding.ContainsKey(info.NpcID))
                                    {
                                        WaitLoding.Add(info.NpcID, varStore);
                                    }
                                }
                                else
                                {
                                    LogHelper.LogWarning( "Can't find ScenePointData, this npc id", info.NpcID);
                                }
                                index++;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same slot search as GetEmptyFormationInfo, applied to the transfer record count, the
        /// "TranferNpc" bucket and the transfer NPC set.
        /// </summary>
        NpcInfo GetEmptyTranferInfo()
        {
            if (cityObject != null)
            {
                TransferArmyRecord armyRecord = cityObject.GetTransferArmyRecord;
                if (armyRecord != null)
                {
                    if (Npclist.ContainsKey("TranferNpc"))
                    {
                        DictionaryEx<int, PathingObject> obj = Npclist["TranferNpc"];
                        if (obj != null)
                        {
                            DictionaryEx<int, NpcInfo> npcDicts = npcSerializer.GetTranferNpcs(bMaincity ? 0 : 1);

                            for (int i = 0; i < armyRecord.Data.Count; i++)
                            {
                                TransferArmyData data = armyRecord.Data[i];
                                if (data != null)
                                {
                                    NpcInfo info = npcDicts.GetValue(i);
                                    if (info != null)
                                    {
                                        if (obj.ContainsKey(info.NpcID))
                                        {
                                            continue;
                                        }
                                        return info;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        DictionaryEx<int, NpcInfo> npcDicts = npcSerializer.GetTranferNpcs(bMaincity ? 0 : 1);
                        for (int i = 0; i < npcDicts.Count; i++)
                        {
                            NpcInfo info = npcDicts.GetValue(i);
                            if (info != null)
                            {
                                return info;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Mirrors OnArmychange for transfer armies. On ADD the stored object is the
        /// TransferArmyData entry taken from the event.
        /// </summary>
        void OnTranferArmyChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                RecordMode rmType = (RecordMode)oEvent.data.GetInt(0);
                TransferArmyData record = oEvent.data.GetObject(1) as TransferArmyData;
                if (rmType == RecordMode.ADD)
                {
                    if (record != null)
                    {
                        NpcInfo info = GetEmptyTranferInfo();
                        if (info != null)
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(record);
                            CreatNpcObject(info, varStore);
                        }
                    }
                }
                else if (rmType == RecordMode.REMOVE)
                {
                    // REMOVE rechecks every transfer object against the current record by the army
                    // UID it holds. Missing ones are destroyed after the enumeration ends, and the
                    // rest are refreshed.
                    if (Npclist.ContainsKey("TranferNpc"))
                    {
                        DictionaryEx<int, PathingObject> obj = Npclist["TranferNpc"];
                        if (obj != null)
                        {
                            List<int> keys = new List<int>();
                            foreach (KeyValuePair<int, PathingObject> VARPAIR in obj)
                            {
                                if (VARPAIR.Value != null)
                                {
                                    TransferObject Item = VARPAIR.Value as TransferObject;
                                    if (Item != null)
                                    {
                                        if (cityObject.GetTransferArmyRecord != null)
                                        {
                                            if (cityObject.GetTransferArmyRecord.Exists(Item.armyData.ArmyUID))
                                            {
                                                Item.ForceUpdate();
                                            }
                                            else
                                            {
                                                Item.OnRemove();
                                                keys.Add(Item.GetNpcID());
                                            }
                                        }
                                    }
                                }
                            }
                            if (keys.Count > 0)
                            {
                                for (int i = 0; i < keys.Count; i++)
                                {
                                    Helper.Asset.Destroy(obj[keys[i]].gameObject);
                                    obj.Remove(keys[i]);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 战斗场
        /// <summary>
        /// Same visibility-or-queue pass as the task pass, applied to the battle NPC set for this
        /// city kind.
        /// </summary>
        void CreatBattleNpc()
        {
            if (npcSerializer != null)
            {
                Dictionary<int, NpcInfo> npcDicts = npcSerializer.GetBattleNpc(bMaincity ? 0 : 1);
                if (npcDicts != null && npcDicts.Count > 0)
                {
                    foreach (KeyValuePair<int, NpcInfo> VARPAIR in npcDicts)
                    {
                        if (VARPAIR.Value != null && VARPAIR.Value.ImmediatelyCreate)
                        {
                            ScenePointData data = scenePointArray.GetPointData(VARPAIR.Value.BronAreaID, VARPAIR.Value.BronPointID);
                            if (data != null)
                            {
                                if (InVisual(data.Position))
                                {
                                    CreatNpcObject(VARPAIR.Value);
                                }
                                else if (!WaitLoding.ContainsKey(VARPAIR.Key))
                                {
                                    WaitLoding.Add(VARPAIR.Key, null);
                                }
                            }
                            else
                            {
                                LogHelper.LogWarning( "Can't find ScenePointData, this npc id", VARPAIR.Key);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 练兵场
        /// <summary>
        /// Only the main city builds anything here: one fixed NPC ID read straight from the table.
        /// Other cities return at once. The one-entry dictionary lets the usual visibility-or-queue
        /// loop handle it.
        /// </summary>
        void CreatTrainGeneralNpc()
        {
            if (npcSerializer != null)
            {
                Dictionary<int, NpcInfo> npcDicts = new Dictionary<int, NpcInfo>();
                if (bMaincity)
                {
                    NpcInfo trainGeneralNpc = npcSerializer.GetNpcInfo(30023);
                    npcDicts.Add(trainGeneralNpc.NpcID , trainGeneralNpc);
                }
                else
                {
                    return;
                }
                if (npcDicts != null && npcDicts.Count > 0)
                {
                    foreach (KeyValuePair<int, NpcInfo> VARPAIR in npcDicts)
                    {
                        if (VARPAIR.Value != null && VARPAIR.Value.ImmediatelyCreate)
                        {
                            ScenePointData data = scenePointArray.GetPointData(VARPAIR.Value.BronAreaID, VARPAIR.Value.BronPointID);
                            if (data != null)
                            {
                                if (InVisual(data.Position))
                                {
                                    CreatNpcObject(VARPAIR.Value);
                                }
                                else if (!WaitLoding.ContainsKey(VARPAIR.Key))
                                {
                                    WaitLoding.Add(VARPAIR.Key, null);
                                }
                            }
                            else
                            {
                                LogHelper.LogWarning( "Can't find ScenePointData, this npc id", VARPAIR.Key);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 剿灭战
        /// <summary>
        /// Builds one fixed NPC ID for the main city and a different fixed ID otherwise, through
        /// the usual visibility-or-queue loop.
        /// </summary>
        void CreatRuinsBattleNpc()
        {
            if (npcSerializer != null)
            {
                Dictionary<int, NpcInfo> npcDicts = new Dictionary<int, NpcInfo>();
                if (bMaincity)
                {
                    NpcInfo trainGeneralNpc = npcSerializer.GetNpcInfo(30025);
                    npcDicts.Add(trainGeneralNpc.NpcID, trainGeneralNpc);
                }
                else
                {
                    NpcInfo trainGeneralNpc = npcSerializer.GetNpcInfo(30026);
                    npcDicts.Add(trainGeneralNpc.NpcID, trainGeneralNpc);
                }
                if (npcDicts != null && npcDicts.Count > 0)
                {
                    foreach (KeyValuePair<int, NpcInfo> VARPAIR in npcDicts)
                    {
                        if (VARPAIR.Value != null && VARPAIR.Value.ImmediatelyCreate)
                        {
                            ScenePointData data = scenePointArray.GetPointData(VARPAIR.Value.BronAreaID, VARPAIR.Value.BronPointID);
                            if (data != null)
                            {
                                if (InVisual(data.Position))
                                {
                                    CreatNpcObject(VARPAIR.Value);
                                }
                                else if (!WaitLoding.ContainsKey(VARPAIR.Key))
                                {
                                    WaitLoding.Add(VARPAIR.Key, null);
                                }
                            }
                            else
                            {
                                LogHelper.LogWarning( "Can't find ScenePointData, this npc id", VARPAIR.Key);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Unsubscribes first, so no record event reaches half-cleared state. Each registered NPC
        /// runs OnRemove before the registry is emptied, and their GameObjects go when the root is
        /// destroyed. Marches are taken down through RemoveInnerCityArmy. Clearing both flags sends
        /// later by-ID creates back to the cache, and a fresh Init is needed before StartCreat can
        /// build again.
        /// </summary>
        public void Destroy()
        {
            API.Event.Remove(EventDefine.OnDailyAffairsRecordChange, OnDailyAffairsRecordChange);
            API.Event.Remove(EventDefine.OnUnlockLineRecordChange, OnUnlockLineRecordChange);         //所有区域类型的  行军队伍
            API.Event.Remove(EventDefine.OnCityArmyRecordChange, OnArmychange);                       //阵型发生变化
            API.Event.Remove(EventDefine.OnTranferArmyRecordChange, OnTranferArmyChange);
            if (Npclist != null)
            {
                foreach (KeyValuePair<string, DictionaryEx<int, PathingObject>> VARPAIR in Npclist)
                {
                    if (VARPAIR.Value != null)
                    {
                        foreach (KeyValuePair<int, PathingObject> VAR in VARPAIR.Value)
                        {
                            if (VAR.Value != null)
                            {
                                VAR.Value.OnRemove();
                            }
                        }
                        VARPAIR.Value.Clear();
                    }
                }
                Npclist.Clear();
            }
            RemoveInnerCityArmy();
            if (OncreatMoveArmy != null)
            {
                OncreatMoveArmy.Clear();
            }
            if (mCacheCreater != null)
            {
                mCacheCreater.Clear();
            }
            if (WaitLoding != null)
            {
                WaitLoding.Clear();
            }
            // Removes a pending NextExecute, so load-complete is not sent and no tasks are
            // assigned after teardown.
            API.NextFrame.Remove(NextExecute);
            UnityEngine.Object.Destroy(mNpcRoot);
            mNpcRoot = null;
            bInit = false;
            bCanCreat = false;
        }

        #endregion

    }
}
