namespace Civilization.GameLogic.ServerData
{
	public enum GridType
	{
		/// <summary>
		/// Tells a royal city apart from NPC and player cities.
		/// </summary>
		NotCity = 0,   //!< 非王城(itemZone产生的格子)
		IsCity = 1,    //!< 城市代表王城
		NpcCity = 2,   //!< Npc城市
		PlayerCity = 3,//!<玩家城市
	}
}
