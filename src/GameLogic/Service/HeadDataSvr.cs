/*
 * Keeps a HeadRecord and broadcasts Reserved_Message_Define_3 whenever its rows change. The event
 * carries a single bool saying whether any rows remain. Create builds the record, Start attaches
 * the change listener and requests the data, and Destroy detaches, clears and drops it. Stop does
 * only the base work, so the record and its data stay in place between Stop and the next Start.
 */
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Service
{
    public class HeadDataSvr : BaseService
    {
        private HeadRecord mHeadRecord;

        public HeadDataSvr() { }
        /// <summary>
        /// 属性监听
        /// </summary>
        private void OnHeadRecordChange(RecordMode mode, Record<HeadRecordData> record, HeadRecordData item, int row)
        {
            // Runs for every change mode. The bool is true while at least one row exists; for
            // example, removing the last row sends false.
            VarStore var = VarStore.CreateVarStore();
            var.AddBool(record.Data.Count > 0);
            API.Event.Send(EventDefine.Reserved_Message_Define_3, var);
        }

        #region Property
        /// <summary>
        /// Reads mHeadRecord without a check, so it is usable only between Create and Destroy.
        /// </summary>
        public List<HeadRecordData> HeadRecordData
        {
            get
            {
                return mHeadRecord.Data;
            }
        }
        #endregion

        #region Service
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (mHeadRecord != null)
                {
                    // The listener is attached before the query, so changes the query produces are
                    // already seen by OnHeadRecordChange.
                    mHeadRecord.RegistCallback(OnHeadRecordChange);
                    mHeadRecord.QueryData();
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
        public override bool Create()
        {
            if (base.Create())
            {
                mHeadRecord = new HeadRecord();
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mHeadRecord != null)
                {
                    // The listener is detached before the record is cleared, so the clear does not
                    // send one last event.
                    mHeadRecord.UnRegistCallback(OnHeadRecordChange);
                    mHeadRecord.Clear();
                    mHeadRecord = null;
                }

                return true;
            }
            return false;
        }
        public override bool Reset()
        {
            if (base.Reset())
            {
                // Start registers OnHeadRecordChange and queries again; this Stop does not detach
                // the listener.
                Stop();
                Start();
                return true;
            }
            return false;
        }

        #endregion
    }
}
