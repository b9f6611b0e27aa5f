/*
 * Hero card states; no member is zero, so a default value matches neither.
 */
namespace Civilization.GameLogic.ServerData
{
	public enum HistoryHeroCardState
	{
		HERO_STATUS_ONLY_ACTIVE = 1,//只激活
		HERO_STATUS_ACTIVE_AND_GET = 2,//已激活且能招募   
	}
}
