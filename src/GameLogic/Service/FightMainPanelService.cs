namespace Civilization.GameLogic.Service
{
    public class FightMainPanelService : BaseService
    {
    }
}
