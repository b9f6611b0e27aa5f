namespace Civilization.GameLogic.Service
{
    public class WriteMailPanelService : BaseService
    {
    }
}
