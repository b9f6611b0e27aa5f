using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// A table file and its variants: "keyWord:fileName" pairs.
    /// </summary>
    [System.Serializable]
    public class RelationFile
    {
        [SerializeField]
        private string mFileName;
        [SerializeField]
        private List<IS_ItemInfo> mRelations;

        public string FileName { get { return mFileName; } }

        /// <summary>
        /// The file of the key word, or null when the key word has no variant.
        /// </summary>
        public string GetFileName(int keyWord)
        {
            if (mRelations == null)
            {
                return null;
            }
            for (int i = 0; i < mRelations.Count; i++)
            {
                if (mRelations[i] != null && mRelations[i].ItemName == keyWord)
                {
                    return mRelations[i].ItemVaule;
                }
            }
            return null;
        }
    }
}
