/*
 * Describes a task to search within a region, naming the region from a single ID in CriteriaInfo.
 * GetRegionName tries three sources in turn: the world-area configuration's true name, then a name
 * key built from the packed ID when it falls in the new-province range, then the province name
 * from the world map. ResolveCriteriaSingle puts that name into the fixed "TaskSearchInRegionDesc"
 * text, and ResolveDes puts it into the task's own description key.
 */
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskSearchInRegion : TaskTypeBase
    {
        private string Fromat = "TaskSearchInRegionDesc";
        public TaskSearchInRegion()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_SEARCH_TASK_G;
        }

        public override void Init() { }

        private string GetRegionName(TaskMainInfo mainInfo)
        {
            string name = string.Empty;
            if (mainInfo != null)
            {
                int region = 0;
                // 格式：地区ID
                string[] Values = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', System.StringSplitOptions.RemoveEmptyEntries);
                // With anything other than one piece, or with no area serializer, the name stays
                // empty.
                if (Values.Length == 1)
                {
                    region = API.StringHelper.IntParse(Values[0], 0);
                    WorldAreaSerializer serializer = API.Serial.GetSerializer<WorldAreaSerializer>();
                    if (serializer != null)
                    {
                        WorldAreaInfo info = serializer.GetWorldAreaInfo(region);
                        if (info != null)
                        {
                            name = API.Text.GetRegionString(info.TrueName);
                        }

                        // Each fallback runs only when the previous source gave an empty string.
                        if (string.IsNullOrEmpty(name))
                        {
                            // In this range the ID packs city and index, e.g. 3012 gives
                            // "City-S3-R12".
                            if (region >= (int)OccMapInfo.NEW_REG_PROVINCE_BEGIN && region < (int)OccMapInfo.MAX_REG_END)
                            {
                                // Integer division and remainder split the ID at the thousands, so
                                // the index part ranges from 0 to 999.
                                int city = region / 1000;
                                int index = region % 1000;
                                name = API.StringHelper.StringBuilder("City-S", city, "-R", index);
                                name = API.Text.GetRegionString(name);
                            }
                        }

                        if (string.IsNullOrEmpty(name))
                        {
                            // The province lookup is the last resort, and its result is returned
                            // even if empty.
                            int provinceId = WorldMapManager.Instance.GetRegionProvinceId(region);
                            name = API.Text.GetRegionName(provinceId);
                        }
                    }
                }
            }
            return name;
        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                string name = GetRegionName(mainInfo);

                // An empty region name still produces the text, with the name placeholder left
                // blank.
                return API.Text.GetTaskString(Fromat, name, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }

        public override string ResolveDes(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                string name = GetRegionName(mainInfo);
                // ResolveDes goes to the base description only when the task data or info is null,
                // not when the name is empty.
                return API.Text.GetTaskString(TaskDefine.TaskDes(taskData.TaskID), name, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return base.ResolveDes(taskData, mainInfo);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }
}
