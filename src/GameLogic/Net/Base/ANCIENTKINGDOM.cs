namespace Civilization.GameLogic.Net.Base
{
    /// <summary>
    /// Sub-messages of the map message (201) about the ancient kingdoms' map data.
    /// </summary>
    public enum ANCIENTKINGDOM
    {
        // 地图数据文件版本（与 WorldSceneService.SC_SUB_MSG_BYTE_FILE_VERSION 同一子消息）
        ANCIENTKINGDOM_VERSION_REP = 7,
    }
}
