namespace Civilization.GameLogic.Service
{
    public class FightNoticePanelService : BaseService
    {
    }
}
