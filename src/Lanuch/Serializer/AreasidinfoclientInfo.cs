/*
 * Holds one client area row, an ID and a UI string, as read-only serialized values.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class AreasidinfoclientInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private string mUIString;

        public string UIString { get { return mUIString; } }
        public int ID { get { return mID; } }
    }
}
