using System;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Logic.InnerCity
{
    /// <summary>
    /// One way point of the inner city's walking paths: where it is, how long a walker stays, and
    /// where the walker goes next (NextPointID, -1 for none, or a random pick from RandomList).
    /// </summary>
    [Serializable]
    public class ScenePointData
    {
        public int PointID;
        public Vector3 Position;
        public int NextPointID = -1;
        public List<int> RandomList = new List<int>();
        public float StayTime;
        public int BehaviorType;
    }
}
