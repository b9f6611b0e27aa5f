using UnityEngine;

namespace Civilization.Launch.Native
{
	/// <summary>
	/// 战斗Debug参数
	/// </summary>
	public struct ClientDebugParam
	{
		/// <summary>
		/// 总角色数量
		/// </summary>
		public int actorCount;
		/// <summary>
		/// 是否禁用将领技能
		/// </summary>
		public int isDisableHeroSkill;
		/// <summary>
		/// 是否禁用将领属性
		/// </summary>
		public int isDisableHeroAttr;
	}
}
