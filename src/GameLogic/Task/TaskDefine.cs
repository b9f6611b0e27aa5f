namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Keys of a task's texts in the task strings: the title of a task type's group, and a task's
    /// name and description by its ID.
    /// </summary>
    public static class TaskDefine
    {
        public static string TaskTile(TaskTypes type)
        {
            return API.StringHelper.StringBuilder("TaskTile", (int)type);
        }

        public static string TaskName(int taskID)
        {
            return API.StringHelper.StringBuilder("Task", taskID, "_Name");
        }

        public static string TaskDes(int taskID)
        {
            return API.StringHelper.StringBuilder("Task", taskID, "_Des");
        }
    }
}
