namespace Civilization.GameLogic.ServerData
{
	public enum CollectType
	{
		/// <summary>
		/// Zero is invalid, so a default field never passes for a real collect type.
		/// </summary>
		CT_INVALID = 0,       //! 无效
		CT_COLLECT = 1,       //! 资源采集
		CT_SEARCH = 2,        //! （ 联盟） 驻扎
		CT_TRAIN = 3,         //! 训练 
		CT_SALVAGE = 4,       //! 掠夺
	}
}
