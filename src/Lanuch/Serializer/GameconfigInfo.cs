/*
 * Key-value record in which both the ID and the Value are strings, so callers convert Value to any
 * other type themselves.
 */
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
