/*
 * Reads the daily affairs record into DailyAffairsData rows. ReadItemData passes both the row's
 * store and the row index to SetData. SetData turns the history column, a comma-separated list of
 * option ids, into a list of ints and keeps the row index alongside the data.
 */
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Task;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One daily affair of "DailyAffairsRec": the affair, whether it can still be chosen, and the options chosen so far as a comma-separated list of option ids.
    /// </summary>
    public class DailyAffairsData
    {
        public int DailyAffairsID { get; private set; }
        public AffairsChooseState CanChoose { get; private set; }
        public List<int> HistoryDailyAffairs { get; private set; }
        /// <summary>
        /// The row index given by ReadItemData; it is set again on every SetData call.
        /// </summary>
        public int Row { get; private set; }

        public void SetData(VarStore varStore, int row)
        {
            varStore.Position = 0;
            DailyAffairsID = varStore.GetInt();
            CanChoose = (AffairsChooseState)varStore.GetInt();
            // A fresh list is made on every call, so a row's history holds only the latest column
            // value and is never null.
            HistoryDailyAffairs = new List<int>();
            string history = varStore.GetString();
            // A null or empty history leaves the list empty rather than adding anything.
            if (!string.IsNullOrEmpty(history))
            {
                string[] ids = history.Split(',');
                for (int i = 0; i < ids.Length; i++)
                {
                    int id;
                    // Pieces that are not whole numbers are skipped; for example "3,,7" splits
                    // into "3", "" and "7" and gives the list [3, 7].
                    if (int.TryParse(ids[i], out id))
                    {
                        HistoryDailyAffairs.Add(id);
                    }
                }
            }
            Row = row;
        }
    }

    public class DailyAffairsRecord : Record<DailyAffairsData>
    {
        public DailyAffairsRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_DAILYAFFAIRSRECORD)
        {
        }

        protected override void ReadItemData(int row, DailyAffairsData item, VarStore varStore)
        {
            item.SetData(varStore, row);
        }
    }
}
