/*
 * Reads the portrait frame record: each row becomes a HeadFrameData holding one frame id, read by
 * SetData.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One portrait frame of "head_frame_rec" the player owns.
    /// </summary>
    public class HeadFrameData
    {
        public int nID { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The cursor is rewound, so the id always comes from the row's first column.
            varStore.Position = 0;
            nID = varStore.GetInt();
        }
    }

    public class HeadFrameRecord : Record<HeadFrameData>
    {
        public HeadFrameRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_HEADFRAME)
        {
        }

        protected override void ReadItemData(int row, HeadFrameData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
