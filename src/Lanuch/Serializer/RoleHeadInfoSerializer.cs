/*
 * Holds the RoleHeadInfo rows and looks them up in both directions: from head id to row or icon,
 * and from icon name back to head id. GetArray hands out the stored array itself. All lookups
 * return null, empty or 0 when no rows are held.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RoleHeadInfoSerializer : Serializer
    {
        public const string FileName = "RoleHeadInfo";

        [SerializeField]
        private RoleHeadInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        public RoleHeadInfo GetHead(int headID)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // The first row with the head id is returned, so duplicates after it are
                // unreachable here.
                if (mArrays[i] != null && mArrays[i].HeadID == headID)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The icon of the head, or an empty string for an unknown head.
        /// </summary>
        public string GetHeadIcon(int headID)
        {
            RoleHeadInfo info = GetHead(headID);
            return info == null ? string.Empty : info.IconName;
        }

        /// <summary>
        /// The head that uses the icon, or 0.
        /// </summary>
        public int GetHeadId(string iconName)
        {
            if (mArrays == null)
            {
                return 0;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // String == compares by content. A null iconName matches a row whose IconName is
                // null, and the first such row's HeadID is returned. A stored HeadID of 0 looks
                // the same as no match.
                if (mArrays[i] != null && mArrays[i].IconName == iconName)
                {
                    return mArrays[i].HeadID;
                }
            }
            return 0;
        }

        public RoleHeadInfo[] GetArray()
        {
            // Returns the field itself, not a copy: changes a caller makes to its elements are
            // seen by every lookup here. After Destroy this returns null.
            return mArrays;
        }
    }
}
