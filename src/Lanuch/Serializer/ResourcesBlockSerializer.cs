/*
 * Holds the ResourcesBlock rows and offers three ways to find one: by resource type with level, by
 * ID, or by occupation card. Each is a separate linear scan that returns the first match, or null.
 * GetBlockName builds on the type-and-level search. Once Destroy clears the array, every lookup
 * gives null and GetBlockName gives an empty string.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ResourcesBlockSerializer : Serializer
    {
        public const string FileName = "ResourcesBlock";

        [SerializeField]
        private ResourcesblockInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }



        public ResourcesblockInfo GetRessourceInfo(int resType, int resLevel)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Both ResType and ResLevel must be equal. For example, type 2 at level 3 skips a
                // row with type 2 at level 1.
                if (mArrays[i] != null && mArrays[i].ResType == resType && mArrays[i].ResLevel == resLevel)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The text key of the block, its Remark; empty for an unknown block.
        /// </summary>
        public string GetBlockName(int resType, int resLevel)
        {
            // Because it goes through GetRessourceInfo, it shares the first-match rule and the
            // null-array case. A found row's Remark is returned as stored.
            ResourcesblockInfo info = GetRessourceInfo(resType, resLevel);
            return info == null ? string.Empty : info.Remark;
        }

        public ResourcesblockInfo GetResourcesblockInfo(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // This search ignores type and level completely, so it can return a different row
                // than the pair lookup for the same block.
                if (mArrays[i] != null && mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The block whose occupation card is the card.
        /// </summary>
        public ResourcesblockInfo GetRscByCard(string card)
        {
            // A null or empty card is turned away before the scan. Rows whose OccupyCard is empty
            // are therefore never matched by an empty query.
            if (mArrays == null || string.IsNullOrEmpty(card))
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // String == compares content ordinally, so the card must match exactly, including
                // case.
                if (mArrays[i] != null && mArrays[i].OccupyCard == card)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
