/*
 * Reads the army collect record: each row becomes one CollectRecordData holding a tile position,
 * filled when ReadItemData hands the row's store to SetData.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One gathering of "collect_rec": the tile gathered.
    /// </summary>
    public class CollectRecordData
    {
        public int posX { get; private set; }
        public int posY { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The cursor is rewound, so posX and posY come from the first two columns in that
            // order; swapping the two reads would swap the coordinates.
            varStore.Position = 0;
            posX = varStore.GetInt();
            posY = varStore.GetInt();
        }
    }

    public class CollectRecord : Record<CollectRecordData>
    {
        public CollectRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_ARMY_COLLECT)
        {
        }

        protected override void ReadItemData(int row, CollectRecordData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
