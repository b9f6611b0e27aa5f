using UnityEngine;

namespace Civilization.Launch.Native
{
	/// <summary>
	/// 角色群属性
	/// </summary>
	public struct ClientDebugTeamPros
	{	/// <summary>
		/// 角色群占用距离
		/// </summary>
		public float freeDistance;
	}
}
