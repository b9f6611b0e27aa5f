/*
 * One serialized talent tree entry: tree and point ids, a list of condition entries and an Either
 * value, set by Unity serialization and read through getters only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class TalentTreeInfo
    {
        [SerializeField]
        private int mTreeID;
        [SerializeField]
        private List<II_ItemInfo> mConditonPointID;
        [SerializeField]
        private int mEither;
        [SerializeField]
        private int mPointID;

        /// <summary>
        /// May be null; TalentTreeSerializer skips entries whose list is null.
        /// </summary>
        public List<II_ItemInfo> ConditonPointID { get { return mConditonPointID; } }
        public int Either { get { return mEither; } }
        public int PointID { get { return mPointID; } }
        public int TreeID { get { return mTreeID; } }
    }
}
