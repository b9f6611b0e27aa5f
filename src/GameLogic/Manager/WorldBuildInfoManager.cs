/*
 * Caches building records under a uint map coordinate, creating or updating them in place and
 * removing them by key. Lookups try the coordinate first and then fall back to the world map's
 * tile at that coordinate, using its nonzero BuildId as a second key. A coordinate covered by a
 * building can therefore resolve to a record stored under another coordinate. Clear empties the
 * cache for reuse, while Destroy drops it, so any later call throws.
 */
using System.Collections.Generic;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.Manager
{
    /// <summary>
    /// 世界BuildInfo管理器
    /// </summary>
    public class WorldBuildInfoManager
    {
        /// <summary>
        /// Keyed by the coordinate given to AddBuildInfo; GetBuildInfo can also reach an entry
        /// through a tile's BuildId.
        /// </summary>
        private Dictionary <uint, WorldBuildInfo> mWorldBuildInfos;

        /// <summary>
        /// 构造
        /// </summary>
        public WorldBuildInfoManager()
        {
            mWorldBuildInfos = new Dictionary<uint, WorldBuildInfo>();
        }

        /// <summary>
        /// 清理
        /// </summary>
        public void Clear()
        {
            mWorldBuildInfos.Clear();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Destroy()
        {
            mWorldBuildInfos = null;
        }

        /// <summary>
        /// 添加地块信息
        /// </summary>
        public WorldBuildInfo AddBuildInfo(uint coord, CityType type, string nativeBuildName, string alliance, int level, string playerUID, string allianceShort = "")
        {
            WorldBuildInfo buildInfo = null;
            // An existing record is updated in place and returned, so references callers already
            // hold see the new data, and one coord never maps to two records.
            if (mWorldBuildInfos.TryGetValue(coord, out buildInfo))
            {
                buildInfo.SetData(coord, type, nativeBuildName, alliance, allianceShort, level, playerUID);
                return buildInfo;
            }

            buildInfo = new WorldBuildInfo(coord, type, nativeBuildName, alliance, allianceShort, level, playerUID);
            mWorldBuildInfos.Add(coord, buildInfo);
            return buildInfo;
        }
        /// <summary>
        /// 删除地块信息
        /// </summary>
        public void RemoveBuildInfo(uint coord)
        {
            WorldBuildInfo buildInfo = null;
            if (mWorldBuildInfos.TryGetValue(coord, out buildInfo))
            {
                mWorldBuildInfos.Remove(coord);
            }
        }

        /// <summary>
        /// 获取地块信息
        /// </summary>
        public WorldBuildInfo GetBuildInfo(ushort x, ushort y)
        {
            // Combines x and y into the uint coordinate key, then follows the same two-step lookup
            // as GetBuildInfo(uint).
            uint coord = MathTools.SpellInt(x, y);
            WorldBuildInfo buildInfo = null;
            if (mWorldBuildInfos.TryGetValue(coord, out buildInfo)) 
            {
                return buildInfo;
            }

            TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo(coord);
            if (tileInfo != null)
            {
                if (tileInfo.BuildId != 0 && mWorldBuildInfos.TryGetValue(tileInfo.BuildId, out buildInfo))
                {
                    return buildInfo;
                }
            }
            return null;
        }
        /// <summary>
        /// 根据坐标获取地块数据
        /// </summary>
        public WorldBuildInfo GetBuildInfo(uint coord)
        {
            WorldBuildInfo buildInfo = null;
            if (mWorldBuildInfos.TryGetValue(coord, out buildInfo))
            {
                return buildInfo;
            }

            // Fallback: the tile at coord may name a building stored under another coordinate; a
            // BuildId of 0 skips this second lookup and the result is null.
            TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo(coord);
            if (tileInfo != null)
            {
                if (tileInfo.BuildId != 0 && mWorldBuildInfos.TryGetValue(tileInfo.BuildId, out buildInfo))
                {
                    return buildInfo;
                }
            }
            return null;
        }

    }
}
