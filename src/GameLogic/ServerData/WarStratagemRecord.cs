/*
 * Decodes rows of a named server record into WarStratagemRecordData and finds a row by stratagem
 * ID among the decoded rows in the inherited Data list.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Civilization.Core.Net;
using Civilization.Core.Var;



namespace Civilization.GameLogic.ServerData
{
    public class WarStratagemRecordData
    {
        public int StratagemID;
        public string AllianceName;
        public int warStraState;
        public long WarStraRecBeginTime;
    }

    public class WarStratagemRecord : Record<WarStratagemRecordData>
    {
	    public WarStratagemRecord ():base(Civilization.GameLogic.Define.RecordNameDefine.WAR_STRATAGEM_REC)
        {
        }

	    protected override void ReadItemData(int row, WarStratagemRecordData item, VarStore varStore)
        {
	        // Rewinding to 0 starts reading at the row's first value; the reads must keep this
	        // order and type sequence to line up with the row.
	        varStore.Position = 0;
	        item.StratagemID = varStore.GetInt();
	        item.AllianceName = varStore.GetWideStr();
	        item.warStraState = varStore.GetInt();
	        item.WarStraRecBeginTime = varStore.GetInt64();
	    }

        public List<WarStratagemRecordData> GetWarStratagemRecordByID(int stratagemID)
        {
            List<WarStratagemRecordData> warStratagemRecord = new List<WarStratagemRecordData>();
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].StratagemID == stratagemID)
                    {
                        warStratagemRecord.Add(Data[i]);
                        // Stopping at the first match means the list holds at most one row; it
                        // stays empty when Data is null or no ID matches.
                        break;
                    }
                }
            }
            return warStratagemRecord;
        }
    }

}
