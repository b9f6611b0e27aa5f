/*
 * A deserialized item group row. ID and ItemGroupID are separate fields and nothing here links
 * them. PrimaryItems and AffilateItems stay unparsed strings.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class ItemGroupConfInfo
    {
        [SerializeField]
        private int mItemGroupID;
        [SerializeField]
        private int mID;
        [SerializeField]
        private string mPrimaryItems;
        [SerializeField]
        private string mAffilateItems;

        public int ItemGroupID { get { return mItemGroupID; } }
        public int ID { get { return mID; } }
        public string PrimaryItems { get { return mPrimaryItems; } }
        public string AffilateItems { get { return mAffilateItems; } }
    }
}
