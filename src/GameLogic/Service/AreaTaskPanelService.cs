namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// The alliance message sub types of the area task screens.
    /// </summary>
    public static class AreaTaskPanelService
    {
        public enum AREA_TASK_TYPE
        {
            AREA_TASK_REQ_OTHERALLIANCE = AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_GUILD_RELATION,   //查询其他社团信息
            AREA_TASK_RSP_OTHERALLIANCE = AllianceService.SC_SUB_MSG.SC_GUILD_REQUEST_OTHER_GUILD_INFO, //返回其他社团信息
        }
    }
}
