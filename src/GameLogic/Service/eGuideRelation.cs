/*
 * Guild relation codes that match AliBaRelationType member for member, with MAX implicitly five.
 */
namespace Civilization.GameLogic.Service
{
	public enum eGuideRelation
	{
		GUILD_RELATION_SELF = -1,
		GUILD_RELATION_NULL = 0,
		GUILD_RELATION_FRIEND = 1,		//友盟
		GUILD_RELATION_ENEMY = 2,			//敌盟
		GUILD_RELATION_AFFILIATED = 3,	//从属
		GUILD_RELATION_GET_AFFILIATE = 4,	//受附属
		GUILD_RELATION_MAX					//最大值	
	}
}
