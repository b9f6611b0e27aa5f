/*
 * Both quick-build markers are negative: minus two and minus one.
 */
namespace Civilization.GameLogic.Service
{
	public enum BuildQuickType
	{
		BUILD_QUICK_FREE                 = -2,
		BUILD_QUICK_NOW                  = -1,
	} 
}
