/*
 * Reads the wheel purchase record into DrawRollRecordData rows, each holding a wheel id and a
 * purchase count. GetDrawRollRecordDataByID looks up one wheel by its id in the rows the record
 * currently holds.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One wheel of "lottery_buy_count_rec": the wheel and how often it was bought.
    /// </summary>
    public class DrawRollRecordData
    {
        public string ID { get; private set; }
        public int Times { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The cursor is rewound, so the id is the first column and the count the second.
            varStore.Position = 0;
            ID = varStore.GetString();
            Times = varStore.GetInt();
        }
    }

    public class DrawRollRecord : Record<DrawRollRecordData>
    {
        public DrawRollRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.LOTTERY_BUY_COUNT_REC)
        {
        }

        protected override void ReadItemData(int row, DrawRollRecordData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// The row of the wheel, or null.
        /// </summary>
        public DrawRollRecordData GetDrawRollRecordDataByID(string id)
        {
            // This is a linear scan that skips null rows and returns the first row whose ID equals
            // id under ordinal string comparison. If two rows share an id, the later one is never
            // returned.
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null && Data[i].ID == id)
                {
                    return Data[i];
                }
            }
            return null;
        }
    }
}
