using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// One property of a prop pack: its name, its value and how the value is applied (CalType 0
    /// adds it, 1 is a ratio).
    /// </summary>
    [System.Serializable]
    public class PropInfo
    {
        [SerializeField]
        private string mPropName;
        [SerializeField]
        private int mCalType;
        [SerializeField]
        private float mPropVaule;

        /// <summary>
        /// Unity needs this constructor to deserialize the row.
        /// </summary>
        public PropInfo() { }

        public PropInfo(string propName, int calType, float propValue)
        {
            mPropName = propName;
            mCalType = calType;
            mPropVaule = propValue;
        }

        public string PropName { get { return mPropName; } }
        public int CalType { get { return mCalType; } }
        public float PropVaule { get { return mPropVaule; } }

        /// <summary>
        /// The text key part of CalType: "Add" or "Ratio".
        /// </summary>
        public string PropType { get { return mCalType == 1 ? "Ratio" : "Add"; } }
    }
}
