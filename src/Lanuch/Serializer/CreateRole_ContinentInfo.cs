/*
 * A continent row keyed by ID, holding the integer X and Y of its center, read-only through
 * getters.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CreateRole_ContinentInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mCenterPosX;
        [SerializeField]
        private int mCenterPosY;

        public int ID { get { return mID; } }
        public int CenterPosX { get { return mCenterPosX; } }
        public int CenterPosY { get { return mCenterPosY; } }
    }
}
