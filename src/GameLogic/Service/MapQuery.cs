using System;
using System.Collections.Generic;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Resource search over the world map tiles the client holds: Step sets up a query (centre,
    /// resource type, level and page size) and Next hands the following page of matching tiles,
    /// nearest to the centre first, to the query's callback.
    /// </summary>
    public static class MapQuery
    {
        private static List<ResItem> sResults = new List<ResItem>();
        private static int sPageSize;
        private static int sPos;
        private static Action<List<ResItem>> sCallback;

        /// <summary>
        /// A level of 0 or below matches every level.
        /// </summary>
        public static void Step(int centerX, int centerY, int resType, int level, int pageSize, Action<List<ResItem>> callback)
        {
            sResults.Clear();
            sPos = 0;
            sPageSize = pageSize;
            sCallback = callback;

            List<Tile> found = new List<Tile>();
            foreach (Tile tile in Tile.allocateTiles.Values)
            {
                if (tile != null && tile.resId == resType && (level <= 0 || tile.resLevel == level))
                {
                    found.Add(tile);
                }
            }
            found.Sort((a, b) => Distance(a, centerX, centerY).CompareTo(Distance(b, centerX, centerY)));
            for (int i = 0; i < found.Count; i++)
            {
                sResults.Add(new ResItem(found[i].dataX, found[i].dataY));
            }
        }

        /// <summary>
        /// Sends the next page to the callback; nothing is sent once every result has been given.
        /// </summary>
        public static void Next()
        {
            if (sCallback == null || sPos >= sResults.Count)
            {
                return;
            }
            int count = Math.Min(sPageSize > 0 ? sPageSize : sResults.Count, sResults.Count - sPos);
            List<ResItem> page = sResults.GetRange(sPos, count);
            sPos += count;
            sCallback(page);
        }

        private static long Distance(Tile tile, int x, int y)
        {
            long dx = tile.dataX - x;
            long dy = tile.dataY - y;
            return dx * dx + dy * dy;
        }
    }
}
