/*
 * A climate buff row keyed by an integer ID, carrying its name, a string BuffID, an icon and a
 * description. ClimateBuffSerializer finds rows by the integer ID, not by BuffID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class ClimateBuffInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private string mBuffName;
        [SerializeField]
        private string mBuffID;
        [SerializeField]
        private string mBuffIcon;
        [SerializeField]
        private string mBuffDes;

        public string BuffName { get { return mBuffName; } }
        public string BuffID { get { return mBuffID; } }
        public string BuffIcon { get { return mBuffIcon; } }
        public string BuffDes { get { return mBuffDes; } }
        public int ID { get { return mID; } }
    }
}
