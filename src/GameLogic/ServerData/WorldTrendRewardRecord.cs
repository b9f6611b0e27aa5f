/*
 * Decodes rows of the world-trend reward record into WorldTrendRewardData, reading three ints per
 * row.
 */
using System.Runtime.CompilerServices;
using Civilization.Core.Net;
using Civilization.Core.Var;



namespace Civilization.GameLogic.ServerData
{
    public class WorldTrendRewardData
    {
        public int mAgeID;
        public int mAwardID;
        public int mAwardState;
    }

    public class WorldTrendRewardRecord : Record<WorldTrendRewardData>
    {
	    public WorldTrendRewardRecord ():base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_WorldTrendRewardRec)
        {
        }

	    protected override void ReadItemData(int row, WorldTrendRewardData item, VarStore varStore)
        {
	        // Position is reset so the three int reads begin at the row's start, filling mAgeID,
	        // mAwardID and mAwardState in that order.
	        varStore.Position = 0;
	        item.mAgeID = varStore.GetInt();
	        item.mAwardID = varStore.GetInt();
	        item.mAwardState = varStore.GetInt();
	    }
    }

}
