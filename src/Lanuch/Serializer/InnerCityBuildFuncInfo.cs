/*
 * A deserialized inner city build function row: an integer FuncID plus its icon and name strings,
 * exposed through read-only getters.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class InnerCityBuildFuncInfo
    {
        [SerializeField]
        private int mFuncID;
        [SerializeField]
        private string mFuncIcon;
        [SerializeField]
        private string mFuncName;

        public int FuncID { get { return mFuncID; } }
        public string FuncIcon { get { return mFuncIcon; } }
        public string FuncName { get { return mFuncName; } }
    }
}
