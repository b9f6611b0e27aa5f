using Civilization.GameLogic.Service;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Leading sub-type of the hero card panel's talent query: the tree query the talent tree
    /// and soldier upgrade panels send too.
    /// </summary>
    public enum ResponseState
    {
        QUERY_CARDVIEW = HeroCardInfoPanelService.CS_SUB_MSG_QUERY_TREE_INFO,
    }
}
