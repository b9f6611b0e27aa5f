/*
 * Tracks which map areas the player has cleared of war fog and pushes that state onto the world
 * map. Two server records feed it: unlocked fog areas and unlocked expedition areas. A fog entry
 * is either a single urban area or a region that is expanded to its sub-areas. SetFogWarValue
 * rebuilds the cleared sets from both records. The record callbacks instead queue changes and
 * apply them later from a timer or the next-frame queue, updating the sets, repainting the visible
 * fog through UpdateFog and raising FogWarStateChange. Readers use bHasMyRegion and the Get
 * methods, which filter the sets while the island survive state is ISP_ENTER.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Define;
using Civilization.Launch.Helpers;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class FogWarService : BaseService
    {

        /// <summary>
        /// Ids of regions (any unlock type other than urban) whose sub-areas were added to
        /// mFogRegionList; it stops a region being expanded twice and tells a lock which region to
        /// undo.
        /// </summary>
        public HashSet<ushort> mFogCityRegion { get; private set; }         // 城市迷雾列表
        /// <summary>
        /// Every cleared area id: urban areas, sub-areas of unlocked regions and expedition areas.
        /// UpdateFog lifts fog for areas in this set and fogs all others in view.
        /// </summary>
        private HashSet<ushort> mFogRegionList;                             // 迷雾列表
        /// <summary>
        /// Cleared urban and expedition ids without the sub-areas of whole regions; SetFogWarValue
        /// and the expedition paths keep id 63000 out of it.
        /// </summary>
        private HashSet<ushort> mFogRegionWithoutProvinceList;              // 迷雾列表(不包括一级地区)
        private UnlockFogAreaRecord mUnlockFogAreaRecord;                   // 打开迷雾
        private UnlockExpeditionAreaRecord mUnlockExpeditionAreaRecord;         // 解锁迷雾
        /// <summary>
        /// Unlock items from ADD waiting for the delayed OnChangeUnlockFogArea; a lock of the same
        /// item removes it again.
        /// </summary>
        private HashSet<UnlockFogAreaInfo> mTempLockFogList;                // 缓存迷雾
        /// <summary>
        /// Expedition items from ADD waiting for OnChangeExploreArea.
        /// </summary>
        private List<UnlockExpeditionAreaInfo> mTempExpeditionList;           // 缓存遠征
        public FogWarService()
            : base()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                mUnlockFogAreaRecord = new UnlockFogAreaRecord();
                mUnlockExpeditionAreaRecord = new UnlockExpeditionAreaRecord();
                mFogRegionList = new HashSet<ushort>();
                mFogRegionWithoutProvinceList = new HashSet<ushort>();
                mFogCityRegion = new HashSet<ushort>();

                mTempLockFogList = new HashSet<UnlockFogAreaInfo>();
                mTempExpeditionList = new List<UnlockExpeditionAreaInfo>();

                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Both callbacks are registered before the queries so that rows the queries report
                // also reach the handlers.
                this.mUnlockFogAreaRecord.RegistCallback(OnUnlockFogAreaRecordChange);
                this.mUnlockExpeditionAreaRecord.RegistCallback(OnExploreAreaRecordChange);
                this.mUnlockFogAreaRecord.QueryData();
                this.mUnlockExpeditionAreaRecord.QueryData();

                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                this.mUnlockFogAreaRecord.UnRegistCallback(this.OnUnlockFogAreaRecordChange);
                this.mUnlockFogAreaRecord.Clear();
                this.mUnlockExpeditionAreaRecord.UnRegistCallback(OnExploreAreaRecordChange);
                this.mUnlockExpeditionAreaRecord.Clear();
                // Every set is emptied, so after Stop all areas except id 0 read as fogged until
                // SetFogWarValue or the callbacks fill them again.
                this.mTempLockFogList.Clear();
                this.mTempExpeditionList.Clear();
                this.mFogRegionList.Clear();
                this.mFogRegionWithoutProvinceList.Clear();
                this.mFogCityRegion.Clear();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                this.mUnlockFogAreaRecord.Destory();
                this.mUnlockExpeditionAreaRecord.Destory();
                this.mFogRegionList = null;
                this.mFogRegionWithoutProvinceList = null;
                this.mFogCityRegion = null;
                this.mTempLockFogList = null;
                this.mTempExpeditionList = null;
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                this.Stop();
                this.Start();
                // Stop and Start leave the sets empty; SetFogWarValue refills them from whatever
                // the records hold at this point.
                this.SetFogWarValue();
                return true;
            }
            return false;
        }

        #region 战争迷雾  update

        /// <summary>
        /// Adds every entry of both records to the cleared sets. It only adds, so ids no longer in
        /// the records stay unless Stop cleared the sets first. It does not call UpdateFog, so the
        /// map is repainted on the next UpdateFog.
        /// </summary>
        public void SetFogWarValue()
        {
            if (WorldMapManager.Instance == null)
            {
                LogHelper.LogError("WorldMapManager is NULL at FogWarService.SetFogWarValue()");
                return;
            }

            SetAllAreaCanbeSeen();

            for (int i = 0; i < mUnlockFogAreaRecord.Data.Count; i++)
            {
                UnlockFogAreaInfo info = mUnlockFogAreaRecord.Data[i];
                if (info != null)
                {
                    // 获取现有迷雾
                    if (info.nType == (int)FreeAreaType.URBAN_AREA)
                    {
                        // An urban entry adds just its own id to both sets, and id 63000 is never
                        // added here.
                        if (info.sAreaID != 63000 && !mFogRegionList.Contains(info.sAreaID))
                        {
                            mFogRegionList.Add(info.sAreaID);
                        }
                        if (info.sAreaID != 63000 && !mFogRegionWithoutProvinceList.Contains(info.sAreaID))
                        {
                            mFogRegionWithoutProvinceList.Add(info.sAreaID);
                        }
                    }
                    else
                    {
                        ushort areaId = info.sAreaID;
                        // Any other unlock type is treated as a region: its sub-areas join
                        // mFogRegionList, skipping index 0, and the region id joins
                        // mFogCityRegion, while the without-province set stays as it is.
                        List<Area> areaList = WorldMapManager.Instance.GetSubRegion(areaId);
                        if (areaList != null)
                        {
                            for (int j = 0; j < areaList.Count; j++)
                            {
                                if (areaList[j].index == 0)
                                {
                                    continue;
                                }
                                if (mFogRegionList.Contains(areaList[j].index))
                                {
                                    continue;
                                }
                                mFogRegionList.Add(areaList[j].index);
                            }
                            if (!mFogCityRegion.Contains(info.sAreaID))
                            {
                                mFogCityRegion.Add(info.sAreaID);
                            }
                        }
                        else
                        {
                            // With no sub-region list for the id, neither set changes for that
                            // entry and only a warning is logged.
                            LogHelper.LogWarning("FogWarService::SetFogWarValue list areaId = ", areaId);
                        }


                    }
                }
            }

            // 获取遠征区域迷雾
            for (int i = 0; i < mUnlockExpeditionAreaRecord.Data.Count; i++)
            {
                // Expedition ids enter mFogRegionList with no 63000 check, but enter the
                // without-province set only when they are not 63000.
                if (!mFogRegionList.Contains(mUnlockExpeditionAreaRecord.Data[i].sAreaID))
                {
                    mFogRegionList.Add(mUnlockExpeditionAreaRecord.Data[i].sAreaID);
                }
                if (mUnlockExpeditionAreaRecord.Data[i].sAreaID != 63000 && !mFogRegionWithoutProvinceList.Contains(mUnlockExpeditionAreaRecord.Data[i].sAreaID))
                {
                    mFogRegionWithoutProvinceList.Add(mUnlockExpeditionAreaRecord.Data[i].sAreaID);
                }
            }

            // The ruins battle service opens its own fog only when it is running.
            if (API.DataService.StateRunning<RuinsBattleDataService>())
            {
                API.DataService.Get<RuinsBattleDataService>().OpenFogWar();
            }
        }

        /// <summary>
        /// Marks each listed region as cleared by adding its sub-areas to mFogRegionList and the
        /// region id to mFogCityRegion. A region already in mFogCityRegion is skipped, so a
        /// repeated id does no further work. It does not call UpdateFog, so the map shows the
        /// change on the next repaint.
        /// </summary>
        public void SetRegionFog(List<ushort> regionList, bool value)
        {
            for (int i = 0; i < regionList.Count; i++)
            {
                ushort areaId = regionList[i];
                if (!mFogCityRegion.Contains(areaId))
                {
                    List<Area> areaList = WorldMapManager.Instance.GetSubRegion(areaId);
                    for (int j = 0; j < areaList.Count; j++)
                    {
                        if (!mFogRegionList.Contains(areaList[j].index))
                        {
                            mFogRegionList.Add(areaList[j].index);
                        }
                    }

                    mFogCityRegion.Add(areaId);
                }
            }
        }

        /// <summary>
        /// Only areas in the tile map's current view are repainted. Each area is made clear when it
        /// is in mFogRegionList and fogged otherwise, and ApplyWarFog then commits the batch.
        /// </summary>
        public void UpdateFog()
        {
            if (WorldMapManager.Instance == null || WorldMapManager.Instance.TileMap == null)
            {
                LogHelper.LogWarning("WorldMapManager is NULL at FogWarService.UpdateFog()");
                return;
            }

            Dictionary<ushort, int> viewAreaIds = WorldMapManager.Instance.TileMap.curViewAreaIds;
            foreach (KeyValuePair<ushort, int> item in viewAreaIds)
            {
                // Area id 0 is never repainted.
                if (item.Key == 0)
                {
                    continue;
                }
                if (mFogRegionList.Contains(item.Key))
                {
                    WorldMapManager.Instance.SetWarFog(item.Key, false, 1);
                }
                else
                {
                    WorldMapManager.Instance.SetWarFog(item.Key, true, 1);
                }
            }
            WorldMapManager.Instance.ApplyWarFog();
        }

        /// <summary>
        /// A coordinate that maps to no area counts as not cleared.
        /// </summary>
        public bool bHasMyRegion(int x, int y)
        {
            Area region = WorldMapManager.Instance.GetArea(x, y);
            if (region != null)
            {
                return this.bHasMyRegion(region.index);
            }

            return false;
        }

        /// <summary>
        /// Area id 0 always counts as cleared; for other ids, membership in mFogRegionList decides.
        /// </summary>
        public bool bHasMyRegion(int nAreaID)
        {
            if (nAreaID == 0)
            {
                return true;
            }
            // The ushort cast wraps ids above 65535; for example, 65536 is looked up as 0.
            if (mFogRegionList.Contains((ushort)nAreaID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like bHasMyRegion but without the id 0 shortcut, so 0 counts as cleared only if the set
        /// holds it.
        /// </summary>
        public bool bMapClearRegion(int nAreaID)
        {
            if (mFogRegionList.Contains((ushort)nAreaID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Outside ISP_ENTER this returns the live set, not a copy. Inside it, a new set is built
        /// that leaves out areas the ruins battle service reports as invisible. If that service is
        /// missing, the live set is returned even in ISP_ENTER.
        /// </summary>
        public HashSet<ushort> GetAllClearRegion()
        {
            if (API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER)
            {
                HashSet<ushort> result = new HashSet<ushort>();

                RuinsBattleDataService ruinsBattle = API.DataService.Get<RuinsBattleDataService>();
                if (mFogRegionList != null && ruinsBattle != null)
                {
                    foreach (var item in mFogRegionList)
                    {
                        if (!ruinsBattle.InvisiblePosInfo(item))
                        {
                            result.Add(item);
                        }
                    }

                    return result;
                }

            }
            return mFogRegionList;
        }

        /// <summary>
        /// Applies the same ISP_ENTER filtering as GetAllClearRegion to the without-province set.
        /// </summary>
        public HashSet<ushort> GetClearRegionWithoutProvince()
        {
            if (API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER)
            {
                HashSet<ushort> result = new HashSet<ushort>();

                RuinsBattleDataService ruinsBattle = API.DataService.Get<RuinsBattleDataService>();
                if (mFogRegionWithoutProvinceList != null && ruinsBattle != null)
                {
                    foreach (var item in mFogRegionWithoutProvinceList)
                    {
                        if (!ruinsBattle.InvisiblePosInfo(item))
                        {
                            result.Add(item);
                        }
                    }

                    return result;
                }

            }
            return mFogRegionWithoutProvinceList;
        }

        /// <summary>
        /// Region ids are filtered with InvisibleRegionInfo, where the area sets use
        /// InvisiblePosInfo.
        /// </summary>
        public HashSet<ushort> GetAllCityRegion()
        {
            if (API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER)
            {
                HashSet<ushort> result = new HashSet<ushort>();

                RuinsBattleDataService ruinsBattle = API.DataService.Get<RuinsBattleDataService>();
                if (mFogCityRegion != null && ruinsBattle != null)
                {
                    foreach (var item in mFogCityRegion)
                    {
                        if (!ruinsBattle.InvisibleRegionInfo(item))
                        {
                            result.Add(item);
                        }
                    }

                    return result;
                }

            }
            return mFogCityRegion;
        }

        /// <summary>
        /// Debounces changes per area id: while a timer with this area's key is pending, further
        /// changes to that area start no new timer. ADD and UPDATE schedule the unlock pass after
        /// 0.3 seconds, and REMOVE schedules the lock pass. Only ADD queues the item in
        /// mTempLockFogList.
        /// </summary>
        private void OnUnlockFogAreaRecordChange(RecordMode mode, Record<UnlockFogAreaInfo> record, UnlockFogAreaInfo item, int row)
        {
            if (mode == RecordMode.ADD)
            {
                // The queue keeps each item once, by UnlockFogAreaInfo equality.
                if (mTempLockFogList != null && !mTempLockFogList.Contains(item))
                {
                    mTempLockFogList.Add(item);
                }

                if (item != null)
                {
                    VarStore kVarStore = VarStore.CreateVarStore();
                    kVarStore.AddObject(item);

                    // The timer key combines the FogChange_ prefix with the area id, so each area
                    // has one debounce slot.
                    string timerId = API.StringHelper.StringBuilder("FogChange_", item.sAreaID);
                    if (!Helper.Timer.IsHaveTimer(timerId))
                    {
                        // When this area's timer is already pending, this item is given to no
                        // timer, but it stays queued and the pending unlock pass applies it with
                        // the rest.
                        Helper.Timer.CreateNormalTimer(timerId, 0.3f, OnChangeUnlockFogArea, kVarStore);
                    }
                }

            }
            else if (mode == RecordMode.UPDATE)
            {
                if (item != null)
                {
                    VarStore kVarStore = VarStore.CreateVarStore();
                    kVarStore.AddObject(item);

                    string timerId = API.StringHelper.StringBuilder("FogChange_", item.sAreaID);
                    if (!Helper.Timer.IsHaveTimer(timerId))
                    {
                        Helper.Timer.CreateNormalTimer(timerId, 0.3f, OnChangeUnlockFogArea, kVarStore);
                    }
                }

            }
            else if (mode == RecordMode.REMOVE)
            {
                if (item != null)
                {
                    VarStore kVarStore = VarStore.CreateVarStore();
                    kVarStore.AddObject(item);

                    string timerId = API.StringHelper.StringBuilder("FogChange_", item.sAreaID);
                    if (!Helper.Timer.IsHaveTimer(timerId))
                    {
                        // A REMOVE that arrives while the area's timer is pending schedules no
                        // lock pass.
                        Helper.Timer.CreateNormalTimer(timerId, 0.3f, OnChangeLockFogArea, kVarStore);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the lock pass through the next-frame queue for an info built from the given type
        /// and area id, bypassing the record.
        /// </summary>
        public void TestCoverFog(int type, int area)
        {
            UnlockFogAreaInfo info = new UnlockFogAreaInfo(type, (ushort)area);
            VarStore kVarStore = VarStore.CreateVarStore();
            kVarStore.AddObject(info);
            API.NextFrame.Add(1, new OnNextEnterFrameDelegate(OnChangeLockFogArea), kVarStore);
        }

        /// <summary>
        /// Lock pass for one item. In the main scene it first re-queries range info at the current
        /// world position when the locked area concerns that position. It then removes the area
        /// from the cleared sets, repaints, and raises FogWarStateChange with false and the item.
        /// </summary>
        private void OnChangeLockFogArea(VarStore var)
        {
            if (var != null && var.GetCount() > 0)
            {
                UnlockFogAreaInfo info = var.GetObject(0) as UnlockFogAreaInfo;
                if (info != null)
                {
                    if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene && WorldMapManager.Instance != null)
                    {
                        int pointX = 0, pointY = 0;
                        WorldMapManager.Instance.GetCurWorldPos(ref pointX, ref pointY);
                        Area curArea = WorldMapManager.Instance.GetArea(pointX, pointY);
                        switch (info.nType)
                        {
                            case (int)FreeAreaType.PROVINCE:
                                // A camera position outside any area skips the refresh.
                                if (curArea == null)
                                {
                                    break;
                                }
                                // A province lock refreshes only when the area under the current
                                // position belongs to that province.
                                int pid = WorldMapManager.Instance.GetRegionProvinceId(curArea.index);
                                if (pid == info.sAreaID)
                                {
                                    WorldMapManager.Instance.QueryRangInfo(pointX, pointY, true);
                                }
                                break;
                            case (int)FreeAreaType.URBAN_AREA:
                                IntVector2 areaCenter = WorldMapManager.Instance.GetAreaCenter(info.sAreaID);
                                // An urban lock refreshes when the area's center is less than 35
                                // from the current position by IntVector2.Distance.
                                if (IntVector2.Distance(areaCenter, new IntVector2(pointX, pointY)) < 35)
                                {
                                    WorldMapManager.Instance.QueryRangInfo(pointX, pointY, true);
                                }
                                break;
                        }

                    }
                }


            }
            bool isNeedChange = false;
            if (var != null && mFogRegionList != null && mFogRegionWithoutProvinceList != null)
            {
                UnlockFogAreaInfo info = var.GetObject(0) as UnlockFogAreaInfo;
                if (info != null && WorldMapManager.Instance != null && WorldMapManager.Instance.Inited)
                {
                    // A lock cancels a pending unlock of the same item, so the next unlock pass
                    // will not re-add it.
                    if (mTempLockFogList != null && mTempLockFogList.Contains(info))
                    {
                        mTempLockFogList.Remove(info);
                    }
                    if (info.nType == (int)FreeAreaType.URBAN_AREA)
                    {

                        // An urban area is removed only when its province is not unlocked as a
                        // whole. If the province id is in mFogCityRegion, the area stays cleared
                        // and no event is raised.
                        int pid = WorldMapManager.Instance.GetRegionProvinceId(info.sAreaID);
                        if (mFogCityRegion != null && !mFogCityRegion.Contains((ushort)pid))
                        {
                            if (mFogRegionList.Contains(info.sAreaID))
                            {
                                mFogRegionList.Remove(info.sAreaID);
                                
                            }
                            if (mFogRegionWithoutProvinceList.Contains(info.sAreaID))
                            {
                                mFogRegionWithoutProvinceList.Remove(info.sAreaID);
                            }
                            isNeedChange = true;
                        }

                    }
                    else if (mFogCityRegion.Contains(info.sAreaID))
                    {
                        // A region lock removes all its sub-areas from mFogRegionList, even those
                        // also unlocked singly as urban areas, and then drops the region id. The
                        // without-province set is left unchanged.
                        List<Area> areaList = WorldMapManager.Instance.GetSubRegion(info.sAreaID);

                        if (areaList != null)
                        {
                            for (int i = 0; i < areaList.Count; i++)
                            {
                                if (mFogRegionList.Contains(areaList[i].index))
                                {
                                    mFogRegionList.Remove(areaList[i].index);
                                    
                                }
                            }
                            mFogCityRegion.Remove(info.sAreaID);
                            isNeedChange = true;
                        }
                        else
                        {
                            // With no sub-region list, the sets stay unchanged and no event is
                            // raised.
                            LogHelper.LogWarning("FogWarService::OnChangeLockFogArea list areaId = ", info.sAreaID);
                        }

                    }

                    // Repaint and event follow only when one of the two lock branches ran.
                    if (isNeedChange)
                    {
                        UpdateFog();

                        VarStore kVarStore = VarStore.CreateVarStore();
                        // False marks a lock; the unlock pass sends true with a set of items
                        // instead of a single one.
                        kVarStore.AddBool(false);
                        kVarStore.AddObject(info);
                        API.Event.Send(EventDefine.FogWarStateChange, kVarStore);
                        // The pending unlock of the locked area is dropped after a lock is applied.
                        mTempLockFogList.Remove(info);
                    }
                }
            }
                
           
        }

        private void SetAllAreaCanbeSeen()
        {
        }

        /// <summary>
        /// Unlock pass. After the same range re-query as the lock pass, it applies every item
        /// waiting in mTempLockFogList, not only the item whose timer fired. It then repaints,
        /// raises FogWarStateChange with true and the reported items, and empties the queue. An
        /// empty queue makes it do nothing beyond the re-query.
        /// </summary>
        private void OnChangeUnlockFogArea(VarStore var)
        {
            if (var != null && var.GetCount() > 0)
            {
                UnlockFogAreaInfo info = var.GetObject(0) as UnlockFogAreaInfo;
                if (info != null)
                {
                    if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene && WorldMapManager.Instance != null)
                    {
                        int pointX = 0, pointY = 0;
                        WorldMapManager.Instance.GetCurWorldPos(ref pointX, ref pointY);
                        Area curArea = WorldMapManager.Instance.GetArea(pointX, pointY);
                        switch (info.nType)
                        {
                            case (int)FreeAreaType.PROVINCE:
                                if (curArea == null)
                                {
                                    break;
                                }
                                int pid = WorldMapManager.Instance.GetRegionProvinceId(curArea.index);
                                if (pid == info.sAreaID)
                                {
                                    WorldMapManager.Instance.QueryRangInfo(pointX, pointY, true);
                                }
                                break;
                            case (int)FreeAreaType.URBAN_AREA:
                                IntVector2 areaCenter = WorldMapManager.Instance.GetAreaCenter(info.sAreaID);
                                if (IntVector2.Distance(areaCenter, new IntVector2(pointX, pointY)) < 35)
                                {
                                    WorldMapManager.Instance.QueryRangInfo(pointX, pointY, true);
                                }
                                break;
                        }

                    }
                }
            }

            RuinsBattleDataService ruinsBattle = API.DataService.Get<RuinsBattleDataService>();

            // Outside ISP_ENTER, the event carries the queue itself; inside it, a fresh set holds
            // only the items the ruins battle service reports as visible.
            HashSet<UnlockFogAreaInfo> testFogList = null;

            if (API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER)
            {
                testFogList = new HashSet<UnlockFogAreaInfo>();
            }
            else
            {
                testFogList = mTempLockFogList;
            }

            if (mTempLockFogList != null && mTempLockFogList.Count > 0 && WorldMapManager.Instance != null && WorldMapManager.Instance.Inited)
            {
                foreach (UnlockFogAreaInfo item in mTempLockFogList)
                {
                    // Urban items add their own id to both sets, with no 63000 check on this path.
                    if (item.nType == (int)FreeAreaType.URBAN_AREA)
                    {
                        if (!mFogRegionList.Contains(item.sAreaID))
                        {
                            mFogRegionList.Add(item.sAreaID);
                        }
                        if (!mFogRegionWithoutProvinceList.Contains(item.sAreaID))
                        {
                            mFogRegionWithoutProvinceList.Add(item.sAreaID);
                        }

                        if (API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER && ruinsBattle != null && !ruinsBattle.InvisiblePosInfo(item.sAreaID))
                        {
                            testFogList.Add(item);
                        }
                    }
                    else
                    {
                        // A region item is expanded to its sub-areas only once; a region already
                        // in mFogCityRegion is not expanded again but can still be reported in
                        // ISP_ENTER.
                        if (!mFogCityRegion.Contains(item.sAreaID))
                        {
                            List<Area> areaList = WorldMapManager.Instance.GetSubRegion(item.sAreaID);

                            if (areaList != null)
                            {
                                for (int i = 0; i < areaList.Count; i++)
                                {
                                    if (!mFogRegionList.Contains(areaList[i].index))
                                    {
                                        mFogRegionList.Add(areaList[i].index);
                                    }
                                }
                                mFogCityRegion.Add(item.sAreaID);
                            }
                            else
                            {
                                LogHelper.LogWarning("FogWarService::OnChangeUnlockFogArea list areaId = ", item.sAreaID);
                            }

                        }
                        if (API.Role.IslandSurviveState == ServerMsgDefine.ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER && ruinsBattle != null && !ruinsBattle.InvisibleRegionInfo(item.sAreaID))
                        {
                            testFogList.Add(item);
                        }
                    }
                }

                // The map is repainted once for the whole batch rather than once per item.
                UpdateFog();

                VarStore kVarStore = VarStore.CreateVarStore();
                kVarStore.AddBool(true);
                kVarStore.AddObject(testFogList);
                API.Event.Send(EventDefine.FogWarStateChange, kVarStore);
                // Both the queue and the set sent with the event are emptied after Send returns;
                // outside ISP_ENTER these are the same object.
                mTempLockFogList.Clear();
                testFogList.Clear();
                testFogList = null;
            }
        }

        /// <summary>
        /// Re-queries range info at the current world position with false as the last argument,
        /// where the fog passes pass true.
        /// </summary>
        private static void QueryCurWorldInfo()
        {
            int clickPointX = 0, clickPointY = 0;
            WorldMapManager.Instance.GetCurWorldPos(ref clickPointX, ref clickPointY);
            WorldMapManager.Instance.QueryRangInfo(clickPointX, clickPointY, false);
        }
        #endregion

        #region 遠征
        /// <summary>
        /// Only ADD is handled. While mFogRegionList is empty, for example before SetFogWarValue
        /// has filled it, added items are neither queued nor applied.
        /// </summary>
        private void OnExploreAreaRecordChange(RecordMode mode, Record<UnlockExpeditionAreaInfo> record, UnlockExpeditionAreaInfo item, int row)
        {
            if (mode == RecordMode.ADD)
            {
                if (mFogRegionList == null || mFogRegionList.Count == 0)
                {
                    return;
                }
                // The queue keeps each item once, by UnlockExpeditionAreaInfo equality.
                if (mTempExpeditionList != null && !mTempExpeditionList.Contains(item))
                {
                    mTempExpeditionList.Add(item);
                }

                // Each ADD schedules another OnChangeExploreArea through the next-frame queue with
                // a count of 5; a run that finds the queue already emptied does nothing.
                API.NextFrame.Add(5, new OnNextEnterFrameDelegate(OnChangeExploreArea), null);
            }


        }

        /// <summary>
        /// Moves every queued expedition id into mFogRegionList and, unless it is 63000, into the
        /// without-province set. It then empties the queue, repaints the visible fog and re-queries
        /// range info at the current position.
        /// </summary>
        private void OnChangeExploreArea(VarStore varStore)
        {
            if (mTempExpeditionList != null && mTempExpeditionList.Count > 0)
            {
                for (int i = 0; i < mTempExpeditionList.Count; i++)
                {
                    UnlockExpeditionAreaInfo info = mTempExpeditionList[i];

                    if (!mFogRegionList.Contains(info.sAreaID))
                    {
                        mFogRegionList.Add(info.sAreaID);
                    }
                    if (info.sAreaID != 63000 && !mFogRegionWithoutProvinceList.Contains(info.sAreaID))
                    {
                        mFogRegionWithoutProvinceList.Add(info.sAreaID);
                    }

                }
                mTempExpeditionList.Clear();
                UpdateFog();

                QueryCurWorldInfo();
            }

        }

        #endregion
    }

}
