namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Sub-messages of the scene reply under the names the singularity march service reads.
    /// </summary>
    public static class SceneService
    {
        public enum SC_SUB_MSG
        {
            SC_SUB_ARMYCONUT = WorldSceneService.SC_SUB_MSG_QUERY_ARMY_COUNT,
        }
    }
}
