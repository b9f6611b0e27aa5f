namespace Civilization.GameLogic.ServerData
{
	public enum CapitalType
	{
		/// <summary>
		/// MIN and MAX bound the valid capital values, 1 and 2.
		/// </summary>
		CAPITAL_TYPEL_MIN = 0,  //! 最小起点
		CAPITAL_COPPRE = 1, //! 铜都
		CAPITAL_SILVER = 2, // ! 银都
		CAPITAL_TYPE_MAX = 3, //! 最大值
	}
}
