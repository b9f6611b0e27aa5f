/*
 * Formats the reserve-recruit criterion, moves the player to its place in the main city, then
 * opens a client guide. LocationTask stores the main info in a field that GotoPos and OnGuidePanel
 * read, so it must run before either. In the main city scene it jumps the camera at once.
 * Otherwise it subscribes to the reverse effect-complete event and requests the city scene; the
 * handler then does the jump once the effect finishes.
 */
using System.Collections.Generic;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskRedifRecruit : TaskTypeBase
    {
        private string Fromat = "TaskRedifRecruit";
        /// <summary>
        /// Set by LocationTask and read later, possibly from the event handler after a scene
        /// change.
        /// </summary>
        private TaskMainInfo taskMainInfo;
        public TaskRedifRecruit()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_REDIF_RECRUIT;
        }

         public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                return API.Text.GetTaskString(Fromat, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }

        public override bool LocationTask(TaskMainInfo mainInfo)
        {
            // No NeedLoc check is made here; any non-null info is located.
            if (mainInfo != null)
            {
                taskMainInfo = mainInfo;
                Vector3 locationpos = GetLocalPosition(mainInfo.Position);
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                {
                    return GotoPos();
                }
                else
                {
                    // Registered before the scene change is requested, so the handler is in place
                    // when the transition effect completes.
                    API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayComplete);
                    API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, locationpos);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 到达指定地点
        /// </summary>
        private bool GotoPos()
        {
            Camera tmepCamera = API.Camera.MainCityCamera;
            if (tmepCamera != null)
            {
                Logic.InnerCity.RtsCameraControl rtsControl = tmepCamera.GetComponent<Logic.InnerCity.RtsCameraControl>();
                if (rtsControl == null)
                {
                    rtsControl = tmepCamera.gameObject.AddComponent<Logic.InnerCity.RtsCameraControl>();
                }
                if (rtsControl != null)
                {
                    Vector3 locationpos = GetLocalPosition(taskMainInfo.Position);
                    rtsControl.JumpTo(new Vector3(locationpos.x, locationpos.y, 0), false);
                    OnGuidePanel();
                    return true;
                }
            }
            // The guide is still shown when the camera cannot be moved, and false is then
            // returned.
            OnGuidePanel();
            return false;
        }

        /// <summary>
        /// 启动引导界面
        /// </summary>
        private void OnGuidePanel()
        {
            // Nothing is shown when ClientGuideID is 0 or the guide service is not running.
            if (taskMainInfo.ClientGuideID != 0)
            {
                if (API.DataService.StateRunning<GuideDataService>())
                {
                    API.DataService.Get<GuideDataService>().ShowGuide(taskMainInfo.ClientGuideID, false);
                }
            }
        }
        /// <summary>
        /// 动画播放完成
        /// </summary>
        private void OnEffectPlayComplete(Event.ObjectEvent oEvent)
        {
            // Removing itself first makes the handler one-shot, so later effect completions do not
            // repeat the jump.
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayComplete);
            GotoPos();
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
