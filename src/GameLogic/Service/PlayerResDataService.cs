/*
 * Keeps its own ResourceRecord, separate from the one ResourceInfoService creates, alive across
 * the service lifecycle. The record is built once in Create with its change callback attached,
 * queried in Start, cleared in Stop and dropped in Destroy.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 玩家资源数据服务器
    /// </summary>
    public class PlayerResDataService : BaseService
    {
        public ResourceRecord mResRecord { get; private set; }
        public override bool Create()
        {
            if (base.Create())
            {
                // The null check means a repeated Create neither replaces the record nor registers
                // the callback a second time.
                if (null == mResRecord)
                {
                    mResRecord = new ResourceRecord();
                    mResRecord.RegistCallback(OnPlayerResRescordChange);
                }
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (null != mResRecord)
                {
                    // Start only re-queries; it does not attach the callback.
                    mResRecord.QueryData();
                }
                return true;
            }
            return false;
        }
        private void OnPlayerResRescordChange(RecordMode mode, Record<ResourceInfo> record, ResourceInfo item, int row)
        {
            if(mode== RecordMode.UPDATE)
            {

            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (null != mResRecord)
                {
                    // The callback is removed here but attached only in Create, so after Stop or
                    // Reset it stays detached.
                    mResRecord.UnRegistCallback(OnPlayerResRescordChange);
                    mResRecord.Clear();
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (null != mResRecord)
                {
                    mResRecord.Destory();
                    mResRecord = null;
                }
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Reset re-queries the same record object after clearing it.
                Stop();
                Start();
                return true;
            }
            return false;
        }


    }
}
