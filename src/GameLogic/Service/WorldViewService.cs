/*
 * Controls which world-map areas and tiles are visible. The unlock record feeds a list of unlocked
 * ids through a change callback, and each change schedules a visibility refresh on the next frame.
 * UpdateViewValue goes through the areas currently in view. It shows an area whose province is
 * unlocked. When the area is not unlocked, an area whose region belongs to the player or the
 * player's guild is shown and any other region is hidden. When army lighting is on, it also
 * reveals patches around friendly marches and owned tiles, then applies the whole set at once.
 * UpdateArmyVisiblePos compares march positions with the previous frame and calls UpdateViewValue
 * again only when they differ.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.SystemSetting;
using Civilization.Launch.Helpers;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class WorldViewService : BaseService
    {
        /// <summary>
        /// Source of the unlocked ids; Start registers OnUnlockFogAreaRecordChange on it so the
        /// list below follows its adds and removals.
        /// </summary>
        private UnlockViewRecord mUnlockViewRecord = null;

        // 解锁的视野列表
        private List<ushort> mUnlockViewList = null;

        // 上次更新行军的位置 做记录用
        private List<Vector3> mMarchViewList = null;

        /// <summary>
        /// Returns the live list, which is null after Destroy.
        /// </summary>
        public List<ushort> UnlockViewList
        {
            get
            {
                return mUnlockViewList;
            }
        }

        public override bool Create()
        {
            if (base.Create())
            {
                mUnlockViewRecord = new UnlockViewRecord();
                mUnlockViewList = new List<ushort>();
                mMarchViewList = new List<Vector3>();
                return true;
            }

            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mUnlockViewRecord.RegistCallback(new DelegateFunction<UnlockViewInfo>(OnUnlockFogAreaRecordChange));
                mUnlockViewRecord.QueryData();
                return true;
            }

            return false;
        }

        //初始化视野
        public void SetViewValue()
        {
            // Without the map manager nothing is copied, so this must run once the world map
            // exists.
            if (WorldMapManager.Instance == null)
            {
                LogHelper.LogError("WorldMapManager is NULL at FogWarService.SetFogWarValue()");
                return;
            }

            // Copies the record's area ids into the list, skipping any already present, so calling
            // this again after the callback has run adds no duplicates.
            for (int i = 0; i < mUnlockViewRecord.Data.Count; i++)
            {
                if (!mUnlockViewList.Contains(mUnlockViewRecord.Data[i].sAreaID))
                {
                    mUnlockViewList.Add(mUnlockViewRecord.Data[i].sAreaID);
                }
            }
        }


        //每一帧更新视野
        public void UpdateViewValue()
        {
            if (WorldMapManager.Instance == null || WorldMapManager.Instance.TileMap == null)
            {
                return;
            }

            Dictionary<ushort, int> list = WorldMapManager.Instance.TileMap.curViewAreaIds;
            foreach (KeyValuePair<ushort, int> pair in list)
            {
                // Area id 0 is skipped and gets no visibility change.
                if (pair.Key == 0)
                {
                    continue;
                }
                // The province id normally comes straight from the area id; areas of type K are
                // remapped below.
                Area area = WorldMapManager.Instance.GetArea(pair.Key);
                int provinceId = WorldMapManager.Instance.GetRegionProvinceId(pair.Key);
                if (area != null)
                {
                    // For a type-K area, the area's centre is converted from mini-map to data
                    // coordinates, and the area found there on the first tile map supplies the
                    // province id instead.
                    if (area.type == AreaType.K)
                    {
                        IntVector2 dataPos =
                            WorldMapManager.Instance.MiniMapCoordToData(new IntVector2(area.center.x, area.center.y));
                        ushort awBigAreaId = TileMap.list[0].mapData.GetAreaAt(dataPos.x, dataPos.y, true);
                        Area bigArea = TileMap.list[0].mapData.GetAreaByIndex(awBigAreaId);
                        if (bigArea != null)
                        {
                            provinceId = WorldMapManager.Instance.GetRegionProvinceId(bigArea.index);
                        }
                    }
                }

                // Unlocked provinces are always shown, whatever the region's ownership.
                if (mUnlockViewList != null && mUnlockViewList.Contains((ushort)provinceId))
                {
                    WorldMapManager.Instance.SetAreaVisible(pair.Key, true);
                }
                else if (area != null && API.DataService.StateRunning<WorldRegionService>())
                {
                    // If the region lookup returns null, SetAreaVisible is not called, so the area
                    // keeps whatever state it already had.
                    RegionState region = API.DataService.Get<WorldRegionService>().GetRegion(area.index);
                    if (region != null)
                    {
                        RegionRelationLogic logic = API.MapRelationTools.GetRegionRelationLogic(region);
                        if (logic == RegionRelationLogic.GUILD_RELATION_SAME ||
                            logic == RegionRelationLogic.GUILD_RELATION_SELF)
                        {
                            WorldMapManager.Instance.SetAreaVisible(pair.Key, true);
                        }
                        else
                        {
                            WorldMapManager.Instance.SetAreaVisible(pair.Key, false);
                        }
                    }
                }
            }

            // Any lighting level above Close reveals the surroundings of friendly marches and
            // owned tiles on top of the area visibility.
            if (API.Setting.ArmyLighting > SystemSettingManager.ArmyLightingEnum.Close)
            {
                List<MarchObject> marchObjects = API.SceneService.Get<WorldSceneService>().GetMovingMarchObjects();
                if (marchObjects != null)
                {
                    for (int i = 0; i < marchObjects.Count; i++)
                    {
                        // A march whose data is null skips both relation filters and is revealed.
                        if (marchObjects[i].data != null)
                        {
                            // Guild marches are revealed only at High, while alliance marches are
                            // revealed at any level above Close; every other relation is skipped.
                            if (marchObjects[i].data.relation == MarchInfo.Relation.REL_TYPE_GUILD &&
                                API.Setting.ArmyLighting != SystemSettingManager.ArmyLightingEnum.High)
                            {
                                continue;
                            }

                            if (marchObjects[i].data.relation != MarchInfo.Relation.REL_TYPE_ALLIANCE &&
                                marchObjects[i].data.relation != MarchInfo.Relation.REL_TYPE_GUILD)
                            {
                                continue;
                            }
                        }

                        Vector3 pos = marchObjects[i].WorldPos;
                        // A zero world position is taken as having no location and is not
                        // revealed.
                        if (pos != Vector3.zero)
                        {
                            Vector3 tilePos = WorldPos2TilePos(new Vector3(pos.x, pos.y));
                            SetPosVisible(tilePos, true);
                        }
                    }
                }

                Dictionary<uint, TileInfo> wTile = WorldMapManager.Instance.WorldTile.WorldTileInfos;
                if (wTile != null)
                {
                    foreach (KeyValuePair<uint, TileInfo> tilePair in wTile)
                    {
                        // Only tiles at or above the NOT_BREAK_ALTAR state count. They are
                        // revealed if the player owns them, or at High or above if their alliance
                        // name matches a non-empty guild name.
                        if (tilePair.Value.State >= TileObject.TileState.NOT_BREAK_ALTAR)
                        {
                            if (tilePair.Value.PlayerName == API.Role.Name ||
                                (API.Setting.ArmyLighting >= SystemSettingManager.ArmyLightingEnum.High &&
                                 !string.IsNullOrEmpty(API.Role.GuildName) &&
                                 tilePair.Value.AllianceName == API.Role.GuildName))
                            {
                                SetPosVisible(new Vector3(tilePair.Value.ServerX, tilePair.Value.ServerY), true);
                            }
                        }
                    }
                }
            }

            // The SetAreaVisible and SetPosVisible calls above are applied here in one step, after
            // all of them have been made.
            WorldMapManager.Instance.ApplyAreaVisibleSet();
        }

        //世界坐标转为tile坐标
        private Vector3 WorldPos2TilePos(Vector3 worldPos)
        {
            // Goes world position, then UI position truncated to whole numbers, then data tile
            // coordinates; z is dropped.
            Vector3 uiPos = WorldMapManager.Instance.TileMap.WorldPos2UIPos(worldPos);
            int x = 0, y = 0;
            WorldMapManager.Instance.TileMap.GetDataCoordByUIPos((int)uiPos.x, (int)uiPos.y, ref x, ref y);
            return new Vector3(x, y);
        }

        //根据tile 坐标设置visible
        private void SetPosVisible(Vector3 v, bool visible)
        {
            // Marks a 7×7 square centred on the tile without its four corners, 45 tiles in all;
            // for example, v = (10,20) covers x 7–13 and y 17–23 except (7,17), (7,23), (13,17)
            // and (13,23).
            for (int x = -3; x <= 3; x++)
            {
                for (int y = -3; y <= 3; y++)
                {
                    if (Mathf.Abs(x) == 3 && Mathf.Abs(y) == 3)
                    {
                        continue;
                    }

                    WorldMapManager.Instance.SetPosVisible((int)v.x + x, (int)v.y + y, visible);
                }
            }
        }

        //关闭行军灯光效果
        public void DisableArmyLighting()
        {
            // Hides alliance and guild marches whatever the lighting level, and skips marches
            // whose data is null.
            List<Vector3> tempMarchTileList = new List<Vector3>();
            List<MarchObject> marchObjects = API.SceneService.Get<WorldSceneService>().GetMovingMarchObjects();
            if (marchObjects == null)
            {
                return;
            }
            for (int i = 0; i < marchObjects.Count; i++)
            {
                if (marchObjects[i].data != null)
                {
                    if (marchObjects[i].data.relation == MarchInfo.Relation.REL_TYPE_ALLIANCE ||
                        marchObjects[i].data.relation == MarchInfo.Relation.REL_TYPE_GUILD)
                    {
                        tempMarchTileList.Add(WorldPos2TilePos(marchObjects[i].WorldPos));
                    }
                }
            }

            for (int i = 0; i < tempMarchTileList.Count; i++)
            {
                SetPosVisible(tempMarchTileList[i], false);
            }

            Dictionary<uint, TileInfo> wTile = WorldMapManager.Instance.WorldTile.WorldTileInfos;
            if (wTile != null)
            {
                foreach (KeyValuePair<uint, TileInfo> tilePair in wTile)
                {
                    if (tilePair.Value.State >= TileObject.TileState.NOT_BREAK_ALTAR)
                    {
                        // Unlike UpdateViewValue, guild-owned tiles are hidden here without
                        // checking for High, so every tile that either setting could have revealed
                        // gets hidden.
                        if (tilePair.Value.PlayerName == API.Role.Name || (!string.IsNullOrEmpty(API.Role.GuildName) &&
                                                                           tilePair.Value.AllianceName ==
                                                                           API.Role.GuildName))
                        {
                            SetPosVisible(new Vector3(tilePair.Value.ServerX, tilePair.Value.ServerY), false);
                        }
                    }
                }
            }

            WorldMapManager.Instance.ApplyAreaVisibleSet();
        }


        public void UpdateArmyVisiblePos()
        {
            WorldSceneService sceneService = API.SceneService.Get<WorldSceneService>();
            // Returns early after Destroy because the stored march list is null by then, and also
            // when lighting is Close.
            if (mMarchViewList == null || API.Setting.ArmyLighting == SystemSettingManager.ArmyLightingEnum.Close ||
                sceneService == null)
            {
                return;
            }

            List<Vector3> tempMarchTileList = new List<Vector3>();
            List<MarchObject> marchObjects = sceneService.GetMovingMarchObjects();
            if (marchObjects == null)
            {
                return;
            }

            for (int i = 0; i < marchObjects.Count; i++)
            {
                // Matches the march filter in UpdateViewValue, except that marches with null data
                // are left out here.
                if (marchObjects[i].data != null)
                {
                    if ((API.Setting.ArmyLighting == SystemSettingManager.ArmyLightingEnum.High &&
                         marchObjects[i].data.relation == MarchInfo.Relation.REL_TYPE_GUILD) ||
                        marchObjects[i].data.relation == MarchInfo.Relation.REL_TYPE_ALLIANCE)
                    {
                        tempMarchTileList.Add(WorldPos2TilePos(marchObjects[i].WorldPos));
                    }
                }
            }

            bool changed = false;
            // First pass: every old position missing from the current set is hidden. For example,
            // old [(5,5),(8,8)] and new [(5,5)] hides (8,8) and marks a change.
            for (int i = 0; i < mMarchViewList.Count; i++)
            {
                if (!ContainsPos(ref tempMarchTileList, mMarchViewList[i]))
                {
                    changed = true;
                    SetPosVisible(mMarchViewList[i], false);
                }
            }

            // If nothing was hidden, the current set is checked for new positions; old [(5,5)] and
            // new [(5,5),(9,9)] finds (9,9).
            if (!changed)
            {
                for (int i = 0; i < tempMarchTileList.Count; i++)
                {
                    if (!ContainsPos(ref mMarchViewList, tempMarchTileList[i]))
                    {
                        changed = true;
                        break;
                    }
                }
            }

            if (changed)
            {
                // The new list replaces the old one, and UpdateViewValue reveals the current
                // positions and applies all the hides and reveals from above.
                mMarchViewList.Clear();
                mMarchViewList = tempMarchTileList;
                UpdateViewValue();
            }
        }

        /// <summary>
        /// Positions match on exact x and y only; z is ignored. A null list contains nothing.
        /// </summary>
        private bool ContainsPos(ref List<Vector3> l, Vector3 v)
        {
            if (l == null)
            {
                return false;
            }

            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].x == v.x)
                {
                    if (l[i].y == v.y)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Removes the callback so record changes stop updating the list while the service
                // is stopped.
                mUnlockViewRecord.UnRegistCallback(new DelegateFunction<UnlockViewInfo>(OnUnlockFogAreaRecordChange));
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Both lists are released, so UnlockViewList returns null and UpdateArmyVisiblePos
                // returns early after this.
                mUnlockViewList.Clear();
                mUnlockViewList = null;

                if (mMarchViewList != null)
                {
                    mMarchViewList.Clear();
                    mMarchViewList = null;
                }

                return true;
            }

            return false;
        }

        // 重置
        public override bool Reset()
        {
            // Stop then Start unregisters and re-registers the callback and queries the record
            // again; the lists themselves are kept.
            if (base.Reset())
            {
                Stop();
                Start(null);
                return true;
            }

            return false;
        }

        private void OnUnlockFogAreaRecordChange(RecordMode mode, Record<UnlockViewInfo> record, UnlockViewInfo item,
            int row)
        {
            // Add appends the id and Remove takes out its first occurrence; any other mode only
            // triggers the refresh.
            if (mode == RecordMode.ADD)
            {
                mUnlockViewList.Add(item.sAreaID);
            }
            else if (mode == RecordMode.REMOVE)
            {
                mUnlockViewList.Remove(item.sAreaID);
            }

            // The refresh is deferred to the next frame, so the map update runs outside this
            // record callback.
            API.NextFrame.Next(delegate { UpdateViewValue(); }, null);
        }
    }
}
