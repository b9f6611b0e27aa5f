/*
 * Building kinds; BUILD_TYPE_MAX is one, so only BUILD_TYPE_BASE lies below it.
 */
namespace Civilization.GameLogic.Service
{
	public enum BuildingType
	{
		BUILD_TYPE_NULL         			   = -1, //! 无
		BUILD_TYPE_BASE       			       =  0, //! 基础建筑
		BUILD_TYPE_MAX                        =  1, //! 最大值
	} 
}
