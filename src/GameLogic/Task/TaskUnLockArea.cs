/*
 * Task type for unlocking a resource area: it turns a task's criteria string into display text and
 * moves the player's view to the task's position. ResolveCriteriaSingle reads the area type from
 * the second ':'-separated field of the criteria info and maps it to a localized area name through
 * GetAreaType. The progress numbers it shows come from the server task data. LocationTask pans the
 * main-city camera when that scene is already open, and otherwise asks the UI to open the main
 * city at that position.
 */
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Logic.InnerCity;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    ///  解锁跳转资源区域的任务类
    /// </summary>
    public class TaskUnLockArea : TaskTypeBase
    {
        string Fromat = "TaskUnLockArea";
        public TaskUnLockArea()
        {
            // Set in the constructor so the type is known as soon as TaskTypeFactory creates the
            // instance, since Init here is empty.
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_UNLOCK_AREA;
        }
        public override void Init()
        {
            
        }
        public override string ResolveCriteriaSingle(GameLogic.ServerData.TaskData taskData, GameLogic.Xml.Serializer.TaskMainInfo mainInfo)
        {
            if (taskData!=null&&mainInfo!=null&&!string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                var curProgress=0;
                var totalProgress=0;
                string[] result = GameLogic.API.StringHelper.Split(mainInfo.CriteriaInfo, new char[]
                {
                    ':'
                }, System.StringSplitOptions.RemoveEmptyEntries);
                
                // Only a criteria string with exactly two non-empty fields is read. Anything else
                // leaves both values at 0, and area type 0 is then looked up like any other value.
                // For example, "1:N" sets totalProgress to N, and the label depends only on N.
                if (result.Length == 2)
                {
                    curProgress=GameLogic.API.StringHelper.IntParse(result[0], 0);
                    totalProgress=GameLogic.API.StringHelper.IntParse(result[1], 0);
                }
                // The progress figures come from taskData, not from the criteria string, so the
                // fields parsed above affect only the area name.
                return API.Text.GetTaskString(Fromat,GetAreaType(totalProgress),taskData.CurrentProgress,taskData.TotalProgress);
            }
            return string.Empty;
        }

        string GetAreaType(int areaType)
        {
            string TypeStr = string.Empty;
                // Each resource and its worker value share one UI string key. Any other value
                // returns an empty name rather than failing.
                switch ((CityResourceType)areaType)
                {
                    //农田
                    case CityResourceType.CRT_FARM:
                    case CityResourceType.CRT_FARMER:
                        {
                            TypeStr = API.Text.GetUIString("Farm");
                        }
                        break;
                    //原木
                    case CityResourceType.CRT_LOG:
                    case CityResourceType.CRT_LOGGERMAN:
                        {
                            TypeStr = API.Text.GetUIString("LumberYard");
                        }
                        break;
                    //银矿
                    case CityResourceType.CRT_SILVERORE:
                    case CityResourceType.CRT_SILVERMINER:
                        {
                            TypeStr = API.Text.GetUIString("MiningField");
                        }
                        break;
                    //矿石
                    case CityResourceType.CRT_ORE:
                    case CityResourceType.CRT_MINER:
                        {
                            TypeStr = API.Text.GetUIString("Quarry");
                        }
                        break;    
                    default:
                        break;
                }
            return TypeStr;
        }
        
         /// <summary>
        /// 任务定位
        /// </summary>
        /// <returns></returns>
        public override bool LocationTask(TaskMainInfo mainInfo)
        {
            if (mainInfo != null && mainInfo.NeedLoc)
            {
                // 主城
                Vector3 uiCityPosition = GetLocalPosition(mainInfo.Position);
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                {
                    Camera camera = API.Camera.MainCityCamera;
                    if (camera != null)
                    {
                        var ctrl = camera.GetComponent<RtsCameraControl>();
                        // A missing RtsCameraControl is added to the camera so the jump can still
                        // happen; z is forced to 0 for the jump target.
                        if(ctrl == null)
                        {
                            ctrl = camera.gameObject.AddComponent<RtsCameraControl>();
                        }
                        if (ctrl != null)
                        {
                            ctrl.JumpTo(new Vector3(uiCityPosition.x, uiCityPosition.y, 0));
                            return true;
                        }
                    }
                }
                else
                {

                    // Outside the main-city scene this always reports success, after handing the
                    // player's main city ID and the target position to GotoCityScene.
                    API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, uiCityPosition);
                    return true;
                }
            }
            // False is returned when mainInfo is null, when no location is needed, or when the
            // main-city camera is missing.
            return false;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
