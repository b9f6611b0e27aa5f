/*
 * Abstract base for task types. Each subclass sets its TaskCriteriaType in its constructor and
 * supplies ResolveCriteriaSingle, which formats the criteria line from TaskData progress and
 * TaskMainInfo.CriteriaInfo. The base offers a default description built from the task's
 * description key, and a chunk-to-position helper for subclasses that move the camera. Its default
 * LocationTask tries a GoTo ID first and may then open a UI panel found by reflection. Init and
 * Destroy are the lifecycle hooks, and Destroy does nothing here.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Tools;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Logic.InnerCity;
using System;
using System.Reflection;
using UnityEngine;
namespace Civilization.GameLogic.Task {
    public abstract class TaskTypeBase {
        /// <summary>
        /// 任务准则类型
        /// </summary>
        public TaskCriteriaTypes TaskCriteriaType { get; protected set; }
        public TaskTypeBase() {

        }
        public abstract void Init();
        /// <summary>
        /// 任务详细准则
        /// </summary>
        /// <param name="taskData"></param>
        /// <param name="mainInfo"></param>
        /// <returns></returns>
        public abstract string ResolveCriteriaSingle(TaskData taskData ,TaskMainInfo mainInfo) ;
        /// <summary>
        /// 获取任务局部坐标
        /// </summary>
        /// <param name="chunkID"></param>
        /// <returns></returns>
        protected Vector3 GetLocalPosition(int chunkID) {
          Vector3 pos = Vector3.zero;
          // The task data service is asked only while it is running; otherwise the scene fallback
          // below is used.
          if (API.DataService.StateRunning<TaskDataService>()) {
              TaskDataService dataser = API.DataService.Get<TaskDataService>();
              if (dataser!=null)
              {
                   pos =  dataser.GetInnerCityChunckPosition(chunkID);
              }
          }
          // Vector3.zero doubles as "not found", so a chunk really at the origin also triggers the
          // NPC birth position fallback.
          if (pos == Vector3.zero) {
              MainCitySceneService sceneser = API.SceneService.Get<MainCitySceneService>();
              if (sceneser != null && sceneser.SceneHelper!=null) {
                  pos = sceneser.SceneHelper.GetNpcBronPosition(chunkID);
              }
          }
          return pos;
        }
        /// <summary>
        /// 任务的引导（一般为任务描述或为任务准则）
        /// </summary>
        /// <param name="taskData"></param>
        /// <returns></returns>
        public virtual string ResolveDes(TaskData taskData, TaskMainInfo mainInfo) {
            // Only the task's description key is passed, with no values to insert; subclasses
            // override this to add region names and progress.
            return API.Text.GetTaskString(TaskDefine.TaskDes(taskData.TaskID));
        }
        /// <summary>
        /// 定位任务
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public virtual bool LocationTask(TaskMainInfo info) {
            if (info!=null) {
                // A positive GoToID is tried first; if GoTo reports failure, the panel path below
                // is still checked.
                if (info.GoToID > 0) {
                    if (API.GoToTools.GoTo(info.GoToID ,new Civilization.GameLogic.Tools.GoToTools.OtherGoToData { taskID = info.TaskID })) {
                        return true;
                    }
                }
                // The panel path runs only for tasks that need location but have no Position
                // chunk.
                if (info.NeedLoc && info.Position == 0) {
                    // PanelName must have exactly two comma-separated parts, and only the second
                    // is used, as a class name in the Civilization.GameLogic.Service namespace;
                    // "A,B" gives "Civilization.GameLogic.Service.B".
                    string[] temspace = API.StringHelper.Split(info.PanelName, ',', StringSplitOptions.RemoveEmptyEntries);
                    if (temspace.Length == 2)
                    {

                        string manger = temspace[1];
                        string RealyName = "Civilization.GameLogic.Service." + manger;
                        // CreateInstance searches only the executing assembly and needs a public
                        // parameterless constructor; it returns null when the type is not found.
                        object temInstance = Assembly.GetExecutingAssembly().CreateInstance(RealyName);
                        if (temInstance == null)
                        {
                            LogHelper.LogError("Open Panel is Error! by PanelName="+manger);
                            return false;
                        }
                        var type = temInstance.GetType();
                        // Only the type is passed to the UI service; the created instance is not
                        // used further.
                        API.UIService.Open(type);
                    }
                }
            }
            // Returns false even after a panel is opened; true comes only from a successful GoTo.
            return false;
        }
        /// <summary>
        /// 销毁
        /// </summary>
        public virtual void Destroy() {
        }
    }
}
