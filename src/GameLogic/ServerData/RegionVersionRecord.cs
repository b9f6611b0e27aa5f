/*
 * Keeps region data version entries, one RegionVersionData per row holding a province id and a
 * 64-bit value. It replaces the inherited row-add handler with one that reads the added rows
 * itself: each new row goes through ReadItemData and is appended, and then a single ADD
 * notification is sent.
 */
using System;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using ClientNet;

namespace Civilization.GameLogic.ServerData
{
    /*
* 地区数据版本  
*/
    /// <summary>
    /// 地区数据版本
    /// </summary>
    public class RegionVersionData
    {
        private long _uID;
        private int _nProvinceId;

        public RegionVersionData()
        {
            
        }

        /// <summary>
        /// 从服务器填充数据
        /// </summary>
        /// <param name="varStore"></param>
        public void SetDate(VarStore varStore)
        {
            // The province id comes from column 0 and the 64-bit uID from column 1.
            int index = 0;
            _nProvinceId = varStore.GetInt(index++);
            _uID = varStore.GetInt64(index++);
        }

        public long uID
        {
            get { return _uID; }
        }

        public int nProvinceId
        {
            get { return _nProvinceId; }
        }
    }

    /// <summary>
    /// 地区数据版本record
    /// </summary>
    public class RegionVersionRecord : Record<RegionVersionData>
    {
        public RegionVersionRecord()
            : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_REGIONVERSION)
        {

        }

        protected override void ReadItemData(int row, RegionVersionData item, VarStore varStore)
        {
            item.SetDate(varStore);
        }

        /// <summary>
        /// 重写添加行函数，默认赋值逻辑无法满足需求
        /// </summary>
        /// <param name="strRecordName"></param>
        /// <param name="record"></param>
        /// <param name="nRow"></param>
        /// <param name="nRows"></param>
        public override void on_record_add_row(string strRecordName, IGameRecord record, int nRow, int nRows)
        {
            // Events for other record names are ignored, and a null record exits before anything
            // is read or sent.
            if (RecordName == strRecordName)
            {
                if (record == null)
                    return;

                var nLength = record.GetRowCount();

                // Reads nRows rows starting at nRow, each checked against the record's current row
                // count. For example, with nRow 3, nRows 2 and 4 rows, row 3 is read and row 4
                // only logs a warning. A null row store is also logged and skipped.
                for (int i = 0; i < nRows; ++i)
                {
                    var nValue = nRow + i;
                    if (nValue < nLength)
                    {
                        var newItem = Activator.CreateInstance<RegionVersionData>();

                        var varStore = record.GetRow(nValue);
                        if (varStore == null)
                        {
                            LogHelper.LogWarning(RecordName, " Row = ", nValue, " VarStore is null");
                            continue;
                        }

                        // The cursor is rewound before ReadItemData, and the item is appended at
                        // the end of m_data whatever its row number.
                        varStore.Position = 0;
                        ReadItemData(nValue, newItem, varStore);
                        m_data.Add(newItem);
                    }
                    else
                    {
                        LogHelper.LogWarning("on_record_add_row ：： RecordName = ", strRecordName, " ，Index =  ", nValue, " ，But Length only = ", nLength);
                    }
                }
                // Sent once per call after the loop, even when every row was skipped.
                SendCallFunc(RecordMode.ADD, this, null, 1);
            }
        }
    }
}
