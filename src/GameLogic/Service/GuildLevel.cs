namespace Civilization.GameLogic.Service
{
	public enum GuildLevel
	{
		/// <summary>
		/// Implicit values run upward from Alliance at 1 to Overlod at 6.
		/// </summary>
		None = 0,
		Alliance,              //联盟
		Duchy,                 //公国
		Realm,                 //王国
		Empire,                //帝国
		SuperEmpire,           //超级帝国
		Overlod	            //霸主
	}
}
