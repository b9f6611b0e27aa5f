namespace Civilization.GameLogic.Service
{
    public class WaitforClearMapPanelService : BaseService
    {
    }
}
