using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class PropInfo
    {
        [SerializeField]
        private string mPropName;
        [SerializeField]
        private float mPropVaule;
        [SerializeField]
        private string mPropType;

        public string PropName { get { return mPropName; } }
        public float PropVaule { get { return mPropVaule; } }
        public string PropType { get { return mPropType; } }
    }
}
