/*
 * A deserialized state display row that ties a ShowIcon string to a Type, an NpcID, a BuildType
 * and a FuncID. Each field is read through its getter and is never changed after load.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class InnerCityStateDisplayInfo
    {
        [SerializeField]
        private string mShowIcon;
        [SerializeField]
        private int mType;
        [SerializeField]
        private int mNpcID;
        [SerializeField]
        private int mBuildType;
        [SerializeField]
        private int mFuncID;

        public string ShowIcon { get { return mShowIcon; } }
        public int Type { get { return mType; } }
        public int NpcID { get { return mNpcID; } }
        public int BuildType { get { return mBuildType; } }
        public int FuncID { get { return mFuncID; } }
    }
}
