using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Hero card and talent messages under the names the hero card info service uses, as
    /// ClientMsgDefine and ServerMsgDefine number them. The card view query goes out on the talent
    /// tree message, as the soldier upgrade service sends the same query.
    /// </summary>
    public enum LogicEvent
    {
        CARDVIEW = ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_TREE,
        BASEMESSAGE = ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE,
        LOGICHEROCARDRESPONSE = ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE,
        LOGICFREETALENTSTATEREQUEST = ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_TREE,
        LOGICFREETALENTSTATERESPONSE = ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE,
        LOGICGETTALENTTREEINFORESPONSE = ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE,
    }
}
