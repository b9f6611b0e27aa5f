/*
 * Result codes for a throw action: success is -1 and failures run 0 to 8, so zero means failure,
 * not success. CATE_MAX equals 9, one past the last code.
 */
namespace Civilization.GameLogic.UI
{
    public enum ThrowToneErrCode
    {
        CATE_SUCCEED = -1,
        CATE_NOT_GUILD = 0,          // 未加入锦衣卫(魏忠贤)或者神机营(尤四姐)
        CATE_POWER_NOTFILL = 1,      // 职权不符合条件
        CATE_UNUSUAL = 2,            // 地块非法(理论上不出现)
        CATE_EMPTY_CITY = 3,         // 无法投掷到空城()
        CATE_GUILDORDER_NOTFILL = 4, // 职级不符合条件
        CATE_NOTCAN_SELF = 5,  //不能对己方势力进行投掷
        CATE_NONE_CAMPSITE = 6,//没有行营
        CATE_DECLARE_WAR = 7,//宣战之后才可投掷
        CATE_CAT_CD = 8,
        CATE_MAX = 9,
    }
}
