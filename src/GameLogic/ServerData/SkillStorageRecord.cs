/*
 * Turns a row of the skill storage record into a SkillStorage object, with the Record base class
 * passing each row's values to ReadItemData.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
namespace Civilization.GameLogic.ServerData
{
    public class SkillStorage
    {
        public SkillInfo skill = new SkillInfo();
        public int nSkillProc;
        public int nUsed;
    }

    public class SkillStorageRecord : Record<SkillStorage>
    {
        public SkillStorageRecord()
            : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_SKILL_STORAGE)
        {
        }

        protected override void ReadItemData(int row, SkillStorage item, VarStore varStore)
        {
            // Columns are read by explicit index: column 0 goes to nSkillProc, column 1 to nUsed.
            var index = 0;
            item.nSkillProc = varStore.GetInt(index++);
            item.nUsed = varStore.GetInt(index++);
        }
    }
}
