using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Logic.InnerCity
{
    /// <summary>
    /// The inner city's way points, area by area (the ScenePoint table).
    /// </summary>
    public class ScenePointList : ScriptableObject
    {
        public List<AreaPointList> Areas = new List<AreaPointList>();

        /// <summary>
        /// Null when no area has that id.
        /// </summary>
        public AreaPointList GetAreaList(int areaId)
        {
            for (int i = 0; i < Areas.Count; i++)
            {
                if (Areas[i].AreaID == areaId)
                {
                    return Areas[i];
                }
            }
            return null;
        }

        public ScenePointData GetPointData(int areaId, int pointId)
        {
            AreaPointList list = GetAreaList(areaId);
            return list != null ? list.GetPointData(pointId) : null;
        }
    }
}
