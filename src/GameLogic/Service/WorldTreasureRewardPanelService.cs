namespace Civilization.GameLogic.Service
{
    public class WorldTreasureRewardPanelService : BaseService
    {
    }
}
