namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Occupy types of a resource block (ResourcesblockInfo.OccupyType): 1 is an alliance gold
    /// block.
    /// </summary>
    public enum ResWorkType
    {
        GoldType = 1,
    }
}
