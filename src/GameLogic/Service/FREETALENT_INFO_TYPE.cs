namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Info types of the free talent query; the reply carries the same type first. 3 asks for the
    /// learnt amount of each talent book, as ObtainFreeTalentPanelService.QueryLearntAmount sends.
    /// </summary>
    public enum FREETALENT_INFO_TYPE
    {
        FREETALENT_GET_LEARN_AMOUNT = 3,
    }
}
