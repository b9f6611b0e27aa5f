/*
 * Describes a focus-production task and can move the player to its spot in the main city.
 * ResolveCriteriaSingle fills the task text keyed by Fromat with current and total progress and
 * ignores CriteriaInfo. LocationTask acts only when mainInfo.NeedLoc is set. It converts
 * mainInfo.Position with the base class's GetLocalPosition. If the main city scene is already
 * current, it jumps the main city camera to that point. Otherwise it asks CommonUI to open the
 * player's main city, passing the same position.
 */
using UnityEngine;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Manager;
using Civilization.Logic;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Event;
using Civilization.Lanuch.Serializer;
namespace Civilization.GameLogic.Task
{
    public class TaskFocusProd : TaskTypeBase
    {
        /// <summary>
        /// Key passed to API.Text.GetTaskString.
        /// </summary>
        private string Fromat = "TaskFocusProd";
        public TaskFocusProd() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_FOCUS_PROD;
        }

        public override void Init()
        {
         
        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // A null taskData or mainInfo gives an empty string instead of text.
            if (taskData != null && mainInfo != null)
            {
                return API.Text.GetTaskString(Fromat, taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true once a camera jump or scene change has been started. Returns false when
        /// mainInfo is null, NeedLoc is false, or the main city camera is missing in the city
        /// scene.
        /// </summary>
        public override bool LocationTask(TaskMainInfo mainInfo)
        {
            if (mainInfo != null && mainInfo.NeedLoc)
            {
                Vector3 pos = GetLocalPosition(mainInfo.Position);
                if (API.Scene.CurSceneType == GameLogic.Manager.SceneManager.SceneType.MainCityScene)
                {
                    RtsCameraControl mxCamControl = null;
                    var camera = API.Camera.MainCityCamera;
                    if (camera != null)
                    {
                        mxCamControl = camera.GetComponent<RtsCameraControl>();
                        // The camera may not carry an RtsCameraControl yet, so one is added before
                        // jumping.
                        if (mxCamControl == null)
                        {
                            mxCamControl = camera.gameObject.AddComponent<RtsCameraControl>();
                        }

                        if (mxCamControl != null)
                        {
                            // Only x and y of the local position are used, with z forced to 0; for
                            // example, a pos of (12, 30, 5) jumps to (12, 30, 0).
                            mxCamControl.JumpTo(new Vector3(pos.x, pos.y, 0), false);
                            return true;
                        }
                    }
                }
                else
                {
                    // Outside the main city scene, the city with MainCityUID is opened and pos is
                    // handed over. True is returned at once, without waiting for the scene.
                    API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, pos);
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
