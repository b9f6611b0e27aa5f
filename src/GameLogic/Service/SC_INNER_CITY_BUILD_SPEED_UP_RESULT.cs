namespace Civilization.GameLogic.Service
{
	/// <summary>
	/// Failure codes of a building speed-up on the building reply, after the SCBuildConstuct codes.
	/// The building id follows the code.
	/// </summary>
	public enum SC_INNER_CITY_BUILD_SPEED_UP_RESULT
	{
		FREE_SPEED_TIMES_NOT_ENOUGH_ERROR                   = 8,
		USE_CARD_ERROR                                      = 9,
	}
}
