/*
 * Builds the text for a task whose criterion pairs a region ID with a type ID, read from
 * CriteriaInfo as "region:type". Each ID is appended to a fixed prefix to form a UI text key. The
 * two resolved names are then inserted with the progress values into either a fixed format or the
 * task's description format.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using System;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 在野外搜索城寨或新手村，并进攻
    /// </summary>
   public class TaskSeekAttackInRegion :TaskTypeBase {
        private string Fromat = "TaskSeekAttackInRegionDesc";
        public TaskSeekAttackInRegion() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_BIG_TRE_TASK_B;

        }
        public override void Init() {

        }  public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {//"{0}:{1}"
                string chunName ="";string typeName="";
                // Exactly two non-empty tokens are needed; for "3:2" the keys become
                // "Born_SuperRigon3" and "BigTreasure_2".
                string[] strarr = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                if (strarr.Length == 2)
                {
                    string chunid = strarr[0];
                    chunName = API.Text.GetUIString("Born_SuperRigon" + chunid);
                    string  typeid= strarr[1];
                    typeName = API.Text.GetUIString("BigTreasure_" + typeid);
                   // Format arguments: region name, type name, current progress, total progress.
                   return API.Text.GetTaskString(this.Fromat, chunName, typeName, taskData.CurrentProgress, taskData.TotalProgress);
                }
            }
            // Any other token count, or a null argument, gives an empty line.
            return string.Empty;
        }
        public override string ResolveDes(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                string chunName = "";string typeName = "";
                string[] strarr = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                if (strarr.Length == 2)
                {
                    string chunid = strarr[0];
                    chunName = API.Text.GetUIString("Born_SuperRigon" + chunid);
                    string typeid = strarr[1];
                    typeName = API.Text.GetUIString("BigTreasure_" + typeid);
                    return API.Text.GetTaskString(TaskDefine.TaskDes(taskData.TaskID), chunName, typeName, taskData.CurrentProgress, taskData.TotalProgress);
                }
            }
            // Falls back to the base description when the criterion is not in the two-part form.
            return base.ResolveDes(taskData, mainInfo);
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
