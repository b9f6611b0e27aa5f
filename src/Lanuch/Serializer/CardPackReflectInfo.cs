/*
 * Maps a PackID to a RealPackID; both are serialized integers with read-only getters.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CardPackReflectInfo
    {
        [SerializeField]
        private int mPackID;
        [SerializeField]
        private int mRealPackID;

        public int PackID { get { return mPackID; } }
        public int RealPackID { get { return mRealPackID; } }
    }
}
