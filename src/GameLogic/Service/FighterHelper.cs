/*
 * Computes march paths and travel times on the world map through a singleton reached via Instance.
 * GetReachTime draws a straight two-point path for storm marches and otherwise calls
 * WorldMapManager.FindPath, then turns the path into a time with
 * UITools.GetMarchTimeBySpeedAndPaths. For fight marches it changes shared WorldMapManager area
 * flags just before pathfinding and restores them right after.
 */
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
	public class FighterHelper
	{
		private static FighterHelper _instance;

		private FighterHelper() {}

		public static FighterHelper Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new FighterHelper();
				}
				return _instance;
			}
		}

		~FighterHelper()
		{
			Clear();
		}

		public void Clear()
		{
            
		}

		/// <summary>
		/// Returns 1 with timer and areaList set, 0 when unreachable or speed is not positive, and
		/// -1 when the path is too long to draw.
		/// </summary>
		public int GetReachTime(IntVector2 nStart, IntVector2 tarPos, MarchType marchType, float speed, ref long timer, ref List<IntVector2> areaList)
		{
			PathManager.enablePathDebug = false;
            
			// Returns before timer or areaList are written, so callers keep their old values.
			if (speed <= 0)
			{
				return 0;
			}

            // Maps each area index whose flag gets changed to the value GetAreaBlock reported
            // before the change, so the change can be undone.
            Dictionary<ushort, bool> blockDic = new Dictionary<ushort, bool>();
            
            //路径为直线距离的情况
            if (marchType == MarchType.PURPOSE_TYPE_STORM)
            {
                var wb = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)tarPos.x, (ushort)tarPos.y);
                // A protected building on the target blocks a storm march outright.
                if(wb != null && wb.CantThroughWhenProtect())
                {
                    return 0;
                }

                // A storm march skips pathfinding, so its time covers only the straight line from
                // start to target.
                areaList = new List<IntVector2>();
                areaList.Add(nStart);
                areaList.Add(tarPos);
                timer = API.UITools.GetMarchTimeBySpeedAndPaths(areaList, speed);

                return 1;
            }

            if(marchType == MarchType.PURPOSE_TYPE_FIGHT)
            {
                var targetArea = WorldMapManager.Instance.GetArea(tarPos.x, tarPos.y);
                if (targetArea != null)
                {
                    for (int i = 0; i < targetArea.neightbors.Count; ++i)
                    {
                        var area = WorldMapManager.Instance.GetArea(targetArea.neightbors[i]);
                        if (area == null)
                        {
                            continue;
                        }

                        var wb = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)area.center.x, (ushort)area.center.y);
                        // Neighbors of the target holding a protected building get
                        // SetAreaSmooth(true) so FindPath can route through them.
                        if (wb != null && wb.CantThroughWhenProtect())
                        {
                            var b = WorldMapManager.Instance.GetAreaBlock(area.index);//原本是否不可通行
                            WorldMapManager.Instance.SetAreaSmooth(area.index, true);
                            blockDic.Add(area.index, b);
                        }
                    }
                }
            }
            //--路径为正常寻路的情况
            areaList = WorldMapManager.Instance.FindPath(nStart, tarPos, marchType);
            if (marchType == MarchType.PURPOSE_TYPE_FIGHT)
            {
                // The keys are copied into a list first, and the saved values are written back
                // after FindPath.
                var theKeys = new List<UInt16>(blockDic.Keys);
                for (int i = 0; i < theKeys.Count; i++)
                {
                    WorldMapManager.Instance.SetAreaSmooth(theKeys[i], blockDic[theKeys[i]]);
                }
            }

            if (areaList != null && areaList.Count > 0)
            {
                // With 250 or more areas, -1 is returned and timer is left unchanged.
                if (areaList.Count >= 250)
                {
                    return -1;//路径太远不画
                }

                // A path that does not end at tarPos counts as unreachable, though areaList still
                // holds it.
                if (WorldMapManager.Instance.PathComplete(areaList, tarPos))
                {
                    timer = API.UITools.GetMarchTimeBySpeedAndPaths(areaList, speed);

					//运输需要*2时间
                    if (marchType == MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST)
                    {
                        // A trade run from source to destination takes twice the plain march time,
                        // for example 300 becomes 600.
                        timer = timer * 2;
                    }
                    return 1;
                }
            }

            return 0;
		}

		private void SetWharfCouldbeThrough(IntVector2 pos)
		{
			// Calls SetAreaSmooth with false on the area at pos when it is of type N, and on each
			// neighbor of type N.
			var targetArea = WorldMapManager.Instance.GetArea(pos.x, pos.y);
			if (targetArea != null)
			{
				if (targetArea.type == AreaType.N)
				{
					WorldMapManager.Instance.SetAreaSmooth(targetArea.index, false);
				}

				for (int i = 0; i < targetArea.neightbors.Count; ++i)
				{
					var area = WorldMapManager.Instance.GetArea(targetArea.neightbors[i]);
					if (area == null)
					{
						continue;
					}

					if (area.type != AreaType.N)
					{
						continue;
					}

					WorldMapManager.Instance.SetAreaSmooth(area.index, false);
				}
			}
		}

        /// <summary>
        /// Times an already known path without any pathfinding or area flag changes.
        /// </summary>
        public long GetReachTime(List<IntVector2> areaList, float speed)
        {
            return API.UITools.GetMarchTimeBySpeedAndPaths(areaList, speed);
        }
    }
}
