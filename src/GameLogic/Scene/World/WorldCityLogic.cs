/*
 * Applies server tile and building data to the world map by passing it to the WorldMapManager
 * singleton and the scene services. RefreshBuild is the main entry: it fills in singularity study
 * data, picks the model level, clears queue data for buildings owned by others, registers the
 * building, then creates the city model and updates its protection and fire effects. Each map
 * effect is stored in the manager under a key made of a prefix ("AvoidWar", "Fire" or "Build")
 * plus the coordinate, so the add and remove paths must build the same key. The removal methods
 * clear the 3x3 tiles around a building and drop its record and model. The constructor subscribes
 * to a static Tile callback that Clear removes.
 */
using UnityEngine;
using Civilization.GameLogic.Service;
using Debug = Civilization.Launch.Helpers.LogHelper;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Scene.World
{
    public class WorldCityLogic
    {
        /// <summary>
        /// Looked up on first access and then cached in _styleSerializer.
        /// </summary>
        private Civilization.Lanuch.Serializer.RegionStyleSerializer styleSerializer
        {
            get
            {
                if (_styleSerializer == null)
                    _styleSerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.RegionStyleSerializer>();
                return _styleSerializer;
            }
        }

        private TileMap mTileMap;
        private Lanuch.Serializer.RegionStyleSerializer _styleSerializer;

        public WorldCityLogic(TileMap tileMap)
        {
            mTileMap = tileMap;
            // This is a static event, so the handler keeps this instance referenced until Clear
            // removes it.
            Tile.resVisibleCallback += new Tile.ResVisibleCallback(ShowResCallBack);
        }

        /// <summary>
        /// The body is empty, so the subscription has no effect beyond keeping this instance
        /// referenced.
        /// </summary>
        private void ShowResCallBack(int resType, int resLevel, Tile tile)
        {
        }

        /// <summary>
        /// 更新瓦片数据
        /// </summary>
        /// <param name="tileInfo">Tile info.</param>
        public void RefreshTile(TileInfo tileInfo)
        {
            if (tileInfo == null)
            {
                return;
            }

            API.CommonUI.InsertTileNameCoord(tileInfo.Coord);

            WorldSceneService sceneService = API.SceneService.Get<WorldSceneService>();

            if (sceneService != null && sceneService.mWorldMarch != null)
            {
                // The draw state is only created when both the world scene service and its march
                // component exist; otherwise this step is skipped.
                sceneService.mWorldMarch.TryCreateDrawState(tileInfo.CoolArmyCount, tileInfo.Coord);
            }

            // Runs before SetTileMapAdscrip, which therefore receives the tile after the
            // replacement.
            tileInfo.ReplaceResWithSmallTreasure();

            WorldMapManager.Instance.SetTileMapAdscrip(tileInfo);
        }

        /// <summary>
        /// 创建城池
        /// </summary>
        public void RefreshBuild(WorldBuildInfo buildInfo)
        {
            if (buildInfo == null)
            {
                return;
            }

            WorldSceneService sceneService = API.DataService.Get<WorldSceneService>();
            if (buildInfo.CityType == CityType.CONF_CITY_TYPE_PERSONAL_SINGULARITY)
            {
                SingularityDataService singularityDataService = API.DataService.Get<SingularityDataService>();
                if (singularityDataService != null)
                {
                    // Singularity buildings take their study counts, finish time and percent from
                    // the singularity data service, looked up by server coordinates. When there is
                    // no entry, the earlier values stay.
                    SingularityDataService.SingularityInfo singularityInfo =  singularityDataService.GetSingularityInfo(buildInfo.ServerX,buildInfo.ServerY);
                    if (singularityInfo != null)
                    {
                        buildInfo.nCurStudyArmyCount = singularityInfo.curPeople;
                        buildInfo.nMaxStudyArmyCount = singularityInfo.maxPeople;
                        buildInfo.lStudyFinishTime = singularityInfo.finishTimeStamp;
                        buildInfo.nCurBuildPercent = singularityInfo.studyPercent;
                    }
                }
            }
            // The model level defaults to 1. It becomes the building's real level only when a
            // personal-building config exists for the type and SameImg is false. For example, a
            // config with SameImg false on a level 3 building gives 3, SameImg true gives 1, and
            // no config keeps 1.
            int level = 1;

            DPersonalBuildInfoSer personalBuildInfoSerializer = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);
            if (personalBuildInfoSerializer != null)
            {
                DPersonalBuildInfo personalInfo = personalBuildInfoSerializer.GetBuildConfig((int)buildInfo.CityType);
                if (personalInfo != null)
                {
                    level = personalInfo.SameImg ? 1 : buildInfo.Level;
                }
            }

            // Queue, upgrade and abandon data of buildings outside the player's guild is cleared,
            // unless the building is a singularity or its PlayerName equals the player's name. An
            // empty alliance name also enters this block, even when the player's guild name is
            // empty too.
            if (string.IsNullOrEmpty(buildInfo.AllianceName) || buildInfo.AllianceName != API.Role.GuildName) //不是同联盟建筑队列操作是他人，置空
            {
                if (buildInfo.CityType != CityType.CONF_CITY_TYPE_PERSONAL_SINGULARITY && buildInfo.PlayerName != API.Role.Name)
                {
                    buildInfo.lBuildFinishTime = 0;
                    buildInfo.nCurBuildArmyCount = 0;
                    buildInfo.nMaxBuildArmyCount = 0;
                    buildInfo.UpgradeTime = 0;
                    buildInfo.lAbandonTime = 0;
                }

            }

            // The building is registered first, then the model is created, then the protection and
            // fire effects are updated.
            WorldMapManager.Instance.SetTileMapAdscrip(buildInfo);

            TryCreateCity(buildInfo, level);
            TryRefreshBuildAvoidWar(buildInfo);
            TryRefreshLowDurationEffect(buildInfo);
        }

        /// <summary>
        /// 更新建筑和行军对象的战争保护状态图标
        /// </summary>
        public void TryRefreshBuildAvoidWar(WorldBuildInfo build)
        {
            if (build == null)
            {
                return;
            }

            // Remaining protection in server timestamp units. For example, AvoidWarTime 1500 at
            // server time 1000 leaves 500, which is passed to the effect as an int.
            long lAvoidWarDuration = build.AvoidWarTime - API.GameTime.GetServerTimestamp;
            if (lAvoidWarDuration <= 0)
            {
                // Expired or zero protection removes any existing icon instead of creating one.
                TryRemoveBuildAvoidWar(build);
                return;
            }

            string effectKey = API.StringHelper.StringBuilder("AvoidWar", build.Coord.ToString());

            BuildAvoidWarEffect buildAvoidEffect = WorldMapManager.Instance.GetEffect<BuildAvoidWarEffect>(effectKey);
            // An icon already stored under the key is left as it is, so later calls do not update
            // its duration.
            if (buildAvoidEffect == null)
            {
                Vector3 pos = WorldMapManager.Instance.TileMap.GetUIPosByData(build.ServerX, build.ServerY);

                buildAvoidEffect = new BuildAvoidWarEffect(effectKey, (int)lAvoidWarDuration);
                buildAvoidEffect.SetLocalPosition(pos);
                WorldMapManager.Instance.AddEffect(buildAvoidEffect);
            }
        }

        void TryRemoveBuildAvoidWar(WorldBuildInfo build)
        {
            // Builds the same key as TryRefreshBuildAvoidWar, so the lookup finds the icon created
            // there.
            string effectKey = API.StringHelper.StringBuilder("AvoidWar", build.Coord.ToString());


            BuildAvoidWarEffect buildAvoidEffect = WorldMapManager.Instance.GetEffect<BuildAvoidWarEffect>(effectKey);
            if (buildAvoidEffect != null)
            {
                WorldMapManager.Instance.RemoveEffect<BuildAvoidWarEffect>(effectKey);
            }
        }

        /// <summary>
        /// 更新建筑低耐久度特效
        /// </summary>
        public void TryRefreshLowDurationEffect(WorldBuildInfo build)
        {
            if (build == null)
            {
                return;
            }

            if (build.bShowLowDurationEffect)
            {
                // Same key format as both TryRemoveOnFire overloads, so they can find this effect
                // later.
                string effectKey = API.StringHelper.StringBuilder("Fire", build.Coord.ToString());

                BuildOnFireEffect buildFireEffect = WorldMapManager.Instance.GetEffect<BuildOnFireEffect>(effectKey);
                if (buildFireEffect == null)
                {
                    Vector3 scale = Vector3.one;
                    // Island, port and bridge buildings get a fire effect scaled to 75 percent in
                    // x and y.
                    if (build.CityType == CityType.CONF_CITY_TYPE_ISLAND || build.CityType == CityType.CONF_CITY_TYPE_PORT
                        || build.CityType == CityType.CONF_CITY_TYPE_BRIDGE)
                    {
                        scale = new Vector3(0.75f, 0.75f, 1f);
                    }

                    Vector3 pos = WorldMapManager.Instance.TileMap.GetUIPosByData(build.ServerX, build.ServerY);

                    buildFireEffect = new BuildOnFireEffect(effectKey, scale);
                    buildFireEffect.SetLocalPosition(pos);
                    WorldMapManager.Instance.AddEffect(buildFireEffect);
                }
            }
            else
            {
                TryRemoveOnFire(build);
            }
        }

        /// <summary>
        /// 去除低耐久度特效
        /// </summary>
        public void TryRemoveOnFire(WorldBuildInfo build)
        {
            string effectKey = API.StringHelper.StringBuilder("Fire", build.Coord.ToString());

            BuildOnFireEffect buildFireEffect = WorldMapManager.Instance.GetEffect<BuildOnFireEffect>(effectKey);
            if (buildFireEffect != null)
            {
                WorldMapManager.Instance.RemoveEffect<BuildOnFireEffect>(effectKey);
            }
        }

        /// <summary>
        /// 去除低耐久度特效
        /// </summary>
        public void TryRemoveOnFire(uint coord)
        {
            // Overload for callers that only have a coordinate. Both removal methods below call it
            // before clearing tiles.
            string effectKey = API.StringHelper.StringBuilder("Fire", coord);

            BuildOnFireEffect buildFireEffect = WorldMapManager.Instance.GetEffect<BuildOnFireEffect>(effectKey);
            if (buildFireEffect != null)
            {
                WorldMapManager.Instance.RemoveEffect<BuildOnFireEffect>(effectKey);
            }
        }

        /// <summary>
        /// 更新建造特效
        /// </summary>
        public void TryCreateFortBuildEffect(WorldBuildInfo build)
        {
            if (build == null)
            {
                return;
            }

            string effectKey = API.StringHelper.StringBuilder("Build", build.Coord.ToString());

            // A zero army count removes the build effect. Any other count either creates the
            // effect or resets its count.
            if (build.nCurBuildArmyCount == 0)
            {
                DynamicEffect dynamicEffect = WorldMapManager.Instance.GetEffect<DynamicEffect>(effectKey);
                if (dynamicEffect != null)
                {
                    WorldMapManager.Instance.RemoveEffect<DynamicEffect>(effectKey);
                }
            }
            else
            {
                // This personal range excludes PERSONAL_Max, like isPersonalBuild. These types get
                // a personal effect that shows the next level, Level + 1.
                if (build.CityType >= CityType.CONF_CITY_TYPE_PERSONAL_MIN && build.CityType < CityType.CONF_CITY_TYPE_PERSONAL_Max)
                {
                    PersonalBuildEffect buildEffect = WorldMapManager.Instance.GetEffect<PersonalBuildEffect>(effectKey);
                    if (buildEffect == null)
                    {
                        Vector3 pos = WorldMapManager.Instance.TileMap.GetUIPosByData(build.ServerX, build.ServerY);

                        buildEffect = new PersonalBuildEffect(effectKey, (int)build.CityType,build.Level + 1,build.nCurBuildArmyCount);
                        buildEffect.SetLocalPosition(pos);
                        WorldMapManager.Instance.AddEffect(buildEffect);
                    }
                    else
                    {
                        buildEffect.ResetEffect(build.nCurBuildArmyCount);
                    }
                }
                else
                {
                    BuildEffect buildEffect = WorldMapManager.Instance.GetEffect<BuildEffect>(effectKey);
                    if (buildEffect == null)
                    {
                        Vector3 pos = WorldMapManager.Instance.TileMap.GetUIPosByData(build.ServerX, build.ServerY);

                        buildEffect = new BuildEffect(effectKey, (int)build.CityType, build.nCurBuildArmyCount);
                        buildEffect.SetLocalPosition(pos);
                        WorldMapManager.Instance.AddEffect(buildEffect);
                    }
                    else
                    {
                        buildEffect.ResetEffect(build.nCurBuildArmyCount);
                    }


                }

            }
        }

        /// <summary>
        /// 刷新城市
        /// </summary>
        public bool TryCreateCity(WorldBuildInfo build, int level = 1)
        {
            if (build == null)
            {
                return false;
            }

            // MapBuildType picks the model category. Bridges and ports get no model here and only
            // fetch the tile's top container.
            MapBuildType buildType = build.MapBuildType;

            GameObject topContainer = null;

            if (build.CityType != CityType.CONF_CITY_TYPE_BRIDGE && build.CityType != CityType.CONF_CITY_TYPE_PORT)
            {
                if (buildType == MapBuildType.IslandCity)
                { 
                    // Island cities pass -1 as the style and ignore build.Style. Other cities pass
                    // their stored style, which is -1 after a reset.
                    WorldMapManager.Instance.CreatCity(build.ServerX, build.ServerY, (int)build.CityType, build.nSubType, buildType, level, -1, -1);
                }
                else
                {
                    WorldMapManager.Instance.CreatCity(build.ServerX, build.ServerY, (int)build.CityType, build.nSubType, buildType, level, -1, build.Style);
                }
                topContainer = WorldMapManager.Instance.GetCityInfoRootObj(build.ServerX, build.ServerY, buildType);
            }
            else
            {
                topContainer = WorldMapManager.Instance.GetTopContainer(build.ServerX, build.ServerY);
            }

            API.CommonUI.InsertTileNameCoord(build.Coord);
            
            // Returns false only for a null build; every other path returns true.
            return true;
        }

        /// <summary>
        /// Removes an alliance fort centred on (x, y). The 3x3 tiles around it become blocks with
        /// no building and show their resources again, then the build record and the model are
        /// dropped. The tile loop only runs when the centre tile info exists, while removing the
        /// building only needs the record.
        /// </summary>
        public void RemoveAllianceFort(int x, int y)
        {
            TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)x, (ushort)y);
            if (tileInfo != null)
            {
                //关闭特效
                TryRemoveOnFire(tileInfo.Coord);
                // i runs from x-1 to x+1 and j from y-1 to y+1. For example, centre (10, 20)
                // covers columns 9 to 11 and rows 19 to 21.
                for (int i = x - 1; i < x + 2; i++)
                {
                    for (int j = y - 1; j < y + 2; j++)
                    {
                        tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)i, (ushort)j);
                        if (tileInfo != null)
                        {
                            tileInfo.BuildId = 0;
                            tileInfo.CityType = CityType.CONF_CITY_TYPE_BLOCK;
                        }

                        Tile tile = WorldMapManager.Instance.GetTileByDataCoord(i, j);
                        if (tile != null)
                        {
                            tile.SetResVisible(true);
                        }
                    }
                }
            }

            // The record is looked up so its CityType can pick the map build type. Here the record
            // is removed before the model, whereas RemovePersonalBuild deletes the model first.
            WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)x, (ushort)y);
            if (buildInfo == null)
            {
                Civilization.Launch.Helpers.LogHelper.Log("WorldBuildInfo is NULL at WorldSceneService.DeleteFort()");
                return;
            }
            WorldMapManager.Instance.WorldBuild.RemoveBuildInfo(buildInfo.Coord);
            // CityType is cast straight to MapBuildType instead of going through the MapBuildType
            // property.
            WorldMapManager.Instance.DeleteBuild(x, y, (MapBuildType)buildInfo.CityType);
        }

        /// <summary>
        /// Does the same 3x3 clearing as RemoveAllianceFort, but takes its coordinates from the
        /// given build info.
        /// </summary>
        public void RemovePersonalBuild(WorldBuildInfo buildInfo)
        {
            if (buildInfo == null)
            {
                return;
            }
            int x = buildInfo.ServerX;
            int y = buildInfo.ServerY;


            TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)x, (ushort)y);
            if (tileInfo != null)
            {
                //关闭特效
                TryRemoveOnFire(tileInfo.Coord);
                for (int i = x - 1; i < x + 2; i++)
                {
                    for (int j = y - 1; j < y + 2; j++)
                    {
                        tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)i, (ushort)j);
                        if (tileInfo != null)
                        {
                            tileInfo.BuildId = 0;
                            tileInfo.CityType = CityType.CONF_CITY_TYPE_BLOCK;
                        }

                        Tile tile = WorldMapManager.Instance.GetTileByDataCoord(i, j);
                        if (tile != null)
                        {
                            tile.SetResVisible(true);
                        }
                    }
                }
            }

            WorldMapManager.Instance.DeleteBuild(x, y, (MapBuildType)buildInfo.CityType);
            WorldMapManager.Instance.WorldBuild.RemoveBuildInfo(buildInfo.Coord);
        }

        /// <summary>
        /// 清理
        /// </summary>
        public void Clear()
        {
            // Removing a new delegate instance still works, because delegate equality compares the
            // target object and the method, which match the handler added in the constructor.
            Tile.resVisibleCallback -= new Tile.ResVisibleCallback(ShowResCallBack);
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Destroy()
        {
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
        }
    }
}
