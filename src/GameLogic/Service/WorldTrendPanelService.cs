namespace Civilization.GameLogic.Service
{
    public class WorldTrendPanelService : BaseService
    {
    }
}
