/*
 * Keeps the taxation option rows in a serialized array, with a lookup by ID and the whole array
 * through Data. Both hand out the stored objects themselves, so changes made by
 * CCostTaxationConfigInfo.SyncDataByServer stay visible to later lookups.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CostTaxationConfigSerializer : Serializer
    {
        public const string FileName = "CostTaxationConfig";

        [SerializeField]
        private CCostTaxationConfigInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public CCostTaxationConfigInfo GetCostTaxationConfigInfo(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public CCostTaxationConfigInfo[] Data
        {
            // Null after Destroy, so callers must check it.
            get { return mArrays; }
        }
    }
}
