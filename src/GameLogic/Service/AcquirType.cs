namespace Civilization.GameLogic.Service
{
	public enum AcquirType
	{
		/// <summary>
		/// Implicit values 0 to 3, so the order must stay unchanged.
		/// </summary>
		Soldier = 0,    //士兵碎片
		Skill,          //技能卷
		Hero,            //武将/英雄
		HeroEvoCard,    //武将/英雄进化卡
	}
}
