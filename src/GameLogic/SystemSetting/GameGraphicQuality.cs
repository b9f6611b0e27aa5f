/*
 * Graphics quality levels one to three; zero matches no level.
 */
namespace Civilization.GameLogic.SystemSetting
{
	public enum GameGraphicQuality
	{
		LowQuality			= 1,
		MiddleQuality		= 2,
		HightQuality		= 3,
	}
}
