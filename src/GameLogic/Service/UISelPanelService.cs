namespace Civilization.GameLogic.Service
{
    public class UISelPanelService : BaseService
    {
    }
}
