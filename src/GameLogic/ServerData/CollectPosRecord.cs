using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One bookmarked tile of "CollectPosRec": its tile, its name key, the player's remark and whether the player may delete it; the owner's name is filled in by the bookmark service.
    /// </summary>
    public class CollectPos
    {
        public int nPosX { get; private set; }
        public int nPosY { get; private set; }
        public string strName { get; private set; }
        public string strrRemarks { get; private set; }
        public bool bFlag { get; private set; }
        public string strBelong { get; set; }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            nPosX = varStore.GetInt();
            nPosY = varStore.GetInt();
            strName = varStore.GetString();
            strrRemarks = varStore.GetWideStr();
            bFlag = varStore.GetInt() == 1;
        }
    }

    public class CollectPosRecord : Record<CollectPos>
    {
        public CollectPosRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_COLLECTPOS)
        {
        }

        protected override void ReadItemData(int row, CollectPos item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// The position of the bookmark of a tile in Data, or -1.
        /// </summary>
        public int GetIndex(int posX, int posY)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null && Data[i].nPosX == posX && Data[i].nPosY == posY)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
