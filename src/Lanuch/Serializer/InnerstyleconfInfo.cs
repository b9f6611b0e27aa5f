/*
 * A deserialized row that holds nothing but its integer ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class InnerstyleconfInfo
    {
        [SerializeField]
        private int mID;

        public int ID { get { return mID; } }
    }
}
