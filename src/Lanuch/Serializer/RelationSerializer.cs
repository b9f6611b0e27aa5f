using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// Which file stands in for a table file under a key word (such as a world or country type),
    /// for the tables that are read in several variants.
    /// </summary>
    public class RelationSerializer : Serializer
    {
        [SerializeField]
        private RelationFile[] mFiles = null;

        /// <summary>
        /// The variants of the table file, or null when it has none.
        /// </summary>
        public RelationFile GetRelationFile(string fileName)
        {
            if (mFiles == null)
            {
                return null;
            }
            for (int i = 0; i < mFiles.Length; i++)
            {
                if (mFiles[i] != null && mFiles[i].FileName == fileName)
                {
                    return mFiles[i];
                }
            }
            return null;
        }
    }
}
