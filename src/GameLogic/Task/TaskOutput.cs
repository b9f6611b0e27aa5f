/*
 * Formats the output criterion text and lets the player jump to the task's location.
 * ResolveCriteriaSingle inserts CriteriaInfo verbatim before the progress figures. LocationTask
 * acts only when the info asks for locating. Inside the main city scene it moves the city camera
 * to the position; elsewhere it asks for the main city scene to open at that position.
 */
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskOutput : TaskTypeBase
    {
        private string Fromat = "TaskOutput";

        public TaskOutput()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_OUTPUT;
        }

        public override void Init() {}

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                return API.Text.GetTaskString(Fromat,mainInfo.CriteriaInfo,taskData.CurrentProgress,taskData.TotalProgress);
            }

            return string.Empty;
        }

        public override bool LocationTask(TaskMainInfo mainInfo)
        {
            if (mainInfo != null && mainInfo.NeedLoc)
            {
                // The position from GetLocalPosition serves both branches; the camera jump keeps
                // its x and y and sets z to 0.
                Vector3 locationpos = GetLocalPosition(mainInfo.Position);
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                {
                    Camera tmepCamera = API.Camera.MainCityCamera;
                    if (tmepCamera != null)
                    {
                        Logic.InnerCity.RtsCameraControl rtsControl = tmepCamera.GetComponent<Logic.InnerCity.RtsCameraControl>();
                        // The camera control component is added on demand, so a main city camera
                        // without it can still be moved.
                        if (rtsControl == null)
                        {
                            rtsControl = tmepCamera.gameObject.AddComponent<Logic.InnerCity.RtsCameraControl>();
                        }
                        if (rtsControl != null)
                        {
                            rtsControl.JumpTo(new Vector3(locationpos.x, locationpos.y, 0), false);
                            return true;
                        }
                    }
                }
                else
                {
                    API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, locationpos);
                    return true;
                }
            }
            // Returns false when the info is null, when locating is not requested, or when in the
            // main city scene there is no main city camera.
            return false;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }
}
