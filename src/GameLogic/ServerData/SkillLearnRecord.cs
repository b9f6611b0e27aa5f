/*
 * Reads each skill learn row into a SkillLearn that holds a skill ID, a general config ID and a
 * general UID, all as strings.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
 {
	public class SkillLearn
	{
		/// <summary>
		/// 技能ID
		/// </summary>
		public string strSkillID;
		/// <summary>
		/// 武将配置ID
		/// </summary>
		public string strGeneralConfigID;
		/// <summary>
		/// 武将UID 
		/// </summary>
		public string strGeneralUID;
		public SkillLearn()
		{

		}
	}
	public class SkillLearnRecord : Record<SkillLearn>
	{
		public SkillLearnRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_SKILL_LEARN)
		{

		}
        protected override void ReadItemData(int row, SkillLearn item, VarStore varStore)
        {
            // The three strings come from columns 0, 1 and 2 in that order and are stored in
            // public fields without any check.
            int index = 0;
            item.strSkillID = varStore.GetString(index++);
            item.strGeneralConfigID = varStore.GetString(index++);
            item.strGeneralUID = varStore.GetString(index++);
        }
	}
}
