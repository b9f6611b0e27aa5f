using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class GameConfigInfo
    {
        [SerializeField]
        private string mID;
        [SerializeField]
        private string mValue;

        public string ID { get { return mID; } }
        public string Value { get { return mValue; } }
    }
}
