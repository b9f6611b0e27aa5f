/// <summary>
/// The climate of a world map area; the value is the climate id that the climate buffs are keyed
/// by (API.Buff.GetClimateBuff). None: the area has no climate.
/// </summary>
public enum Climate
{
    None = 0,
}
