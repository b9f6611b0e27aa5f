namespace Civilization.GameLogic.Service
{
    public class FacebookSharePanelService : BaseService
    {
    }
}
