using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One of the player's own armies standing on a tile, from "army_pos_rec": the common columns
    /// and then the time its stay ends.
    /// </summary>
    public class ArmyPos : ArmyPosBase
    {
        public long lEndTime { get; private set; }

        /// <summary>
        /// The army is fighting on its tile.
        /// </summary>
        public bool bHighlight
        {
            get { return State == ArmyStateOnGrid.GRID_STATUS_BATTLE; }
        }

        public void SetData(VarStore varStore)
        {
            ReadBase(varStore);
            lEndTime = varStore.GetInt64();
        }
    }

    public class ArmyPosRecord : Record<ArmyPos>
    {
        public ArmyPosRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_ARMY_POS)
        {
        }

        protected override void ReadItemData(int row, ArmyPos item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
