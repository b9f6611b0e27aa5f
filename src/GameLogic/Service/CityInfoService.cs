/*
 * Keeps the client's copy of the player's cities, extra cities and link objects, and answers
 * lookups on them by map position or UID. Create builds the three records and the virtual-object
 * dictionary. Start registers change callbacks, queries the data and binds two role properties;
 * Stop and Destroy undo that, and Reset runs Stop then Start. City record changes keep track of
 * the main city, push its position to the role, request a virtual object for each new city,
 * broadcast CityRecord_Change and refresh nearby map grids. ShowReSelectRegion runs once in Start
 * and again whenever either bound role property changes. It then switches to the atlas scene,
 * opens the city panel, or hides the change-city button, sometimes through a 60-second countdown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ClientNet.VirtualObejct;
using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Event;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Delegate;
using static Civilization.GameLogic.Manager.SceneManager;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Each lifecycle override does its own work only when the matching BaseService call returns
    /// true, and passes false through otherwise.
    /// </summary>
    public class CityInfoService : BaseService
    {
        /// <summary>
        /// Maps a city UID to its virtual object. It is filled asynchronously by OnCityObjCreate
        /// after RegisterCityObj, and emptied by Stop and Destroy after calling OnDestroy on every
        /// value. It stays null until Create runs.
        /// </summary>
        public Dictionary<string, VirtualCityObject> mCityVODic
        {
            get;
            private set;
        }

        /// <summary>
        /// City rows, null before Create and after Destroy, which is why the lookup methods test it
        /// before reading Data.
        /// </summary>
        private CityRecord mCityRecord;

        /// <summary>
        /// Extra-city rows, created and released together with mCityRecord. Changes are forwarded
        /// as ExtraCityRecord_Change events.
        /// </summary>
        private CityExtraRecord mcityExtraRecord;
        /// <summary>
        /// Queried in Start but given no change callback here; its rows are read only through
        /// LinkObjList.
        /// </summary>
        private LinkObjRecord mLinkObjRecord;
        /// <summary>
        /// Shared timer name, so ShowReSelectRegion and OnShowReSelectRegionFalseHandler can find
        /// and destroy the same countdown.
        /// </summary>
        private const string ShowChangeCityTimerHandle = "ShowChangeCityTimer";

        /// <summary>
        /// When true, an ADD or UPDATE of the main-city row while the MainScene is active moves the
        /// world map to the new main-city position. It defaults to false.
        /// </summary>
        public bool EnableMoveToMainCityWhenChange = false;
        public static readonly string strBRANCH_CITY = "BRANCH_CITY";
        public static readonly string strEXTRA_CITY = "EXTRA_CITY";
        public CityInfoService()
        { 

        }

        /// <summary>
        /// Returns an empty string rather than null when no main city is known, so callers can test
        /// it with string.IsNullOrEmpty.
        /// </summary>
        public string MainCityId
        {
            get {
                if (MainCity != null)
                {
                    return MainCity.strUID;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Counts every list entry, including the main city and any null entries.
        /// </summary>
        public int CityCount
        {
            get
            {
                if (this.CityList != null)
                {
                    return this.CityList.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Counts only non-null cities whose nMainCity flag is false. For example, [main, sub,
        /// null, sub] gives 2.
        /// </summary>
        public int SubCityCount
        {
            get
            {
                if (this.CityList != null)
                {
                    int count = 0;
                    City item = null;
                    for (int i = 0; i < CityList.Count; i++)
                    {
                        item = CityList[i];
                        if (item != null)
                        {
                            if (item.nMainCity)
                            {
                                continue;
                            }
                            count++;
                        }
                    }
                    return count;
                }
                return 0;
            }
        }

        public int ExtraCityCount
        {
            get
            {
                if (this.ExtraCityList != null)
                {
                    return ExtraCityList.Count;
                }
                return 0;
            }
        }


        /// <summary>
        /// Set only by OnCityRecordChange: an ADD or UPDATE of a row flagged nMainCity assigns it,
        /// and a REMOVE of such a row clears it.
        /// </summary>
        public City MainCity
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the record's live list. Without a record it returns a new empty list each call,
        /// so anything added to that list is not kept by the service.
        /// </summary>
        public List<City> CityList
        {
            get {
                if (mCityRecord != null)
                {
                    return mCityRecord.Data;
                }
                return new List<City>();
            }
        }
        /// <summary>
        /// Linear scan in which the first row at the exact coordinates wins. It returns null both
        /// when the record is missing (after logging an error) and when no row matches.
        /// </summary>
        public City GetCityByPos(int PosX, int PosY)
        {
            if (mCityRecord == null)
            {
                LogHelper.LogError(" mCityRecord is null  PosX " + PosX + " PosY" + PosY);
                return null;
            }

            if (mCityRecord.Data.Count > 0)
            {
                City value = null;
                for (int i = 0; i < mCityRecord.Data.Count; i++)
                {
                    value = mCityRecord.Data[i];
                    if (value != null)
                    {
                        if (value.nPosX == PosX && value.nPosY == PosY)
                        {
                            return value;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the position lookups, a missing record or empty UID is logged as a warning, not
        /// an error. The match uses string.Equals, so it is ordinal and case-sensitive.
        /// </summary>
        public City GetCityByUID(string strCityUID)
        {
            if (mCityRecord == null)
            {
                LogHelper.LogWarning(" mCityRecord is null  CityUID " + strCityUID);
                return null;
            }
            if (string.IsNullOrEmpty(strCityUID))
            {
                 LogHelper.LogWarning(" CityUID  is   null ");
                return null;
            }
            if (mCityRecord.Data.Count > 0)
            {
                City value = null;
                for (int i = 0; i < mCityRecord.Data.Count; i++)
                {
                    value = mCityRecord.Data[i];
                    if (value != null)
                    {
                        if (value.strUID.Equals(strCityUID))
                        {
                            return value;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan as GetCityByPos, but it returns the UID, or an empty string on a miss or a
        /// missing record.
        /// </summary>
        public string GetCityUidByPos(int PosX,int PosY)
        {
            if (mCityRecord == null)
            {
                LogHelper.LogError(" mCityRecord is null  PosX " + PosX + " PosY" + PosY);
                return string.Empty;
            }

            if (mCityRecord.Data.Count > 0)
            {
                City value = null;
                for (int i = 0; i < mCityRecord.Data.Count; i++)
                {
                    value = mCityRecord.Data[i];
                    if (value != null)
                    {
                        if (value.nPosX == PosX && value.nPosY == PosY)
                        {
                            return value.strUID;
                        }
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Live extra-city list, or a new empty list when the record is missing.
        /// </summary>
        public List<ExtraCity> ExtraCityList
        {
            get {
                if (mcityExtraRecord != null)
                {
                    return mcityExtraRecord.Data;
                }
                return new List<ExtraCity>();
            }
        }

        /// <summary>
        /// Live link-object list, or a new empty list when the record is missing.
        /// </summary>
        public List<LinkObj> LinkObjList
        {
            get {
                if (mLinkObjRecord != null)
                {
                    return mLinkObjRecord.Data;
                }
                return new List<LinkObj>();
            }
        }


        /// <summary>
        /// Matches on the ExtraCity PosX and PosY fields and returns the first hit, or null.
        /// </summary>
        public ExtraCity GetExtraCityByPos(int PosX, int PosY)
        {
            if (mcityExtraRecord == null)
            {
                LogHelper.LogError("CityExtraRecord is null  PosX ="+ PosX +" ,PosY="+ PosY);
                return null;
            }
            if (mcityExtraRecord.Data.Count > 0)
            {
                ExtraCity value = null;
                for (int i = 0; i < mcityExtraRecord.Data.Count; i++)
                {
                    value = mcityExtraRecord.Data[i];
                    if (value != null)
                    {
                        if (value.PosX == PosX && value.PosY == PosY)
                        {
                            return value;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Both the missing-record case and the empty-UID case are logged as errors. Rows are
        /// matched on CityUID with an ordinal comparison.
        /// </summary>
        public ExtraCity GetExtraCityByUID(string strCityUID)
        {
            if (mcityExtraRecord == null)
            {
                 LogHelper.LogError(" mCityRecord is null  CityUID " + strCityUID);
                return null;
            }
            if (string.IsNullOrEmpty(strCityUID))
            {
                 LogHelper.LogError(" CityUID  is   null ");
                return null;
            }
            if (mcityExtraRecord.Data.Count > 0)
            {
                ExtraCity value = null;
                for (int i = 0; i < mcityExtraRecord.Data.Count; i++)
                {
                    value = mcityExtraRecord.Data[i];
                    if (value != null)
                    {
                        if (value.CityUID.Equals(strCityUID))
                        {
                            return value;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the CityUID of the first extra city at the coordinates, or an empty string.
        /// </summary>
        public string GetExtraCityUidByPos(int PosX, int PosY)
        {
            if (mcityExtraRecord == null)
            {
                LogHelper.LogError(" mCityRecord is null  PosX " + PosX + " PosY" + PosY);
                return string.Empty;
            }

            if (mcityExtraRecord.Data.Count > 0)
            {
                ExtraCity value = null;
                for (int i = 0; i < mcityExtraRecord.Data.Count; i++)
                {
                    value = mcityExtraRecord.Data[i];
                    if (value != null)
                    {
                        if (value.PosX == PosX && value.PosY == PosY)
                        {
                            return value.CityUID;
                        }
                    }
                }
            }
            return string.Empty;
        }
      

        /// <summary>
        /// Searches for a fight-type path from every city and then every extra city to (x, y), and
        /// returns true on the first complete path. The cost is one FindPath call per source until
        /// one succeeds. Both records must exist, because neither is null-checked here.
        /// </summary>
        public bool GetCanAttackByPos(int x, int y)
        {
            for (int i = 0; i < mCityRecord.Data.Count; i++)
            {
                City city = mCityRecord.Data[i];
                if (city != null)
                {
                    IntVector2 endPos = new IntVector2(x, y);
                    List<IntVector2> pathPoints = WorldMapManager.Instance.FindPath(new IntVector2(city.nPosX, city.nPosY), endPos, MarchType.PURPOSE_TYPE_FIGHT);
                    if (WorldMapManager.Instance.PathComplete(pathPoints, endPos))
                    {
                        return true;
                    }
                }
            }

            for (int i = 0; i < mcityExtraRecord.Data.Count; i++)
            {
                ExtraCity city = mcityExtraRecord.Data[i];
                if (city != null)
                {
                    IntVector2 endPos = new IntVector2(x, y);
                    List<IntVector2> pathPoints = WorldMapManager.Instance.FindPath(new IntVector2(city.PosX, city.PosY), endPos, MarchType.PURPOSE_TYPE_FIGHT);
                    if (WorldMapManager.Instance.PathComplete(pathPoints, endPos))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Allocates the records and dictionary that Start, Stop and the lookups later use.
        /// </summary>
        public override bool Create()
        {
            if(base.Create())
            {
                mCityRecord= new CityRecord();
                mcityExtraRecord = new CityExtraRecord();
                mLinkObjRecord = new LinkObjRecord();
                mCityVODic = new Dictionary<string, VirtualCityObject>();
                return true;
            }
            return false;
        }
        /// <summary>
        /// The city callback is registered before its query, so the handler is in place when the
        /// query runs. The extra-city record is queried first and registered afterwards.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if(base.Start(varStore))
            {
                mCityRecord.RegistCallback(OnCityRecordChange);
                mCityRecord.QueryData();

                mcityExtraRecord.QueryData();
                mcityExtraRecord.RegistCallback(OnExtraCityRecordChange);
                mLinkObjRecord.QueryData();
                // Applies the current main-city state once at start-up; later changes arrive
                // through the two property bindings.
                ShowReSelectRegion();
                API.Role.BindProp("IsMainCityExist", OnMainCityChange, false);
                API.Role.BindProp("LostCityReason", OnMainCityChange, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks API.Recived to create the virtual object for this UID. The object is delivered
        /// later to OnCityObjCreate.
        /// </summary>
        bool RegisterCityObj(string strCityUID)
        {
            return API.Recived.CreateVirtualObject(strCityUID, OnCityObjCreate);
        }

        /// <summary>
        /// Stores the object under its UID, replacing any existing entry. Objects that are not
        /// VirtualCityObject are dropped without a log; a null object is logged.
        /// </summary>
        void OnCityObjCreate(string strUID, VirtualObject obj)
        {
            if (obj != null)
            {
                VirtualCityObject mCityVO = obj as VirtualCityObject;
                if (mCityVO != null)
                {
                    if (!mCityVODic.ContainsKey(strUID))
                    {
                        mCityVODic.Add(strUID, mCityVO);
                    }
                    else
                    {
                        mCityVODic[strUID] = mCityVO;
                    }
                }
            }
            else
            {
                LogHelper.LogError("MainCityDataService OnCityObjCreate  VirtualCityObject is Null");
            }
        }
        /// <summary>
        /// If Destroy has nulled the city record, it is rebuilt with its callback before the query.
        /// The other two records are left as they are.
        /// </summary>
        public void RequeryCityData()
        {
            if (mCityRecord == null)
            {
                mCityRecord = new CityRecord();
                mCityRecord.RegistCallback(OnCityRecordChange);
            }
            mCityRecord.QueryData();
        }
        //----------------------------先锋---------------------
        private void OnExtraCityRecordChange(RecordMode mode, Record<ExtraCity> record, ExtraCity item, int row)
        {
            // Payload layout is the change mode as an int at index 0 and the changed row at index
            // 1, the same layout CityRecord_Change uses.
            VarStore oVar = VarStore.CreateVarStore();
            oVar.AddInt((int)mode);
            oVar.AddObject(item);
            API.Event.Send(EventDefine.ExtraCityRecord_Change, oVar);
        }

        /// <summary>
        /// Unbinds the role properties, resets and clears all three records, unregisters both
        /// callbacks, and destroys and forgets every virtual object. The record instances are kept
        /// so a following Start can reuse them.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Role.UnBindProp("IsMainCityExist", OnMainCityChange);
                API.Role.UnBindProp("LostCityReason", OnMainCityChange);
                mCityRecord.Reset();
                mcityExtraRecord.Reset();
                mLinkObjRecord.Reset();
                mCityRecord.UnRegistCallback(OnCityRecordChange);
                mCityRecord.Clear();

                mcityExtraRecord.Clear();
                mcityExtraRecord.UnRegistCallback(OnExtraCityRecordChange);

                mLinkObjRecord.Clear();

                if (mCityVODic != null)
                {
                    foreach (KeyValuePair<string, VirtualCityObject> pair in mCityVODic)
                    {
                        if (pair.Value != null)
                        {
                            pair.Value.OnDestroy();
                        }
                    }
                    mCityVODic.Clear();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Calls Destory on each record and nulls it, then destroys any remaining virtual objects.
        /// After a Stop the dictionary is already empty and that loop does nothing.
        /// </summary>
        public override bool Destroy()
        {
            if(base.Destroy())
            {
                if (mCityRecord != null)
                {
                    mCityRecord.Destory();
                    mCityRecord = null;
                }
                if (mcityExtraRecord != null)
                {
                    mcityExtraRecord.Destory();
                    mcityExtraRecord = null;
                }
                if (mLinkObjRecord != null)
                {
                    mLinkObjRecord.Destory();
                    mLinkObjRecord = null;
                }

                if (mCityVODic != null)
                {
                    foreach (KeyValuePair<string, VirtualCityObject> pair in mCityVODic)
                    {
                        if (pair.Value != null)
                        {
                            pair.Value.OnDestroy();
                        }
                    }
                    mCityVODic.Clear();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Start is called without a VarStore, so it receives the default null.
        /// </summary>
        public  override bool Reset()
        {
            if(base.Reset())
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shared handler for both IsMainCityExist and LostCityReason.
        /// </summary>
        private void OnMainCityChange()
        {
            ShowReSelectRegion();
        }

        /// <summary>
        /// The first branch covers a chosen province with no main city. The else branch covers
        /// every other case: it hides the change-city button at once if the main panel is running,
        /// and otherwise restarts a 60-second countdown that hides it later.
        /// </summary>
        private void ShowReSelectRegion()
        {
            if (API.Role != null)
            {
                if (API.Role.IsAlreadyChooseProvince() && !API.Role.IsMainCityExist)
                {
                    // These counts are read from API.Role, not from this service's own
                    // SubCityCount and ExtraCityCount.
                    if (API.Role.SubCityCount == 0 && API.Role.ExtraCityCount == 0)
                    {
                        // Scene_Switch payload is the target scene type at index 0 and the UI
                        // index at index 1.
                        VarStore oVar = VarStore.CreateVarStore();
                        oVar.AddInt((int)SceneType.MainScene);
                        oVar.AddInt((int)UIIndex.Atlas);
                        API.Event.Send(EventDefine.Scene_Switch, oVar);
                    }
                    else if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene || API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                    {
                        API.UIService.Open<CityPanleService>();
                        if (API.UIService.StateRunning<MainPanelService>())
                        {
                            API.UIService.Get<MainPanelService>().ShowChangeCity(true);
                        }
                    }
                }
                else
                {
                    // Reached when no province has been chosen or the main city exists.
                    if (API.UIService.StateRunning<MainPanelService>())
                    {
                        API.UIService.Get<MainPanelService>().ShowChangeCity(false);
                        if (Helper.Timer.IsHaveTimer(ShowChangeCityTimerHandle))
                        {
                            Helper.Timer.DestroyTimer(ShowChangeCityTimerHandle);
                        }
                    }
                    else
                    {
                        // Any running countdown is destroyed first, so a new one starts from a
                        // full 60 seconds instead of two timers running under one name.
                        if (Helper.Timer.IsHaveTimer(ShowChangeCityTimerHandle))
                        {
                            Helper.Timer.DestroyTimer(ShowChangeCityTimerHandle);
                        }
                        //一分钟之内再次进入主界面，会进到这，表现不符合设计预期，会取消这个计时器
                        Helper.Timer.CreateCountTimer(ShowChangeCityTimerHandle, 60.0f, OnShowReSelectRegionFalseHandler);
                    }
                }
            }
        }

        //由于第一次弹界面时UI不在前端，无法隐藏迁城按钮，所以在60秒后如果玩家还未操作，则隐藏此按钮
        private void OnShowReSelectRegionFalseHandler(int iCount, VarStore var)
        {
            // Runs from the countdown. It hides the button and removes the timer only if the main
            // panel is running by then; otherwise it does nothing.
            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().ShowChangeCity(false);
                if (Helper.Timer.IsHaveTimer(ShowChangeCityTimerHandle))
                {
                    Helper.Timer.DestroyTimer(ShowChangeCityTimerHandle);
                }
            }
        }

        /// <summary>
        /// Main-city bookkeeping applies only to rows flagged nMainCity. Every mode then sends
        /// CityRecord_Change and refreshes the map grids around the row.
        /// </summary>
        void OnCityRecordChange(RecordMode mode, Record<City> record, City item, int row)
        {
            if (mode == RecordMode.ADD)
            {
                if (item.nMainCity)
                {
                    API.Role.SetMainCityPos(item.nPosX, item.nPosY);
                    MainCity = item;
                    if (EnableMoveToMainCityWhenChange)
                    {
                        if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                        {
                            WorldMapManager.Instance.OnWorldMapGotoPos(API.Role.MainCityPos.x, API.Role.MainCityPos.y, true, false, 0, 0);
                        }
                    }
                }
                // Requests a virtual object only for UIDs not already in the dictionary, so
                // repeated ADDs of one city create a single request.
                if (item != null && mCityVODic != null && !mCityVODic.ContainsKey(item.strUID))
                {
                    RegisterCityObj(item.strUID);
                }
            }
            else if (mode == RecordMode.REMOVE)
            {
                // Removing the main city resets the role's main-city position to (0, 0) and clears
                // MainCity, so MainCityId becomes empty.
                if (item.nMainCity)
                {
                    API.Role.SetMainCityPos(0, 0);
                    MainCity = null;
                }
            }
            else if (mode == RecordMode.UPDATE)
            {
                if (item.nMainCity)
                {
                    API.Role.SetMainCityPos(item.nPosX, item.nPosY);
                    MainCity = item;
                    if (EnableMoveToMainCityWhenChange)
                    {
                        if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                        {
                            WorldMapManager.Instance.OnWorldMapGotoPos(API.Role.MainCityPos.x, API.Role.MainCityPos.y, true, false, 0, 0);
                        }
                    }
                }
            }
            // Sent for ADD, REMOVE, UPDATE and any other mode alike.
            VarStore oVar = VarStore.CreateVarStore();
            oVar.AddInt((int)mode);
            oVar.AddObject(item);
            API.Event.Send(EventDefine.CityRecord_Change, oVar);

            if (item != null)
            {
                // Refreshes world-map grid info at the changed city's coordinates so the map
                // reflects the record change.
                WorldMapManager.Instance.RefreshGridsInfo(item.nPosX, item.nPosY, 3,3, true);
            }
        }

    }

}
