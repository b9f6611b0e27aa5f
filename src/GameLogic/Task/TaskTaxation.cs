/*
 * Builds the criteria text for a collection task and moves the main city view to the task's spot
 * when asked. LocationTask turns the task's Position chunk ID into a position through the base
 * GetLocalPosition. In the main city scene it moves the camera there; otherwise it switches to the
 * player's main city with that position. The criteria text only shows current and total progress.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Logic.InnerCity;
using UnityEngine;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 征收任务
    /// </summary>
    public class TaskTaxation : TaskTypeBase {
        private string Fromat = "TaskTaxation";
        public TaskTaxation() {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_TAXATION;
        }
        public override void Init() {

        }
          /// <summary>
        /// 定位任务
        /// </summary>
        /// <param name="mainInfo"></param>
        /// <returns></returns>
        public override bool LocationTask(TaskMainInfo mainInfo) {
            //需要定位
            if (mainInfo != null && mainInfo.NeedLoc) {
                // Position is treated as a chunk ID; GetLocalPosition can return Vector3.zero when
                // neither source knows the chunk, and the move still goes ahead with that value.
                Vector3 pos = GetLocalPosition(mainInfo.Position);
                if (API.Scene.CurSceneType==Manager.SceneManager.SceneType.MainCityScene)
                {
                   UnityEngine.Camera maincameracontrol =  API.Camera.MainCityCamera;
                    if(maincameracontrol!=null)
                    {
                        // An RtsCameraControl is added to the camera object when missing, so the
                        // jump also works on a camera that has none yet.
                        RtsCameraControl camctr = maincameracontrol.GetComponent<RtsCameraControl>();
                        if(camctr ==null)
                        {
                          camctr =  maincameracontrol.gameObject.AddComponent<RtsCameraControl>();
                        }
                        if(camctr!=null)
                        {
                                    // Only x and y are used; z is set to 0.
                                    camctr.JumpTo(new UnityEngine.Vector3(pos.x, pos.y, 0));
                        return true;
                        }
                        
                    }
                }
                else
                {
                    // Outside the main city scene, the scene change is given the position and true
                    // is returned straight away.
                    API.CommonUI.GotoCityScene(API.Role.MainCityUID,true,pos);
                    return true;
                }
            }
            // False when mainInfo is null, NeedLoc is off or the main city camera is missing; the
            // base GoTo behaviour is not used.
            return false;
        }  public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo!=null) {
                // Format arguments: current progress, then total progress.
                return API.Text.GetTaskString(this.Fromat,taskData.CurrentProgress , taskData.TotalProgress);
            }
            return string.Empty;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
