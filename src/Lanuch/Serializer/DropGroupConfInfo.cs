/*
 * Serializable record tying a row ID and a drop group ID to a list of II_ItemInfo entries, exposed
 * through read-only getters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class DropGroupConfInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mDropGroupID;
        [SerializeField]
        private List<II_ItemInfo> mItemGroupList;

        public int ID { get { return mID; } }
        public int DropGroupID { get { return mDropGroupID; } }
        /// <summary>
        /// The getter returns the list itself, so edits by callers persist in this record.
        /// </summary>
        public List<II_ItemInfo> ItemGroupList { get { return mItemGroupList; } }
    }
}
