/*
 * Describes a land occupation task and leads the player to a free world tile that fits it.
 * CriteriaInfo has the form "resType:resLevel", where a type of -1 accepts any type.
 * ResolveCriteriaSingle shows the level, a block name from ResourcesBlockSerializer and the
 * progress. LocationTask stores mainInfo in taskMainInfo. If SceneType.MainScene is current, it
 * searches at once with GotoPos. Otherwise it opens the world scene at the main city and waits for
 * OnEffectPlayCompleteReverse, after which a one-second timer runs GotoPos. GotoPos sends
 * WorldMap_GotoCityByPos for the first fitting tile near the main city.
 */
using System;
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
    public class TaskLandOccupy : TaskTypeBase
    {
        private string Fromat = "TaskLandOccupy";
        public TaskLandOccupy() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_LAND_OCCUPY;
        }

        /// <summary>
        /// Cache behind iconSerializer, filled on first access and reused after that. While
        /// GetSerializer returns null, each access tries again.
        /// </summary>
        ResourcesBlockSerializer _iconSerializer;
        ResourcesBlockSerializer iconSerializer
        {
            get
            {
                if (_iconSerializer == null)
                {
                    _iconSerializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
                }
                return _iconSerializer;
            }
        }

        public override void Init()
        {

        }
        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                int resLv = 0;
                int resType = 0;
                var taskStr = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                string resName = string.Empty;
                // Only two parts give text. "-1:3" shows the "Arbitrary" task text as the name
                // with level 3, while "2:3" asks the serializer for the name of type 2 at level 3.
                // Any other count returns an empty string.
                if (taskStr.Length == 2)
                {
                    resType = API.StringHelper.IntParse(taskStr[0], 0);
                    resLv = API.StringHelper.IntParse(taskStr[1], 0);
                    if(resType == -1)
                    {
                        resName = API.Text.GetTaskString("Arbitrary");
                    }
                    else
                        resName = GetResTypeName(resType, resLv);

                    return API.Text.GetTaskString(Fromat, resLv, resName, taskData.CurrentProgress, taskData.TotalProgress);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Set by LocationTask and read later by GotoPos and OnGuidePanel, which may run after a
        /// scene change. It must be set before either of them runs.
        /// </summary>
        private TaskMainInfo taskMainInfo;
        private string GetResTypeName(int ResType, int ResLevel)
        {
            if (iconSerializer != null)
            {
                return iconSerializer.GetBlockName(ResType, ResLevel);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true as soon as the scene change is requested, before any tile is found. Only in
        /// SceneType.MainScene does the result tell whether a tile was found.
        /// </summary>
        public override bool LocationTask(TaskMainInfo mainInfo)
        {
            taskMainInfo = mainInfo;
            if (API.Scene.CurSceneType != GameLogic.Manager.SceneManager.SceneType.MainScene)
            {
                // Registered before the scene change is requested, so the search waits for that
                // event.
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
            if (taskMainInfo == null)
            {
                LogHelper.LogWarning("TaskMainInfo.GotoPos taskMainInfo is NULL");
                return false;
            }

            // CriteriaInfo is parsed again from the stored taskMainInfo, since that is the only
            // input this method has.
            var taskStr = API.StringHelper.Split(taskMainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
            if (taskStr.Length != 2)
            {
                LogHelper.LogWarning("TaskMainInfo.CriteriaInfo is NULL at id = " + taskMainInfo.TaskID);
                return false;
            }

            int resType = API.StringHelper.IntParse(taskStr[0], 0);
            int resLv = API.StringHelper.IntParse(taskStr[1], 0);

            bool bArbitrary = (resType == -1);
            // The main city tile's area supplies the candidate coordinates. A missing tile or
            // empty area data ends the search with false.
            Tile tile = WorldMapManager.Instance.GetTileByDataCoord(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
            if (tile != null)
            {
                List<IntVector2> areaData = tile.area.GetTilesData();
                if (areaData != null && areaData.Count > 0)
                {
                    for (int i = 0; i < areaData.Count; i++)
                    {
                        tile = WorldMapManager.Instance.GetTileByDataCoord(areaData[i].x, areaData[i].y);
                        if (tile == null) continue;
                        TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)tile.dataX, (ushort)tile.dataY);
                        WorldBuildInfo worldData = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)tile.dataX, (ushort)tile.dataY);
                        // A candidate must belong to no one, hold no treasure box and have no
                        // world building. The first one in areaData order that also matches the
                        // level, and the type unless resType is -1, is chosen.
                        if (tileInfo != null && tileInfo.Adscription == TileAds.GRID_BELONG_NULL && !tileInfo.bTreasureBox() && worldData == null)
                        {
                            if (bArbitrary)
                            {
                                if (tile.resLevel == resLv)
                                {
                                    // The payload carries the tile's data coordinates, x first,
                                    // then y.
                                    VarStore store = VarStore.CreateVarStore();
                                    store.AddInt(tile.dataX);
                                    store.AddInt(tile.dataY);
                                    API.Event.Send(EventDefine.WorldMap_GotoCityByPos, store);
                                    OnGuidePanel();
                                    return true;
                                }
                            }
                            else
                            {
                                if (tile.resLevel == resLv && tile.resId == resType)
                                {
                                    VarStore store = VarStore.CreateVarStore();
                                    store.AddInt(tile.dataX);
                                    store.AddInt(tile.dataY);
                                    API.Event.Send(EventDefine.WorldMap_GotoCityByPos, store);
                                    OnGuidePanel();
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the task's client guide only when ClientGuideID is non-zero and GuideDataService
        /// is in its running state.
        /// </summary>
        private void OnGuidePanel()
        {
            if (taskMainInfo.ClientGuideID != 0)
            {
                if(API.DataService.StateRunning<GuideDataService>())
                    API.DataService.Get<GuideDataService>().ShowGuide(taskMainInfo.ClientGuideID);
            }
        }

        private void OnEffectPlayComplete(ObjectEvent oEvent)
        {
            // The handler removes itself first, so later occurrences of the event do not start
            // another search.
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayComplete);
            // The timer named "TaskLandOccupy" calls onDelegate, which runs GotoPos one second
            // after the effect completes.
            Helper.Timer.CreateNormalTimer("TaskLandOccupy", 1.0f, onDelegate);
        }

        void onDelegate(VarStore varStore)
        {
            GotoPos();
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
