/*
 * Caches world map tile records under a uint coordinate built from x and y. A tile carrying a
 * building is spread over its whole footprint, and every coordinate in that area maps to the same
 * TileInfo object, so a change made through one coordinate shows under all of them. The footprint
 * bounds come from the building config when it holds four grid values, otherwise from a default
 * 3x3 area. Empty-ground and block tiles cover one coordinate unless the config gives bounds. For
 * an uncached coordinate, reads return null, or GRID_STATUS_NULL when asking for state.
 */
using System.Collections.Generic;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.Manager
{
    /// <summary>
    /// 世界地图地块信息管理器
    /// </summary>
    public class WorldTileInfoManager 
    {
        //世界地块信息缓存(key为地块整型坐标coord) 
        private Dictionary<uint, TileInfo> mWorldTileInfos;
        /// <summary>
        /// 世界地块信息缓存
        /// </summary>
        public Dictionary<uint, TileInfo> WorldTileInfos
        {
            // Returns the live dictionary, not a copy, so callers can change the cache directly.
            get{ return mWorldTileInfos; }
        }


        /// <summary>
        /// 构造
        /// </summary>
        public WorldTileInfoManager()
        {
            mWorldTileInfos = new Dictionary<uint, TileInfo>();
        }

        /// <summary>
        /// 清理
        /// </summary>
        public void Clear()
        {
            mWorldTileInfos.Clear();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Destroy()
        {
            mWorldTileInfos = null;
        }

        /// <summary>
        /// 添加地块信息
        /// </summary>
        public TileInfo AddTileInfo(int head, uint coord)
        {
            // For a cached coord only Head changes; otherwise a new tile is built from head and
            // coord and stored.
            TileInfo tileInfo = null;
            if (mWorldTileInfos.TryGetValue(coord, out tileInfo))
            {
                tileInfo.Head = head;
                return tileInfo;
            }

            tileInfo = new TileInfo(head, coord);
            mWorldTileInfos.Add(coord, tileInfo);
            return tileInfo;
        }
        /// <summary>
        /// 添加地块信息
        /// </summary>
        public List<uint> AddTileInfo(TileInfo tileInfo)
        {
            List<uint> coords = new List<uint>();
            if (tileInfo == null)
            {
                return coords;
            }

            //默认边界数据
            int defaultMinX = -1;
            int defaultMaxX = 1;
            int defaultMinY = -1;
            int defaultMaxY = 1;
            if (tileInfo.CityType == CityType.CONF_CITY_TYPE_NULL ||
                tileInfo.CityType == CityType.CONF_CITY_TYPE_BLOCK)
            {
                // Empty-ground and block tiles cover only their own coordinate, so they produce one
                // entry.
                defaultMinX = 0;
                defaultMinY = 0;
                defaultMaxX = 0;
                defaultMaxY = 0;
            }
            else
            {
                // Every tile of a building's footprint names the building by its own tile.
                tileInfo.BuildId = tileInfo.Coord;
            }

            //读取配置中的正确数据
            DPersonalBuildInfoSer personalBuildInfoSer = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);
            if (personalBuildInfoSer != null)
            {
                DPersonalBuildInfo personalBuildInfo = personalBuildInfoSer.GetBuildConfig((int)tileInfo.CityType);
                // Config bounds replace the defaults for every city type, empty and block tiles
                // included, read as min X, max X, min Y, max Y; a list of any other length is
                // ignored.
                if (personalBuildInfo != null && personalBuildInfo.GridInfo != null && personalBuildInfo.GridInfo.Count == 4)
                {
                    defaultMinX = personalBuildInfo.GridInfo[0];
                    defaultMaxX = personalBuildInfo.GridInfo[1];
                    defaultMinY = personalBuildInfo.GridInfo[2];
                    defaultMaxY = personalBuildInfo.GridInfo[3];
                }
            }

            //遍历地块信息
            int startX = tileInfo.ServerX;
            int startY = tileInfo.ServerY;

            // Example: ServerX 100 and ServerY 50 with default bounds visit x 99..101 and y
            // 49..51, giving 9 coordinates all mapped to this tileInfo. A negative i or j wraps
            // under the ushort cast, so -1 becomes 65535.
            for (int i = startX + defaultMinX; i <= startX + defaultMaxX; ++i)
            {
                for (int j = startY + defaultMinY; j <= startY + defaultMaxY; ++j)
                {
                    uint coord = MathTools.SpellInt((ushort)i, (ushort)j);
                    coords.Add(coord);
                    // The returned list tells the caller every coordinate the tile now occupies.
                    AddTileInfo(coord, tileInfo);
                }
            }

            return coords;
        }
        /// <summary>
        /// 添加地块数据
        /// </summary>
        public bool AddTileInfo(uint coord, TileInfo tileInfo)
        {
            if (tileInfo == null)
                return false;

            // Replaces any entry already at coord, so a footprint added later takes over
            // coordinates it shares with an earlier one.
            if (mWorldTileInfos.ContainsKey(coord))
            {
                mWorldTileInfos[coord] = tileInfo;
            }
            else
            {
                mWorldTileInfos.Add(coord, tileInfo);
            }

            return true;
        }

        /// <summary>
        /// 设置地块头
        /// </summary>
        public void SetTileInfo(int head, uint coord)
        {
            TileInfo tileInfo = null;
            // Unlike AddTileInfo(int, uint), an unknown coord is only logged here, not created.
            if (mWorldTileInfos.TryGetValue(coord, out tileInfo))
            {
                tileInfo.Head = head;
            }
            else
            { 
                LogHelper.LogWarning("WorldTileManager not found TileInfo by coord ", coord);
            }
        }

        /// <summary>
        /// 获取地块信息
        /// </summary>
        public TileInfo GetTileInfo(ushort x, ushort y)
        {
            //从世界地块缓存获取地块信息
            uint coord = MathTools.SpellInt(x, y);
            return GetTileInfo(coord);
        }
        /// <summary>
        /// 根据坐标获取地块数据
        /// </summary>
        public TileInfo GetTileInfo(uint coord)
        {
            TileInfo tileInfo = null;
            // Only the cache is consulted; a miss returns null.
            if (mWorldTileInfos.TryGetValue(coord, out tileInfo))
            {
                return tileInfo;
            }

            ushort x = 0;
            ushort y = 0;
            MathTools.SplitShort(coord, out x, out y);

            return null;
        }

        /// <summary>
        /// 根据坐标获取地块状态
        /// </summary>
        public TileState GetTileState(uint coord)
        {
            TileInfo tileInfo = GetTileInfo(coord);
            if (tileInfo != null)
            {
                return tileInfo.State;
            }
            // Unknown coordinates report GRID_STATUS_NULL instead of null.
            return TileState.GRID_STATUS_NULL;
        }
    }
}
