/*
 * Tracks which level gifts have been taken. Each row of the level table becomes a BJNoteLVData
 * holding one level, and Obtained answers a query by searching those rows.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One level of "BJ_NoteLevelRec" whose gift was taken.
    /// </summary>
    public class BJNoteLVData
    {
        public int ObtainedLv { get; private set; }

        public void SetData(VarStore varStore)
        {
            // Rewinds so the row's only column, the level, is read from the start.
            varStore.Position = 0;
            ObtainedLv = varStore.GetInt();
        }
    }

    public class BJNoteLVRecord : Record<BJNoteLVData>
    {
        public BJNoteLVRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_BJ_NoteLevelRec)
        {
        }

        protected override void ReadItemData(int row, BJNoteLVData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// True when the gift of this level was taken.
        /// </summary>
        public bool Obtained(int lv)
        {
            // Walks the rows one by one. An empty table, or one holding only null rows, gives
            // false, and the first row with a matching level gives true.
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null && Data[i].ObtainedLv == lv)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
