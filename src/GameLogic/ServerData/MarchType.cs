/*
 * March purpose codes with explicit numbers that leave gaps, for example nothing is seven or
 * eight, so the values cannot serve as a dense index.
 */
namespace Civilization.GameLogic.ServerData
{
    public enum MarchType
    {
        PURPOSE_TYPE_FIGHT = 0,        //出征(攻打部队，采集资源)
        PURPOSE_TYPE_RETURN = 1,       //返回
        PURPOSE_TYPE_Defend = 2,       //驻防
        PURPOSE_TYPE_TRANSFER = 3,     //调防
        PURPOSE_TYPE_ALLIANCETRANSPORT = 4,     //军队联盟集结
        PURPOSE_TYPE_BUILD_FORT = 5,     //建造要塞
        PURPOSE_TYPE_SWEEP = 6,			// 扫荡
        PURPOSE_TYPE_STORM = 9,         //攻城

        PURPOSE_TYPE_AUTO_DEFEND    =   10,		// ! 自动防御

        PURPOSE_TYPE_AUTO_SAODANG   =   11,		// ! 自动扫荡

        //联盟资源点行军
        PURPOSE_TYPE_COLLECT      =   12, //资源点资源采集
        PURPOSE_TYPE_SEARCH         =   13, //联盟、近卫驻扎
        PURPOSE_TYPE_TRAIN          =   14, //军队训练
        PURPOSE_TYPE_SALVAGE        =   15, //联盟、近卫掠夺

        //微服务化后，pvp返回改由战斗方发指令
        PURPOSE_TYPE_PVP            =   16, //PVP,用于区分战斗目标是玩家还是部队

        //商贸行军类型
        PURPOSE_TYPE_TRADE_HOME_TO_SRC      =   17, //商贸采集
        PURPOSE_TYPE_TRADE_SRC_TO_DST       =   18, //寄售所
        PURPOSE_TYPE_TRADE_DST_TO_SRC       =   19, //商贸回到执行城
        PURPOSE_TYPE_SEA_DEFEND				=	20,	//海域留守方式
        PURPOSE_TYPE_STUDY_SINGULARTIY 		= 	21,	//研究一个星cl奇点			

        /// <summary>
        /// The four singularity purposes take 22 through 25 in sequence.
        /// </summary>
        PURPOSE_TYPE_SINGULARITY_HUNT       =   22, //狩猎
		PURPOSE_TYPE_SINGULARITY_SECRETS    =   23, //探秘
		PURPOSE_TYPE_SINGULARITY_ADDRESSING =   24, //定位
		PURPOSE_TYPE_SINGULARITY_PROBE      =   25, //探测
		/// <summary>
		/// The two talk trade legs are 26 for the outward trip and 27 for the return.
		/// </summary>
		PURPOSE_TYPE_TALKING_SRC_TO_DST_TRADE = 26,  // 洽谈从source去destination
        PURPOSE_TYPE_TALKING_DST_TO_SRC_TRADE = 27,  // 洽谈从destination回到source

        PURPOSE_TYPE_AUTO_EXPEDITION = 30,  // AI自动远征          

        /// <summary>
        /// PURPOSE_TYPE_MAX takes 31, one past PURPOSE_TYPE_AUTO_EXPEDITION, while the two members
        /// after it are 32 and 33, so a value &lt; PURPOSE_TYPE_MAX test rejects them.
        /// </summary>
        PURPOSE_TYPE_MAX,

        PURPOSE_TYPE_SUBDUE = 32,
        PURPOSE_TYPE_KING_GUILD_GUIDER_CITY = 33,
    };
}
