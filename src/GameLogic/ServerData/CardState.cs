/*
 * Card pack status codes, with zero for normal and one for expired.
 */
namespace Civilization.GameLogic.ServerData
{
	public enum CardState
	{
		CARD_PACK_STATUS_NORMAL = 0,    //正常
		CARD_PACK_STATUS_DELETE = 1,	  //到期
		CARD_PACK_STATUS_FREE_TIP = 2,  //免费道具快过期
		CARD_PACK_STATUS_NEW_TIP = 3,   //免费道具快过期
	}
}
