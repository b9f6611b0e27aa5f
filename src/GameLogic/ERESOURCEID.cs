namespace Civilization.GameLogic
{
    /// <summary>
    /// Combined map resource ids (id in the high 16 bits, level in bits 8 to 15, climate in the low
    /// 8) of buildings shown by their panels: the big treasure function building at level 1, as
    /// its map city takes it.
    /// </summary>
    public enum ERESOURCEID : uint
    {
        FUNCTION = ((10000u + (uint)MapBuildType.BigTreasure) << 16) | (1u << 8),
    }
}
