namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// World map values under the names the region unlocking service reads.
    /// </summary>
    public static class WorldData
    {
        /// <summary>
        /// March purposes (ServerData.MarchType) of the region exploring march.
        /// </summary>
        public enum MarchType
        {
            MarchTypeExploring = ServerData.MarchType.PURPOSE_TYPE_SEARCH,
        }
    }
}
