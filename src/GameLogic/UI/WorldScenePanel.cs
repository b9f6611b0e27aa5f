/*
 * Drives two recycled scroll lists over the world map: one holds cells for tile coordinates
 * registered through InsertTileNameCoord, the other holds tile-level labels. Registered
 * coordinates build up without duplicates. UpdateUI passes each one through CanShowWorldSceneItem,
 * drops the rejected ones for good, sorts the rest and hands them to the first list as
 * WorldSceneData. The level list is rebuilt from every known tile info that passes
 * CanShowWorldTileLv. Both lists are found lazily by InitScrollRect, which OnStart calls and
 * UpdateUI calls again before using its list.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;

using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Object = System.Object;

namespace Civilization.GameLogic.UI
{
    public class WorldScenePanel : IPanel
    {
        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum PCEvent
        {
            CLOSE = 99001,
        }

        /// <summary>
        /// Cell list for registered coordinates, using WorldSceneItem cells. It stays null if the
        /// child path is missing, and UpdateUI then does nothing.
        /// </summary>
        LoopScrollRect mScrollRect;
        /// <summary>
        /// Cell list for tile-level labels, using WorldSceneTileLvItem cells. UpdateWorldTileLvUI
        /// skips all work while it is null.
        /// </summary>
        LoopScrollRect mTileLvScrollRect;

        /// <summary>
        /// Registered coordinates waiting to be shown. The list grows through InsertTileNameCoord
        /// and shrinks only when UpdateUI finds a coordinate that can no longer be shown.
        /// </summary>
        List<uint> mNamePosList = new List<uint>();

        public WorldScenePanel()
            : base("WorldScenePanel", true)
        { }

        public override void OnStart()
        {
            InitScrollRect();
        }

        private void InitScrollRect()
        {
            // Each list is looked up only while its field is null, so repeat calls are cheap and a
            // lookup that failed earlier is tried again next time.
            if (null == mScrollRect)
            {
                mScrollRect = GetChild<LoopScrollRect>("UI/LoopScrollRect");
                if (null != mScrollRect)
                {
                    mScrollRect.SetCellClass<WorldSceneItem>();
                    mScrollRect.SelectedIndex = 0;
                }
            }

            if (null == mTileLvScrollRect)
            {
                mTileLvScrollRect = GetChild<LoopScrollRect>("UI/TileLVScrollRect");
                if (null != mTileLvScrollRect)
                {
                    mTileLvScrollRect.SetCellClass<WorldSceneTileLvItem>();
                    mTileLvScrollRect.SelectedIndex = 0;
                }
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
        }

        public void InsertTileNameCoord(uint coord)
        {
            if (null == mNamePosList)
            {
                mNamePosList = new List<uint>();
            }

            // The linear Contains check keeps each coordinate once, so registering the same
            // coordinate twice still yields one cell.
            if (!mNamePosList.Contains(coord))
            {
                mNamePosList.Add(coord);
            }
        }

        /// <summary>
        /// A coordinate keeps its cell only if its tile has info and a top container. A building
        /// tile passes on the building's own coordinate, a bare tile passes when NeedToShowTileItem
        /// says so, and either kind also passes when armies stand on the grid.
        /// </summary>
        bool CanShowWorldSceneItem(uint coord)
        {
            var tileInfo = GameLogic.Scene.World.WorldMapManager.Instance.WorldTile.GetTileInfo(coord);

            if (tileInfo != null)
            {
                // 如果玩家视野中看不到该节点,就不显示信息
                var container = GameLogic.Scene.World.WorldMapManager.Instance.GetTopContainer((int)tileInfo.ServerX, (int)tileInfo.ServerY);
                if (container == null)
                {
                    return false;
                }

                if (tileInfo.BuildId > 0)
                {
                    var buildInfo = GameLogic.Scene.World.WorldMapManager.Instance.WorldBuild.GetBuildInfo(coord);

                    // 只有城
                    if (null != buildInfo)
                    {
                        var fogSvr = API.DataService.Get<Service.FogWarService>();

                        // S-type cities skip the fog check. Other cities, like bare tiles below,
                        // are rejected when the fog service reports the tile outside the player's
                        // regions, and a missing fog service lets the tile through.
                        if (buildInfo.CityType != Scene.World.CityType.CONF_CITY_TYPE_S
                            && fogSvr != null
                            && fogSvr.bHasMyRegion((int)tileInfo.ServerX, (int)tileInfo.ServerY) == false)
                        {
                            return false;
                        }

                        // 同一个城池，只允许1格刷新Item
                        // 是否在中间格
                        if (buildInfo.Coord == coord)
                        {
                            // Off-center tiles of a city do not return here and fall through to
                            // the army check, so a city without armies gets one cell.
                            return true;
                        }
                    }
                }
                // 没有城
                else
                {
                    var fogSvr = API.DataService.Get<Service.FogWarService>();

                    if (fogSvr != null && fogSvr.bHasMyRegion((int)tileInfo.ServerX, (int)tileInfo.ServerY) == false)
                    {
                        return false;
                    }

                    // 需要显示Coord
                    if (Service.WorldSceneItemFun.NeedToShowTileItem(coord) == true)
                    {
                        return true;
                    }
                }

                // This is reached by off-center city tiles, tiles whose building info is missing,
                // and bare tiles not flagged by NeedToShowTileItem; any army state on the grid
                // still earns them a cell.
                Dictionary<Scene.World.ArmyStateOnGrid, ServerData.ArmyPosBase> armyDatas = Service.WorldSceneItemFun.CreateArmyStatusOnGrid(tileInfo);

                if (null != armyDatas && armyDatas.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        //! 判断携带等级是否需要显示
        bool CanShowWorldTileLv(Tile tile)
        {
            if (tile == null)
            {
                return false;
            }

            // Keeps tiles within 30 columns and 20 rows of the current data coordinate. With
            // CurDataCoord.x at 100, a tile at dataX 131 gives 31 and is rejected, while one at
            // 130 passes.
            if (Mathf.Abs(Scene.World.WorldMapManager.Instance.CurDataCoord.x - tile.dataX) > 30 ||
                Mathf.Abs(Scene.World.WorldMapManager.Instance.CurDataCoord.y - tile.dataY) > 20)
            {
                return false;
            }
            // 只显示2级以上
            if (tile.resLevel < 2)
            {
                return false;
            }

            // 如果有建筑,就不显示
            var tileInfo = GameLogic.Scene.World.WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)tile.dataX, (ushort)tile.dataY);
            // A tile with no info is judged only by distance and resLevel. With info, a building
            // or an info level below 2 also rejects it.
            if (tileInfo != null)
            {
                if (tileInfo.BuildId > 0)
                {
                    return false;
                }
                // 只显示2级以上
                if (tileInfo.Level < 2)
                {
                    return false;
                }
            }
            return true;
        }

        //! 判断携带等级是否需要显示
        bool CanShowWorldTileLv(Scene.World.TileInfo tileInfo)
        {
            if (tileInfo == null)
            {
                return false;
            }
            // Horizontal reach scales with the screen's shape. At 1920x1080 the aspect is about
            // 1.78, so tiles up to about 17.8 columns away pass, while rows stay limited to 10.
            float fAspect = Screen.width / (float)Screen.height;

            if (Mathf.Abs(Scene.World.WorldMapManager.Instance.CurDataCoord.x - tileInfo.ServerX) > 10 * fAspect ||
                Mathf.Abs(Scene.World.WorldMapManager.Instance.CurDataCoord.y - tileInfo.ServerY) > 10)
            {
                return false;
            }

            // 如果有建筑,就不显示
            if (tileInfo != null)
            {
                if (tileInfo.BuildId > 0)
                {
                    return false;
                }
                // 只显示2级以上
                if (tileInfo.Level < 2)
                {
                    return false;
                }

                // Treasure-box tiles get no level label even when the level and building checks
                // pass.
                if (tileInfo.bTreasureBox())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the coordinate cell list. Outside the main scene, or while a guide is active,
        /// it empties the visible cells and returns, leaving the registered coordinates untouched
        /// for a later call.
        /// </summary>
        public void UpdateUI()
        {
            if (null == mNamePosList)
                return;

            InitScrollRect();

            if (null == mScrollRect)
                return;

            if (API.Scene.CurSceneType != Manager.SceneManager.SceneType.MainScene)
            {
                mScrollRect.ClearCells(false);
                return;
            }

            // 引导中,不要显示
            var svr = API.DataService.Get<Service.GuideDataService>();
            if (svr != null && svr.HasGuide())
            {
                mScrollRect.ClearCells(false);
                return;
            }


            // 清理Actor
            Service.WorldSceneItemFun.ClearAllActor();

            List<WorldSceneData> datas = new List<WorldSceneData>();

            // Walking backwards lets RemoveAt drop a rejected coordinate without shifting the
            // indices still to be visited. Because of this, datas fills in reverse registration
            // order until the sort.
            for (int i = mNamePosList.Count - 1; i >= 0; --i)
            {
                if (CanShowWorldSceneItem(mNamePosList[i]))
                {
                    datas.Add(new WorldSceneData(mNamePosList[i], Canvas));
                }
                else
                {
                    mNamePosList.RemoveAt(i);
                    continue;
                }
            }
            // 重新按Y排序
            datas.Sort(SortWorldSceneList);

            // The cells are filled from a new ArrayList built from the sorted data, and
            // RefreshCells then redraws them.
            mScrollRect.SetObjectsToFill(new ArrayList(datas));
            mScrollRect.RefreshCells();
        }

        // 更新世界携带地块
        void UpdateWorldTileLvUI()
        {
            if (null != mTileLvScrollRect)
            {
                List<WorldSceneTileLvData> datas = new List<WorldSceneTileLvData>();
                // Every tile info held by the world tile store is scanned on each call, so the
                // cost grows with the loaded map. Null entries are skipped.
                Dictionary<uint, Scene.World.TileInfo> infos = GameLogic.Scene.World.WorldMapManager.Instance.WorldTile.WorldTileInfos;
                if (infos != null)
                {
                    Scene.World.TileInfo pInfo = null;
                    foreach (var kv in infos)
                    {
                        pInfo = kv.Value;
                        if (pInfo == null)
                        {
                            continue;
                        }

                        if (CanShowWorldTileLv(pInfo))
                        {
                            datas.Add(new WorldSceneTileLvData(pInfo.Coord, Canvas));
                        }
                    }
                }

                mTileLvScrollRect.SetObjectsToFill(new ArrayList(datas));
                mTileLvScrollRect.RefreshCells();
            }
        }

        /// <summary>
        /// Sorts in ascending numeric order of mTileCoord. A null entry compares equal to anything,
        /// so its place is left to the sort.
        /// </summary>
        int SortWorldSceneList(WorldSceneData l, WorldSceneData r)
        {
            if (l == null || r == null)
            {
                return 0;
            }

            return l.mTileCoord.CompareTo(r.mTileCoord);
        }

        /// <summary>
        /// Empties the visible coordinate cells but keeps mNamePosList, so the next UpdateUI can
        /// show the same coordinates again.
        /// </summary>
        public void ClearTileName()
        {
            if (null != mScrollRect)
            {
                mScrollRect.ClearCells(false);
                mScrollRect.RefreshCells();
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Clearing the reference makes a later InitScrollRect look the list up again instead of
        /// reusing the old one.
        /// </summary>
        public override void OnDestroy()
        {
            if (null != mScrollRect)
            {
                mScrollRect = null;
            }

            base.OnDestroy();
        }

        void OnClickBtnCloseHandler()
        {
            // Raises the CLOSE event for listeners of this panel's events.
            DispatchEvent(new UIEvent((int)PCEvent.CLOSE, null));
        }
    }
}
