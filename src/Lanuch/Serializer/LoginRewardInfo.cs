/*
 * A deserialized login reward row keyed by ID. It holds a Day number, and Type, Name, RewardID and
 * Desc as raw strings. Unity fills the fields when the table loads, and the getters only read
 * them.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class LoginRewardInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private string mType;
        [SerializeField]
        private string mName;
        [SerializeField]
        private int mDay;
        [SerializeField]
        private string mRewardID;
        [SerializeField]
        private string mDesc;

        public int ID { get { return mID; } }
        public string Type { get { return mType; } }
        public string Name { get { return mName; } }
        public int Day { get { return mDay; } }
        public string RewardID { get { return mRewardID; } }
        public string Desc { get { return mDesc; } }
    }
}
