/*
 * Reads the unlock line record into UnlockLineData rows. Each row holds region ID, army UID
 * string, line ID, direction and a due time, read as an Int64 in that order from the start of the
 * row. The record class only parses rows: Create does nothing, and Destroy passes on to the base
 * Destory call.
 */
using Civilization.Core.Var;
using Civilization.Logic.InnerCity;
using ClientNet.VirtualObejct;
using UnityEngine;

namespace Civilization.GameLogic.ServerData
{
    public class UnlockLineData
    {
        public  int RegionID { get; private set; }
        public  string ArmyUID { get; private set;}
        public int LineID { get; private set; }


        /// <summary>
        /// Only the values 1 and 2 have names. Any other int from the row still casts, but matches
        /// neither member.
        /// </summary>
        public enum UNLOCK_LINE_DIRECTION:int
        {
            UNLOCK_LINE_FORWARD=1,
            UNLOCK_LINE_BACK=2,
        }

        public UNLOCK_LINE_DIRECTION Direction { get; private set; }
        public long DueTime { get; private set; }
        

        public void SetData(VarStore varStore)
        {
            // Position is reset so the five fields are read from column 0 in the order declared
            // below.
            varStore.Position = 0;
            RegionID = varStore.GetInt();
            ArmyUID = varStore.GetString();
            LineID = varStore.GetInt();
            Direction = (UNLOCK_LINE_DIRECTION)varStore.GetInt();
            DueTime = varStore.GetInt64();
        }
    }

    public class UnlockLineRecord : VirtualObjectRecord<UnlockLineData>
    {
        public UnlockLineRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_UNLOCKLINEREC)
        {
        }

        protected override void ReadItemData(int row, UnlockLineData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        public override void Create()
        {
        }

        public override void Destroy()
        {
            Destory();
        }
    }
}
