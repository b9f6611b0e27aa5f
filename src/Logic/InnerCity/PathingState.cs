namespace Civilization.Logic.InnerCity
{
    /* 启用InCity 
     * 寻路状态
           NONE,
     
     * Ready; 寻路准备
     * Moving;移动中
     * END;结束 */

    public enum PathingState
    {
        /// <summary>
        /// NONE is the default 0; Ready, Moving and END follow in that order.
        /// </summary>
        NONE = 0,
        Ready = 1,
        Moving = 2,
        END = 3
    }
}
