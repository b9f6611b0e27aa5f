/*
 * Resolves the description of an army-capacity task and can jump to the panel the task names. The
 * format key receives total progress, the raw criteria string, then current and total progress.
 */
using Civilization.Core;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskArmyCapacity : TaskTypeBase
    {
        private string Fromat = "TaskArmyCapacity";
        public TaskArmyCapacity() : base()
        {
           TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_ARMY_CAPACITY;
        }
        public override void Init()
        {
            
        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if(taskData != null && mainInfo != null)
            {
                return API.Text.GetTaskString(Fromat, taskData.TotalProgress, mainInfo.CriteriaInfo, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns true only after a panel is opened, which requires NeedLoc set, exactly two
        /// comma-separated parts in PanelName, and a second part naming a creatable class in
        /// Civilization.GameLogic.Service.
        /// </summary>
        public override bool LocationTask(TaskMainInfo info)
        {
            if(info != null && info.NeedLoc)
            {
                string[] names = API.StringHelper.Split(info.PanelName, ',', System.StringSplitOptions.RemoveEmptyEntries);
                if(names.Length == 2)
                {
                    string vName = names[1];
                    string typeName = API.StringHelper.StringBuilder("Civilization.GameLogic.Service.", vName);
                    // Creates an object only to learn its Type, so its constructor runs. A null
                    // result means no such type exists in the executing assembly.
                    object instance = System.Reflection.Assembly.GetExecutingAssembly().CreateInstance(typeName);
                    if (instance == null)
                    {
                        LogHelper.LogError("Open Panel is Error! by PanelName=" + vName);
                        return false;
                    }
                    System.Type type = instance.GetType();
                    API.UIService.Open(type);
                    return true;
                }
            }
            return false;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
