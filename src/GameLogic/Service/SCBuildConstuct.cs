/*
 * Build result codes run from zero to seven in steady order; zero marks a successful create, so a
 * default value reads as a successful create.
 */
namespace Civilization.GameLogic.Service
{
	public enum SCBuildConstuct
	{
		SC_BUILD_CREATE_SUC                                 = 0,
		SC_BUILD_LEVELUP_SUC                                = 1,
		SC_BUILD_RECRUIT_SUC                                = 2,
		SC_BUILD_QUICK_SUC                                  = 3,
		SC_BUILD_REDIF_COUNT                                = 4,
		SC_BUILD_REDIF_ADD                                  = 5,
		SC_BUILD_TAXION_COUNT                               = 6,
		SC_BUILD_SPEED_CARD                                 = 7,
	}
}
