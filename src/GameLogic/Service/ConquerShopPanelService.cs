namespace Civilization.GameLogic.Service
{
    public class ConquerShopPanelService : BaseService
    {
    }
}
