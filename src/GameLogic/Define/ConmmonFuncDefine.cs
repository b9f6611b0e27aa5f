/*
 * Assigns fixed ids 10001 to 10003 to the add-friend, send-mail and report-player actions.
 */
namespace Civilization.GameLogic.Define
{
	public class ConmmonFuncDefine
	{
		public const int ADDFRIEND			 = 10001;// 添加好友
		public const int SENDEMAIL			 = 10002;// 发送邮件
		public const int INFORM_PLAYER	    = 10003;//举报
		public ConmmonFuncDefine()
		{
		}
	}
}
