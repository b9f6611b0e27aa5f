namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Army information queries on the army message; the combined query asks for an army's heroes
    /// and is answered with FormationService's army-heroes reply.
    /// </summary>
    public enum SC_ARMY_INFO_QUERY
    {
        ENM_AI_QUERY_ARMY_COMBINE = FormationService.CS_SUB_MSG.CS_SUB_MSG_ARMY_ARMY_HEROS,
    }
}
