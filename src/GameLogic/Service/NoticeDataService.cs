/*
 * Owns the notice record. Create builds it and queries it at once, and Start subscribes to its
 * changes. Only UPDATE changes are re-dispatched, as a bubble event with id
 * NoticeDataServiceUpdateEvent that carries the changed notice. GetNoticaData exposes the record's
 * list.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using System.Collections.Generic;
using Civilization.GameLogic.UI;
using Civilization.Launch.Tools;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Service
{
    public class NoticeDataService : BaseService
    {
        /// <summary>
        /// 公告事件
        /// </summary>
        public const int NoticeDataServiceUpdateEvent = 1001;

        /// <summary>
        /// 公告数据
        /// </summary>
        NoticeRecord mNoticeRecord;

        public NoticeDataService() : base()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                mNoticeRecord = new NoticeRecord();
                // The query is issued here in Create, before Start registers the change callback.
                mNoticeRecord.QueryData();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (mNoticeRecord != null)
                {
                    mNoticeRecord.RegistCallback(NoticeRecordChange);
                }
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                mNoticeRecord.Destory();
                mNoticeRecord = null;
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        private void NoticeRecordChange(RecordMode mode, Record<NoticeData> record, NoticeData item, int row)
        {
            // Other modes, such as adds or removals, are not forwarded.
            if (mode == RecordMode.UPDATE)
            {
                VarStore vars = VarStore.CreateVarStore();
                vars.AddObject(item);
                BubbleEvent bEvent = new BubbleEvent(NoticeDataServiceUpdateEvent, vars);
                // The changed notice is the only object in the event payload.
                DispatchEvent(bEvent);
            }
        }

        public List<NoticeData> GetNoticaData()
        {
            if (mNoticeRecord != null)
            {
                // Returns the record's Data list; null when no record exists.
                return mNoticeRecord.Data;
            }
            return null;
        }


    }
}
