/*
 * Formats the pub-recruit criterion text and can take the player to the task's place in the main
 * city. LocationTask does nothing unless the info requests locating. In the main city scene it
 * jumps the city camera to the position; elsewhere it asks for the main city scene to open at that
 * position. ResolveCriteriaSingle fills the "TaskPubRecruit" text with current and total progress.
 */
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskPubRecruit : TaskTypeBase
    {
        private string Fromat = "TaskPubRecruit";
        public TaskPubRecruit()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_PUB_RECRUIT;
        }

         public override void Init() { }

        public override bool LocationTask(TaskMainInfo mainInfo)
        {
            if (mainInfo != null && mainInfo.NeedLoc)
            {
                // Both branches use the same position; the camera jump keeps x and y and sets z to
                // 0.
                Vector3 locationpos = GetLocalPosition(mainInfo.Position);
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                {
                    Camera tmepCamera = API.Camera.MainCityCamera;
                    if (tmepCamera != null)
                    {
                        Logic.InnerCity.RtsCameraControl rtsControl = tmepCamera.GetComponent<Logic.InnerCity.RtsCameraControl>();
                        if(rtsControl == null)
                        {
                            // A camera lacking the control component gets one added, so it can
                            // still be moved.
                            rtsControl = tmepCamera.gameObject.AddComponent<Logic.InnerCity.RtsCameraControl>();
                        }
                        if(rtsControl != null)
                        {
                            rtsControl.JumpTo(new Vector3(locationpos.x, locationpos.y, 0),false);
                            return true;
                        }
                    }
                }
                else
                {
                    // Returns true as soon as the scene change is requested, without waiting for
                    // the scene to load.
                    API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, locationpos);
                    return true;
                }
            }
            return false;
        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                return API.Text.GetTaskString(Fromat,taskData.CurrentProgress,taskData.TotalProgress);
            }
            return string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
