/*
 * Message codes zero to three; with no access modifier, the enum is visible only inside this
 * assembly.
 */
namespace Civilization.GameLogic.Service
{
	enum GMCCMsg
	{
		GMCC_NULL = 0,
		GMCC_ACCUSE = 1,
		GMCC_BUG = 2,
		GMCC_EXP = 3,
	}
}
