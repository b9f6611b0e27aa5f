using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CreateRole_ProvinceInfo
    {
        [SerializeField]
        private int mProvinceID;
        [SerializeField]
        private int mmShowState;

        public int ProvinceID { get { return mProvinceID; } }
        public int mShowState { get { return mmShowState; } }
    }
}
