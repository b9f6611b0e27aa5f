/*
 * Binds the personal build record name to a record whose rows each fill a PersonalBuildRecordData
 * by handing the row's VarStore to that item's SetDate method.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    public class PersonalBuildRecord : Record<PersonalBuildRecordData>
    {
        public PersonalBuildRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.PERSONAL_BUILD)
        {
        }

        protected override void ReadItemData(int row, PersonalBuildRecordData item, VarStore varStore)
        {
            item.SetDate(varStore);
        }
    }
}
