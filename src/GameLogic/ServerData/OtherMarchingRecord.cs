using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// Marches of other players in view, rows laid out as in MyMarchingRecord.
    /// </summary>
    public class OtherMarchingRecord : Record<MarchInfo>
    {
        public OtherMarchingRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_OTHER_MARCH)
        {
        }

        protected override void ReadItemData(int row, MarchInfo item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
