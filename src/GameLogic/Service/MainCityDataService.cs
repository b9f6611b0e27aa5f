/*
 * Serves the main city's data to the rest of the game by combining local configuration tables with
 * live server records. The configuration tables are loaded on first use through API.Serial, some
 * of them from a folder chosen by the role's InnerCityStyle. The server records are read from a
 * virtual city object that SetCityUID requests by UID. When that object arrives, OnCityObjCreate
 * stores it, registers red points, runs the caller's action and initialises detailFactory, while a
 * shared named timer reports failure if no reply comes in time. Create makes the unlocked-chunk
 * record, Start queries it and forwards its changes as events, Stop detaches the handler and
 * clears the request state, and Destroy tears down the factory and red points.
 */
namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 管理服务：主城数据，
    /// </summary>
    public class MainCityDataService : BaseService
    {
        /// <summary>
        /// 序列化本地配置
        /// </summary>
        private Civilization.Lanuch.Serializer.AreaInfoRecSerializer _mAreaInfoRecSerializer;
        /// <summary>
        /// Loaded on first read from a path made of ResourceDefine.XMLPath, the BuildStyle name of
        /// API.Role.InnerCityStyle, "/" and "AreaInfoRec". The result is cached, so the style in
        /// effect at first access decides the table for the rest of this instance's life.
        /// </summary>
        private Civilization.Lanuch.Serializer.AreaInfoRecSerializer mAreaInfoRecSerializer
        {
            get
            {
                if (_mAreaInfoRecSerializer == null)
                {
                    _mAreaInfoRecSerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.AreaInfoRecSerializer>(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.XMLPath, ((Civilization.Logic.InnerCity.BuildStyle)API.Role.InnerCityStyle).ToString(), "/", "AreaInfoRec"));
                }
                return _mAreaInfoRecSerializer;
            }
        }
        private Civilization.Lanuch.Serializer.EffectSerializer _Effectserializer;
        /// <summary>
        /// No path argument is passed here, so this table does not depend on the city style, unlike
        /// the area, build and chunk tables.
        /// </summary>
        private Civilization.Lanuch.Serializer.EffectSerializer Effectserializer
        {
            get
            {
                if (_Effectserializer == null)
                {
                    _Effectserializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.EffectSerializer>();
                }
                return _Effectserializer;
            }
        }
        private InnerCityBuildSerializer _mInnerCityBuildSerializer;
        /// <summary>
        /// Uses the same style-based path as the area table, ending in "InnerCityBuild". It is
        /// cached the same way, so a style change after the first read does not reload it.
        /// </summary>
        private InnerCityBuildSerializer mInnerCityBuildSerializer
        {
            get
            {
                if (_mInnerCityBuildSerializer == null)
                {
                    _mInnerCityBuildSerializer = API.Serial.GetSerializer<InnerCityBuildSerializer>(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.XMLPath, ((Civilization.Logic.InnerCity.BuildStyle)API.Role.InnerCityStyle).ToString(), "/", "InnerCityBuild"));
                }
                return _mInnerCityBuildSerializer;
            }
        }
        private Civilization.Lanuch.Serializer.InnerCityLevelupSerializer _mInnerCityLevelupSerializer;
        /// <summary>
        /// Loaded without a path, so level-up data is shared by all city styles. Lookups go through
        /// GetInnercityLevelupInfo by type and level.
        /// </summary>
        private Civilization.Lanuch.Serializer.InnerCityLevelupSerializer mInnerCityLevelupSerializer
        {
            get
            {
                if (_mInnerCityLevelupSerializer == null)
                {
                    _mInnerCityLevelupSerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.InnerCityLevelupSerializer>();
                }
                return _mInnerCityLevelupSerializer;
            }
        }
        private Civilization.Lanuch.Serializer.AreaUnlockArmySerializer _mAreaUnlockArmySerializer;
        /// <summary>
        /// Style-independent table read by GetArmyInfo.
        /// </summary>
        private Civilization.Lanuch.Serializer.AreaUnlockArmySerializer mAreaUnlockArmySerializer
        {
            get
            {
                if (_mAreaUnlockArmySerializer == null)
                {
                    _mAreaUnlockArmySerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.AreaUnlockArmySerializer>();
                }
                return _mAreaUnlockArmySerializer;
            }
        }

        private Civilization.Lanuch.Serializer.InnerCityChunkSerializer _mInnerCityChunkSerializer;
        /// <summary>
        /// Style-based like the area and build tables, using the "InnerCityChunk" file name.
        /// GetCityChunkDic and GetInnerCityChunkInfo both read from this cache.
        /// </summary>
        private Civilization.Lanuch.Serializer.InnerCityChunkSerializer mInnerCityChunkSerializer
        {
            get
            {
                if (_mInnerCityChunkSerializer == null)
                {
                    _mInnerCityChunkSerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.InnerCityChunkSerializer>(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.XMLPath, ((Civilization.Logic.InnerCity.BuildStyle)API.Role.InnerCityStyle).ToString(), "/", "InnerCityChunk"));
                }
                return _mInnerCityChunkSerializer;
            }
        }

        private Civilization.Lanuch.Serializer.InnerCityBuildFuncSerializer _mInnerCityBuildFuncSerializer;
        /// <summary>
        /// Style-independent function table, looked up by function ID in GetBuildFuncInfo.
        /// </summary>
        private Civilization.Lanuch.Serializer.InnerCityBuildFuncSerializer mInnerCityBuildFuncSerializer
        {
            get
            {
                if (_mInnerCityBuildFuncSerializer == null)
                {
                    _mInnerCityBuildFuncSerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.InnerCityBuildFuncSerializer>();
                }
                return _mInnerCityBuildFuncSerializer;
            }
        }

        // build speed up serializer
        private Civilization.Lanuch.Serializer.BuildSpeedUpSerializer _mBuildSpeedUpSerializer;
        /// <summary>
        /// Feeds both GetBuildSpeedUpDic (by type) and GetBuildSpeedUpInfo (by type plus string
        /// config ID).
        /// </summary>
        private Civilization.Lanuch.Serializer.BuildSpeedUpSerializer mBuildSpeedUpSerializer
        {
            get
            {
                if (_mBuildSpeedUpSerializer == null)
                {
                    _mBuildSpeedUpSerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.BuildSpeedUpSerializer>();
                }
                return _mBuildSpeedUpSerializer;
            }
        }

        private Civilization.Lanuch.Serializer.BuildDetailTileSerializer _mBuildDetailTileSerializer;
        /// <summary>
        /// Style-independent table keyed by build type, used by GetBuildDetailTileInfo.
        /// </summary>
        private Civilization.Lanuch.Serializer.BuildDetailTileSerializer mBuildDetailTileSerializer
        {
            get
            {
                if (_mBuildDetailTileSerializer == null)
                {
                    _mBuildDetailTileSerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.BuildDetailTileSerializer>();
                }
                return _mBuildDetailTileSerializer;
            }
        }
        private Civilization.Lanuch.Serializer.InnerCityStateDisplaySerializer _cityStateDisplaySerializer;
        /// <summary>
        /// Serves both GetInnerCityStateDisplayInfo overloads.
        /// </summary>
        private Civilization.Lanuch.Serializer.InnerCityStateDisplaySerializer cityStateDisplaySerializer
        {
            get
            {
                if (_cityStateDisplaySerializer == null)
                {
                    _cityStateDisplaySerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.InnerCityStateDisplaySerializer>();
                }
                return _cityStateDisplaySerializer;
            }
        }

        /// <summary>
        /// 家园建造详情工厂类
        /// </summary>
        public Civilization.GameLogic.BuildDetailsLogic.BuildDetailFactory detailFactory = new Civilization.GameLogic.BuildDetailsLogic.BuildDetailFactory();
        /// <summary>
        /// 主城唯一ID
        /// </summary>
        public string strCityUID { get; private set; }

        /// <summary>
        /// 已解锁建筑格信息 数据记录
        /// </summary>
        private Civilization.GameLogic.ServerData.UnLockChunkRecord mUnLockChunkRecord;
        /// <summary>
        /// 主城虚拟对象
        /// </summary>
        private ClientNet.VirtualObejct.VirtualCityObject mCityObject;
        // 创建虚拟对象时的 Callback
        private System.Action<bool> OnCreatAciton;
        /// <summary>
        /// Records whether OnCityObjCreate has run for the current request, whether it received an
        /// object or null. SetCityUID and Stop clear it, and OnTimeOut reads it so that a reply
        /// that already arrived is not followed by a second, false report.
        /// </summary>
        private bool HasCallBack;

        public MainCityDataService() : base() { }

        #region 父类接口实现
        /// <summary>
        /// Builds the unlocked-chunk record only when base.Create succeeds. The method returns true
        /// either way, so mUnLockChunkRecord can still be null afterwards, and Start and
        /// bUnLockChunk check for that.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                // 创建数据 记录对象，并向数据记录对象添加回调
                mUnLockChunkRecord = new GameLogic.ServerData.UnLockChunkRecord();
                // The change handler is attached at Create. Stop detaches it, and Start attaches it
                // again.
                mUnLockChunkRecord.RegistCallback(this.OnUnLockChunkRecordChange);
                return true;
            }
            return true;
        }

        // 创建虚拟对象 的  回调
        void OnCityObjCreate(string strUID, ClientNet.VirtualObejct.VirtualObject obj)
        {
            // The flag is set before either branch, so a later OnTimeOut skips the action. The
            // timer is not destroyed here, so OnTimeOut still fires and logs.
            HasCallBack = true;
            if (obj != null)
            {
                // The object is stored before red points are registered and before the action
                // runs. Code inside the action can therefore already reach it through
                // GetVirtualCityObject.
                this.mCityObject = obj as ClientNet.VirtualObejct.VirtualCityObject;
                // 注册主城红点
                RegisterCityRedPoint();
                if (this.OnCreatAciton != null)
                    this.OnCreatAciton(true);
                // Runs after the action has been called, so an action that uses detailFactory
                // finds it not yet initialised for this city.
                this.detailFactory.Init(mCityObject.MainCity());
            }
            else
            {
                // A null object is reported as failure to the caller and logged as an error.
                // mCityObject keeps whatever value it had before.
                if (this.OnCreatAciton != null)
                    this.OnCreatAciton(false);
                Civilization.Launch.Helpers.LogHelper.LogError("MainCityDataService OnCityObjCreate  VirtualCityObject is Null");
            }
        }

        /// <summary>
        /// Registers eight red point types against the current city object. The list must stay in
        /// step with UnRegisterCityRedPoint. Only Destroy calls that method, so each successful
        /// create callback registers again against the newly received object.
        /// </summary>
        void RegisterCityRedPoint()
        {
            // 注册贸易
            API.RedPoint.RegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_TRADE, mCityObject);
            // 注册步兵
            API.RedPoint.RegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_INFREDIF, mCityObject);
            // 注册骑兵
            API.RedPoint.RegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_CAVREDIF, mCityObject);
            // 注册弓兵
            API.RedPoint.RegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.ED_TYPE_ARCREDIF, mCityObject);
            // 注册机械采集
            API.RedPoint.RegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_FORCERES, mCityObject);
            // 征收税额
            API.RedPoint.RegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_TAXTION, mCityObject);
            // 解锁区域
            API.RedPoint.RegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_UNLOCK_AREA, mCityObject);
            // 国家沿海贸易
            API.RedPoint.RegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_RANK_SEABORNETRADE, mCityObject);
        }

        /// <summary>
        /// Unregisters by type alone, without passing the city object, covering the same eight
        /// types that RegisterCityRedPoint adds.
        /// </summary>
        void UnRegisterCityRedPoint()
        {
            API.RedPoint.UnRegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_TRADE);
            API.RedPoint.UnRegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_INFREDIF);
            API.RedPoint.UnRegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_CAVREDIF);
            API.RedPoint.UnRegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.ED_TYPE_ARCREDIF);
            API.RedPoint.UnRegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_FORCERES);
            API.RedPoint.UnRegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_TAXTION);
            API.RedPoint.UnRegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_UNLOCK_AREA);
            API.RedPoint.UnRegisterInnerCityRedPoint(GameLogic.RedPoint.RedPointType.RED_TYPE_RANK_SEABORNETRADE);
        }

        /// <summary>
        /// 返回当前主城的虚拟对象
        /// </summary>
        /// <returns></returns>
        public ClientNet.VirtualObejct.VirtualCityObject GetVirtualCityObject()
        {
            // Returns null until OnCityObjCreate receives a non-null object. Every server-record
            // lookup below depends on this value.
            return this.mCityObject;
        }

        /// <summary>
        /// Packs the change mode as an int first and the changed item second, then sends
        /// UnLockAreaRecord_Change. Listeners must read the values in that order. The record and
        /// the row index are not forwarded.
        /// </summary>
        private void OnUnLockAreaRecordChange(Civilization.Core.Net.RecordMode mode, Civilization.Core.Net.Record<GameLogic.ServerData.UnLockData> record, GameLogic.ServerData.UnLockData item, int row)
        {
            Civilization.Core.Var.VarStore varStore = Civilization.Core.Var.VarStore.CreateVarStore();
            varStore.AddInt((int)mode);
            varStore.AddObject(item);
            API.Event.Send(Civilization.Launch.Event.EventDefine.UnLockAreaRecord_Change, varStore);
        }

        /// <summary>
        /// 回找已解锁建筑 数据回调函数
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="record"></param>
        /// <param name="item"></param>
        /// <param name="row"></param>
        private void OnUnLockChunkRecordChange(Civilization.Core.Net.RecordMode mode, Civilization.Core.Net.Record<GameLogic.ServerData.UnLockChunkData> record, GameLogic.ServerData.UnLockChunkData item, int row)
        {
            // Same packing as the area handler (mode as int, then the item), sent as
            // UnLockChunkRecord_Change. Attached in Create and Start and detached in Stop.
            Civilization.Core.Var.VarStore varStore = Civilization.Core.Var.VarStore.CreateVarStore();
            varStore.AddInt((int)mode);
            varStore.AddObject(item);
            API.Event.Send(Civilization.Launch.Event.EventDefine.UnLockChunkRecord_Change, varStore);
        }

        /// <summary>
        /// Returns true whether or not base.Start succeeds. The query and the handler work only run
        /// when the base allows it and the record exists.
        /// </summary>
        public override bool Start(Core.Var.VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // 查询数据
                if (mUnLockChunkRecord != null)
                {
                    // Removing the handler before adding it leaves exactly one attachment, whether
                    // Create attached it or Stop detached it, so repeated Starts do not send
                    // duplicate events.
                    mUnLockChunkRecord.UnRegistCallback(this.OnUnLockChunkRecordChange);
                    mUnLockChunkRecord.RegistCallback(this.OnUnLockChunkRecordChange);
                    // Fills the record that bUnLockChunk scans. That method returns false for
                    // every chunk until data arrives.
                    mUnLockChunkRecord.QueryData();
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// 设置城市对应的唯一ID
        /// </summary>
        /// <param name="UID"></param>
        public bool SetCityUID(string UID, System.Action<bool> action)
        {
            // The UID, the action and the cleared flag are set before the request is made. If
            // OnCityObjCreate runs during CreateVirtualObject, its flag write and its call to the
            // new action are therefore not lost.
            this.strCityUID = UID;
            this.OnCreatAciton = action;
            HasCallBack = false;
            bool result = API.Recived.CreateVirtualObject(strCityUID, OnCityObjCreate);
            if (result)
            {
                // The timer name is shared by every request, so an earlier pending timeout is
                // removed first. This keeps at most one timeout armed, and it belongs to the
                // latest UID.
                if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer("MainCityDataService_OnTimeOut"))
                {
                    Civilization.Core.Helpers.Helper.Timer.DestroyTimer("MainCityDataService_OnTimeOut");
                }
                // Arms OnTimeOut with a delay of 3, in the timer's own units. The timer is armed
                // only when the request was accepted.
                Civilization.Core.Helpers.Helper.Timer.CreateNormalTimer("MainCityDataService_OnTimeOut", 3, OnTimeOut);
            }
            // When the request is refused, no timeout is armed and the caller gets false directly
            // from this return value.
            return result;
        }

        private void OnTimeOut(Core.Var.VarStore varStore)
        {
            // Logs every time it fires, including after a successful callback.
            Civilization.Launch.Helpers.LogHelper.LogWarning("MainCityDataService::OnTimeOut CityUID=", strCityUID, "HasCallBack", (this.OnCreatAciton != null));
            if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer("MainCityDataService_OnTimeOut"))
            {
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer("MainCityDataService_OnTimeOut");
            }
            // Reports false only if no callback has arrived. OnCreatAciton is not cleared here, so
            // a callback arriving after this point still calls the same action, this time with its
            // own result.
            if (!HasCallBack && this.OnCreatAciton != null)
                this.OnCreatAciton(false);
        }

        /// <summary>
        /// 重新拉去主城对象数据
        /// </summary>
        public bool FreshCityObject()
        {
            // Requests the object data again for the current strCityUID. mCityObject is not
            // replaced here. After Stop the UID is empty.
            return API.Recived.FreshVirualObject(strCityUID);
        }

        /// <summary>
        /// 获取建造队列数据记录
        /// </summary>
        /// <returns></returns>
        public GameLogic.ServerData.InnerCityBuildQueueRecord GetCityBuildQueueRecord()
        {
            // Returns null until the city object exists. The same guard is used by
            // GetCityResourceRecord.
            if (mCityObject != null)
            {
                return mCityObject.GetInnerCityBuildQueueRecord;
            }
            return null;
        }

        /// <summary>
        /// 获取城市资源记录数据
        /// </summary>
        /// <returns></returns>
        public GameLogic.ServerData.CityResourceRecord GetCityResourceRecord()
        {
            if (mCityObject != null)
            {
                return mCityObject.GetCityResourceRecord;
            }
            return null;
        }

        /// <summary>
        /// 判断区域是否解锁
        /// </summary>
        /// <param name="mRegionID"></param>
        /// <returns></returns>
        public Civilization.Logic.InnerCity.RegionState bUnLockArea(int mRegionID)
        {
            // Configuration is checked first. A region whose config says NeedUnlock is false
            // counts as UNLOCKED without looking at server data, so server rows for such a region
            // are ignored.
            if (mAreaInfoRecSerializer != null)
            {
                Civilization.Lanuch.Serializer.AreaInfoRecInfo mAreaInfoRecInfo = mAreaInfoRecSerializer.GetInnercityRegionInfo(mRegionID);
                if (mAreaInfoRecInfo != null)
                {
                    if (!mAreaInfoRecInfo.NeedUnlock)
                    {
                        return Civilization.Logic.InnerCity.RegionState.UNLOCKED;
                    }
                }
            }
            // For regions that need unlocking, or that have no config entry, the state comes from
            // the city object's unlock-area rows. For example, region 7 with no row gives
            // NOTUNLOCK, and a row for 7 gives that row's mRegionState.
            if (mCityObject != null && mCityObject.GetUnlockAreaRecord != null && mCityObject.GetUnlockAreaRecord.Data != null && mCityObject.GetUnlockAreaRecord.Data.Count > 0)
            {
                for (int i = 0; i < mCityObject.GetUnlockAreaRecord.Data.Count; i++)
                {
                    // The first row with a matching ID wins, so any later duplicate rows for the
                    // same region are never read.
                    if (mCityObject.GetUnlockAreaRecord.Data[i].mRegionID.Equals(mRegionID))
                    {
                        return mCityObject.GetUnlockAreaRecord.Data[i].mRegionState;
                    }
                }
            }
            return Civilization.Logic.InnerCity.RegionState.NOTUNLOCK;
        }

        /// <summary>
        /// 当前格子是否解锁
        /// </summary>
        /// <param name="mChunkID"></param>
        public bool bUnLockChunk(int mChunkID)
        {
            // Reads the service's own record, filled by Start's QueryData, not the city object.
            // This works without a virtual object, but returns false for every chunk until the
            // query's data is in.
            if (mUnLockChunkRecord != null && mUnLockChunkRecord.Data != null && mUnLockChunkRecord.Data.Count > 0)
            {
                for (int i = 0; i < mUnLockChunkRecord.Data.Count; i++)
                {
                    if (mUnLockChunkRecord.Data[i].ChunkID.Equals(mChunkID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 得到当前格子上所有的建筑
        /// </summary>
        /// <param name="mBlankID"></param>
        /// <returns></returns>
        public GameLogic.ServerData.SBuildingInfo GetSBuildingInfo(int mBlankID)
        {
            // Returns the first non-null building whose mChunkID equals the argument, or null. Any
            // other buildings on the same chunk are not returned.
            if (mCityObject != null && mCityObject.GetBuildingRecord != null && mCityObject.GetBuildingRecord.Data != null && mCityObject.GetBuildingRecord.Data.Count > 0)
            {
                GameLogic.ServerData.SBuildingInfo mSBuildingInfo = null;
                for (int i = 0; i < mCityObject.GetBuildingRecord.Data.Count; i++)
                {
                    mSBuildingInfo = mCityObject.GetBuildingRecord.Data[i];
                    if (mSBuildingInfo != null)
                    {
                        if (mSBuildingInfo.mChunkID.Equals(mBlankID))
                        {
                            return mSBuildingInfo;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 得到指定建筑类型的招募界面信息
        /// </summary>
        /// <param name="BuildType"></param>
        /// <returns></returns>
        public ServerData.BuildingRecruitData GetBuildingRecruitData(int BuildType)
        {
            // Compares each row's RedifType with the argument and returns the first match. Null
            // rows are skipped, and no match or no city object gives null.
            if (mCityObject != null && mCityObject.GetBuildingRecruitRecord != null && mCityObject.GetBuildingRecruitRecord.Data != null && mCityObject.GetBuildingRecruitRecord.Data.Count > 0)
            {
                ServerData.BuildingRecruitData mBuildData = null;
                for (int i = 0; i < mCityObject.GetBuildingRecruitRecord.Data.Count;i++ )
                {
                    mBuildData = mCityObject.GetBuildingRecruitRecord.Data[i];
                    if (mBuildData != null)
                    {
                        if (mBuildData.RedifType.Equals(BuildType))
                        {
                            return mBuildData;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 获得指定类型的建筑的最大等级
        /// </summary>
        /// <param name="mBuildType"></param>
        /// <returns></returns>
        public GameLogic.ServerData.SBuildingInfo GetBuildMaxLevelDataByType(int mBuildType)
        {
            // The running maximum starts at 0 and the comparison is strict. Buildings at level 0
            // or below are never picked, and ties keep the earliest row. For example, levels 3, 5,
            // 5 return the first level-5 building, and a lone level-0 match returns null.
            if (mCityObject != null && mCityObject.GetBuildingRecord != null && mCityObject.GetBuildingRecord.Data != null && mCityObject.GetBuildingRecord.Data.Count > 0)
            {
                GameLogic.ServerData.SBuildingInfo mSBuildingInfo = null;
                GameLogic.ServerData.SBuildingInfo mResultSBuildingInfo = null;
                int mMaxBuildLevel = 0;
                for (int i = 0; i < mCityObject.GetBuildingRecord.Data.Count; i++)
                {
                    mSBuildingInfo = mCityObject.GetBuildingRecord.Data[i];
                    if (mSBuildingInfo != null)
                    {
                        if (mSBuildingInfo.mBuildType.Equals(mBuildType))
                        {
                            if (mSBuildingInfo.mBuildLevel > mMaxBuildLevel)
                            {
                                mMaxBuildLevel = mSBuildingInfo.mBuildLevel;
                                mResultSBuildingInfo = mSBuildingInfo;
                            }
                        }
                    }
                }
                return mResultSBuildingInfo;
            }
            return null;
        }

        /// <summary>
        /// 得到该ID建筑的最大等级个体
        /// </summary>
        /// <param name="chunkID"></param>
        /// <returns></returns>
        public GameLogic.ServerData.SBuildingInfo GetBuildMaxLevelDataByChunkID(int chunkID)
        {
            // Same selection as the by-type lookup, filtered on mChunkID instead. The highest
            // level above 0 on that chunk wins, and the earliest row wins a tie.
            if (mCityObject != null && mCityObject.GetBuildingRecord != null && mCityObject.GetBuildingRecord.Data != null &&
                mCityObject.GetBuildingRecord.Data.Count > 0)
            {
                GameLogic.ServerData.SBuildingInfo mSBuildingInfo = null;
                GameLogic.ServerData.SBuildingInfo mResultSBuildingInfo = null;
                int mMaxBuildLevel = 0;
                for (int i = 0; i < mCityObject.GetBuildingRecord.Data.Count; i++)
                {
                    mSBuildingInfo = mCityObject.GetBuildingRecord.Data[i];
                    if (mSBuildingInfo != null && mSBuildingInfo.mChunkID == chunkID)
                    {
                        if (mSBuildingInfo.mBuildLevel > mMaxBuildLevel)
                        {
                            mMaxBuildLevel = mSBuildingInfo.mBuildLevel;
                            mResultSBuildingInfo = mSBuildingInfo;
                        }
                    }
                }
                return mResultSBuildingInfo;
            }
            return null;
        }

        /// <summary>
        /// 得到该城池所有的建筑
        /// </summary>
        public System.Collections.Generic.List<GameLogic.ServerData.SBuildingInfo> GetAllExsitBuildings()
        {
            // Only checks the object and the record, not Data or its count. The caller can get the
            // record's Data as it is, which may be empty or null.
            if (mCityObject != null && mCityObject.GetBuildingRecord != null)
            {
                return mCityObject.GetBuildingRecord.Data;
            }
            return null;
        }

        /// <summary>
        /// 建筑功能列表
        /// </summary>
        /// <param name="mFuncID"></param>
        /// <returns></returns>
        public Civilization.Lanuch.Serializer.InnerCityBuildFuncInfo GetBuildFuncInfo(int mFuncID)
        {
            // Null when the function table cannot be loaded. Otherwise the table's own answer for
            // the ID is returned.
            if (mInnerCityBuildFuncSerializer != null)
            {
                return mInnerCityBuildFuncSerializer.GetFuncInfo(mFuncID);
            }
            return null;
        }

        /// <summary>
        /// 获得指定效果ID的效果配置信息
        /// </summary>
        /// <param name="EffectID"></param>
        /// <returns></returns>
        public Civilization.Lanuch.Serializer.EffectInfo GetEffectInfo(int EffectID)
        {
            // Reads through the lazy Effectserializer property, loading the effect table on first
            // use.
            return Effectserializer.GetEffectInfo(EffectID);
        }

        public Civilization.Lanuch.Serializer.npc_army_confInfo GetNpcArmy(int ArmyID)
        {
            // The combine serializer is fetched per ArmyID and is not cached in this service. When
            // none is returned, the ID is logged as a warning and the result is null.
            Civilization.Lanuch.Serializer.npc_army_confSerializer mnpcarmyconfserializer = API.Serial.GetCombineSerializer<Civilization.Lanuch.Serializer.npc_army_confSerializer>(ArmyID);
            if (mnpcarmyconfserializer != null)
            {
                return mnpcarmyconfserializer.GetNpcArmy(ArmyID);
            }
            Civilization.Launch.Helpers.LogHelper.LogWarning("ArmyID", ArmyID);
            return null;
        }

        /// <summary>
        /// 得到内城对应的区域信息
        /// </summary>
        /// <param name="RegionID"></param>
        /// <returns></returns>
        public Civilization.Lanuch.Serializer.AreaInfoRecInfo GetRegionConfigInfo(int RegionID)
        {
            if (mAreaInfoRecSerializer != null)
            {
                // Uses the style-based area table, the same one bUnLockArea consults first.
                return mAreaInfoRecSerializer.GetInnercityRegionInfo(RegionID);
            }
            return null;
        }

        /// <summary>
        /// 建造加速配置诗典
        /// </summary>
        /// <returns>The build speed up dic.</returns>
        public Civilization.Lanuch.Utils.DictionaryEx<int, Civilization.Lanuch.Serializer.BuildSpeedUpInfo> GetBuildSpeedUpDic(int type)
        {
            if (mBuildSpeedUpSerializer != null)
            {
                // Returns the speed-up entries for one type, or null if the table is unavailable.
                return mBuildSpeedUpSerializer.GetDic(type);
            }
            return null;
        }

        /// <summary>
        /// 得到建筑配置物品的价格
        /// </summary>
        /// <returns>The build speed up info.</returns>
        /// <param name="type">Speed up type.</param>
        /// <param name="mConfigID">Config identifier.</param>
        public Civilization.Lanuch.Serializer.BuildSpeedUpInfo GetBuildSpeedUpInfo(int type, string mConfigID)
        {
            if (mBuildSpeedUpSerializer != null)
            {
                // Looks up a single speed-up entry by type and string config ID.
                return mBuildSpeedUpSerializer.GetBuildSpeedUpInfo(type, mConfigID);
            }
            return null;
        }
        //得到显示列表ID
        public Civilization.Lanuch.Serializer.InnerCityStateDisplayInfo GetInnerCityStateDisplayInfo(int BuildType, int FuncID)
        {
            // Looks up display info by building type and function ID. The other overload looks it
            // up by NPC ID instead.
            if (cityStateDisplaySerializer != null)
            {
                return cityStateDisplaySerializer.GetInnerCityStateDisplayInfo(BuildType, FuncID);
            }
            return null;
        }
        public Civilization.Lanuch.Serializer.InnerCityStateDisplayInfo GetInnerCityStateDisplayInfo(int NpcID)
        {
            if (cityStateDisplaySerializer != null)
            {
                // NPC-keyed variant of the display lookup above.
                return cityStateDisplaySerializer.GetInnerCityStateDisplayInfo(NpcID);
            }
            return null;
        }

        /// <summary>
        /// 获得建造配置信息
        /// </summary>
        public Civilization.Lanuch.Serializer.BuildDetailTileInfo GetBuildDetailTileInfo(int BuildType)
        {
            if (mBuildDetailTileSerializer != null)
            {
                // Returns detail-tile configuration for one build type, or null if the table is
                // unavailable.
                return mBuildDetailTileSerializer.GetBuildDetailTileInfo(BuildType);
            }
            return null;
        }

        /// <summary>
        /// 获得生成一个队列的详细配置信息
        /// </summary>
        /// <returns>The army profile.</returns>
        public Civilization.Lanuch.Serializer.AreaUnlockArmyInfo GetArmyInfo(int ArmyID)
        {
            if (mAreaUnlockArmySerializer != null)
            {
                // Looks up army configuration by ID in the area-unlock army table.
                return mAreaUnlockArmySerializer.GetArmyInfo(ArmyID);
            }
            return null;
        }

        /// <summary>
        /// 返回区域诗典
        /// </summary>
        /// <returns></returns>
        public Civilization.Lanuch.Utils.DictionaryEx<int, Civilization.Lanuch.Serializer.AreaInfoRecInfo> GetRegionConfigDic()
        {
            // Returns the whole style-based area dictionary straight from the lazy property.
            return mAreaInfoRecSerializer.GetDic();
        }

        /// <summary>
        /// 获得城内建筑的所有配置信息
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.Dictionary<int, Civilization.Lanuch.Serializer.InnerCityBuildInfo> GetBaseBuildConfig()
        {
            // Returns the whole style-based building dictionary. Its type is a plain Dictionary,
            // unlike the DictionaryEx returned by the other dictionary getters.
            return mInnerCityBuildSerializer.GetDic();
        }

        /// <summary>
        /// 获得制定建筑类型的建筑配置信息
        /// </summary>
        /// <param name="mBuildType"></param>
        /// <returns></returns>
        public Civilization.Lanuch.Serializer.InnerCityBuildInfo GetBuildInfo(int mBuildType)
        {
            if (mInnerCityBuildSerializer != null)
            {
                // Returns one building's configuration by type from the style-based table.
                return mInnerCityBuildSerializer.GetBuildInfo(mBuildType);
            }
            return null;
        }

        /// <summary>
        /// 返回内城格子诗典
        /// </summary>
        /// <returns></returns>
        public Civilization.Lanuch.Utils.DictionaryEx<int, Civilization.Lanuch.Serializer.InnerCityChunkInfo> GetCityChunkDic()
        {
            if (mInnerCityChunkSerializer != null)
            {
                // Returns all chunk configuration for the current style, or null if the table is
                // unavailable.
                return mInnerCityChunkSerializer.GetDic();
            }
            return null;
        }

        /// <summary>
        /// 得到指定格子的配置信息
        /// </summary>
        /// <param name="mChunkID"></param>
        /// <returns></returns>
        public Civilization.Lanuch.Serializer.InnerCityChunkInfo GetInnerCityChunkInfo(int mChunkID)
        {
            if (mInnerCityChunkSerializer != null)
            {
                // Returns one chunk's configuration by ID.
                return mInnerCityChunkSerializer.GetInnerCityChunkInfo(mChunkID);
            }
            return null;
        }

        /// <summary>
        ///得到建筑等级信息（比如建筑容量等～）
        /// </summary>
        /// <param name="mType"></param>
        /// <param name="mlevel"></param>
        /// <returns></returns>
        public Civilization.Lanuch.Serializer.InnercityLevelupInfo GetInnercityLevelupInfo(int mType, int mlevel)
        {
            if (mInnerCityLevelupSerializer != null)
            {
                // Levelled data is keyed by type and level together. Either value missing from the
                // table gives the table's own result.
                return mInnerCityLevelupSerializer.GetInnercityLevelupInfo(mType, mlevel);
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Removes any pending timeout so a stopped service does not report failure later. It also
        /// clears the request state and detaches the chunk handler, which Start attaches again.
        /// mCityObject and the red points are kept until Destroy.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer("MainCityDataService_OnTimeOut"))
                {
                    Civilization.Core.Helpers.Helper.Timer.DestroyTimer("MainCityDataService_OnTimeOut");
                }
                HasCallBack = false;
                this.strCityUID = string.Empty;
                this.OnCreatAciton = null;
                if (mUnLockChunkRecord != null)
                {
                    mUnLockChunkRecord.UnRegistCallback(OnUnLockChunkRecordChange);
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Adds nothing beyond the base class and returns true whether or not base.Reset succeeds.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return true;
        }

        /// <summary>
        /// Tears down the detail factory and the red point registrations only when base.Destroy
        /// succeeds, but returns true either way.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                detailFactory.Destroy();
                UnRegisterCityRedPoint();
                return true;
            }
            return true;
        }
    }
}
