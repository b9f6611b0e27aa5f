/*
 * Holds the fog areas unlocked per faction: each UnlockFogAreaInfo pairs a type read as a short
 * with an area ID read as an int. The record replaces the row-add handler so every new row is read
 * through ReadItemData, appended to m_data and announced with SendCallFunc in ADD mode, while
 * out-of-range or unreadable rows are only logged.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using ClientNet;
using System;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// 迷雾解锁服务器返回数据
    /// </summary>
    public class UnlockFogAreaInfo
    {
        public int nType = 0;           //势力ID
        public ushort sAreaID = 0;       //region的id

        /// <summary>
        /// Lets callers build an entry directly; the row-add path below uses the parameterless
        /// constructor and fills the fields in ReadItemData.
        /// </summary>
        public UnlockFogAreaInfo(int type,ushort area)
        {
            nType = type;
            sAreaID = area;
        }
        public UnlockFogAreaInfo()
        {

        }
    }

    /// <summary>
    /// 迷雾解锁服务器返回数据表
    /// </summary>
    public class UnlockFogAreaRecord : Record<UnlockFogAreaInfo>
    {
        public UnlockFogAreaRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_UNLOCKFOG_AREA)
        {
        }

        protected override void ReadItemData(int row, UnlockFogAreaInfo item, VarStore varStore)
        {
            // Read order matters: the short type comes first, then the int area ID, which is
            // narrowed to ushort.
            varStore.Position = 0;
            item.nType = varStore.GetShort();
            item.sAreaID = (ushort)varStore.GetInt();
        }

        public override void on_record_add_row(string strRecordName, IGameRecord record, int nRow, int nRows)
        {
            if (RecordName == strRecordName)
            {
                if (record == null)
                {
                    return;
                }
                int nCount = record.GetRowCount();

                // Walks the nRows newly added rows from nRow; indices at or past GetRowCount are
                // logged and skipped, and a row with no VarStore is logged and skipped without
                // adding an item.
                for (int i = 0; i < nRows; ++i)
                {
                    int nIndex = nRow + i;

                    if (nIndex < nCount)
                    {
                        UnlockFogAreaInfo item = Activator.CreateInstance<UnlockFogAreaInfo>();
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
