/*
 * Holds two server-backed level records, one BJ and one QQ, both built in Create. Start queries
 * each record and then registers its change callback. Any change to the QQ record refreshes the
 * QQDT_UpgradeGift red point. Stop clears and unregisters both records, Destroy releases them, and
 * Reset runs Stop then Start.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.RedPoint;

namespace Civilization.GameLogic.Service
{
    public class NWelfareDataService : BaseService
    {

        /// <summary>
        /// Read-only to callers; null before Create and after Destroy.
        /// </summary>
        public BJNoteLVRecord mBJNoteLvRecord { get; private set; }

        public QQNoteLVRecord mQQNoteLvRecord { get; private set;}

        public NWelfareDataService()
            : base()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                mBJNoteLvRecord = new BJNoteLVRecord();
                mQQNoteLvRecord = new QQNoteLVRecord();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // This one check guards both records, because Create builds them together.
                if (mBJNoteLvRecord != null)
                {
                    mBJNoteLvRecord.QueryData();
                    mBJNoteLvRecord.RegistCallback(OnBJNoteLVDataRecordChange);

                    mQQNoteLvRecord.QueryData();
                    mQQNoteLvRecord.RegistCallback(OnQQNoteLVDataRecordChange);
                }
                return true;
            }
            return false;
        }

        private void OnBJNoteLVDataRecordChange(RecordMode mode, Record<BJNoteLVData> record, BJNoteLVData item, int row)
        {
           
        }
        /// <summary>
        /// Every change mode on the QQ record triggers the red-point update; the row data is not
        /// inspected.
        /// </summary>
        private void OnQQNoteLVDataRecordChange(RecordMode mode, Record<QQNoteLVData> record, QQNoteLVData item, int row)
        {
            API.RedPoint.Update(RedPointType.QQDT_UpgradeGift);
        }
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mBJNoteLvRecord != null)
                {
                    mBJNoteLvRecord.Clear();
                    mBJNoteLvRecord.UnRegistCallback(OnBJNoteLVDataRecordChange);
                }
                if (mQQNoteLvRecord != null)
                {
                    mQQNoteLvRecord.Clear();
                    mQQNoteLvRecord.UnRegistCallback(OnQQNoteLVDataRecordChange);
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mBJNoteLvRecord != null)
                {
                    mBJNoteLvRecord.Destory();
                    mBJNoteLvRecord = null;
                }
                if (mQQNoteLvRecord != null)
                {
                    mQQNoteLvRecord.Destory();
                    mQQNoteLvRecord = null;
                }
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Running Stop then Start clears both records, queries them again and registers
                // the callbacks again.
                Stop();
                Start();
                return true;
            }
            return false;
        }

    }
}
