/*
 * Guild relation codes run from -1 to 6; unlike eGuideRelation, one means the same guild and
 * friend is two, so the values of the two enums don't interchange.
 */
namespace Civilization.GameLogic.Service
{
	public enum RegionRelationLogic
	{
		GUILD_RELATION_SELF = -1,
		GUILD_RELATION_NULL = 0,
		GUILD_RELATION_SAME = 1,			//同盟
		GUILD_RELATION_FRIEND = 2,			//友盟
		GUILD_RELATION_ENEMY = 3,			//敌盟
		GUILD_RELATION_ENEMY_GROUP_NOGUILD = 4,	//敌对战盟，无联盟
		GUILD_RELATION_NEUTRALITY = 5,		//中立
		GUILD_RELATION_NPC = 6,			//NPC
		GUILD_RELATION_MAX					//最大值	
	}
}
