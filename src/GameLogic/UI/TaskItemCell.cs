/*
 * One row of the task list, showing either a group title or a task depending on
 * TaskItemData.IsTileItem. A title row shows only the title part, sized 100×50. A task row shows
 * the task name, finish flag and selection highlight, sized 100×40, and records TaskID. Clicking a
 * task row dispatches OnClickTaskItem with the TaskItemData. TaskPanel passes that on and later
 * finds this cell by TaskID to redraw its selection.
 */
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine;
using UnityEngine.Events;

using Civilization.Core.Var;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.Model;
using Civilization.Launch.Event;
namespace Civilization.GameLogic.UI
{
    public class TaskItemCell : ScrollCellBase
    {
        public const int OnClickTaskItem = 10001;
        /// <summary>
        /// Set only for task rows. A title row leaves the previous value in place.
        /// </summary>
        public int TaskID { get; private set; }
        private RectTransform rectTransform;
        private GameObject mTilePart;
        private CText mTileName;
        private GameObject mTaskPart;
        private CText mTaskName;
        private GameObject FinishFlag;
        private GameObject imgSelected;
        private CButton mButton;
        private CImage mBg;

        public override void Init()
        {
            rectTransform = transform.GetComponent<RectTransform>();
            mTilePart = GetChild("TilePart");
            mTileName = GetChild<CText>("TilePart/Tile");
            mTaskPart = GetChild("TaskPart");
            mTaskName = GetChild<CText>("TaskPart/TaskName");
            FinishFlag = GetChild("TaskPart/FinishFlag");
            // mButton and mBg both point to the TaskPart/CImage child.
            mButton = GetChild<CButton>("TaskPart/CImage");
            imgSelected = GetChild("TaskPart/imgSelected");

            mButton.onClick.AddListener(OnTaskClick);
            mBg = GetChild<CImage>("TaskPart/CImage");
        }
        private void OnTaskClick()
        {
            // Reads the stored data, so the event carries the latest SetData value, including
            // IsSelect changes made by TaskPanel.
            TaskItemData taskItem = GetData() as TaskItemData;
            if (taskItem != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(taskItem);
                DispatchEvent(new BubbleEvent(OnClickTaskItem, store));
            }
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            TaskItemData taskItem = value as TaskItemData;
            if (taskItem != null)
            {
                if (taskItem.IsTileItem)
                {
                    mTilePart.SetActive(true);
                    mTaskPart.SetActive(false);
                    imgSelected.SetActive(false);
                    // Title text and task names are both looked up as task-string keys through
                    // API.Text.
                    mTileName.text = API.Text.GetTaskString(taskItem.ItemName);
                    rectTransform.sizeDelta = new Vector2(100, 50);
                }
                else
                {
                    TaskID = taskItem.TaskID;
                    mTaskPart.SetActive(true);
                    mTilePart.SetActive(false);
                    mTaskName.text = API.Text.GetTaskString(taskItem.ItemName);
                    // IsFinish and IsSelect are read on every SetData. TaskPanel redraws the
                    // highlight by changing IsSelect and calling SetData again.
                    FinishFlag.SetActive(taskItem.IsFinish);
                    imgSelected.SetActive(taskItem.IsSelect);

                    rectTransform.sizeDelta = new Vector2(100, 40);
                }
            }
        }

        public override void Destroy()
        {
            rectTransform = null;
            mTilePart = null;
            mTileName = null;
            mTaskPart = null;
            mTaskName = null;
            FinishFlag = null;
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnTaskClick);
                mButton = null;
            }
            mBg = null;
            base.Destroy();
        }
    }
}
