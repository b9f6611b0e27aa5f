/*
 * Owns one InnerBuildUpgradeRewardRecord for the service's lifetime: Create builds it, Start asks
 * it to query, Stop clears it, and Destroy destroys and drops it. RewardData and GetObtainedLv
 * read its Data list, so they give null and 0 before Create or after Destroy. Reset runs Stop and
 * then Start, which re-queries the same record without rebuilding it.
 */
using System.Collections.Generic;

using UnityEngine;

using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Core;

namespace Civilization.GameLogic.Service
{
    public class InnerBuildUpgradeRewardDataSvr : BaseService
    {
        /// <summary>
        /// Set only in Create and nulled in Destroy.
        /// </summary>
        public InnerBuildUpgradeRewardRecord mRewardRecord { get; private set; }

        public List<InnerBuildUpgradeRewardData> RewardData
        {
            get
            {
                if (null != mRewardRecord)
                {
                    return mRewardRecord.Data;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the ObtainedLv of the first entry with a matching BuildType. It returns 0 when
        /// no entry matches or no record or data exists.
        /// </summary>
        public int GetObtainedLv(int buildType)
        {
            List<InnerBuildUpgradeRewardData> dataList = RewardData;
            if (null != dataList)
            {
                for (int i = 0; i < dataList.Count; i++)
                {
                    if (dataList[i].BuildType == buildType)
                    {
                        return dataList[i].ObtainedLv;
                    }
                }
            }
            return 0;
        }

        public InnerBuildUpgradeRewardDataSvr()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                mRewardRecord = new InnerBuildUpgradeRewardRecord();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start only asks the record to query; Data stays as it was until the record itself
        /// updates it.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (null != mRewardRecord)
                {
                    mRewardRecord.QueryData();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stop only clears the record, so Start can query again without the record being rebuilt.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (null != mRewardRecord)
                {
                    mRewardRecord.Clear();
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (null != mRewardRecord)
                {
                    mRewardRecord.Destory();
                    mRewardRecord = null;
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
    }
}
