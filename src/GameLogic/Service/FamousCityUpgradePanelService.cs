namespace Civilization.GameLogic.Service
{
    public class FamousCityUpgradePanelService : BaseService
    {
    }
}
