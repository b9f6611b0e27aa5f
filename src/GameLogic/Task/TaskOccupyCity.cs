/*
 * Describes a city-occupation task by deriving a city label from CriteriaInfo and formatting it
 * with the progress figures into the "TaskOccupyCity" text. A single comma-separated value is read
 * as a city type and mapped to a UI name by GetCityName. Two values select one fixed label
 * instead.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskOccupyCity : TaskTypeBase
    {
        private string Fromat = "TaskOccupyCity";
        public TaskOccupyCity()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_CITY_OCCUPY;
        }

        public override void Init() {}

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // Empty CriteriaInfo is rejected up front, so a task without criteria returns an empty
            // string rather than a text with a blank label.
            if (taskData != null && mainInfo != null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                int iCityType = 0;
                string[] values = API.StringHelper.Split(mainInfo.CriteriaInfo, ',', System.StringSplitOptions.RemoveEmptyEntries);
                string strName = string.Empty;
                if (values.Length == 1)
                {
                    iCityType = API.StringHelper.IntParse(values[0], 0);
                    strName = GetCityName(iCityType);
                }
                else if(values.Length == 2)
                {
                        strName = API.Text.GetTaskString("TaskOccupyCity001");
                }

                // Reached for any value count; with zero or more than two values the label stays
                // empty, but the progress is still formatted.
                return API.Text.GetTaskString(Fromat, taskData.TotalProgress, strName, taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }

        private string GetCityName(int cityType)
        {
            string sname = string.Empty;
            // Only the two OccMapInfo city kinds listed here get a label; any other type returns
            // an empty string.
            switch (cityType)
            {
                case (int)OccMapInfo.MAP_STATIC_SUB_CITY:
                    sname = API.Text.GetUIString("UISUBCITY");
                    break;
                case (int)OccMapInfo.MAP_CHEETAH_CITY:
                    sname = API.Text.GetUIString("UIEXTRACITY");
                    break;
            }
            return sname;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }
}
