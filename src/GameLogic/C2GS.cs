using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Hero card and talent requests under the names the soldier and skill services use, as
    /// ClientMsgDefine numbers them.
    /// </summary>
    public enum C2GS
    {
        HeroCardInfo = ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE,
        TalentTree = ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_TREE,
    }
}
