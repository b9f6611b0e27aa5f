/*
 * Holds the record of unlocked chapters, one UnLockChunkData per row carrying a single chapter ID
 * read from the row's first column.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using ClientNet;

namespace Civilization.GameLogic.ServerData
{
    public class UnLockChunkData
    {
        public UnLockChunkData()
        {}

        public int ChunkID { get; private set; } //章节ID

        public void SetData(VarStore varStore)
        {
            // Resetting the position makes ChunkID always come from the row's first column.
            varStore.Position = 0;
            ChunkID = varStore.GetInt();
        }
    }

    public class UnLockChunkRecord : Record<UnLockChunkData>
    {
        public UnLockChunkRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_UNLOCK_CHUNK)
        {}

        protected override void ReadItemData(int row, UnLockChunkData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
