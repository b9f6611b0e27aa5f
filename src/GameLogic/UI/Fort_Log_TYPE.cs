/*
 * Fort log entry kinds numbered 1 to 6 with no zero member, so default(Fort_Log_TYPE) matches none
 * of them.
 */
namespace Civilization.GameLogic.UI
{
    public enum Fort_Log_TYPE
    {
        FORT_LOG_TYPE_BUILD = 1,              //建造
        FORT_LOG_TYPE_CARRIAGE = 2,           //运送物资
        FORT_LOG_TYPE_TRANSFER = 3,           //调动增援
        FORT_LOG_TYPE_RETREAT = 4,            //运送增援 
        FORT_LOG_TYPE_ATTACK = 5,             //攻击
        FORT_LOG_TYPE_FINISH = 6,             //结束玩法
    }
}
