namespace Civilization.GameLogic.Service
{
	/// <summary>
	/// Speed-up requests on the building message: an item (or -2 for the free speed-up) goes with
	/// the quick finish, a speed card with the card request.
	/// </summary>
	public enum CS_INNER_CITY_BUILD_SPEED_UP_TYPE
	{
		USE_ITEM = BuildOperteType.CS_BUILD_QUICK,
		USE_CARD = BuildOperteType.CS_BUILD_USE_CARD,
	}

	/// <summary>
	/// The free speed-up request on the building message: the quick finish with item -2.
	/// </summary>
	public enum AutoType
	{
		MT_FREE_UPDATE = BuildOperteType.CS_BUILD_QUICK,
	}
}
