/*
 * A row keyed by ID giving a SoldierLvType and a Stage, both read-only integers.
 * CustomPropHeroSerializer finds rows by ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CustomPropHeroInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mSoldierLvType;
        [SerializeField]
        private int mStage;

        public int SoldierLvType { get { return mSoldierLvType; } }
        public int Stage { get { return mStage; } }
        public int ID { get { return mID; } }
    }
}
