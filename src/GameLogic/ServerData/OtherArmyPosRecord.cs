using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// An army of another player standing on a tile in view, from "other_army_pos_rec".
    /// </summary>
    public class OtherArmyPos : ArmyPosBase
    {
        public void SetData(VarStore varStore)
        {
            ReadBase(varStore);
        }
    }

    public class OtherArmyPosRecord : Record<OtherArmyPos>
    {
        public OtherArmyPosRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_OTHER_ARMY_POS)
        {
        }

        protected override void ReadItemData(int row, OtherArmyPos item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
