/*
 * Reads the building construct-and-upgrade record into SBuildingInfo rows and answers lookups over
 * them. SetData reads chunk, area, type, level and an end timestamp, then moves past four more
 * columns without reading them. Timer turns the end timestamp into the time remaining against the
 * server clock. It clamps the result between 0 and the next level's Time from MainCityDataService.
 * InTimerCountDown finds a building in a chunk that still has time left. GetBuildInfoByType finds
 * the first building of a given type.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using ClientNet.VirtualObejct;
using UnityEngine;

namespace Civilization.GameLogic.ServerData
{

    public class SBuildingInfo
    {
        public SBuildingInfo()
        {
        }

        public int mChunkID { get; private set; }
        public int mAreaID { get; private set; }
        public int mBuildType { get; private set; }
        public int mBuildLevel { get; private set; }

        public int Timer
        {
            get
            {
                // A zero or negative mTimer means there is no countdown, so Timer returns 0.
                if (mTimer > 0)
                {
                    long sertime = API.GameTime.GetServerTimestamp;
                    // Example: mTimer 1000 and server time 940 give 60. If the next level's Time
                    // is 50, the result is 50. If the timestamp is already past, the negative
                    // remainder clamps to 0.
                    int nTime = (int)(mTimer - sertime);
                    nTime = Mathf.Clamp(nTime, 0, MaxTime(nTime));
                    return nTime;
                }
                return 0;
            }
        }

        public long mTimer { get; private set; }

        /// <summary>
        /// Returns defaultTime, the unclamped remainder, when the service is not running or has no
        /// entry for level mBuildLevel + 1. In that case the upper bound has no effect.
        /// </summary>
        private int MaxTime(int defaultTime)
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mainCityDataService != null)
                {
                    InnercityLevelupInfo info = mainCityDataService.GetInnercityLevelupInfo(mBuildType, mBuildLevel + 1);
                    if (info != null)
                    {
                        return info.Time;
                    }
                }
            }
            return defaultTime;
        }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            mChunkID = varStore.GetInt();
            mAreaID = varStore.GetInt();
            mBuildType = varStore.GetInt();
            mBuildLevel = varStore.GetInt();
            mTimer = varStore.GetInt64();
            // These four increments step over the columns after the timestamp without reading
            // them, leaving Position past the end of the fields this class uses.
            varStore.Position++;
            varStore.Position++;
            varStore.Position++;
            varStore.Position++;
        }
    }

    public class InnerCityBuildingRecord : VirtualObjectRecord<SBuildingInfo>
    {
        public InnerCityBuildingRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_BUILD_CONSTRUCT_AND_UPGRADE)
        {
        }

        protected override void ReadItemData(int row, SBuildingInfo item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        public override void Create()
        {
        }

        public override void Destroy()
        {
            Destory();
        }

        /// <summary>
        /// Returns the first non-null row whose chunk matches and whose Timer is positive. Timer is
        /// computed against the current server time on each check. Returns null when Data is null
        /// or empty, or when no row matches.
        /// </summary>
        public SBuildingInfo InTimerCountDown(int mChunkID)
        {
            if (Data == null || Data.Count == 0)
            {
                return null;
            }
            SBuildingInfo item = null;
            for (int i = 0; i < Data.Count; i++)
            {
                item = Data[i];
                if (item != null)
                {
                    if (item.mChunkID == mChunkID && item.Timer > 0)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first match in Data order, so if several buildings share a type, the later
        /// ones are never returned.
        /// </summary>
        public SBuildingInfo GetBuildInfoByType(int fBuildType)
        {
            if (Data == null || Data.Count == 0)
            {
                return null;
            }
            SBuildingInfo item = null;
            for (int i = 0; i < Data.Count; i++)
            {
                item = Data[i];
                if (item != null)
                {
                    if (item.mBuildType == fBuildType)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
    }

}
