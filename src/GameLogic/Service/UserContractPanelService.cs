namespace Civilization.GameLogic.Service
{
    public class UserContractPanelService : BaseService
    {
    }
}
