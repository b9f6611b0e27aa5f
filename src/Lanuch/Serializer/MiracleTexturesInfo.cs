/*
 * A deserialized row linking an integer ID to a Name string.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class MiracleTexturesInfo
    {
        [SerializeField]
        private string mName;
        [SerializeField]
        private int mID;

        public string Name { get { return mName; } }
        public int ID { get { return mID; } }
    }
}
