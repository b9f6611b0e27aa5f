namespace Civilization.GameLogic.Service
{
    public class WorldTreasurePanelService : BaseService
    {
    }
}
