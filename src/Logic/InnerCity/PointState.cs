namespace Civilization.Logic.InnerCity
{
    /* 启用InCity 
     * 点状态
           OnEnter,//进入
           OnStay,//停留中
           OnExit,//退出 */

    public enum PointState
    {
        /// <summary>
        /// OnEnter is 0, so an unset field reads as entering.
        /// </summary>
        OnEnter = 0,
        OnStay = 1,
        OnExit = 2

    }
}
