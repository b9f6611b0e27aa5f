/*
 * Holds the taxation decree table the client keeps: each row becomes a TaxationDecreeData with a
 * decree index and its ingot cost, read in order from the row's VarStore. TaxationDecreeRecord
 * fills one item per row through ReadItemData, and its two lookups scan the loaded Data list for a
 * matching Index.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using ClientNet;

namespace Civilization.GameLogic.ServerData
{
    public class TaxationDecreeData
    {
        public TaxationDecreeData()
        {
        }

        public int Index { get; private set; } //决策ID
        public int Money { get; private set; } //决策需要消耗的元宝

        public void SetData(VarStore varStore)
        {
            // Reading is sequential from the current position, so the position is reset to make
            // Index always come from the first column and Money from the second, whatever was read
            // from this store before.
            varStore.Position = 0;

            Index = varStore.GetShort();
            Money = varStore.GetInt();
        }
    }

    public class TaxationDecreeRecord : Record<TaxationDecreeData>
    {
        public TaxationDecreeRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_TAXATIONDECREEREC)
        {
        }

        protected override void ReadItemData(int row, TaxationDecreeData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// Linear scan that returns the first row whose Index matches, skipping null rows; returns
        /// null when Data is null or nothing matches.
        /// </summary>
        public TaxationDecreeData GetData(int index)
        {
            if (Data != null)
            {
                TaxationDecreeData tmp = null;
                for (int i = 0; i < Data.Count; i++)
                {
                    tmp = Data[i];
                    if (tmp != null && tmp.Index == index)
                    {
                        return tmp;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same scan as GetData, but reports only whether a match exists.
        /// </summary>
        public bool Contains(int index)
        {
            if (Data != null)
            {
                TaxationDecreeData tmp = null;
                for (int i = 0; i < Data.Count; i++)
                {
                    tmp = Data[i];
                    if (tmp != null && tmp.Index == index)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
