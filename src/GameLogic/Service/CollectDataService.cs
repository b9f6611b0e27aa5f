/*
 * Tracks collection data on map tiles and the history of collect actions, and derives per-type
 * counts and remaining allowances from that history. Create builds both records only if they are
 * absent. Start queries them and registers a handler on the history record; Stop clears them,
 * Destroy releases them, and Reset runs Stop then Start. GetByPos reads the collection record,
 * while GetCount, GetLeftCount and ShowActivityRed read only the history.
 */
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
using Civilization.Core.Helpers;
using Civilization.GameLogic.Delegate;
using static Civilization.GameLogic.Manager.SceneManager;

namespace Civilization.GameLogic.Service
{
    public class CollectDataService : BaseService
    {

        /// <summary>
        /// Readable from outside but replaced only by Create and Destroy.
        /// </summary>
        public CollectRecord collectRecord
        {
            get;
            private set;
        }

        /// <summary>
        /// History of collect actions, one row per action, each with a collectType that GetCount
        /// groups by.
        /// </summary>
        public CollectHistroyRecord colHisRecord
        {
            get;
            private set;
        }
        public CollectDataService()
        { 

        }

        public override bool Create()
        {
            if (base.Create())
            {
                // Both records are created only when null, so a second Create keeps the existing
                // instances.
                if (collectRecord == null)
                {
                    collectRecord = new CollectRecord();
                }
                if (colHisRecord == null)
                {
                    colHisRecord = new CollectHistroyRecord();
                }
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (collectRecord != null)
                {
                    collectRecord.QueryData();
                }
                // Only the history record gets a change callback; the collection record is just
                // queried.
                if (colHisRecord != null)
                {
                    colHisRecord.QueryData();
                    colHisRecord.RegistCallback(OnCollectHistoryRecordChange);
                }
                return true;
            }
            return false;
        }

        private void OnCollectHistoryRecordChange(RecordMode mode, Record<CollectHistoryData> record, CollectHistoryData item, int row)
        {
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Stop clears rows but keeps both instances for the next Start.
                if (collectRecord != null)
                {
                    collectRecord.Clear();
                }
                if (colHisRecord != null)
                {
                    colHisRecord.Clear();
                    colHisRecord.UnRegistCallback(OnCollectHistoryRecordChange);
                }
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (collectRecord!= null)
                {
                    collectRecord.Destory();
                    collectRecord = null;
                }
                if (colHisRecord != null)
                {
                    colHisRecord.Destory();
                    colHisRecord = null;
                }
                return true;
            }
            return false;
        }
        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first non-null entry whose posX and posY both match, or null when there is
        /// none or the record is missing.
        /// </summary>
        public CollectRecordData GetByPos(int x, int y)
        {
            if (collectRecord != null && collectRecord.Data!=null)
            {
                for (int i = 0; i < collectRecord.Data.Count; i++)
                {
                    if (collectRecord.Data [i]!= null &&
                        collectRecord.Data [i].posX==x &&
                        collectRecord.Data [i].posY==y)
                    {
                        return collectRecord.Data[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// True only when the history holds no CT_COLLECT, CT_SEARCH or CT_SALVAGE entry and both
        /// role counters are at least 20. For example, one CT_SEARCH entry makes it false whatever
        /// the counters are.
        /// </summary>
        public bool ShowActivityRed()
        {
            return   GetCount(CollectType.CT_COLLECT) == 0 &&
                    GetCount(CollectType.CT_SEARCH) == 0 &&
                    GetCount(CollectType.CT_SALVAGE) == 0 &&
                    API.Role.DoubleExpLeftCount >= 20 && 
                    API.Role.DoubleSilverLeftCount >= 20 ;
        }


        /// <summary>
        /// Counts history entries of the given type, and returns 0 when the record or its data is
        /// missing. Entries are read without a null check.
        /// </summary>
        public int GetCount(CollectType collectType)
        {
            int count = 0;
            if (colHisRecord != null && colHisRecord.Data != null)
            {
                for (int i = 0; i < colHisRecord.Data.Count; i++)
                {
                    if (colHisRecord.Data[i].collectType == collectType)
                    {
                        count += 1;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Subtracts the count from a fixed per-type limit: 30 for CT_COLLECT and 10 each for
        /// CT_SALVAGE and CT_SEARCH; any other type gives 0. For example, 4 collect entries give
        /// 26. The result is not clamped, so 12 salvage entries give -2.
        /// </summary>
        public int GetLeftCount(CollectType collectType)
        {
            int count = GetCount(collectType);
            switch (collectType)
            {
                case CollectType.CT_COLLECT:
                    return 30 - count;
                case CollectType.CT_SALVAGE:
                    return 10 - count;
                case CollectType.CT_SEARCH:
                    return 10 - count;
            }
            return 0;
        }
    }
}
