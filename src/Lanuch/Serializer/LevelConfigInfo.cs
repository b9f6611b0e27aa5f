/*
 * A deserialized row that holds only a Level number.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class LevelConfigInfo
    {
        [SerializeField]
        private int mLevel;

        public int Level { get { return mLevel; } }
    }
}
