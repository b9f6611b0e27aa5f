namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// Custom message the building operations (CommonSvrOpe) go out on.
    /// </summary>
    public enum ISvrCustomType
    {
        CUSTOM_TYPE_DEFAULT = ClientMsgDefine.CLIENT_CUSTOMMSG_BUILDING,
    }
}
