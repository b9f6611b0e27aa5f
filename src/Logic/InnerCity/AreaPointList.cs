using System;
using System.Collections.Generic;

namespace Civilization.Logic.InnerCity
{
    /// <summary>
    /// The way points of one area of the inner city.
    /// </summary>
    [Serializable]
    public class AreaPointList
    {
        public int AreaID;
        public List<ScenePointData> Points = new List<ScenePointData>();

        /// <summary>
        /// Null when the area has no point with that id.
        /// </summary>
        public ScenePointData GetPointData(int pointId)
        {
            for (int i = 0; i < Points.Count; i++)
            {
                if (Points[i].PointID == pointId)
                {
                    return Points[i];
                }
            }
            return null;
        }
    }
}
