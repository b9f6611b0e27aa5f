namespace Civilization.GameLogic.Service
{
    using System.Collections.Generic;
    using UnityEngine;
    using Manager;
    using Define;
    using Scene.World;
    using Net;
    using Core.Var;
    using Core.Net;
    using Core.Helpers;
    using Xml.Serializer;
    using ServerData;
    using Delegate;
    using UI;
    using LoadUtils;
    using Event;
    using Launch.Delegate;
    using Launch.Event;
    using Launch.Helpers;
    using Launch.Tools;
    using Lanuch.Serializer;

    /// <summary>
    /// Create allocates the collections once, Start and Stop add and remove network, event and
    /// timer hooks and clear per-session data, and Reset runs Stop and then Start again after
    /// re-registering the version record callback that Stop removed.
    /// </summary>
    public class WorldRegionService : BaseService
    {
        /// <summary>
        /// One row of the player table in a province reply: server player id, alliance id, unique
        /// id string and city style, stored by player id so that area rows can name their owner by
        /// id alone.
        /// </summary>
        public class RegionPlayerRelationClass
        {
            public int mPlayerID;
            public int mAllianceID;
            public string mPlayerUID;
            public int mPlayerCityStyle;

            public RegionPlayerRelationClass(int playerID, int allianceID, string playerUID, int playerCityStyle)
            {
                this.mPlayerID = playerID;
                this.mAllianceID = allianceID;
                this.mPlayerUID = playerUID;
                this.mPlayerCityStyle = playerCityStyle;
            }
        }

        /// <summary>
        /// One row of the alliance table in a province reply; the full name stored here becomes the
        /// GuildName of the areas that point at this alliance id.
        /// </summary>
        public class RegionAllianceRelationClass
        {
            public int mAllianceID;
            public string mAllianceFullName;

            public RegionAllianceRelationClass(int allianceID, string allianceFullName)
            {
                this.mAllianceID = allianceID;
                this.mAllianceFullName = allianceFullName;
            }
        }

        /// <summary>
        /// Sub-message ids; the server-side values are matched against the int read at position 2
        /// of SERVER_CUSTOMMSG_REGION messages in OnReciveWorldRegion.
        /// </summary>
        private const int CS_SUB_MSG_QUERY_REGIONS = 1;
        public const int CS_SUB_MSG_COLLECT_POS = 2;
        public const int CS_SUB_MSG_CANCEL_COLLECT_POS = 3;
        private const int SC_SUB_MSG_QUERY_REGIONS = 1;
        private const int SC_SUB_MSG_UPDATE_REGION = 2;
        private const int SC_SUB_MSG_COLLECT_POS_SUC = 3;
        private const int SC_SUB_MSG_CANCEL_SUC = 4;
        private const int SC_SUB_MSG_INIT_RELATION = 5;
        private const int SC_SUB_MSG_UPDATE_RELATION = 6;

        /// <summary>
        /// Area id to ownership state; areas with no entry are handled as unowned by GetRegion,
        /// UpdateRegionBlockByAreaID and the NPC block helpers, and province replies replace the
        /// entries of their province.
        /// </summary>
        public Dictionary<int, RegionState> mRegionStates { get; private set; }
        /// <summary>
        /// City style per player unique id, filled from the local cache and from the player tables
        /// of province replies; any change is written back to the cache after a three-second quiet
        /// period.
        /// </summary>
        public Dictionary<string, int> mPlayerStyleDic { get; private set; }
        /// <summary>
        /// Set once every changed province has answered, or at once when no province differed; Stop
        /// clears it.
        /// </summary>
        public bool mbLoadRegionFinished { get; private set; }

        /// <summary>
        /// Version stamp per province as read from the local region file through the ref argument
        /// of NewLoadRegionDataFile; GetDifferentRegionId compares it with the server record.
        /// </summary>
        private Dictionary<int, long> mLocalVersionDic;
        /// <summary>
        /// Border line atlases keyed by their resource path; every lookup checks ContainsKey, so
        /// styling leaves borders unchanged until the loader queue has finished.
        /// </summary>
        private Dictionary<string, UIAtlas> mAreaUIAtlas;
        /// <summary>
        /// Relation to the player's guild keyed by guild name; filled by the init and update
        /// relation messages, and names first seen in a region change are added as
        /// GUILD_RELATION_NULL.
        /// </summary>
        private Dictionary<string, eGuideRelation> mRelationDic;
        /// <summary>
        /// Set when the initial relation list arrives; it lets the end of a province sync call
        /// InitData, stops further relation queries and stops LoadLocalData from rereading the
        /// local files.
        /// </summary>
        private bool bUpdateRelation;
        /// <summary>
        /// Area ids per guild name, so a relation update can restyle all areas of one guild without
        /// scanning mRegionStates.
        /// </summary>
        private Dictionary<string, List<int>> mGuildRegionDic;
        /// <summary>
        /// Server record of per-province version stamps; its first ADD of a session starts the
        /// province comparison, and its rows are saved together with the province file.
        /// </summary>
        private RegionVersionRecord mRegionVersionRecord;

        /// <summary>
        /// Created lazily after the map view completes; provinces listed in it admit only
        /// non-famous area types in CanPassInTheArea.
        /// </summary>
        public UnoccupyFamousCityRecord mUnoccupyFamousCityRecord { get; private set; }

        /// <summary>
        /// mnProvinceChangeCount is the number of differing provinces found at the start of a sync
        /// and mnProvinceChangeCount_Cur the replies counted since; both go back to zero when they
        /// meet.
        /// </summary>
        int mnProvinceChangeCount = 0;
        int mnProvinceChangeCount_Cur = 0;
        /// <summary>
        /// Running count of province requests, used only in the QueryProvince log line and reset in
        /// Stop.
        /// </summary>
        int mQueryRegionIndex = 0;
        /// <summary>
        /// Provinces still waiting for a reply; each reply removes its province, and the retry
        /// timer walks whatever is left.
        /// </summary>
        List<int> mDifferentRegionIdList;
        const string CheckQueryRegionTimerHandler = "CheckQueryRegionTimer";
        /// <summary>
        /// Server timestamp of the last request per province; a province present here is skipped by
        /// QueryNextRegion and can only be re-sent by the retry timer.
        /// </summary>
        Dictionary<int, long> mQueriedRegionIdDic;
        /// <summary>
        /// Retry count per province; the timer stops re-sending a province once its count would
        /// pass three.
        /// </summary>
        Dictionary<int, int> mQueryRegionIdCountDic;
        /// <summary>
        /// Starts at long.MaxValue so that the current time minus this value is negative and the
        /// 18-unit fallback in CheckQueryRegionTimer cannot fire before LoadLocalData stamps the
        /// real start.
        /// </summary>
        long mBeginToQueryRegionTimeStamp = long.MaxValue;
        /// <summary>
        /// Cap on requests sent in one QueryNextRegion call and on re-sends in one timer tick.
        /// </summary>
        const int QueryProvinceCountLimit = 10;
        /// <summary>
        /// Wait, in the unit of GetServerTimestamp differences, before a province that has not
        /// answered may be requested again.
        /// </summary>
        const float mQueryAgainTimeGap = 10f;
        /// <summary>
        /// Reads and writes the local cache files for player styles and region data.
        /// </summary>
        LocalSecretMsg mSecretMsg;
        /// <summary>
        /// Provinces from the guild pass messages; CanPassInTheArea checks this set before the
        /// alliance-base set, so a province in both follows the pass-list rules.
        /// </summary>
        HashSet<int> mProvinceListWithFamous;
        /// <summary>
        /// Provinces added and removed by the guild route request and remove messages; they get the
        /// narrower alliance-base rules in CanPassInTheArea.
        /// </summary>
        HashSet<int> mProvinListWithAllianceBase;
        /// <summary>
        /// Set by Reset and cleared when a province sync completes.
        /// </summary>
        bool bRest = false;
        /// <summary>
        /// Loads the seven border atlases; kept so OnLoadAreaUIAtlas can fetch each finished loader
        /// by path.
        /// </summary>
        LoaderQueue mLoaderQueue;
        /// <summary>
        /// Provinces whose area data has been applied; ClearLocalProvince drops the areas of
        /// provinces that the version record no longer lists.
        /// </summary>
        List<int> mLocalProvinceList;
        /// <summary>
        /// With bInitRec, makes the first version-record ADD of a session schedule exactly one
        /// comparison; Stop clears both so the next session starts fresh.
        /// </summary>
        bool bRecAdding = false;
        bool bInitRec = false;
        /// <summary>
        /// World age from WorldTrendDataService; -1 until known, and while it is negative the
        /// NPCPassEra rule in SubUpdateRegionBlockByAreaID is skipped.
        /// </summary>
        int mCurAgeId = -1;
        /// <summary>
        /// Area ids applied last time per province, so the next reply for that province can find
        /// areas that vanished; cleared when a sync completes.
        /// </summary>
        Dictionary<int, List<int>> mCurAllProvionceDataList;
        // Province data kept until it is written to the local file.
        Dictionary<int, List<RegionState>> mnNewProvinceServerDataList;

        /// <summary>
        /// Fetches the ancient country serializer again whenever the cached one is missing or
        /// reports empty data, so data that becomes available later is picked up on the next
        /// access.
        /// </summary>
        private AncientCountrySerializer mAcSer
        {
            get
            {
                if (this._acSer == null || this._acSer.DataIsEmpty())
                {
                    this._acSer = API.Serial.GetXmlSerializer<AncientCountrySerializer>(string.Empty);
                }
                return this._acSer;
            }
        }
        private AncientCountrySerializer _acSer;

        /// <summary>
        /// Resource paths of the seven border line atlases; each path is also its key in
        /// mAreaUIAtlas.
        /// </summary>
        readonly string strLineBlack = API.StringHelper.StringBuilder(ResourceDefine.Map_LineAtlas_Path, "LineBlack");
        readonly string strLineBlue = API.StringHelper.StringBuilder(ResourceDefine.Map_LineAtlas_Path, "LineBlue");
        readonly string strLineLightRed = API.StringHelper.StringBuilder(ResourceDefine.Map_LineAtlas_Path, "LineLightRed");
        readonly string strLineMazarine = API.StringHelper.StringBuilder(ResourceDefine.Map_LineAtlas_Path, "LineMazarine");
        readonly string strLineYellow = API.StringHelper.StringBuilder(ResourceDefine.Map_LineAtlas_Path, "LineYellow");
        readonly string strLineGreen = API.StringHelper.StringBuilder(ResourceDefine.Map_LineAtlas_Path, "LineGreen");
        readonly string strLineGray = API.StringHelper.StringBuilder(ResourceDefine.Map_LineAtlas_Path, "LineGray");

        private List<int> mSpecialRegionID = new List<int> { 1001, 1002, 1003, 2015, 4003, 4004, 5022, 7001, 7003, 7005, 7007, 10012, 10013, 10014, 10015 };

        private RegionStyleSerializer _regionStyleSerializer;
        /// <summary>
        /// Fetched on first use; GetCityStyleByCityPos reads it for areas without an ownership
        /// entry.
        /// </summary>
        private RegionStyleSerializer regionStyleSerializer
        {
            get
            {
                if (this._regionStyleSerializer == null)
                {
                    this._regionStyleSerializer = API.Serial.GetSerializer<RegionStyleSerializer>();
                }
                return this._regionStyleSerializer;
            }
        }

        /// <summary>
        /// The version record callback is registered before QueryData so that data returned by that
        /// query reaches OnRegionVersionRecordChange; the atlas load started here runs
        /// independently of region data.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                this.mPlayerStyleDic = new Dictionary<string, int>();
                this.mRegionStates = new Dictionary<int, RegionState>();
                this.mAreaUIAtlas = new Dictionary<string, UIAtlas>();
                this.mRelationDic = new Dictionary<string, eGuideRelation>();
                this.mGuildRegionDic = new Dictionary<string, List<int>>();
                this.LoadAreaUIAtlas();
                this.mRegionVersionRecord = new RegionVersionRecord();
                this.mRegionVersionRecord.RegistCallback(new DelegateFunction<RegionVersionData>(this.OnRegionVersionRecordChange));
                this.mRegionVersionRecord.QueryData();
                this.mSecretMsg = new LocalSecretMsg();
                this.mProvinceListWithFamous = new HashSet<int>();
                this.mProvinListWithAllianceBase = new HashSet<int>();
                this.mnNewProvinceServerDataList = new Dictionary<int, List<RegionState>>();
                this.mLocalProvinceList = new List<int>();
                this.mCurAllProvionceDataList = new Dictionary<int, List<int>>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Acts only while WorldTrendDataService is running; the event argument is unused, which is
        /// why Init and InitData call it with null.
        /// </summary>
        void OnWorldTrendRecChange(ObjectEvent oEvent)
        {
            if (API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService service = API.DataService.Get<WorldTrendDataService>();
                int nAgeId = (int)service.CurAgeId;
                this.SetWorldTrendRegionInfo(nAgeId);
                this.IsInRuins();
            }
        }

        /// <summary>
        /// Stores the age, then recomputes passability for all areas of the provinces in the
        /// region-through table and in the player's ancient country list, the provinces whose rules
        /// in SubUpdateRegionBlockByAreaID read the age or the ancient id.
        /// </summary>
        private void SetWorldTrendRegionInfo(int nAgeId)
        {
            mCurAgeId = nAgeId;
            if (WorldMapManager.Instance.TileMap == null)
            {
                LogHelper.LogWarning("TileMap is NULL at WorldRegionService.SetWorldTrendRegionInfo()");
                return;
            }
            RegionClass regionClass = WorldMapManager.Instance.TileMap.GetRegionClass();
            if (regionClass == null)
            {
                LogHelper.LogWarning("RegionClass is NULL at WorldRegionService.SetWorldTrendRegionInfo()");
                return;
            }
            // Province ids are de-duplicated with Contains, so a province listed in both tables is
            // refreshed once.
            List<int> regionThroughIDList = new List<int>(256);
            var dataThrough = API.Serial.GetXmlSerializer<RegionThroughSerializer>(string.Empty);
            if (dataThrough != null)
            {
                var regionThroughInfoDic = dataThrough.GetRegionThroughInfoDic();
                foreach (RegionThroughInfo current in regionThroughInfoDic.Values)
                {
                    if (!regionThroughIDList.Contains(current.RegionID))
                    {
                        regionThroughIDList.Add(current.RegionID);
                    }
                }
            }
            if (this.mAcSer != null)
            {
                List<AncientCountryInfo> acList = this.mAcSer.GetAncientCountryInfoList(API.Role.AncientID);
                if (acList != null)
                {
                    for (int i = 0; i < acList.Count; i++)
                    {
                        if (acList[i] == null)
                        {
                            continue;
                        }
                        if (!regionThroughIDList.Contains(acList[i].RegionID))
                        {
                            regionThroughIDList.Add(acList[i].RegionID);
                        }
                    }
                }
            }
            for (int j = 0; j < regionThroughIDList.Count; j++)
            {
                // Provinces with no sub-area list are skipped; each ushort area id widens to int
                // for UpdateRegionBlockByAreaID.
                List<ushort> regionIDList = regionClass.GetSubRegionAreaIDs(regionThroughIDList[j]);
                if (regionIDList == null)
                {
                    continue;
                }
                for (int k = 0; k < regionIDList.Count; k++)
                {
                    this.UpdateRegionBlockByAreaID(regionIDList[k]);
                }
            }
        }

        /// <summary>
        /// An added, updated or removed unoccupied famous city recomputes passability for all areas
        /// of its province, because CanPassInTheArea reads this record.
        /// </summary>
        private void OnUnoccupyFamousCityRecordChange(RecordMode mode, Record<UnoccupyFamousCityData> record, UnoccupyFamousCityData item, int row)
        {
            switch (mode)
            {
                case RecordMode.ADD:
                case RecordMode.UPDATE:
                    if (item != null)
                    {
                        this.UpdateRegionBlockByProvinceRegionID(item.RegionID);
                    }
                    break;
                case RecordMode.REMOVE:
                    this.UpdateRegionBlockByProvinceRegionID(item.RegionID);
                    break;
            }
        }

        public override bool Start(VarStore varStore = null)
        {
            // Registers the four server message handlers, the one-shot map-view listener and the
            // world-age event, then defers LoadLocalData by one frame; the query dictionaries are
            // built here because Stop sets them to null.
            if (base.Start(varStore))
            {
                this.mbLoadRegionFinished = false;
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_NEW_REGION, new NetReciveManager.OnCustom(this.OnNewReciveWorldRegionInfo));
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_REGION, new NetReciveManager.OnCustom(this.OnReciveWorldRegion));
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MARCH, new NetReciveManager.OnCustom(this.OnReciveWorldMarch));
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, new NetReciveManager.OnCustom(this.OnReciveGuild));
                WorldMapManager.Instance.AddEventListener(WorldMapManager.EVENT_VIEW_COMPLETE, new OnBubbleEventHandler(this.MapViewComplete));
                API.Event.Add(EventDefine.OnWorldTrendChange, new OnEventDelegate(this.OnWorldTrendRecChange));
                API.NextFrame.Add(1, new OnNextEnterFrameDelegate(delegate (VarStore b)
                {
                    this.LoadLocalData();
                }), null);
                this.mQueriedRegionIdDic = new Dictionary<int, long>();
                this.mQueryRegionIdCountDic = new Dictionary<int, int>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the first ADD of a session acts; bRecAdding blocks the rest of the burst, and the
        /// comparison is delayed five frames so rows added over those frames are in the record when
        /// it runs.
        /// </summary>
        private void OnRegionVersionRecordChange(RecordMode mode, Record<RegionVersionData> record, RegionVersionData item, int row)
        {
            if (mode == RecordMode.ADD && !bRecAdding && !bInitRec)
            {
                bRecAdding = true;
                mnProvinceChangeCount_Cur = 0;
                Debug.LogWarning("OnRegionVersionRecordChange");
                API.NextFrame.Add(5, new OnNextEnterFrameDelegate(this.OnChangeRegionVersion), null);
                SetProgress();
            }
        }

        /// <summary>
        /// Removes itself from the next-frame queue and starts the province comparison once;
        /// bInitRec then stays true until Stop.
        /// </summary>
        void OnChangeRegionVersion(VarStore varStore)
        {
            API.NextFrame.Remove(new OnNextEnterFrameDelegate(this.OnChangeRegionVersion));
            if (!bInitRec)
            {
                BeginToQueryAllRegions();
                SetProgress();
            }
            bInitRec = true;
        }

        /// <summary>
        /// Coming from the creation scene with no pending sync and relations already known, the
        /// cached data is applied at once; the property bindings restyle areas when the player's
        /// guild changes.
        /// </summary>
        public void Init()
        {
            if (API.Scene.PrevSceneType == SceneManager.SceneType.CreatScene && mnProvinceChangeCount == 0 && bUpdateRelation)
            {
                this.SetAreaUIAtlas();
                this.SetRegionSmooth();
                this.OnWorldTrendRecChange(null);
            }
            API.Role.BindProp("GuildName", this.OnGuildChanged, false);
            API.Role.BindProp("IsInRuins", this.IsInRuins, false);
        }

        public void LoadLocalData()
        {
            // Ownership of cached areas is judged against the player's unique id, so nothing is
            // loaded without it.
            if (string.IsNullOrEmpty(API.Role.UniqueId))
            {
                return;
            }
            this.SetProgress();
            // Local files are read only while the relation list has not yet arrived.
            if (!bUpdateRelation)
            {
                LoadLocalPlayerStyle();
                LoadLocalRegionData();
            }
            this.SetProgress();
            // The timer is destroyed first so that a second call does not leave two retry timers
            // running.
            if (Helper.Timer.IsHaveTimer(WorldRegionService.CheckQueryRegionTimerHandler))
            {
                Helper.Timer.DestroyTimer(WorldRegionService.CheckQueryRegionTimerHandler);
            }
            Helper.Timer.CreateRepeatTimer(WorldRegionService.CheckQueryRegionTimerHandler, 0.5f, this.CheckQueryRegionTimer, null);
            this.mBeginToQueryRegionTimeStamp = API.GameTime.GetServerTimestamp;
        }

        /// <summary>
        /// Builds the list of differing provinces and sends the first batch; with nothing to fetch
        /// it marks loading finished and sets progress to 1. Example: three differing provinces
        /// give mnProvinceChangeCount 3 and three requests at once.
        /// </summary>
        private void BeginToQueryAllRegions()
        {
            mDifferentRegionIdList = GetDifferentRegionId();
            if (mDifferentRegionIdList != null)
            {
                mnProvinceChangeCount = mDifferentRegionIdList.Count;
                LogHelper.LogWarning("mnProvinceChangeCount = " + mnProvinceChangeCount);
            }
            if (mnProvinceChangeCount != 0)
            {
                QueryNextRegion();
                LogHelper.LogWarning("query server data ,count = " + mnProvinceChangeCount);
            }
            else
            {
                this.mbLoadRegionFinished = true;
                this.SetProgress(1);
            }
            LogHelper.Log("WorldRegionService QueryRegions ");
        }

        /// <summary>
        /// Each half-second tick re-sends requests for pending provinces whose last request is
        /// older than mQueryAgainTimeGap. Example: a province requested at t=100 with no reply is
        /// re-sent on the first tick after t=110 (retry 1), again after 120 and 130, and from the
        /// fourth retry on it is skipped.
        /// </summary>
        private void CheckQueryRegionTimer(VarStore var)
        {
            if (this.mDifferentRegionIdList == null || this.mDifferentRegionIdList.Count <= 0)
            {
                return;
            }
            long curTimeStamp = API.GameTime.GetServerTimestamp;
            int regionID = 0;
            int queryCount = 0;
            int newCount = 0;
            for (int i = 0; i < this.mDifferentRegionIdList.Count; i++)
            {
                regionID = this.mDifferentRegionIdList[i];
                // Provinces never requested are not in mQueriedRegionIdDic, so this loop leaves
                // them to QueryNextRegion.
                if (this.mQueriedRegionIdDic.ContainsKey(regionID) && curTimeStamp - this.mQueriedRegionIdDic[regionID] > mQueryAgainTimeGap)
                {
                    if (!mQueryRegionIdCountDic.ContainsKey(regionID))
                    {
                        newCount = 1;
                        mQueryRegionIdCountDic.Add(regionID, newCount);
                    }
                    else
                    {
                        newCount = mQueryRegionIdCountDic[regionID] + 1;
                        mQueryRegionIdCountDic[regionID] = newCount;
                    }
                    if (newCount > 3)
                    {
                        continue;
                    }
                    this.QueryProvince(regionID);
                    queryCount++;
                }
                // Only re-sends count toward the limit, so at most ten go out per tick however
                // long the list is.
                if (queryCount >= WorldRegionService.QueryProvinceCountLimit)
                {
                    break;
                }
            }
            // After a long wait some provinces still have not answered; the request may have been lost, so ask again.
            if (curTimeStamp - this.mBeginToQueryRegionTimeStamp > 18 && queryCount == 0 && this.mDifferentRegionIdList.Count > 0)
            {
                // This fallback does not look at the retry count and always takes the first
                // pending province.
                this.QueryProvince(this.mDifferentRegionIdList[0]);
            }
        }

        /// <summary>
        /// Sends up to ten requests for pending provinces never requested before; called at sync
        /// start and after each reply. Example: 25 differing provinces send 10 at once, the first
        /// reply sends the next 10 and the second reply the last 5.
        /// </summary>
        void QueryNextRegion()
        {
            if (this.mDifferentRegionIdList == null)
            {
                return;
            }
            long curTimeStamp = API.GameTime.GetServerTimestamp;
            int regionID = 0;
            int count = 0;
            for (int i = 0; i < this.mDifferentRegionIdList.Count; i++)
            {
                regionID = this.mDifferentRegionIdList[i];
                if (this.mQueriedRegionIdDic.ContainsKey(regionID))
                {
                    continue;
                }
                count++;
                this.QueryProvince(regionID);
                if (count >= WorldRegionService.QueryProvinceCountLimit)
                {
                    break;
                }
            }
        }

        void QueryProvince(int nProvince)
        {
            // Recording the time first keeps QueryNextRegion from sending this province again and
            // starts its retry clock in CheckQueryRegionTimer.
            long curTimeStamp = API.GameTime.GetServerTimestamp;
            if (this.mQueriedRegionIdDic.ContainsKey(nProvince))
            {
                this.mQueriedRegionIdDic[nProvince] = curTimeStamp;
            }
            else
            {
                this.mQueriedRegionIdDic.Add(nProvince, curTimeStamp);
            }
            this.mQueryRegionIndex++;
            VarStore args = VarStore.CreateVarStore();
            LogHelper.Log(API.StringHelper.StringBuilder("QueryProvince nProvince = ", nProvince, ",index = ", mQueryRegionIndex));
            // The request carries only the province id; the reply arrives as
            // SERVER_CUSTOMMSG_NEW_REGION.
            args.AddInt(nProvince);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_NEW_REGION, args);
        }

        /// <summary>
        /// For an owned area it returns the owner's cached style, the player's OuterCityStyle when
        /// the owner is the player but not cached, or int.MaxValue for an uncached other owner;
        /// unowned areas take their province style from the region style table, and 0 comes back
        /// when the map or area is missing.
        /// </summary>
        public int GetCityStyleByCityPos(int x, int y)
        {
            if (WorldMapManager.Instance != null)
            {
                Area area = WorldMapManager.Instance.GetArea(x, y);
                if (this.mPlayerStyleDic != null && this.mRegionStates != null && area != null && area != null && this.mRegionStates.ContainsKey(area.index))
                {
                    if (this.mPlayerStyleDic.ContainsKey(this.mRegionStates[area.index].PlayerUID))
                    {
                        return this.mPlayerStyleDic[this.mRegionStates[area.index].PlayerUID];
                    }
                    else
                    {
                        if (this.mRegionStates[area.index].PlayerUID == API.Role.UniqueId)
                        {
                            return API.Role.OuterCityStyle;
                        }
                        return int.MaxValue;
                    }
                }
                else if (this.regionStyleSerializer != null && area != null)
                {
                    int nProvinceID = WorldMapManager.Instance.GetRegionProvinceId(area.index);
                    return this.regionStyleSerializer.getRegionStyleId(nProvinceID);
                }
            }
            return 0;
        }

        /// <summary>
        /// Only a real change schedules a save, and each change within three seconds resets the
        /// same timer, so a burst of updates writes the file once.
        /// </summary>
        public void SetPlayerStyleData(string playerUID, int playerStyle)
        {
            if (this.mPlayerStyleDic == null)
            {
                return;
            }
            bool isChange = false;
            if (this.mPlayerStyleDic.ContainsKey(playerUID))
            {
                if (this.mPlayerStyleDic[playerUID] != playerStyle)
                {
                    this.mPlayerStyleDic[playerUID] = playerStyle;
                    isChange = true;
                }
            }
            else
            {
                this.mPlayerStyleDic.Add(playerUID, playerStyle);
                isChange = true;
            }
            if (isChange)
            {
                if (Helper.Timer.IsHaveTimer("DelaySavePlayerStyleFileHandler"))
                {
                    Helper.Timer.ResetDuration("DelaySavePlayerStyleFileHandler", 3.0f);
                }
                else
                {
                    Helper.Timer.CreateNormalTimer("DelaySavePlayerStyleFileHandler", 3f, DelaySavePlayerStyleFileHandler, null);
                }
            }
        }

        /// <summary>
        /// Writes the whole style dictionary through mSecretMsg.
        /// </summary>
        private void DelaySavePlayerStyleFileHandler(VarStore var)
        {
            if (this.mSecretMsg != null && this.mPlayerStyleDic != null)
            {
                this.mSecretMsg.NewSavePlayerStyleFile(this.mPlayerStyleDic);
            }
        }

        /// <summary>
        /// 加载本地 player城池样式数据   在Init省份数据之前一定要加载
        /// </summary>
        private void LoadLocalPlayerStyle()
        {
            if (this.mSecretMsg == null || this.mPlayerStyleDic == null)
            {
                return;
            }
            // Going through SetPlayerStyleData means every entry new to the dictionary also
            // schedules a save of the style file.
            Dictionary<string, int> playerStyleDic = this.mSecretMsg.NewLoadPlayerCityStyleFile();
            if (playerStyleDic != null)
            {
                foreach (var pair in playerStyleDic)
                {
                    this.SetPlayerStyleData(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// 加载保存的所以地块信息(从文件中载入)
        /// </summary>
        private void LoadLocalRegionData()
        {
            // NewGetLocalRegionDic also fills mLocalVersionDic, which the later version comparison
            // reads.
            this.NewGetLocalRegionDic();
        }

        /// <summary>
        /// Lists provinces to request: server provinces whose stamp is missing locally or differs,
        /// then every local province not yet listed. Example: server {1:v5, 2:v7} and local {1:v5,
        /// 3:v2} give [2, 1, 3], since localregionList holds only the differing server rows.
        /// </summary>
        private List<int> GetDifferentRegionId()
        {
            List<int> differentregionList = new List<int>();
            Dictionary<int, long> currentregionList = this.mLocalVersionDic;
            Dictionary<int, long> localregionList = new Dictionary<int, long>();
            if (currentregionList == null)
            {
                LogHelper.LogWarning("localRegionList is null");
            }
            else
            {
                LogHelper.LogWarning("localRegionList.count = " + currentregionList.Count + ",mRegionVersionRecord.count = " + mRegionVersionRecord.Data.Count);
            }
            if (this.mRegionVersionRecord != null)
            {
                long localVersionID = 0;
                RegionVersionData serverData = null;
                // Null rows in the server record are skipped; matching stamps are skipped before
                // they reach either list.
                for (int i = 0; i < this.mRegionVersionRecord.Data.Count; i++)
                {
                    serverData = this.mRegionVersionRecord.Data[i];
                    if (serverData == null)
                    {
                        continue;
                    }
                    int nProvinceID = serverData.nProvinceId;
                    localVersionID = 0;
                    if ((currentregionList != null) && currentregionList.ContainsKey(nProvinceID))
                    {
                        localVersionID = currentregionList[nProvinceID];
                        if (serverData.uID == localVersionID)
                        {
                            continue;
                        }
                    }
                    differentregionList.Add(nProvinceID);
                    localregionList.Add(serverData.nProvinceId, serverData.uID);
                }
            }
            if (currentregionList != null)
            {
                foreach (KeyValuePair<int, long> item in currentregionList)
                {
                    if (!localregionList.ContainsKey(item.Key) && !differentregionList.Contains(item.Key))
                    {
                        differentregionList.Add(item.Key);
                    }
                }
            }
            return differentregionList;
        }

        private void NewGetLocalRegionDic()
        {
            // Clearing first means the file's provinces fully replace whatever pending save data
            // was held.
            mnNewProvinceServerDataList.Clear();
            if (mSecretMsg != null)
            {
                mLocalVersionDic = null;
                // The version stamps come back through the ref argument, so mLocalVersionDic stays
                // null when no file could be read.
                Dictionary<int, List<RegionState>> localRegionDic = mSecretMsg.NewLoadRegionDataFile(ref mLocalVersionDic);
                if (localRegionDic == null)
                {
                    return;
                }
                // Provinces the version record no longer lists lose their owned areas before the
                // file's provinces are applied.
                ClearLocalProvince();
                foreach (KeyValuePair<int, List<RegionState>> item in localRegionDic)
                {
                    // Empty province lists are not kept; non-empty ones are applied as local data,
                    // so no areas are cleared here and the kept lists let the next save include
                    // unchanged provinces.
                    if (!mnNewProvinceServerDataList.ContainsKey(item.Key) && item.Value != null && item.Value.Count > 0)
                    {
                        mnNewProvinceServerDataList.Add(item.Key, item.Value);
                        SaveToRegionStateFromNewMsg(item.Key, item.Value, false);
                    }
                }
            }
        }

        /// <summary>
        /// 查询白名单(联盟强行进入权限)
        /// </summary>
        private void QueryAlliancePassInfo()
        {
            // Skipped when the player has no guild; the request carries the guild name as a wide
            // string.
            string allianceName = API.Role.GuildName;
            if (string.IsNullOrEmpty(allianceName))
            {
                return;
            }
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(58);
            args.AddWideStr(allianceName);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
        }

        private void QueryGuildRelation()
        {
            // Once OnReceiveRelation has set bUpdateRelation, the relation list is not asked for
            // again this session.
            if (bUpdateRelation)
            {
                return;
            }
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(62);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
        }

        /// <summary>
        /// Sent on the march channel; the pass list reply is handled by OnReciveWorldMarch.
        /// </summary>
        void QueryPassInfo()
        {
            LogHelper.LogWarning("query pass info");
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(2);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MARCH, args);
        }

        private void MapViewComplete(BubbleEventBase bEvent)
        {
            // The listener removes itself, so these requests are sent once per Start, after the
            // map view exists.
            WorldMapManager.Instance.RemoveEventListener(WorldMapManager.EVENT_VIEW_COMPLETE, new OnBubbleEventHandler(this.MapViewComplete));
            this.QueryGuildRelation();
            this.QueryRegionPathInfo();
            this.QueryUnoccupyFamousCityData();
        }

        private void QueryUnoccupyFamousCityData()
        {
            // The record and its callback are created the first time only; later calls just query
            // again.
            if (this.mUnoccupyFamousCityRecord == null)
            {
                this.mUnoccupyFamousCityRecord = new UnoccupyFamousCityRecord();
                this.mUnoccupyFamousCityRecord.RegistCallback(new DelegateFunction<UnoccupyFamousCityData>(this.OnUnoccupyFamousCityRecordChange));
            }
            if (this.mUnoccupyFamousCityRecord != null)
            {
                this.mUnoccupyFamousCityRecord.QueryData();
            }
        }

        private void QueryRegionPathInfo()
        {
            this.QueryPassInfo();
            this.QueryAlliancePassInfo();
        }

        /// <summary>
        /// Recomputes passability for owned areas only; unowned areas are handled by the
        /// province-wide and age-based updates.
        /// </summary>
        private void SetRegionSmooth()
        {
            if (this.mRegionStates != null)
            {
                foreach (RegionState current in this.mRegionStates.Values)
                {
                    this.UpdateRegionBlockByAreaID(current.AreaID);
                }
            }
        }

        private void LoadAreaUIAtlas()
        {
            // Until the queue finishes mAreaUIAtlas is empty and every border styling call leaves
            // lines unchanged.
            this.mLoaderQueue = new LoaderQueue();
            this.mLoaderQueue.Add(new ResLoader(this.strLineBlack));
            this.mLoaderQueue.Add(new ResLoader(this.strLineBlue));
            this.mLoaderQueue.Add(new ResLoader(this.strLineLightRed));
            this.mLoaderQueue.Add(new ResLoader(this.strLineMazarine));
            this.mLoaderQueue.Add(new ResLoader(this.strLineYellow));
            this.mLoaderQueue.Add(new ResLoader(this.strLineGreen));
            this.mLoaderQueue.Add(new ResLoader(this.strLineGray));
            this.mLoaderQueue.AddEventListener(DispatchEventDefine.PROGRESSEVENT_COMPLETE, new OnBubbleEventHandler(this.OnLoadLineAtlasComplete));
            this.mLoaderQueue.Start();
        }

        private void OnLoadLineAtlasComplete(BubbleEventBase bEvent)
        {
            // Copies each finished atlas into mAreaUIAtlas, then styles the owned areas known at
            // that moment; areas that arrive later are styled as their messages come in.
            if (this.mLoaderQueue != null)
            {
                this.OnLoadAreaUIAtlas(this.strLineBlack);
                this.OnLoadAreaUIAtlas(this.strLineBlue);
                this.OnLoadAreaUIAtlas(this.strLineLightRed);
                this.OnLoadAreaUIAtlas(this.strLineMazarine);
                this.OnLoadAreaUIAtlas(this.strLineYellow);
                this.OnLoadAreaUIAtlas(this.strLineGreen);
                this.OnLoadAreaUIAtlas(this.strLineGray);
                this.SetAreaUIAtlas();
            }
        }

        private void OnLoadAreaUIAtlas(string path)
        {
            if (this.mLoaderQueue != null)
            {
                // The loader is fetched by the same path that keys mAreaUIAtlas; a missing loader
                // is logged, and a prefab without UIAtlas or an already stored path is ignored.
                ResLoader resLoader = this.mLoaderQueue.GetCompleteLoader(path) as ResLoader;
                if (resLoader != null)
                {
                    GameObject gameObject = (resLoader.Data as GameObject);
                    if (gameObject != null)
                    {
                        UIAtlas component = gameObject.GetComponent<UIAtlas>();
                        if (component != null && this.mAreaUIAtlas != null && !this.mAreaUIAtlas.ContainsKey(path))
                        {
                            this.mAreaUIAtlas.Add(path, component);
                        }
                    }
                }
                else
                {
                    LogHelper.LogError("WorldRegionService::OnLoadAreaUIAtlas ", path, " is null.");
                }
            }
            else
            {
                LogHelper.LogError("WorldRegionService::OnLoadAreaUIAtlas mLoaderQueue is null.");
            }
        }

        private void ClearRegionData()
        {
            // Empties ownership state and each per-guild area list before dropping the guild keys.
            if (this.mRegionStates != null)
            {
                this.mRegionStates.Clear();
            }
            if (this.mGuildRegionDic != null)
            {
                foreach (KeyValuePair<string, List<int>> current in this.mGuildRegionDic)
                {
                    if (current.Value != null)
                    {
                        current.Value.Clear();
                    }
                }
                this.mGuildRegionDic.Clear();
            }
        }

        public override bool Stop()
        {
            // Destroys the retry timer, clears per-session data and flags, and undoes the
            // registrations made in Start and Init; the version record callback is removed here
            // too, which is why Reset registers it again.
            if (base.Stop())
            {
                if (Helper.Timer.IsHaveTimer(WorldRegionService.CheckQueryRegionTimerHandler))
                {
                    Helper.Timer.DestroyTimer(WorldRegionService.CheckQueryRegionTimerHandler);
                }
                if (this.mQueriedRegionIdDic != null)
                {
                    this.mQueriedRegionIdDic.Clear();
                    this.mQueriedRegionIdDic = null;
                }
                if (this.mQueryRegionIdCountDic != null)
                {
                    this.mQueryRegionIdCountDic.Clear();
                    this.mQueryRegionIdCountDic = null;
                }
                if (this.mUnoccupyFamousCityRecord != null)
                {
                    this.mUnoccupyFamousCityRecord.Clear();
                }
                this.ClearRegionData();
                if (this.mProvinceListWithFamous != null)
                {
                    this.mProvinceListWithFamous.Clear();
                }
                if (this.mProvinListWithAllianceBase != null)
                {
                    this.mProvinListWithAllianceBase.Clear();
                }
                if (this.mCurAllProvionceDataList != null)
                {
                    this.mCurAllProvionceDataList.Clear();
                }
                this.mbLoadRegionFinished = false;
                this.bUpdateRelation = false;
                this.bInitRec = false;
                this.bRecAdding = false;
                this.mRelationDic.Clear();
                if (mLocalVersionDic != null)
                {
                    mLocalVersionDic.Clear();
                }
                if (mnNewProvinceServerDataList != null)
                {
                    mnNewProvinceServerDataList.Clear();
                }
                if (mPlayerStyleDic != null)
                {
                    mPlayerStyleDic.Clear();
                }
                this.mnProvinceChangeCount = 0;
                this.mnProvinceChangeCount_Cur = 0;
                this.mQueryRegionIndex = 0;
                this.mLocalProvinceList.Clear();
                API.Role.UnBindProp("GuildName", this.OnGuildChanged);
                API.Role.UnBindProp("IsInRuins", this.IsInRuins);
                WorldMapManager.Instance.RemoveEventListener(WorldMapManager.EVENT_VIEW_COMPLETE, new OnBubbleEventHandler(this.MapViewComplete));
                if (this.mRegionVersionRecord != null)
                {
                    this.mRegionVersionRecord.UnRegistCallback(new DelegateFunction<RegionVersionData>(this.OnRegionVersionRecordChange));
                    this.mRegionVersionRecord.Clear();
                }
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_NEW_REGION, new NetReciveManager.OnCustom(this.OnNewReciveWorldRegionInfo));
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_REGION, new NetReciveManager.OnCustom(this.OnReciveWorldRegion));
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MARCH, new NetReciveManager.OnCustom(this.OnReciveWorldMarch));
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, new NetReciveManager.OnCustom(this.OnReciveGuild));
                API.Event.Remove(EventDefine.OnWorldTrendChange, new OnEventDelegate(this.OnWorldTrendRecChange));
                return true;
            }
            return false;
        }

        void OnGuildChanged()
        {
            // After the player's guild changes, Mine, Ally or Other is recomputed for each owned
            // area, then listeners are told, passability is recomputed and borders are restyled.
            if (mRegionStates != null)
            {
                foreach (RegionState current in this.mRegionStates.Values)
                {
                    RegionAds regionAds = GetRegionAds(current);
                    if (regionAds != current.Adscrip)
                    {
                        current.Adscrip = GetRegionAds(current);
                    }
                }
                API.Event.Send(EventDefine.Region_State_All_Change, null);
                SetRegionSmooth();
                SetAreaUIAtlas();
            }
        }

        void IsInRuins()
        {
        }

        public override bool Destroy()
        {
            // Borders go back to gray through ReSetAreaUIAtlas before mAreaUIAtlas is cleared,
            // because that call reads the gray atlas from it.
            if (base.Destroy())
            {
                if (this.mUnoccupyFamousCityRecord != null)
                {
                    this.mUnoccupyFamousCityRecord.UnRegistCallback(new DelegateFunction<UnoccupyFamousCityData>(this.OnUnoccupyFamousCityRecordChange));
                    this.mUnoccupyFamousCityRecord.Destory();
                    this.mUnoccupyFamousCityRecord = null;
                }
                this.ReSetAreaUIAtlas();
                this.mProvinceListWithFamous.Clear();
                this.mProvinceListWithFamous = null;
                this.mProvinListWithAllianceBase.Clear();
                this.mProvinListWithAllianceBase = null;
                this.mAreaUIAtlas.Clear();
                this.mAreaUIAtlas = null;
                this.bUpdateRelation = false;
                this.mRelationDic.Clear();
                this.mRelationDic = null;
                if (mLocalVersionDic != null)
                {
                    mLocalVersionDic.Clear();
                    mLocalVersionDic = null;
                }
                if (mnNewProvinceServerDataList != null)
                {
                    mnNewProvinceServerDataList.Clear();
                    mnNewProvinceServerDataList = null;
                }
                if (mPlayerStyleDic != null)
                {
                    mPlayerStyleDic.Clear();
                    mPlayerStyleDic = null;
                }
                this.mRegionStates = null;
                this.mnProvinceChangeCount = 0;
                this.mnProvinceChangeCount_Cur = 0;
                this.mLocalProvinceList.Clear();
                this.mLocalProvinceList = null;
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            // Stop removes the role bindings and the version record callback, so both are added
            // back before Start; the record is queried again so its ADD starts a new sync, and
            // relation and pass queries go out directly.
            if (base.Reset())
            {
                this.bRest = true;
                this.Stop();
                API.Role.BindProp("GuildName", this.OnGuildChanged, false);
                API.Role.BindProp("IsInRuins", this.IsInRuins, false);
                this.mRegionVersionRecord.RegistCallback(new DelegateFunction<RegionVersionData>(this.OnRegionVersionRecordChange));
                this.mRegionVersionRecord.QueryData();
                this.Start(null);
                this.QueryGuildRelation();
                this.QueryRegionPathInfo();
                return true;
            }
            return false;
        }

        private void OnReciveGuild(VarStore args)
        {
            if (args != null)
            {
                // The first two values are skipped; the sub-message id sits at position 2 and
                // other guild sub-messages are ignored.
                args.Position = 2;
                int subMsgId = args.GetInt();
                switch ((AllianceService.SC_SUB_MSG)subMsgId)
                {
                    case AllianceService.SC_SUB_MSG.SC_GUILD_REQUEST_GUILD_PART_REGION_ROUTE:
                        //被强行插入时,存储数据
                        this.OnReceiveGuildRequest(args);
                        break;
                    case AllianceService.SC_SUB_MSG.SC_GUILD_REMOVE_GUILD_PART_REGION_ROUTE:
                        //被强行终止时,更改地块信息
                        this.OnReceiveGuildRemove(args);
                        break;
                }
            }
        }

        /// <summary>
        /// Payload is a count and then that many province ids; pass-list provinces keep their
        /// state, others leave the alliance-base set and are recomputed.
        /// </summary>
        private void OnReceiveGuildRemove(VarStore args)
        {
            int count = args.GetInt();
            for (int i = 0; i < count; i++)
            {
                int provinceID = args.GetInt();
                if (this.mProvinceListWithFamous.Contains(provinceID))
                {
                    continue;
                }
                if (this.mProvinListWithAllianceBase.Contains(provinceID))
                {
                    this.mProvinListWithAllianceBase.Remove(provinceID);
                }
                this.UpdateRegionBlockByProvinceRegionID(provinceID);
            }
        }

        /// <summary>
        /// Same payload layout; a province is added and recomputed only the first time, and
        /// pass-list provinces are skipped since CanPassInTheArea checks the pass list first.
        /// </summary>
        private void OnReceiveGuildRequest(VarStore args)
        {
            int count = args.GetInt();
            for (int i = 0; i < count; i++)
            {
                int provinceID = args.GetInt();
                if (this.mProvinceListWithFamous.Contains(provinceID))
                {
                    continue;
                }
                if (!this.mProvinListWithAllianceBase.Contains(provinceID))
                {
                    this.mProvinListWithAllianceBase.Add(provinceID);
                    this.UpdateRegionBlockByProvinceRegionID(provinceID);
                }
            }
        }

        /// <summary>
        /// PASS_INFO and ADD_PASS share one handler, which reads a count-prefixed province list for
        /// both.
        /// </summary>
        private void OnReciveWorldMarch(VarStore args)
        {
            args.Position = 2;
            int subMsg = args.GetInt();
            switch ((MarchingRecordService.SC_SUB_MSG)subMsg)
            {
                case MarchingRecordService.SC_SUB_MSG.SC_MSG_GUILD_PASS_INFO:
                    this.OnReciveWorldGuildPass(args);
                    break;
                case MarchingRecordService.SC_SUB_MSG.SC_MSG_GUILD_ADD_PASS:
                    this.OnReciveWorldGuildPass(args);
                    break;
                case MarchingRecordService.SC_SUB_MSG.SC_MSG_GUILD_DEL_PASS:
                    this.OnReceiveWorldGuildDel(args);
                    break;
            }
        }

        /// <summary>
        /// Removes each listed province from the pass set and recomputes its areas; ids that were
        /// not in the set are recomputed as well.
        /// </summary>
        private void OnReceiveWorldGuildDel(VarStore args)
        {
            int count = args.GetInt();
            for (int i = 0; i < count; i++)
            {
                int provinceID = args.GetInt();
                if (this.mProvinceListWithFamous.Contains(provinceID))
                {
                    this.mProvinceListWithFamous.Remove(provinceID);
                }
                this.UpdateRegionBlockByProvinceRegionID(provinceID);
            }
        }

        /// <summary>
        /// Reads a single province id with no count, adds it to the pass set and recomputes its
        /// areas.
        /// </summary>
        private void OnReciveWorldGuildAdd(VarStore args)
        {
            int provinceID = args.GetInt();
            if (!this.mProvinceListWithFamous.Contains(provinceID))
            {
                this.mProvinceListWithFamous.Add(provinceID);
            }
            this.UpdateRegionBlockByProvinceRegionID(provinceID);
        }

        /// <summary>
        /// Provinces marked desolate in the priority-born table stay out of the pass set; without
        /// that table the whole message is ignored.
        /// </summary>
        private void OnReciveWorldGuildPass(VarStore args)
        {
            LogHelper.LogWarning("OnRecive...................");
            PriorityBornRegionSer priorityBornRegionSer = API.Serial.GetXmlSerializer<PriorityBornRegionSer>(string.Empty);
            if (priorityBornRegionSer == null)
            {
                return;
            }
            int count = args.GetInt();
            for (int i = 0; i < count; i++)
            {
                int num = args.GetInt();
                PriorityBornRegionInfo priorityBornRegionInfo = priorityBornRegionSer.GetInfoByRegionID(num);
                if (priorityBornRegionInfo != null && priorityBornRegionInfo.RegionStatus == PriorityBornRegionInfo.RegionStatusEnum.RegionStatus_DESOLATE)
                {
                    continue;
                }
                if (!this.mProvinceListWithFamous.Contains(num))
                {
                    this.mProvinceListWithFamous.Add(num);
                }
                this.UpdateRegionBlockByProvinceRegionID(num);
            }
        }

        /// <summary>
        /// The literal case 2 has the same value as SC_SUB_MSG_UPDATE_REGION and carries a single
        /// area change.
        /// </summary>
        private void OnReciveWorldRegion(VarStore args)
        {
            args.Position = 2;
            int subMsgId = args.GetInt();
            switch (subMsgId)
            {
                case 2:
                    this.OnReciveWorldRegionChange(args);
                    break;
                case SC_SUB_MSG_COLLECT_POS_SUC:
                    this.OnReceiveCollectSuccess(args);
                    break;
                case SC_SUB_MSG_CANCEL_SUC:
                    this.OnReceiveCancelCollectSuccess(args);
                    break;
                case SC_SUB_MSG_INIT_RELATION:
                    this.OnReceiveRelation(args);
                    break;
                case SC_SUB_MSG_UPDATE_RELATION:
                    this.OnReceiveUpdateRelation(args);
                    break;
            }
        }

        /// <summary>
        /// Applies a count-prefixed list of guild name and relation pairs, restyling each stored
        /// area of that guild, then repaints lines once and broadcasts. An empty name ends the
        /// handler, so later pairs, the repaint and the event are all skipped.
        /// </summary>
        private void OnReceiveUpdateRelation(VarStore args)
        {
            if (this.mRegionStates == null)
            {
                return;
            }
            int count = args.GetInt();
            RegionState region = null;
            for (int i = 0; i < count; i++)
            {
                string szGuildName = args.GetWideStr();
                eGuideRelation relation = (eGuideRelation)args.GetInt();
                if (string.IsNullOrEmpty(szGuildName))
                {
                    LogHelper.LogError("GuideName is NULL at WorrldRegionService.OnReceiveUpdateRelation()");
                    return;
                }
                // Trimmed so it matches the keys written by OnReceiveRelation.
                szGuildName = szGuildName.Trim();
                if (this.mRelationDic.ContainsKey(szGuildName))
                {
                    this.mRelationDic[szGuildName] = relation;
                }
                else
                {
                    this.mRelationDic.Add(szGuildName, relation);
                }
                if (this.mGuildRegionDic.ContainsKey(szGuildName))
                {
                    List<int> regionIDList = this.mGuildRegionDic[szGuildName];
                    for (int j = 0; j < regionIDList.Count; j++)
                    {
                        // Ids without a state entry are skipped.
                        if (this.mRegionStates.ContainsKey(regionIDList[j]))
                        {
                            region = this.mRegionStates[regionIDList[j]];
                        }
                        else
                        {
                            continue;
                        }
                        region.eRelation = relation;
                        this.SetAreaUIAtlas(region);
                    }
                }
            }
            Tile.RepaintLine();
            API.Event.Send(EventDefine.Region_Relation_State_Change, null);
        }

        /// <summary>
        /// Fills the relation table and marks relations known; InitData runs now only when no
        /// province sync is pending, otherwise the end of the sync calls it.
        /// </summary>
        private void OnReceiveRelation(VarStore args)
        {
            int count = args.GetInt();
            for (int i = 0; i < count; i++)
            {
                string szGuildName = args.GetWideStr();
                szGuildName = szGuildName.Trim();
                eGuideRelation relation = (eGuideRelation)args.GetInt();
                if (this.mRelationDic.ContainsKey(szGuildName))
                {
                    this.mRelationDic[szGuildName] = relation;
                }
                else
                {
                    this.mRelationDic.Add(szGuildName, relation);
                }
            }
            this.bUpdateRelation = true;
            if (this.mnProvinceChangeCount == 0)
            {
                this.InitData();
            }
        }

        /// <summary>
        /// Payload is area id, owner unique id, guild name. An existing entry is updated in place
        /// and removed when both owner and guild are empty, while an unknown area is always added;
        /// the area is then filed under its guild, styled, repainted, recomputed and broadcast.
        /// </summary>
        private void OnReciveWorldRegionChange(VarStore args)
        {
            int areaID = args.GetInt();
            RegionState regionState = null;
            // Recording the province lets ClearLocalProvince drop this area if the version record
            // later stops listing its province.
            this.SavePronvice(areaID);
            if (this.mRegionStates.TryGetValue(areaID, out regionState))
            {
                regionState.AreaID = areaID;
                regionState.PlayerUID = args.GetString();
                string oldGuildName = regionState.GuildName;
                regionState.GuildName = args.GetWideStr();
                // Moving to another guild takes the id out of the old guild's list; the new
                // guild's list is updated below.
                if (!string.IsNullOrEmpty(oldGuildName) && oldGuildName != regionState.GuildName && this.mGuildRegionDic.ContainsKey(oldGuildName))
                {
                    this.mGuildRegionDic[oldGuildName].Remove(areaID);
                }
                if (string.IsNullOrEmpty(regionState.PlayerUID) && string.IsNullOrEmpty(regionState.GuildName))
                {
                    // The removed object is still styled and broadcast below with Adscrip None, so
                    // listeners see the area become unowned.
                    this.mRegionStates.Remove(areaID);
                    regionState.Adscrip = RegionAds.None;
                    regionState.GuildName = string.Empty;
                }
                else
                {
                    regionState.Adscrip = GetRegionAds(regionState);
                }
            }
            else
            {
                regionState = new RegionState();
                regionState.AreaID = areaID;
                regionState.PlayerUID = args.GetString();
                regionState.GuildName = args.GetWideStr();
                regionState.Adscrip = GetRegionAds(regionState);
                this.mRegionStates.Add(regionState.AreaID, regionState);
            }
            if (!string.IsNullOrEmpty(regionState.GuildName))
            {
                if (this.mRelationDic.ContainsKey(regionState.GuildName))
                {
                    regionState.eRelation = this.mRelationDic[regionState.GuildName];
                }
                else
                {
                    // A guild first seen here is stored as GUILD_RELATION_NULL until a relation
                    // message changes it.
                    this.mRelationDic.Add(regionState.GuildName, eGuideRelation.GUILD_RELATION_NULL);
                    regionState.eRelation = eGuideRelation.GUILD_RELATION_NULL;
                }
                if (this.mGuildRegionDic.ContainsKey(regionState.GuildName))
                {
                    if (!this.mGuildRegionDic[regionState.GuildName].Contains(regionState.AreaID))
                    {
                        this.mGuildRegionDic[regionState.GuildName].Add(regionState.AreaID);
                    }
                }
                else
                {
                    this.mGuildRegionDic.Add(regionState.GuildName, new List<int> { regionState.AreaID });
                }
            }
            this.SetAreaUIAtlas(regionState);
            Tile.RepaintLine();
            this.UpdateRegionBlock(regionState);
            // The province id is looked up only for the log line.
            int Pid = WorldMapManager.Instance.GetRegionProvinceId(regionState.AreaID);
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(regionState);
            API.Event.Send(EventDefine.Region_State_Change, var);
            LogHelper.Log(API.StringHelper.StringBuilder("OnReciveWorldRegionChange AreaID: ", regionState.AreaID.ToString(), ", RegionID: ", Pid.ToString(), " playerUID: ", regionState.PlayerUID));
        }

        void SavePronvice(int areaID)
        {
            int newProvince = WorldMapManager.Instance.GetRegionProvinceId(areaID);
            // A province id of 0 is not recorded.
            if (newProvince != 0 && !mLocalProvinceList.Contains(newProvince))
            {
                mLocalProvinceList.Add(newProvince);
            }
        }

        public void UpdateRegionBlock(RegionState regionState)
        {
            // Areas held by the player or the player's guild are passable, except guild areas that
            // a running RuinsBattleDataService reports through InvisiblePosInfo, which are
            // blocked; other areas go through the province rules.
            if (regionState != null)
            {
                bool bRegionBlock = regionState.Adscrip == RegionAds.Mine || regionState.Adscrip == RegionAds.Ally;
                if (bRegionBlock)
                {
                    if (API.DataService.StateRunning<RuinsBattleDataService>() && API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(regionState.AreaID) && regionState.Adscrip != RegionAds.Mine)
                    {
                        WorldMapManager.Instance.SetAreaSmooth((ushort)regionState.AreaID, true);
                    }
                    else
                    {
                        WorldMapManager.Instance.SetAreaSmooth((ushort)regionState.AreaID, false);
                    }
                }
                else
                {
                    this.SubUpdateRegionBlockByAreaID(regionState.AreaID);
                }
            }
        }

        public void UpdateRegionBlockByProvinceRegionID(int provinceRegionID)
        {
            // Recomputes each area of a province; null entries in the sub-region list are skipped.
            List<Area> areaList = WorldMapManager.Instance.GetSubRegion(provinceRegionID);
            for (int i = 0; i < areaList.Count; i++)
            {
                if (areaList[i] == null)
                {
                    continue;
                }
                this.UpdateRegionBlockByAreaID(areaList[i].index);
            }
        }

        public void UpdateRegionBlockByAreaID(int areaID)
        {
            // Areas with an ownership entry use it; others go straight to the province rules.
            RegionState regionState = this.GetRegion(areaID);
            if (regionState != null)
            {
                UpdateRegionBlock(regionState);
            }
            else
            {
                SubUpdateRegionBlockByAreaID(areaID);
            }
        }

        /// <summary>
        /// Chooses the flag from the area's province in order: in new-player land of the player's
        /// ancient country, non-famous types are passable; while the age is below NPCPassEra,
        /// non-famous types are passable and others keep their flag; otherwise CanPassInTheArea
        /// decides. Example: NPCPassEra 3 and age 1 open a C_0 area and leave an S area as it was.
        /// </summary>
        private void SubUpdateRegionBlockByAreaID(int areaID)
        {
            if (this.mAcSer == null)
            {
                return;
            }
            // Province 0 from GetAreaParent stops the update with a warning.
            RegionClass regionClass = WorldMapManager.Instance.TileMap.GetRegionClass();
            if (regionClass == null)
            {
                LogHelper.LogWarning("RegionClass is NULL at WorldRegionService.UpdateRegion()");
                return;
            }
            var regionThroughSer = API.Serial.GetXmlSerializer<RegionThroughSerializer>(string.Empty);
            if (regionThroughSer == null)
            {
                return;
            }
            int nParentRegionID = regionClass.GetAreaParent((ushort)areaID);
            if (nParentRegionID == 0)
            {
                LogHelper.LogWarning("nParentRegionID is 0 at WorldRegionService.UpdateRegionBlockByAreaID()");
                return;
            }
            Area nArea = WorldMapManager.Instance.GetArea(areaID);
            RegionThroughInfo regionThroughInfo = regionThroughSer.GetRegionThroughInfo(nParentRegionID);
            List<LandType> landTypeList = null;
            // GetLandType returns the ancient country of the province and fills landTypeList for
            // the checks below.
            AncientCountryInfo countryInfo = this.mAcSer.GetLandType(nParentRegionID, ref landTypeList);
            //新手国家地块开启中
            if (landTypeList.Contains(LandType.NewPlayer) && countryInfo != null && countryInfo.AncientID != null && countryInfo.AncientID.Count > 0)
            {
                // The id that MathTools.GetBiggerInt picks from the country's list must equal the
                // player's ancient id for this rule to apply.
                int playeraAncientID = MathTools.GetBiggerInt(countryInfo.AncientID);
                if (API.Role.AncientID == playeraAncientID && this.IsNotFamousAndTypeA(areaID))
                {
                    WorldMapManager.Instance.SetAreaSmooth((ushort)areaID, false);
                    return;
                }
            }
            // mCurAgeId >= 0 keeps the age rule off until WorldTrendDataService has reported an
            // age.
            if (regionThroughInfo != null && regionThroughInfo.NPCPassEra > this.mCurAgeId && this.mCurAgeId >= 0)
            {
                if (this.IsNotFamousAndTypeA(areaID))
                {
                    WorldMapManager.Instance.SetAreaSmooth((ushort)areaID, false);
                }
            }
            else if (this.CanPassInTheArea(areaID, nParentRegionID, true))
            {
                WorldMapManager.Instance.SetAreaSmooth((ushort)areaID, false);
            }
            else
            {
                WorldMapManager.Instance.SetAreaSmooth((ushort)areaID, true);
            }
        }

        /// <summary>
        /// Decides passage for an area of a given province: N and M areas take the id of a
        /// same-province C_0..C_4 or L neighbour; an unoccupied famous city limits the province to
        /// non-famous types; pass-list provinces open old-nation and new-player land fully and
        /// other land to non-enemy areas; alliance-base provinces also close famous types; any
        /// other province is closed.
        /// </summary>
        public bool CanPassInTheArea(int areaID, int ProvinceRegionID, bool bWithUnoccupyFamousRecord = true)
        {
            if (areaID == 35418)
            {
                Debug.Log("XX");
            }
            List<LandType> landTypeList = null;
            AncientCountryInfo countryInfo = this.mAcSer.GetLandType(ProvinceRegionID, ref landTypeList);
            RegionState regionState = GetRegion(areaID);
            // Enemy means held outside the player and guild, or a guild area hidden by the ruins
            // battle; unowned areas are not enemy.
            bool bIsEnemy = regionState != null && regionState.Adscrip == RegionAds.Other;
            if (regionState != null)
            {
                if (regionState.Adscrip == RegionAds.Mine)
                {
                    bIsEnemy = false;
                }
                else if (regionState.Adscrip == RegionAds.Ally)
                {
                    if (API.DataService.StateRunning<RuinsBattleDataService>() && API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(areaID))
                    {
                        bIsEnemy = true;
                    }
                    else
                    {
                        bIsEnemy = false;
                    }
                }
                else if (regionState.Adscrip == RegionAds.Other)
                {
                    bIsEnemy = true;
                }
            }
            Area nextArea = WorldMapManager.Instance.GetArea(areaID);
            if (nextArea != null && nextArea.neightbors != null)
            {
                // The first matching neighbour replaces the area id, so the famous-type checks
                // below look at that neighbour while bIsEnemy stays based on the original area.
                if (nextArea.type == AreaType.N || nextArea.type == AreaType.M)
                {
                    for (int index = 0; index < nextArea.neightbors.Count; index++)
                    {
                        var areaItem = WorldMapManager.Instance.GetArea((int)nextArea.neightbors[index]);
                        if (areaItem != null && areaItem.parent == nextArea.parent)
                        {
                            if (areaItem.type == AreaType.C_0 || areaItem.type == AreaType.C_1 || areaItem.type == AreaType.C_2 || areaItem.type == AreaType.C_3 || areaItem.type == AreaType.C_4 || areaItem.type == AreaType.L)
                            {
                                areaID = areaItem.index;
                                break;
                            }
                        }
                    }
                }
            }
            // Callers can pass false to skip the unoccupied famous city rule.
            if (bWithUnoccupyFamousRecord && this.mUnoccupyFamousCityRecord != null && this.mUnoccupyFamousCityRecord.Contains(ProvinceRegionID))
            {
                //当前省份有未占领名城
                if (this.mUnoccupyFamousCityRecord.Contains(ProvinceRegionID))
                {
                    return this.IsNotFamousAndTypeA(areaID);
                }
            }
            // Example: in a pass-list province of plain land, an area held by another player is
            // closed and an unowned one is open; in old-nation land both are open.
            if (mProvinceListWithFamous.Contains(ProvinceRegionID))
            {
                if (landTypeList.Contains(LandType.OldNation_China) || landTypeList.Contains(LandType.OldNation_Rome) || landTypeList.Contains(LandType.OldNation_Egypt) || landTypeList.Contains(LandType.OldNation_Persia) || landTypeList.Contains(LandType.NewPlayer))
                {
                    return true;
                }
                else
                {
                    return !bIsEnemy;
                }
            }
            else if (mProvinListWithAllianceBase.Contains(ProvinceRegionID))
            {
                if (landTypeList.Contains(LandType.OldNation_China) || landTypeList.Contains(LandType.OldNation_Rome) || landTypeList.Contains(LandType.OldNation_Egypt) || landTypeList.Contains(LandType.OldNation_Persia) || landTypeList.Contains(LandType.NewPlayer))
                {
                    return this.IsNotFamousAndTypeA(areaID);
                }
                else
                {
                    return !bIsEnemy && IsNotFamousAndTypeA(areaID);
                }
            }
            return false;
        }

        public bool CanPassInTheArea(int areaID, bool bWithUnoccupyFamousRecord = true)
        {
            // Resolves the province from the area's parent after the same N/M neighbour swap and
            // delegates; the swap finds nothing more inside, since the new area is of C or L type,
            // and province 0 returns false.
            RegionClass regionClass = WorldMapManager.Instance.TileMap.GetRegionClass();
            if (regionClass == null)
            {
                LogHelper.LogWarning("RegionClass is NULL at WorldRegionService.CanPassInTheArea()");
                return false;
            }
            Area nextArea = WorldMapManager.Instance.GetArea(areaID);
            if (nextArea != null && nextArea.neightbors != null)
            {
                if (nextArea.type == AreaType.N || nextArea.type == AreaType.M)
                {
                    for (int index = 0; index < nextArea.neightbors.Count; index++)
                    {
                        var areaItem = WorldMapManager.Instance.GetArea((int)nextArea.neightbors[index]);
                        if (areaItem != null && areaItem.parent == nextArea.parent)
                        {
                            if (areaItem.type == AreaType.C_0 || areaItem.type == AreaType.C_1 || areaItem.type == AreaType.C_2 || areaItem.type == AreaType.C_3 || areaItem.type == AreaType.C_4 || areaItem.type == AreaType.L)
                            {
                                areaID = areaItem.index;
                                break;
                            }
                        }
                    }
                }
            }
            int nParentRegionID = regionClass.GetAreaParent((ushort)areaID);
            if (nParentRegionID != 0)
            {
                return this.CanPassInTheArea(areaID, nParentRegionID, bWithUnoccupyFamousRecord);
            }
            return false;
        }

        /// <summary>
        /// True for every area type except C_4, S, A and B.
        /// </summary>
        private bool IsNotFamousAndTypeA(int areaID)
        {
            Area area = WorldMapManager.Instance.GetArea(areaID);
            if (area.type != AreaType.C_4 && area.type != AreaType.S && area.type != AreaType.A && area.type != AreaType.B)
            {
                return true;
            }
            return false;
        }

        // 战国时代能经过的地块
        private bool CanPassInTheAreaS(int areaID, int Province)
        {
            // Pass-list provinces open every area, alliance-base provinces only S areas, and other
            // provinces none; ownership is not consulted.
            if (this.mProvinceListWithFamous.Contains(Province))
            {
                return true;
            }
            else if (this.mProvinListWithAllianceBase.Contains(Province))
            {
                return bAreaTypeS(areaID);
            }
            return false;
        }

        private bool bAreaTypeS(int areaID)
        {
            // True only for S areas.
            Area area = WorldMapManager.Instance.GetArea(areaID);
            if (area.type == AreaType.S)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断此区域可经过  战争状态
        /// </summary>
        public bool bGoTchrough(int x, int y)
        {
            // A null map manager or an area missing at these coordinates returns false with an
            // error log.
            if (WorldMapManager.Instance == null)
            {
                LogHelper.LogError("WorldMapManager.Instance is null");
                return false;
            }
            Area area = WorldMapManager.Instance.GetArea(x, y);
            if (area == null)
            {
                LogHelper.LogError("Area is null at x = " + x + ",y = " + y);
                return false;
            }
            // The area's own parent is the province, and the unoccupied famous city rule is
            // applied.
            return this.CanPassInTheArea((int)area.index, (int)area.parent, true);
        }

        /// <summary>
        /// 判断此区域可经过  战国状态
        /// </summary>
        public bool bGoTchroughS(int x, int y)
        {
            if (WorldMapManager.Instance == null)
            {
                LogHelper.LogError("WorldMapManager.Instance is null");
                return false;
            }
            Area area = WorldMapManager.Instance.GetArea(x, y);
            if (area == null)
            {
                LogHelper.LogError("Area is null at x = " + x + ",y = " + y);
                return false;
            }
            // Uses CanPassInTheAreaS, which looks neither at ownership nor at the famous-city
            // record.
            return this.CanPassInTheAreaS(area.index, area.parent);
        }

        /// <summary>
        /// Makes each owned area of a province unowned: drops it from mRegionStates and its guild
        /// list and restyles it with Adscrip None; passability is not recomputed and no change
        /// event is sent.
        /// </summary>
        private void DeleteRegionStat(int nProvince)
        {
            List<Area> subRegionList = WorldMapManager.Instance.GetSubRegion(nProvince);
            for (int index = 0; index < subRegionList.Count; index++)
            {
                if (mRegionStates.ContainsKey(subRegionList[index].index))
                {
                    RegionState otyState = mRegionStates[subRegionList[index].index];
                    mRegionStates.Remove(subRegionList[index].index);
                    otyState.Adscrip = RegionAds.None;
                    SetAreaUIAtlas(otyState);
                    if (!string.IsNullOrEmpty(otyState.GuildName) && mGuildRegionDic.ContainsKey(otyState.GuildName))
                    {
                        List<int> otyGuildList = mGuildRegionDic[otyState.GuildName];
                        otyGuildList.Remove(otyState.AreaID);
                        mGuildRegionDic[otyState.GuildName] = otyGuildList;
                    }
                }
            }
        }

        /// <summary>
        /// Finds owner unique id and alliance name for a player id in this message's tables; both
        /// outputs start empty, false comes back only for null tables or an unknown or null player
        /// row, and an unknown alliance id just leaves the name empty.
        /// </summary>
        private bool SetTileBelongDataByPlayerID(int playerID, Dictionary<int, RegionPlayerRelationClass> regionPlayerRelationDic, Dictionary<int, RegionAllianceRelationClass> regionAllianceRelationDic, out string playerUID, out string allianceFullName)
        {
            playerUID = allianceFullName = string.Empty;
            if (regionPlayerRelationDic == null || regionAllianceRelationDic == null)
            {
                return false;
            }
            if (regionPlayerRelationDic.ContainsKey(playerID))
            {
                RegionPlayerRelationClass regionPlayerRelationData = regionPlayerRelationDic[playerID];
                if (regionPlayerRelationData != null)
                {
                    playerUID = regionPlayerRelationData.mPlayerUID;
                    if (regionAllianceRelationDic.ContainsKey(regionPlayerRelationData.mAllianceID))
                    {
                        RegionAllianceRelationClass regionAllianceRelationData = regionAllianceRelationDic[regionPlayerRelationData.mAllianceID];
                        if (regionAllianceRelationData != null)
                        {
                            allianceFullName = regionAllianceRelationData.mAllianceFullName;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever the table exists, even for an unknown alliance id, which leaves
        /// the name empty; the caller ignores the result either way.
        /// </summary>
        private bool SetTileBelongDataByAllianceID(int allianceID, Dictionary<int, RegionAllianceRelationClass> regionAllianceRelationDic, out string allianceFullName)
        {
            allianceFullName = string.Empty;
            if (regionAllianceRelationDic == null)
            {
                return false;
            }
            if (regionAllianceRelationDic.ContainsKey(allianceID))
            {
                RegionAllianceRelationClass regionAllianceRelationData = regionAllianceRelationDic[allianceID];
                if (regionAllianceRelationData != null)
                {
                    allianceFullName = regionAllianceRelationData.mAllianceFullName;
                }
            }
            return true;
        }

        private void OnNewReciveWorldRegionInfo(VarStore args)
        {
            //玩家关系存储
            Dictionary<int, RegionPlayerRelationClass> regionPlayerRelationDic = new Dictionary<int, RegionPlayerRelationClass>();
            //联盟关系存储
            Dictionary<int, RegionAllianceRelationClass> regionAllianceRelationDic = new Dictionary<int, RegionAllianceRelationClass>();
            // Parses one province reply read by index from position 2: province id, four counts,
            // player rows (id, alliance id, unique id, style), alliance rows (id, wide name),
            // player-held areas (player id, area id) and alliance-held areas (alliance id, area
            // id). Example: counts 2, 1, 3, 0 put players at 7..14, the alliance at 15..16 and
            // areas at 17..22.
            string playerUID = string.Empty;
            string allianceFullName = string.Empty;
            int nParam = 2;
            int nProvince = args.GetInt(nParam++);
            uint nInitLength = (uint)args.GetInt(nParam++);
            uint nPlayerRelationLength = (uint)args.GetInt(nParam++);
            uint areaPlayerRelationData = (uint)args.GetInt(nParam++);
            uint areaGroupRelationData = (uint)args.GetInt(nParam++);
            // The province counts as answered as soon as its reply arrives, so the retry timer
            // stops asking for it.
            if (this.mDifferentRegionIdList != null && this.mDifferentRegionIdList.Contains(nProvince))
            {
                this.mDifferentRegionIdList.Remove(nProvince);
            }
            LogHelper.Log(API.StringHelper.StringBuilder("OnNewReciveWorldRegionInfo nProvince:", nProvince, " playerCount = ", nInitLength, ",allianceCount = ", nPlayerRelationLength, " areaPlayerCount", areaPlayerRelationData));
            for (uint i = 1; i <= nInitLength; i++)
            {
                int playerID = args.GetInt(nParam++);
                // C# evaluates arguments left to right, so nParam advances through alliance id,
                // unique id and style in order; a repeated player id makes Dictionary.Add throw.
                regionPlayerRelationDic.Add(playerID, new RegionPlayerRelationClass(playerID, args.GetInt(nParam++), args.GetString(nParam++), args.GetInt(nParam++)));
            }
            for (uint i = 1; i <= nPlayerRelationLength; i++)
            {
                int allianceID = args.GetInt(nParam++);
                regionAllianceRelationDic.Add(allianceID, new RegionAllianceRelationClass(allianceID, args.GetWideStr(nParam++)));
            }
            foreach (KeyValuePair<int, WorldRegionService.RegionPlayerRelationClass> item in regionPlayerRelationDic)
            {
                if (item.Value.mPlayerUID == API.Role.UniqueId)
                {
                    LogHelper.LogWarning(API.StringHelper.StringBuilder("UID: ", API.Role.UniqueId, " - ", API.Role.OuterCityStyle, " : ", item.Value.mPlayerCityStyle));
                }
                // Each player's style is cached, which may schedule a style file save.
                this.SetPlayerStyleData(item.Value.mPlayerUID, item.Value.mPlayerCityStyle);
            }
            List<RegionState> dataStateList = new List<RegionState>();
            for (uint i = 0; i < areaPlayerRelationData; i++)
            {
                // Owner id is read before area id; an unknown player id leaves owner and alliance
                // empty but the area is still added.
                SetTileBelongDataByPlayerID(args.GetInt(nParam++), regionPlayerRelationDic, regionAllianceRelationDic, out playerUID, out allianceFullName);
                RegionState nState = new RegionState(args.GetInt(nParam++), playerUID, allianceFullName);
                dataStateList.Add(nState);
            }
            for (uint i = 0; i < areaGroupRelationData; i++)
            {
                SetTileBelongDataByAllianceID(args.GetInt(nParam++), regionAllianceRelationDic, out allianceFullName);
                // These rows carry no owner id, only the alliance name.
                RegionState nState = new RegionState(args.GetInt(nParam++), string.Empty, allianceFullName);
                dataStateList.Add(nState);
            }
            // Passing true treats the reply as complete for its province: areas applied before but
            // missing now are cleared.
            SaveToRegionStateFromNewMsg(nProvince, dataStateList, true);
            // && binds tighter than ||, so this block runs when mSecretMsg exists with player-held
            // areas and more than three values, or when either area count is zero.
            if (mSecretMsg != null && areaPlayerRelationData > 0 && args.GetCount() > 3 || (areaPlayerRelationData == 0 || areaGroupRelationData == 0))
            {
                // A province with no areas drops its pending save entry and all of its owned
                // areas.
                if (areaPlayerRelationData == 0 && areaGroupRelationData == 0)
                {
                    if (mnNewProvinceServerDataList.ContainsKey(nProvince))
                    {
                        mnNewProvinceServerDataList.Remove(nProvince);
                    }
                    this.DeleteRegionStat(nProvince);
                }
                else
                {
                    if (mnNewProvinceServerDataList.ContainsKey(nProvince))
                    {
                        mnNewProvinceServerDataList[nProvince] = dataStateList;
                    }
                    else
                    {
                        mnNewProvinceServerDataList.Add(nProvince, dataStateList);
                    }
                }
                // Each reply counts once, lets QueryNextRegion send further unrequested provinces,
                // and advances the progress bar.
                mnProvinceChangeCount_Cur++;
                QueryNextRegion();
                SetReceiveRegionProgress();
                LogHelper.Log(API.StringHelper.StringBuilder("OnNewReciveWorldRegionInfo mnProvinceChangeCount = ", mnProvinceChangeCount, ",mnProvinceChangeCount_Cur = ", mnProvinceChangeCount_Cur));
                // When the last differing province answers, the counters reset, the pending data
                // is saved with the current version record, and InitData runs if relations are
                // already known.
                if (mnProvinceChangeCount_Cur == mnProvinceChangeCount)
                {
                    mnProvinceChangeCount = 0;
                    mnProvinceChangeCount_Cur = 0;
                    this.mCurAllProvionceDataList.Clear();
                    this.bRest = false;
                    if (mSecretMsg != null)
                    {
                        mSecretMsg.NewSaveRegionFile(this.mnNewProvinceServerDataList, this.mRegionVersionRecord.Data);
                    }
                    if (this.bUpdateRelation)
                    {
                        this.InitData();
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when more provinces are recorded locally than the version record lists;
        /// provinces absent from the record lose their owned areas and leave the list, iterating
        /// backwards so removals do not skip entries.
        /// </summary>
        private void ClearLocalProvince()
        {
            if (mLocalProvinceList.Count > mRegionVersionRecord.Data.Count)
            {
                List<int> newProviceList = new List<int>();
                for (int i = 0; i < mRegionVersionRecord.Data.Count; i++)
                {
                    newProviceList.Add(mRegionVersionRecord.Data[i].nProvinceId);
                }
                for (int i = mLocalProvinceList.Count - 1; i >= 0; i--)
                {
                    if (!newProviceList.Contains(mLocalProvinceList[i]))
                    {
                        DeleteRegionStat(mLocalProvinceList[i]);
                        mLocalProvinceList.Remove(mLocalProvinceList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Maps reply progress into the last fifth of the loading bar. Example: 3 of 4 provinces
        /// answered gives 0.8 + 0.75 × 0.2 = 0.95; the fourth reply gives 1.0 and marks loading
        /// finished.
        /// </summary>
        private void SetReceiveRegionProgress()
        {
            if (mnProvinceChangeCount == 0 || mnProvinceChangeCount_Cur == 0)
            {
                return;
            }
            float cur = (float)mnProvinceChangeCount_Cur * 1.0f / mnProvinceChangeCount * 0.2f;
            mbLoadRegionFinished = mnProvinceChangeCount_Cur >= mnProvinceChangeCount;
            SetProgress(0.8f + cur);
            if (this.mbLoadRegionFinished)
            {
                SetProgress(1f);
            }
        }

        /// <summary>
        /// Forwards to WorldSceneService when it exists; the default -1 is passed through
        /// unchanged.
        /// </summary>
        private void SetProgress(float fProgress = -1)
        {
            WorldSceneService service = API.SceneService.Get<WorldSceneService>();
            if (service != null)
            {
                service.SetProgress(fProgress);
            }
        }

        /// <summary>
        /// Full refresh once region data and relations are both in: broadcast, restyle borders,
        /// recompute owned areas, then recompute the age and ancient-country provinces.
        /// </summary>
        private void InitData()
        {
            LogHelper.LogWarning("Init WorldRegionService");
            API.Event.Send(EventDefine.Region_State_All_Change, null);
            this.SetAreaUIAtlas();
            this.SetRegionSmooth();
            this.OnWorldTrendRecChange(null);
        }

        /// <summary>
        /// True only for areas held by the player or the player's guild.
        /// </summary>
        public bool bHasMyOrAllianceArea(ushort id)
        {
            if (this.mRegionStates.ContainsKey(id))
            {
                RegionState regionState = this.mRegionStates[id];
                if (regionState.Adscrip == RegionAds.Mine || regionState.Adscrip == RegionAds.Ally)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The player's own guild is SELF before the table is consulted; empty names and unknown
        /// guilds give NULL.
        /// </summary>
        public eGuideRelation GetRelationByAllianceName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return eGuideRelation.GUILD_RELATION_NULL;
            }
            if (name.Equals(API.Role.GuildName))
            {
                return eGuideRelation.GUILD_RELATION_SELF;
            }
            if (this.mRelationDic.ContainsKey(name))
            {
                return this.mRelationDic[name];
            }
            return eGuideRelation.GUILD_RELATION_NULL;
        }

        /// <summary>
        /// Sets the flag on each area of the province that has no ownership entry, leaving owned
        /// areas to UpdateRegionBlock; province 0 is ignored.
        /// </summary>
        private void SetNPCAreaBlockStateByProvince(int nProvinceId, bool bFlag)
        {
            if (nProvinceId == 0)
            {
                return;
            }
            if (WorldMapManager.Instance == null)
            {
                LogHelper.LogWarning("WorldMapManager is NULL at WorldRegionService.SetNPCAreaBlockStateByProvinceWithoutFamous_A()");
                return;
            }
            List<Area> subRegionList = WorldMapManager.Instance.GetSubRegion(nProvinceId);
            for (int index = 0; index < subRegionList.Count; index++)
            {
                ushort AreaId = subRegionList[index].index;
                if (!this.mRegionStates.ContainsKey(AreaId))
                {
                    WorldMapManager.Instance.SetAreaSmooth(AreaId, bFlag);
                }
            }
        }

        /// <summary>
        /// Same as SetNPCAreaBlockStateByProvince, but only for area types that IsNotFamousAndTypeA
        /// accepts.
        /// </summary>
        private void SetNPCAreaBlockStateByProvinceWithoutFamous_A(int nProvinceId, bool bFlag)
        {
            if (nProvinceId == 0)
            {
                return;
            }
            if (WorldMapManager.Instance == null)
            {
                LogHelper.LogWarning("WorldMapManager is NULL at WorldRegionService.SetNPCAreaBlockStateByProvinceWithoutFamous_A()");
                return;
            }
            List<Area> subRegionList = WorldMapManager.Instance.GetSubRegion(nProvinceId);
            for (int index = 0; index < subRegionList.Count; index++)
            {
                ushort AreaId = subRegionList[index].index;
                if (!this.mRegionStates.ContainsKey(AreaId) && this.IsNotFamousAndTypeA(AreaId))
                {
                    WorldMapManager.Instance.SetAreaSmooth(AreaId, bFlag);
                }
            }
        }

        /// <summary>
        /// Sets gray as the map's default line atlas, styles each owned area, then repaints once;
        /// unowned areas keep the default.
        /// </summary>
        private void SetAreaUIAtlas()
        {
            if (WorldMapManager.Instance != null && this.mAreaUIAtlas != null)
            {
                if (this.mAreaUIAtlas.ContainsKey(this.strLineGray))
                {
                    WorldMapManager.Instance.SetLineAtlas(this.mAreaUIAtlas[this.strLineGray]);
                }
                foreach (RegionState current in this.mRegionStates.Values)
                {
                    this.SetAreaUIAtlas(current);
                }
                Tile.RepaintLine();
            }
        }

        /// <summary>
        /// A non-self area for which RuinsBattleDataService.InvisiblePosInfo is true at its centre
        /// gets the red line; otherwise MapRelationTools picks the colour: green self, blue same,
        /// mazarine friend, red enemy, yellow null or neutral, gray NPC. Other relations leave the
        /// line unchanged, and callers repaint.
        /// </summary>
        private void SetAreaUIAtlas(RegionState region)
        {
            Area nArea = WorldMapManager.Instance.GetArea(region.AreaID);
            if (nArea != null && this.mAreaUIAtlas != null)
            {
                //战斗
                bool bAttackIng = false;
                // Unlike UpdateRegionBlock, this check does not test StateRunning first; only a
                // null service turns it off.
                RuinsBattleDataService ruinsBattleService = API.DataService.Get<RuinsBattleDataService>();
                if (ruinsBattleService != null)
                {
                    if (ruinsBattleService.InvisiblePosInfo(nArea.center.x, nArea.center.y))
                    {
                        bAttackIng = true;
                    }
                }
                RegionRelationLogic logicRelation = API.MapRelationTools.GetRegionRelationLogic(region);
                if (logicRelation != RegionRelationLogic.GUILD_RELATION_SELF && bAttackIng)
                {
                    if (this.mAreaUIAtlas.ContainsKey(this.strLineLightRed))
                    {
                        nArea.lineAtlas = this.mAreaUIAtlas[this.strLineLightRed];
                    }
                    return;
                }
                switch (logicRelation)
                {
                    case RegionRelationLogic.GUILD_RELATION_SELF:
                        if (mAreaUIAtlas.ContainsKey(this.strLineGreen))
                        {
                            nArea.lineAtlas = mAreaUIAtlas[this.strLineGreen];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_NULL:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineYellow))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineYellow];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_SAME:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineBlue))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineBlue];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_FRIEND:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineMazarine))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineMazarine];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_ENEMY:
                    case RegionRelationLogic.GUILD_RELATION_ENEMY_GROUP_NOGUILD:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineLightRed))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineLightRed];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_NEUTRALITY:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineYellow))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineYellow];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_NPC:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineGray))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineGray];
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The same colour table for a caller-chosen relation and area, without the battle
        /// override, and it repaints lines itself.
        /// </summary>
        public void SetAreaUIAtlas(RegionRelationLogic type, Area nArea)
        {
            if (nArea != null && this.mAreaUIAtlas != null)
            {
                switch (type)
                {
                    case RegionRelationLogic.GUILD_RELATION_SELF:
                        if (mAreaUIAtlas.ContainsKey(this.strLineGreen))
                        {
                            nArea.lineAtlas = mAreaUIAtlas[this.strLineGreen];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_NULL:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineYellow))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineYellow];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_SAME:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineBlue))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineBlue];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_FRIEND:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineMazarine))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineMazarine];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_ENEMY:
                    case RegionRelationLogic.GUILD_RELATION_ENEMY_GROUP_NOGUILD:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineLightRed))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineLightRed];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_NEUTRALITY:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineYellow))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineYellow];
                        }
                        break;
                    case RegionRelationLogic.GUILD_RELATION_NPC:
                        if (this.mAreaUIAtlas.ContainsKey(this.strLineGray))
                        {
                            nArea.lineAtlas = this.mAreaUIAtlas[this.strLineGray];
                        }
                        break;
                }
                Tile.RepaintLine();
            }
        }

        /// <summary>
        /// Puts the gray atlas on every area except index 0; if gray was never loaded, lines are
        /// left as they are.
        /// </summary>
        public void ReSetAreaUIAtlas()
        {
            Dictionary<ushort, Area> areaDic = WorldMapManager.Instance.GetAllAreas();
            if (areaDic != null)
            {
                foreach (Area item in areaDic.Values)
                {
                    if (item == null || item.index == 0)
                    {
                        continue;
                    }
                    if (this.mAreaUIAtlas.ContainsKey(this.strLineGray))
                    {
                        item.lineAtlas = this.mAreaUIAtlas[this.strLineGray];
                    }
                }
            }
        }

        /// <summary>
        /// Shows the localized confirmation text; the payload is not read.
        /// </summary>
        private void OnReceiveCollectSuccess(VarStore args)
        {
            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRegionMsg0"), Civilization.Lanuch.SystemText.SystemType.Text, false);
        }

        private void OnReceiveCancelCollectSuccess(VarStore args)
        {
            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRegionMsg1"), Civilization.Lanuch.SystemText.SystemType.Text, false);
        }

        /// <summary>
        /// An area without an entry gives None without looking at the player's identity.
        /// </summary>
        public RegionAds GetRegionAds(int regionId)
        {
            if (this.mRegionStates.ContainsKey(regionId))
            {
                return this.GetRegionAds(this.mRegionStates[regionId]);
            }
            return RegionAds.None;
        }

        /// <summary>
        /// Null means no ownership entry, which the block logic handles as unowned.
        /// </summary>
        public RegionState GetRegion(int regionId)
        {
            if (this.mRegionStates.ContainsKey(regionId))
            {
                return this.mRegionStates[regionId];
            }
            return null;
        }

        /// <summary>
        /// Lets other code push a state: Adscrip None removes the area, anything else stores it;
        /// guild lists, borders and passability are left alone and only the change event is sent.
        /// </summary>
        public void UpdateRegion(RegionState regionState)
        {
            if (regionState.Adscrip != RegionAds.None)
            {
                if (!this.mRegionStates.ContainsKey(regionState.AreaID))
                {
                    this.mRegionStates.Add(regionState.AreaID, regionState);
                }
                else
                {
                    this.mRegionStates[regionState.AreaID] = regionState;
                }
            }
            else
            {
                if (this.mRegionStates.ContainsKey(regionState.AreaID))
                {
                    this.mRegionStates.Remove(regionState.AreaID);
                }
            }
            VarStore var = VarStore.CreateVarStore();
            var.AddObject(regionState);
            API.Event.Send(EventDefine.Region_State_Change, var);
        }

        /// <summary>
        /// Player ownership comes first, so an area owned by the player is Mine whatever its guild;
        /// a non-empty guild equal to the player's guild gives Ally; anything else is Other.
        /// </summary>
        private RegionAds GetRegionAds(RegionState region)
        {
            string uID = API.Role.UniqueId;
            string guildName = API.Role.GuildName;
            if (region.PlayerUID.Equals(uID))
            {
                return RegionAds.Mine;
            }
            if (!string.IsNullOrEmpty(region.GuildName) && region.GuildName == guildName)
            {
                return RegionAds.Ally;
            }
            return RegionAds.Other;
        }

        /// <summary>
        /// Applies one province's area list: each area gets its Adscrip and relation, joins its
        /// guild's list, replaces any old entry and is broadcast. It then compares with the ids
        /// applied last time. Example: previous [10, 11, 12] and new [10, 12] leave 11 for
        /// ClearProvionceByDelist when the data comes from the server.
        /// </summary>
        private void SaveToRegionStateFromNewMsg(int nProvince, List<RegionState> regionStateList, bool bServerData)
        {
            if (regionStateList == null)
            {
                return;
            }
            if (nProvince != 0 && !mLocalProvinceList.Contains(nProvince))
            {
                mLocalProvinceList.Add(nProvince);
            }
            List<int> delAreaList = new List<int>();
            List<int> curAreaList = new List<int>();
            List<int> curAllAreaListPro = null;
            if (mCurAllProvionceDataList.ContainsKey(nProvince))
            {
                curAllAreaListPro = mCurAllProvionceDataList[nProvince];
            }
            else
            {
                curAllAreaListPro = new List<int>();
            }
            RegionState region = null;
            for (int i = 0; i < regionStateList.Count; i++)
            {
                region = regionStateList[i];
                if (region == null)
                {
                    continue;
                }
                curAreaList.Add(region.AreaID);
                region.Adscrip = GetRegionAds(region);
                if (!string.IsNullOrEmpty(region.GuildName))
                {
                    if (mRelationDic.ContainsKey(region.GuildName))
                    {
                        region.eRelation = mRelationDic[region.GuildName];
                    }
                    if (mGuildRegionDic.ContainsKey(region.GuildName))
                    {
                        // Add does not check for duplicates, so applying the same area under the
                        // same guild again adds its id again.
                        mGuildRegionDic[region.GuildName].Add(region.AreaID);
                    }
                    else
                    {
                        List<int> regionList = new List<int>();
                        regionList.Add(region.AreaID);
                        mGuildRegionDic.Add(region.GuildName, regionList);
                    }
                }
                if (!mRegionStates.ContainsKey(region.AreaID))
                {
                    mRegionStates.Add(region.AreaID, region);
                }
                else
                {
                    // An area that moved to another guild leaves the old guild's list before its
                    // entry is replaced.
                    string oldGuildName = mRegionStates[region.AreaID].GuildName;
                    if (!string.IsNullOrEmpty(oldGuildName) && oldGuildName != region.GuildName && mGuildRegionDic.ContainsKey(oldGuildName))
                    {
                        mGuildRegionDic[oldGuildName].Remove(region.AreaID);
                    }
                    mRegionStates[region.AreaID] = region;
                }
                VarStore var = VarStore.CreateVarStore();
                var.AddObject(region);
                API.Event.Send(EventDefine.Region_State_Change, var);
            }
            for (int i = curAllAreaListPro.Count - 1; i >= 0; i--)
            {
                int areaId = curAllAreaListPro[i];
                if (!curAreaList.Contains(areaId))
                {
                    delAreaList.Add(areaId);
                }
            }
            // The previous list object is emptied and this call's list is stored in its place.
            curAllAreaListPro.Clear();
            curAllAreaListPro = curAreaList;
            if (mCurAllProvionceDataList.ContainsKey(nProvince))
            {
                mCurAllProvionceDataList[nProvince] = curAllAreaListPro;
            }
            else
            {
                mCurAllProvionceDataList.Add(nProvince, curAllAreaListPro);
            }
            // Local file data only records the ids, so cached data never clears areas through this
            // path.
            if (bServerData)
            {
                ClearProvionceByDelist(delAreaList, nProvince);
            }
        }

        /// <summary>
        /// For each area that left the province, drops its state and guild entry if present, then
        /// restyles, recomputes and broadcasts a fresh state with Adscrip None, so listeners see
        /// the area as unowned even when it had no entry.
        /// </summary>
        private void ClearProvionceByDelist(List<int> delAreaList, int provionce)
        {
            if (delAreaList != null)
            {
                for (int i = 0; i < delAreaList.Count; i++)
                {
                    if (mRegionStates.ContainsKey(delAreaList[i]))
                    {
                        RegionState otyState = mRegionStates[delAreaList[i]];
                        if (!string.IsNullOrEmpty(otyState.GuildName) && mGuildRegionDic.ContainsKey(otyState.GuildName) && mGuildRegionDic[otyState.GuildName].Contains(otyState.AreaID))
                        {
                            mGuildRegionDic[otyState.GuildName].Remove(otyState.AreaID);
                        }
                        mRegionStates.Remove(delAreaList[i]);
                    }
                    RegionState regionState = new RegionState();
                    regionState.AreaID = delAreaList[i];
                    regionState.Adscrip = RegionAds.None;
                    SetAreaUIAtlas(regionState);
                    this.UpdateRegionBlock(regionState);
                    VarStore var = VarStore.CreateVarStore();
                    var.AddObject(regionState);
                    API.Event.Send(EventDefine.Region_State_Change, var);
                }
            }
            else
            {
                LogHelper.LogWarning("ClearProvionce list is null by provionce = ", provionce);
            }
        }
    }
}
