/*
 * Holds the serialized array of vitality rewards and hands it out whole, or keyed by Index for one
 * era. A null array gives an empty dictionary from the era lookup and null from the plain one;
 * Destroy drops the array before the base cleanup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class VitalityRewardSerializer : Serializer
    {
        public const string FileName = "VitalityReward";

        [SerializeField]
        private VitalityRewardInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// The rewards of the era by index.
        /// </summary>
        public Dictionary<int, VitalityRewardInfo> GetData(int era)
        {
            Dictionary<int, VitalityRewardInfo> dic = new Dictionary<int, VitalityRewardInfo>();
            if (mArrays == null)
            {
                return dic;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Only the first entry for each Index is kept; e.g. two era-2 entries with Index 1
                // give one key 1 holding the earlier entry, where a second Add would throw.
                if (mArrays[i] != null && mArrays[i].Era == era && !dic.ContainsKey(mArrays[i].Index))
                {
                    dic.Add(mArrays[i].Index, mArrays[i]);
                }
            }
            return dic;
        }

        public VitalityRewardInfo[] GetData()
        {
            return mArrays;
        }
    }
}
