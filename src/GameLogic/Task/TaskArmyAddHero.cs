/*
 * Resolves the description of an add-hero-to-army task and can open the panel a task points to.
 * The description formats the numeric criteria with progress, and locating reads a type name from
 * PanelName and opens that panel type through the UI service using reflection.
 */
using Civilization.Core;
using Civilization.GameLogic.Guide;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskArmyAddHero : TaskTypeBase
    {
        private string Format = "TaskArmyAddHero";
        public TaskArmyAddHero() : base()
        {
           TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_ARMY_ADD_HERO;
        }
        public override void Init()
        {
            
        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if(taskData != null && mainInfo != null)
            {
                // CriteriaInfo is parsed as an int and passed as the first format argument, ahead
                // of current and total progress.
                int soldierNumber = API.StringHelper.IntParse(mainInfo.CriteriaInfo);
                return API.Text.GetTaskString(Format, soldierNumber, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }

        public override bool LocationTask(TaskMainInfo info)
        {
            if(info != null && info.NeedLoc)
            {
                // PanelName must split into exactly two comma-separated parts. The second is a
                // class name inside the Civilization.GameLogic.Service namespace.
                string[] names = API.StringHelper.Split(info.PanelName, ',', System.StringSplitOptions.RemoveEmptyEntries);
                if(names.Length == 2)
                {
                    string vName = names[1];
                    string typeName = API.StringHelper.StringBuilder("Civilization.GameLogic.Service.", vName);
                    // An instance is created only to obtain its Type, so the class needs a public
                    // parameterless constructor, and that constructor runs. A name that matches no
                    // type in the executing assembly gives null and an error log.
                    object instance = System.Reflection.Assembly.GetExecutingAssembly().CreateInstance(typeName);
                    if (instance == null)
                    {
                        LogHelper.LogError("Open Panel is Error! by PanelName=" + vName);
                        return false;
                    }
                    System.Type type = instance.GetType();
                    API.UIService.Open(type);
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
