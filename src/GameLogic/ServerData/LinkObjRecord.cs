using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One building linked to the player's cities, from "link_obj_rec": its city type, tile and level.
    /// </summary>
    public class LinkObj
    {
        public int nType { get; private set; }
        public int nPosX { get; private set; }
        public int nPosY { get; private set; }
        public int Level { get; private set; }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            nType = varStore.GetInt();
            nPosX = varStore.GetInt();
            nPosY = varStore.GetInt();
            Level = varStore.GetInt();
        }
    }

    public class LinkObjRecord : Record<LinkObj>
    {
        public LinkObjRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_LINK)
        {
        }

        protected override void ReadItemData(int row, LinkObj item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// Reads the table again from its current rows.
        /// </summary>
        public void Reset()
        {
            Clear();
            QueryData();
        }
    }
}
