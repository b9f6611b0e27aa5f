namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One line of the quest list: a quest (TaskID, its name key and whether it can be handed in),
    /// or a group title line, which has TaskID -1.
    /// </summary>
    public class TaskItemData
    {
        public TaskItemData(int taskID, bool isTileItem, string itemName, bool isFinish)
        {
            TaskID = taskID;
            IsTileItem = isTileItem;
            ItemName = itemName;
            IsFinish = isFinish;
        }

        public int TaskID { get; private set; }

        public bool IsTileItem { get; private set; }

        public string ItemName { get; private set; }

        public bool IsFinish { get; private set; }

        public bool IsSelect { get; set; }
    }
}
