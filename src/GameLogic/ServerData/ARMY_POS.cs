namespace Civilization.GameLogic.ServerData
{
	/// <summary>
	/// Identifies where an army is stationed.
	/// </summary>
	public enum ARMY_POS
	{
		NONE			= 0, //无
		CITY_PRESIDENT  = 1, //城市主席位
		GUILD_FORT		= 2, //联盟部落
		GUILD_BARRACKS  = 3, //联盟驻扎
	}
}
