namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Implicit values 0 to 3.
    /// </summary>
    public enum TaskTypeID
    {
        TaskTypeID1,//前往
        TaskTypeID2,//出手
        TaskTypeID3,//提交
        SEVENDAYTASK,//七天任务
    }
}
