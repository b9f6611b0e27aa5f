/*
 * Describes a land sweep task and leads the player to one of their own unbuilt tiles near the main
 * city. ResolveCriteriaSingle shows only current and total progress. LocationTask keeps mainInfo
 * in taskMainInfo. Outside SceneType.MainScene, it opens the world scene at the main city and
 * waits for OnEffectPlayCompleteReverse, then GotoPos runs at once without a timer. GotoPos sends
 * WorldMap_GotoCityByPos for the first matching tile and shows the task's guide.
 */
using UnityEngine;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Manager;
using Civilization.Logic;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Delegate;
using System.Collections.Generic;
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
    public class TaskLandSweep : TaskTypeBase
    {
        private string Fromat = "TaskLandSweep";
        public TaskLandSweep() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_LAND_SWEEP;
        }

        public override void Init()
        {

        }

        /// <summary>
        /// Shared between LocationTask and the later GotoPos and OnGuidePanel calls, so it must be
        /// set before they run.
        /// </summary>
        TaskMainInfo taskMainInfo;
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
            taskMainInfo = mainInfo;
            // Returns true once the scene change is requested. In SceneType.MainScene, the result
            // is whether a tile was found.
            if (API.Scene.CurSceneType != GameLogic.Manager.SceneManager.SceneType.MainScene)
            {
                API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayComplete);
                API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                return true;
            }
            else
            {
                return GotoPos();
            }
        }

        private bool GotoPos()
        {
            Tile tile = WorldMapManager.Instance.GetTileByDataCoord(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
            // Candidates are the coordinates of the main city tile's area, taken in list order.
            List<IntVector2> areaData = tile.area.GetTilesData();
            for (int i = 0; i < areaData.Count; i++)
            {
                TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)areaData[i].x,(ushort)areaData[i].y);
                // A tile qualifies when its Adscription is GRID_BELONG_SELF and its BuildId is 0.
                // CriteriaInfo plays no part in the choice.
                if ( tileInfo != null  && tileInfo.Adscription == TileAds.GRID_BELONG_SELF && tileInfo.BuildId == 0)
                {
                    VarStore store = VarStore.CreateVarStore();
                    // The payload carries the tile info's server coordinates, x first, then y.
                    store.AddInt(tileInfo.ServerX);
                    store.AddInt(tileInfo.ServerY);
                    API.Event.Send(EventDefine.WorldMap_GotoCityByPos, store);
                    OnGuidePanel();
                    return true;
                }
            }

            return false;
        }

        private void OnGuidePanel()
        {
            // The guide is shown only for a non-zero ClientGuideID while GuideDataService is
            // running.
            if (taskMainInfo.ClientGuideID != 0)
            {
                if (API.DataService.StateRunning<GuideDataService>())
                    API.DataService.Get<GuideDataService>().ShowGuide(taskMainInfo.ClientGuideID);
            }
        }

        private void OnEffectPlayComplete(ObjectEvent oEvent)
        {
            // Removed before searching, so this registration triggers the search only once.
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayComplete);
            GotoPos();
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
