/*
 * Builds the progress text for a war task under the text key "TaskFeatsDesc". The single
 * CriteriaInfo part comes first, then total progress, then current progress.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using System;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskMsWar : TaskTypeBase
    {
        /// <summary>
        /// Key passed to API.Text.GetTaskString; it differs from the class name.
        /// </summary>
        private string Fromat = "TaskFeatsDesc";
        public TaskMsWar() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_MS_WAR;
        }

        public override void Init()
        {

        }
        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                string[] taskStr = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                // Exactly one non-empty part is needed after splitting on ':'. "x:y" gives two
                // parts and an empty result.
                if (taskStr.Length == 1)
                {
                    string msName = taskStr[0];
                    return API.Text.GetTaskString(Fromat, msName, taskData.TotalProgress, taskData.CurrentProgress);
                }
            }

            return string.Empty;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
