namespace Civilization.GameLogic.BuildDetailsLogic
{
    /// <summary>
    /// Implicit values: All 0, Single 1, More 2.
    /// </summary>
    public enum DetailStyleType
    {
        All,//综合
        Single, //单点
        More,//极点
    }
}
