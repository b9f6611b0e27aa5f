/*
 * A hero pack keyed by ID holding four float bonuses, AtkAdd, DevelopAdd, DefAdd and PolicyAdd,
 * plus a serialized list of PropInfo.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class HeroPropPackInfo
    {
        [SerializeField]
        private float mAtkAdd;
        [SerializeField]
        private float mDevelopAdd;
        [SerializeField]
        private float mDefAdd;
        [SerializeField]
        private float mPolicyAdd;
        [SerializeField]
        private List<PropInfo> mPropList;
        [SerializeField]
        private int mID;

        public float AtkAdd { get { return mAtkAdd; } }
        public float DevelopAdd { get { return mDevelopAdd; } }
        public float DefAdd { get { return mDefAdd; } }
        public float PolicyAdd { get { return mPolicyAdd; } }
        /// <summary>
        /// Hands out the stored list itself, so a caller that adds or removes items changes this
        /// row for every other reader.
        /// </summary>
        public List<PropInfo> PropList { get { return mPropList; } }
        public int ID { get { return mID; } }
    }
}
