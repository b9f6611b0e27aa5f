namespace Civilization.GameLogic.ServerData
{
	public enum SYETEM_MAIL_TYPE
	{
		/// <summary>
		/// Implicit values run from 0 to 6. Real mail types are 1 to 5, strictly between MIN and
		/// MAX.
		/// </summary>
		MAIL_TYPE_MIN,									//最小值
		MAIL_TYPE_SYSTEM, 							//系统消息
		MAIL_TYPE_GUILD,								//联盟邮件
		MAIL_TYPE_PLAYER,								//私人邮件
		MAIL_TYPE_BACKSTAGE,						//后台邮件
		MAIL_TYPE_GUILD_GROUP,							//战盟邮件
		MAIL_TYPE_MAX, 									//最大值
	}
}
