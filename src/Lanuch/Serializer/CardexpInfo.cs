/*
 * A serialized row keyed by a string ID that pairs an Exp amount and an ExpCard string with a
 * capital type and count. CardExpSerializer looks rows up by that ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CardexpInfo
    {
        [SerializeField]
        private string mID;
        [SerializeField]
        private int mExp;
        [SerializeField]
        private string mExpCard;
        [SerializeField]
        private int mCapitalType;
        [SerializeField]
        private int mCapitalNum;

        public int Exp { get { return mExp; } }
        public string ExpCard { get { return mExpCard; } }
        public int CapitalType { get { return mCapitalType; } }
        public int CapitalNum { get { return mCapitalNum; } }
        public string ID { get { return mID; } }
    }
}
