/*
 * Holds the role's currency entries in a CapitalRecord and gives access to them by CapitalType and
 * through the Copprer and Silver totals. Create builds the record, Start registers
 * OnCapitalRecordChange and asks the record to query its data, Stop clears the record and
 * unregisters the callback, and Destroy destroys the record and drops the reference. When an entry
 * is added or updated, the changed item is wrapped in a VarStore and sent as
 * EventDefine.CapitalRecord_Change. Lookups return 0, an empty string or null when nothing
 * matches.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 资金服务。
    /// </summary>
    public class CapitalService : BaseService
    {
        /// <summary>
        /// 资金纪录。
        /// </summary>
        private CapitalRecord mCapitalRecord;

        /// <summary>
        /// Reads the value straight from the record and returns 0 while the record is null, which
        /// is the case before Create and after Destroy. Silver follows the same rule.
        /// </summary>
        public long Copprer
        {
            get
            {
                if (mCapitalRecord != null)
                {
                    return mCapitalRecord.Copprer;
                }
                return 0;
            }
        }

        public long Silver
        {
            get
            {
                if (mCapitalRecord != null)
                {
                    return mCapitalRecord.Silver;
                }
                return 0;
            }
        }

        public CapitalService()
            : base()
        {

        }

        #region 创建
        /// <summary>
        /// Create must run before Start, because Start and Stop use mCapitalRecord without a null
        /// check.
        /// </summary>
        public override bool Create()
        {
            if (base.Create() == true)
            {
                mCapitalRecord = new CapitalRecord();
                return true;
            }
            return false;
        }
        #endregion

        #region 开始
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == true)
            {
                mCapitalRecord.RegistCallback(OnCapitalRecordChange);
                mCapitalRecord.QueryData();
                return true;
            }
            return false;
        }
        #endregion

        #region 重置
        public override bool Reset()
        {
            if (base.Reset() == true)
            {
                // Stop clears the record and unregisters the callback before Start registers it
                // again. As a result the callback is held once and all data is queried again.
                Stop();
                Start();
                return true;
            }
            return false;
        }
        #endregion

        #region 数据相关
        /// <summary>
        /// Scans the entries in order and returns the first one whose CapitalType matches. It
        /// returns null when the record is missing or empty, or when no entry matches.
        /// GetCapitalName and GetCapitalNum use the same scan.
        /// </summary>
        public CapitalData GetCapitalData(CapitalType capitalType)
        {
            if (mCapitalRecord != null && mCapitalRecord.Data != null && mCapitalRecord.Data.Count > 0)
            {
                CapitalData capitalData = null;
                for (int i = 0; i < mCapitalRecord.Data.Count; i++)
                {
                    capitalData = mCapitalRecord.Data[i];
                    if (capitalData.CapitalType == capitalType)
                    {
                        return capitalData;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns string.Empty rather than null when nothing matches, so callers can use the
        /// result directly.
        /// </summary>
        public string GetCapitalName(CapitalType capitalType)
        {
            if (mCapitalRecord != null && mCapitalRecord.Data != null && mCapitalRecord.Data.Count > 0)
            {
                CapitalData capitalData = null;
                for (int i = 0; i < mCapitalRecord.Data.Count; i++)
                {
                    capitalData = mCapitalRecord.Data[i];
                    if (capitalData.CapitalType == capitalType)
                    {
                        return capitalData.CapitalName;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns 0 for an absent type, so a caller cannot tell a missing currency apart from one
        /// that holds zero.
        /// </summary>
        public long GetCapitalNum(CapitalType capitalType)
        {
            if (mCapitalRecord != null && mCapitalRecord.Data != null && mCapitalRecord.Data.Count > 0)
            {
                CapitalData capitalData = null;
                for (int i = 0; i < mCapitalRecord.Data.Count; i++)
                {
                    capitalData = mCapitalRecord.Data[i];
                    if (capitalData.CapitalType == capitalType)
                    {
                        return capitalData.CapitalValue;
                    }
                }
            }
            return 0;
        }

        private void OnCapitalRecordChange(RecordMode mode, Record<CapitalData> record, CapitalData item, int row)
        {
            // Only ADD and UPDATE are forwarded; every other RecordMode raises no event. The
            // changed item is the only object packed into the VarStore.
            if (mode == RecordMode.UPDATE || mode == RecordMode.ADD)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(item);
                API.Event.Send(EventDefine.CapitalRecord_Change, varStore);
            }
        }
        #endregion

        #region 停止
        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                mCapitalRecord.Clear();
                mCapitalRecord.UnRegistCallback(OnCapitalRecordChange);
                return true;
            }
            return false;
        }
        #endregion

        #region 销毁
        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                mCapitalRecord.Destory();
                // Nulling the reference makes Copprer, Silver and the lookups fall back to their
                // defaults after destruction.
                mCapitalRecord = null;
                return true;
            }
            return false;
        }
        #endregion
    }
}
