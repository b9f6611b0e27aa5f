/*
 * Picks where an army should stand when attacking a world resource tile or a land city. Positions
 * come from a WorldArmyPos asset loaded once in the constructor, which holds separate melee and
 * remote offsets for tiles and for cities. For each target position a TilePoints object is built
 * on first use and cached, in one dictionary for tiles and another for cities; later calls for the
 * same endPos reuse it after recomputing its layer type. GetNearestPoint routes by the city and
 * remote flags to one of four lookups, and the Land checks fill the tile cache first when needed.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Lanuch;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Utils;
using Civilization.Launch.Define;
using Civilization.Launch.Tools;
using Civilization.Launch.Utils.Character;
using UnityEngine;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Scene.World
{
    //攻击世界资源点以及陆地玩家城市的部队的管理类
    public class MarchAttackManager
    {
        public MarchAttackManager()
        {
            m_dicTilePoints = new Dictionary<Vector3, TilePoints>();
            m_dicCityPoints = new Dictionary<Vector3, TilePoints>();
            // Loaded once; every TilePoints built later takes its offset tables from this asset.
            m_worldArmyPos = Helper.Asset.LoadAsset<WorldArmyPos>(API.StringHelper.StringBuilder(ResourceDefine.Serializer_Path, "WorldArmyPos"));
        }

        //检查世界陆地资源点是否有远程攻击点
        public bool LandDontHasRemotePoint(uint tileId, Vector3 curPos, Vector3 endPos)
        {
            if (m_dicTilePoints != null && m_dicTilePoints.ContainsKey(endPos))
            {
                return m_dicTilePoints[endPos].LandDontHasRemotePoint();
            }
            // The returned point is discarded. The call only makes sure an entry for endPos exists
            // before it is queried, and passing true builds it through the remote path.
            GetNearestTilePoint(tileId, curPos, endPos, true);
            return m_dicTilePoints[endPos].LandDontHasRemotePoint();
        }

        //检查世界陆地资源点是否有近战攻击点
        public bool LandDontHasMeleePoint(uint tileId, Vector3 curPos, Vector3 endPos)
        {
            if (m_dicTilePoints != null && m_dicTilePoints.ContainsKey(endPos))
            {
                return m_dicTilePoints[endPos].LandDontHasMeleePoint();
            }
            // Same as above, but the entry is built through the melee path.
            GetNearestTilePoint(tileId, curPos, endPos, false);
            return m_dicTilePoints[endPos].LandDontHasMeleePoint();
        }

        /// <summary>
        /// city selects the city cache and city tables, and remote selects ranged over melee;
        /// isBoat matters only on the remote paths.
        /// </summary>
        public ArmyPoint GetNearestPoint(uint tileId, Vector3 curPos, Vector3 endPos, bool remote, bool city, bool isBoat = false)
        {
            if (city)
            {
                return GetNearestCityPoint(tileId, curPos, endPos, remote, isBoat);
            }
            return GetNearestTilePoint(tileId, curPos, endPos, remote, isBoat);
        }

        private ArmyPoint GetNearestTilePoint(uint tileId, Vector3 curPos, Vector3 endPos, bool remote, bool isBoat = false)
        {
            if (remote)
            {
                return GetNearestTileRemotePoint(tileId, curPos, endPos, isBoat);
            }
            // Melee lookups take no boat flag.
            return GetNearestTileMeleePoint(tileId, curPos, endPos);
        }

        private ArmyPoint GetNearestCityPoint(uint tileId, Vector3 curPos, Vector3 endPos, bool remote, bool isBoat = false)
        {
            if (remote)
            {
                return GetNearestCityRemotePoint(tileId, curPos, endPos, isBoat);
            }
            return GetNearestCityMeleePoint(tileId, curPos, endPos);
        }

        private ArmyPoint GetNearestTileMeleePoint(uint tileId, Vector3 curPos, Vector3 endPos)
        {
            // The cache is keyed by the target position, so only an equal endPos reuses an entry.
            if (m_dicTilePoints.ContainsKey(endPos))
            {
                TilePoints temp = m_dicTilePoints[endPos];
                // A cached entry's layer type is recomputed on every call, with this tileId and
                // the tile tables, before the point nearest curPos is chosen.
                temp.CalculateLayerType(tileId, m_worldArmyPos.AttackTilePos_Melee, m_worldArmyPos.AttackTilePos_Remote, endPos);
                return temp.GetMeleePoint(curPos);
            }
            // First request for this target: build the entry, cache it, then query it.
            TilePoints newPoints = new TilePoints(tileId, m_worldArmyPos.AttackTilePos_Melee, m_worldArmyPos.AttackTilePos_Remote, endPos);
            m_dicTilePoints.Add(endPos, newPoints);
            return newPoints.GetMeleePoint(curPos);
        }

        private ArmyPoint GetNearestTileRemotePoint(uint tileId, Vector3 curPos, Vector3 endPos, bool isBoat = false)
        {
            if (m_dicTilePoints.ContainsKey(endPos))
            {
                TilePoints temp = m_dicTilePoints[endPos];
                temp.CalculateLayerType(tileId, m_worldArmyPos.AttackTilePos_Melee, m_worldArmyPos.AttackTilePos_Remote, endPos);
                return temp.GetRemotePoint(curPos, isBoat);
            }
            TilePoints newPoints = new TilePoints(tileId, m_worldArmyPos.AttackTilePos_Melee, m_worldArmyPos.AttackTilePos_Remote, endPos);
            m_dicTilePoints.Add(endPos, newPoints);
            return newPoints.GetRemotePoint(curPos, isBoat);
        }

        private ArmyPoint GetNearestCityMeleePoint(uint tileId, Vector3 curPos, Vector3 endPos)
        {
            if (m_dicCityPoints.ContainsKey(endPos))
            {
                TilePoints temp = m_dicCityPoints[endPos];
                // Same pattern as the tile lookups, but it uses the city cache and the city offset
                // tables.
                temp.CalculateLayerType(tileId, m_worldArmyPos.AttackCityPos_Melee, m_worldArmyPos.AttackCityPos_Remote, endPos);
                return temp.GetMeleePoint(curPos);
            }
            TilePoints newPoints = new TilePoints(tileId, m_worldArmyPos.AttackCityPos_Melee, m_worldArmyPos.AttackCityPos_Remote, endPos);
            m_dicCityPoints.Add(endPos, newPoints);
            return newPoints.GetMeleePoint(curPos);
        }

        private ArmyPoint GetNearestCityRemotePoint(uint tileId, Vector3 curPos, Vector3 endPos, bool isBoat = false)
        {
            if (m_dicCityPoints.ContainsKey(endPos))
            {
                TilePoints temp = m_dicCityPoints[endPos];
                temp.CalculateLayerType(tileId, m_worldArmyPos.AttackCityPos_Melee, m_worldArmyPos.AttackCityPos_Remote, endPos);
                return temp.GetRemotePoint(curPos, isBoat);
            }
            TilePoints newPoints = new TilePoints(tileId, m_worldArmyPos.AttackCityPos_Melee, m_worldArmyPos.AttackCityPos_Remote, endPos);
            m_dicCityPoints.Add(endPos, newPoints);
            return newPoints.GetRemotePoint(curPos, isBoat);
        }

        #region private

        private WorldArmyPos m_worldArmyPos;
        /// <summary>
        /// Per-target cache for resource tiles; no code here removes entries.
        /// </summary>
        private Dictionary<Vector3, TilePoints> m_dicTilePoints;
        /// <summary>
        /// Per-target cache for cities, kept apart from the tile cache because the two use
        /// different offset tables.
        /// </summary>
        private Dictionary<Vector3, TilePoints> m_dicCityPoints;
        #endregion
    }
}
