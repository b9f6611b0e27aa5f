/*
 * A reduced level row holding only the level number and its Manpower value, both read-only.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CommanderHouseDetailSubInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private int mManpower;

        public int Level { get { return mLevel; } }
        public int Manpower { get { return mManpower; } }
    }
}
