/*
 * One SevenLogin row pairing a login day with a task id, read-only once Unity has filled its
 * serialized fields.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class SevenLoginInfo
    {
        [SerializeField]
        private int mDay;
        [SerializeField]
        private int mTaskID;

        public int Day { get { return mDay; } }
        public int TaskID { get { return mTaskID; } }
    }
}
