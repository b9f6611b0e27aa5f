/*
 * Reads the barbarian record, whose name is given here as a literal: each row becomes a
 * BarbarianInfo holding one string id.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// One barbarian camp on the world map, from "barbarian_rec".
    /// </summary>
    public class BarbarianInfo
    {
        public string id { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The cursor is rewound, so the id always comes from the row's first column.
            varStore.Position = 0;
            id = varStore.GetString();
        }
    }

    public class BarbarianRecord : Record<BarbarianInfo>
    {
        public BarbarianRecord() : base("barbarian_rec")
        {
        }

        protected override void ReadItemData(int row, BarbarianInfo item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
