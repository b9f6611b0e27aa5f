namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Sub-messages of the map messages under the names the wild island and world map panels use.
    /// </summary>
    public static class CustomString
    {
        /// <summary>
        /// Map replies: the wild island occupation answer, as WorldSceneService numbers it.
        /// </summary>
        public enum CustomMsg
        {
            SC_SUB_MSG_ISLAND_OCCUPATION = WorldSceneService.SC_SUB_MSG_WILD_OCCUPATION,
        }

        /// <summary>
        /// World map requests: the marches shown when the map opens.
        /// </summary>
        public enum CustomMsgWorldMap
        {
            INIT_MARCH_INFO = 1,
        }
    }
}
