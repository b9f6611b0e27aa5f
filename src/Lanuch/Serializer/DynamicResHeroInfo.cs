/*
 * Read-only serializable record holding six values: an ID, a resource type and level, two strings
 * named ModifyPackage and ResProp, and an integer AddValue. The class only stores them; nothing
 * here parses the two strings or applies AddValue.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class DynamicResHeroInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mResType;
        [SerializeField]
        private int mResLevel;
        [SerializeField]
        private string mModifyPackage;
        [SerializeField]
        private string mResProp;
        [SerializeField]
        private int mAddValue;

        public int ID { get { return mID; } }
        public int ResType { get { return mResType; } }
        public int ResLevel { get { return mResLevel; } }
        public string ModifyPackage { get { return mModifyPackage; } }
        public string ResProp { get { return mResProp; } }
        public int AddValue { get { return mAddValue; } }
    }
}
