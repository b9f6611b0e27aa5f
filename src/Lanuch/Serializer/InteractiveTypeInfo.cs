/*
 * A deserialized interactive type row: name and description text, one Consume entry, two integer
 * type codes and raw string fields. Unity fills the private fields, and the getters return them
 * unchanged.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class InteractiveTypeInfo
    {
        [SerializeField]
        private string mDesc;
        [SerializeField]
        private string mName;
        /// <summary>
        /// A single II_ItemInfo, not a list like the cost fields in the other rows.
        /// </summary>
        [SerializeField]
        private II_ItemInfo mConsume;
        [SerializeField]
        private int mInterActOpType;
        [SerializeField]
        private int mInteractiveType;
        /// <summary>
        /// SubInteractList and RewardMoney are kept as raw strings; this class does not split or
        /// parse them.
        /// </summary>
        [SerializeField]
        private string mSubInteractList;
        [SerializeField]
        private string mRewardMoney;

        public string Desc { get { return mDesc; } }
        public string Name { get { return mName; } }
        public II_ItemInfo Consume { get { return mConsume; } }
        public int InterActOpType { get { return mInterActOpType; } }
        public int InteractiveType { get { return mInteractiveType; } }
        public string SubInteractList { get { return mSubInteractList; } }
        public string RewardMoney { get { return mRewardMoney; } }
    }
}
