/*
 * Reads the city skin record: each row becomes an InnerSkinData holding one owned style id.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One city skin of "style_rec_new" the player owns.
    /// </summary>
    public class InnerSkinData
    {
        public int nStyle { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The cursor is rewound, so the style id always comes from the row's first column.
            varStore.Position = 0;
            nStyle = varStore.GetInt();
        }
    }

    public class InnerSkinRecord : Record<InnerSkinData>
    {
        public InnerSkinRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.STYLE_RECORD)
        {
        }

        protected override void ReadItemData(int row, InnerSkinData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
