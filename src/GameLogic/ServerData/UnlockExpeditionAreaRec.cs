/*
 * Holds the unlocked exploration areas, one UnlockExpeditionAreaInfo per row with its area ID. The
 * record replaces the row-add handler so each added row is read through ReadItemData, appended to
 * m_data and announced with SendCallFunc in ADD mode; rows that cannot be read are logged and
 * skipped.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using ClientNet;
using System;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// 发现探索点服务器返回数据
    /// </summary>
    public class UnlockExpeditionAreaInfo
    {
        public ushort sAreaID = 0;       //region的id

        public UnlockExpeditionAreaInfo()
        {

        }
    }

    /// <summary>
    /// 探索解锁服务器返回数据表
    /// </summary>
    public class UnlockExpeditionAreaRecord : Record<UnlockExpeditionAreaInfo>
    {
        public UnlockExpeditionAreaRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_UNLOCKEXPLORE_AREA)
        {

        }

        protected override void ReadItemData(int row, UnlockExpeditionAreaInfo item, VarStore varStore)
        {
            // The area arrives as an int and is narrowed to the ushort field.
            varStore.Position = 0;
            item.sAreaID = (ushort)varStore.GetInt();
        }

        /// <summary>
        /// Only acts on events for this record's own name. It handles nRows rows starting at nRow:
        /// for nRow 4, nRows 3 and a row count of 6, rows 4 and 5 are read and row 6 is logged as
        /// out of range. Each item is appended to the end of m_data rather than placed at nIndex,
        /// and listeners are notified only after the append.
        /// </summary>
        public override void on_record_add_row(string strRecordName, IGameRecord record, int nRow, int nRows)
        {
            if (RecordName == strRecordName)
            {
                if (record == null)
                {
                    return;
                }
                int nCount = record.GetRowCount();

                for (int i = 0; i < nRows; ++i)
                {
                    int nIndex = nRow + i;

                    if (nIndex < nCount)
                    {
                        UnlockExpeditionAreaInfo item = Activator.CreateInstance<UnlockExpeditionAreaInfo>();
                        VarStore varStore = record.GetRow(nIndex);

                        if (varStore == null)
                        {
                            LogHelper.LogWarning(RecordName, " Row = ", nIndex, " VarStore is null");
                            continue;
                        }
                        varStore.Position = 0;
                        ReadItemData(nIndex, item, varStore);


                        m_data.Add(item);
                        SendCallFunc(RecordMode.ADD, this, item, nIndex);

                    }
                    else
                    {
                        LogHelper.LogWarning("on_record_add_row ：： RecordName = ", strRecordName,
                            " ，Index =  ", nIndex, " ，But Length only = ", nCount);
                    }
                }
            }
        }
    }
}
