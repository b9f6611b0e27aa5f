/*
 * Pairs a ProvinceID with a State integer, both read-only; the serializer keys its dictionary by
 * ProvinceID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CreateRole_ProvinceStateInfo
    {
        [SerializeField]
        private int mProvinceID;
        [SerializeField]
        private int mState;

        public int ProvinceID { get { return mProvinceID; } }
        public int State { get { return mState; } }
    }
}
