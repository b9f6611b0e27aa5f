/*
 * Tracks recruit queues per building type. BuildingRecruitRecord fills one BuildingRecruitData per
 * row by calling SetData. Timer and TotalTime derive countdown values from the stored timestamps,
 * and Timer also reads the current server timestamp. GetData and InTimerCountDown look up the
 * first row for a building type, and InTimerCountDown additionally requires an active countdown.
 */
using Civilization.GameLogic.ServerData;
using Civilization.Core.Net;
using Civilization.Core.Var;
using ClientNet.VirtualObejct;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One recruit queue row. Its values can only be set through SetData, so they always mirror the
    /// last server read.
    /// </summary>
    public class BuildingRecruitData
    {

        /// <summary>
        /// 建筑类型
        /// </summary>
        public int RedifType { get; private set; }

        /// <summary>
        /// 招募队列可生产数量
        /// </summary>
        public int RedifNum { get; private set; }

        /// <summary>
        /// 招募开始时间
        /// </summary>
        public long RecruitStartTime { get; private set; }


        /// <summary>
        /// 招募结束时间
        /// </summary>
        public long RecruitEndTime { get; private set; }

        /// <summary>
        /// 招募刷新结束时间
        /// </summary>
        public long RecruitEndFreshTime { get; private set; }


        /// <summary>
        /// 剩余时间，单位为(s)
        /// </summary>
        public int Timer
        {
            get
            {
                // A RecruitEndTime of 0 or less means no countdown is running, and the property
                // then reports 0. Otherwise it is the end time minus the server timestamp: with
                // end 1000 and now 940 it gives 60. Once the end has passed, the result goes
                // negative.
                if (RecruitEndTime>0)
                {
                    long serverTime =API.GameTime.GetServerTimestamp;
                    int tiem = (int)(RecruitEndTime - serverTime);
                    return tiem;
                }
                return 0;
            }
        }

        /// <summary>
        /// 产出倒计时总时间
        /// </summary>
        public int TotalTime
        {
            get
            {
                // Full length of the countdown, from end minus start. For example, start 900 and
                // end 1000 give 100. It is 0 when no end time is set.
                if (RecruitEndTime > 0)
                {
                    return (int)(RecruitEndTime - RecruitStartTime);
                }
                return 0;
            }
        }

        public void SetData(VarStore varStore)
        {
            // Rewinding to position 0 makes the reads start at the first column. The order is
            // type, count, then the start, end and refresh timestamps, and it must match the row
            // layout.
            varStore.Position = 0;
            RedifType = varStore.GetInt();
            RedifNum = varStore.GetInt();
            RecruitStartTime = varStore.GetInt64();
            RecruitEndTime = varStore.GetInt64();
            RecruitEndFreshTime = varStore.GetInt64();
        }

    }

    /// <summary>
    /// building_recruit_rec 建筑招募时间
    /// </summary>
    public class BuildingRecruitRecord : VirtualObjectRecord<BuildingRecruitData>
    {
        public BuildingRecruitRecord()
            : base(Civilization.GameLogic.Define.RecordNameDefine.BUILDING_RECRUIT_RECORD)
        {

        }

        protected override void ReadItemData(int row, BuildingRecruitData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// Returns the first row of the given building type whether or not a countdown is running.
        /// It returns null when Data is null or no row matches.
        /// </summary>
        public BuildingRecruitData GetData(int BuildType)
        {
            if (Data != null)
            {
                BuildingRecruitData item = null;
                for (int i = 0; i < Data.Count; i++)
                {
                    item = Data[i];
                    if (item != null && item.RedifType == BuildType)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 正在进行倒计时的项
        /// </summary>
        public BuildingRecruitData InTimerCountDown(int BuildType)
        {
            // Data is checked for null and for being empty before the scan. Without a matching
            // row, the method returns null.
            if (Data == null || Data.Count == 0)
            {
                return null;
            }
            BuildingRecruitData item = null;
            for (int i = 0; i < Data.Count; i++)
            {
                item = Data[i];
                // A row matches only if it has both the building type and an end time above 0. A
                // type that only has an idle row therefore yields null here, while GetData would
                // return that row.
                if (item != null && item.RedifType == BuildType &&item.RecruitEndTime>0)
                {
                    return item;
                }

            }
            return null;
        }

        public override void Create()
        {
        }

        /// <summary>
        /// Teardown is passed on to the base class's Destory method.
        /// </summary>
        public override void Destroy()
        {
            Destory();
        }
    }
}
