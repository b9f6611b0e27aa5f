/*
 * Maps location kinds to fixed integers: one negative value, zero for none, then 1 to 3 and 7,
 * leaving 4 to 6 unused.
 */
using Civilization.GameLogic.Tools;

namespace Civilization.GameLogic.Tools
{
    public enum LocalTypeEnum
    {
        OpenCDialogPanel = -1,  //点击后打开npc商人对话ui
        None = 0,
        LocalInner = 1,//访问领地内建设
        LocalWorld = 2,//访问世界地图的内容
        LocalWorldTrade = 3,//蛮荒湿原-商帮挑战
        LocalOperationActivity = 7,//飞龙在天活动
    }
}
