/*
 * Building operation codes are numbered one to five, so zero, the default value, matches no
 * operation.
 */
namespace Civilization.GameLogic.Service
{
	public enum   BuildOperteType
	{
		CS_BUILD_LEVELUP 	   =  1, //! 升级(建造)
		CS_BUILD_CANCEL 	   =  2, //! 取消
		CS_BUILD_QUICK 		   =  3, //! 立即完成
		CS_BUILD_USE_CARD 	   =  4, //! 直接使用改造券
		CS_BUILD_UPDATE_REWARD =  5, //! 立即领取产出
	}
}
