/*
 * Describes a task to occupy a given building in a given region. Both ResolveCriteriaSingle and
 * ResolveDes parse CriteriaInfo as "regionKey:buildId". They take a region label from a UI string
 * keyed on the region key and a building name from the personal-build configuration, then format
 * the label, the name and the progress. They differ only in the format key: the first uses the
 * fixed "TaskOccupyInRegionDesc" text, the second the per-task description from
 * TaskDefine.TaskDes.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskOccupyInRegion : TaskTypeBase
    {
        private string Fromat = "TaskOccupyInRegionDesc";
        public TaskOccupyInRegion()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_WILD_BUILDING_C;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                int n = 0;
                string itemName = string.Empty;
                string npcName = string.Empty;
                // 格式：地区Key 1：占领Npc 102
                string[] Values = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', System.StringSplitOptions.RemoveEmptyEntries);
                // With anything other than two pieces, the method returns an empty string instead
                // of a partial text.
                if (Values.Length == 2)
                {
                    string strRegionKey = Values[0];
                    // The label comes from the UI string whose key StringBuilder makes from
                    // "Born_SuperRigon" and the region key.
                    npcName = API.Text.GetUIString(API.StringHelper.StringBuilder("Born_SuperRigon", strRegionKey));
                    n = API.StringHelper.IntParse(Values[1], 0);
                    DPersonalBuildInfoSer serializer = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);
                    // If the serializer or the build entry is missing, itemName stays empty and
                    // the text is still formatted.
                    if (serializer != null)
                    {
                        DPersonalBuildInfo info = serializer.GetBuildConfig(n);
                        if (info != null && string.IsNullOrEmpty(itemName))
                        {
                            itemName = API.Text.GetUIString(info.Name);
                        }
                    }
                    // Argument order is region label, building name, current progress, total
                    // progress.
                    return API.Text.GetTaskString(Fromat, npcName, itemName,taskData.CurrentProgress,taskData.TotalProgress);
                }
            }
            return string.Empty;
        }

        public override string ResolveDes(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                int n = 0;
                string itemName = string.Empty;
                string npcName = string.Empty;
                // 格式：地区Key 1：占领Npc 102
                string[] Values = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', System.StringSplitOptions.RemoveEmptyEntries);
                // Malformed CriteriaInfo here falls back to the base description rather than
                // returning an empty string.
                if (Values.Length == 2)
                {
                    string strRegionKey = Values[0];
                    npcName = API.Text.GetUIString(API.StringHelper.StringBuilder("Born_SuperRigon", strRegionKey));
                    n = API.StringHelper.IntParse(Values[1], 0);
                    DPersonalBuildInfoSer serializer = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);
                    if (serializer != null)
                    {
                        DPersonalBuildInfo info = serializer.GetBuildConfig(n);
                        if (info != null && string.IsNullOrEmpty(itemName))
                        {
                            itemName = API.Text.GetUIString(info.Name);
                        }
                    }
                    // The format key is the task's own description entry, so each task ID can word
                    // the same four arguments differently.
                    return API.Text.GetTaskString(TaskDefine.TaskDes(taskData.TaskID), npcName, itemName, taskData.CurrentProgress, taskData.TotalProgress);
                }
            }
            return base.ResolveDes(taskData, mainInfo);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }
}
