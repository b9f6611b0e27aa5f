/*
 * One soldier row holding upgrade cost, combat modifiers, icon and unlock data. Its values are
 * stored in private serialized fields and exposed through getter-only properties.
 * SoldierSubTypeLvSerializer searches these rows by SoldierLvType. It chains them by SubType and
 * Level, so the row after another has the same SubType and Level plus one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class SoldierLvTypeInfo
    {
        [SerializeField]
        private int mConsumeMoney;
        [SerializeField]
        private int mSubType;
        /// <summary>
        /// SoldierLvType is the key that SoldierSubTypeLvSerializer matches on. It is a separate
        /// field from ID, and the two are never compared with each other here.
        /// </summary>
        [SerializeField]
        private int mSoldierLvType;
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private float mCarryRes;
        [SerializeField]
        private int mColor;
        /// <summary>
        /// The ConsumeItems property hands out this list itself. A caller that adds to or removes
        /// from it changes the shared row.
        /// </summary>
        [SerializeField]
        private List<SI_ItemInfo> mConsumeItems;
        /// <summary>
        /// SoldierConsume is exposed the same way, returning the list held by this row.
        /// </summary>
        [SerializeField]
        private List<II_ItemInfo> mSoldierConsume;
        [SerializeField]
        private string mIcon;
        [SerializeField]
        private float mSubAttack;
        [SerializeField]
        private float mSubDef;
        /// <summary>
        /// SubSpeed is a string, while the other speed values are ints. The same holds for SubCost,
        /// SiegeRatio, SubCritDefInit and SubCritDamageInit, so the format of each is left to
        /// whoever reads it.
        /// </summary>
        [SerializeField]
        private string mSubSpeed;
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mSubMeleeAtkSpeed;
        [SerializeField]
        private float mSubMeleeAtkDis;
        [SerializeField]
        private int mSubRemoteAtkSpeed;
        [SerializeField]
        private float mSubRemoteAtkDis;
        [SerializeField]
        private string mSubCost;
        [SerializeField]
        private float mSubDodgeInit;
        [SerializeField]
        private float mSubHitInit;
        [SerializeField]
        private float mSubCritInit;
        /// <summary>
        /// UnlockConsume and ConsumeItem are text, while UnlockConsumeValue and ConsumeValue are
        /// ints. Nothing in this type ties the pairs together or checks them.
        /// </summary>
        [SerializeField]
        private string mUnlockConsume;
        [SerializeField]
        private int mUnlockConsumeValue;
        [SerializeField]
        private string mConsumeItem;
        [SerializeField]
        private string mSiegeRatio;
        [SerializeField]
        private int mSubAmmoAmount;
        [SerializeField]
        private string mSubCritDefInit;
        [SerializeField]
        private string mSubCritDamageInit;
        /// <summary>
        /// TypeSkill holds a single SI_ItemInfo, while ConsumeItems holds a list of them.
        /// </summary>
        [SerializeField]
        private SI_ItemInfo mTypeSkill;
        [SerializeField]
        private int mConsumeValue;

        /// <summary>
        /// Every property only returns its field and none has a setter. Unset numbers therefore
        /// read as 0 unless the serialized data supplies them.
        /// </summary>
        public int ConsumeMoney { get { return mConsumeMoney; } }
        public int SubType { get { return mSubType; } }
        public int SoldierLvType { get { return mSoldierLvType; } }
        public int Level { get { return mLevel; } }
        public float CarryRes { get { return mCarryRes; } }
        public int Color { get { return mColor; } }
        public List<SI_ItemInfo> ConsumeItems { get { return mConsumeItems; } }
        public List<II_ItemInfo> SoldierConsume { get { return mSoldierConsume; } }
        public string Icon { get { return mIcon; } }
        public float SubAttack { get { return mSubAttack; } }
        public float SubDef { get { return mSubDef; } }
        public string SubSpeed { get { return mSubSpeed; } }
        public int ID { get { return mID; } }
        public int SubMeleeAtkSpeed { get { return mSubMeleeAtkSpeed; } }
        public float SubMeleeAtkDis { get { return mSubMeleeAtkDis; } }
        public int SubRemoteAtkSpeed { get { return mSubRemoteAtkSpeed; } }
        public float SubRemoteAtkDis { get { return mSubRemoteAtkDis; } }
        public string SubCost { get { return mSubCost; } }
        public float SubDodgeInit { get { return mSubDodgeInit; } }
        public float SubHitInit { get { return mSubHitInit; } }
        public float SubCritInit { get { return mSubCritInit; } }
        public string UnlockConsume { get { return mUnlockConsume; } }
        public int UnlockConsumeValue { get { return mUnlockConsumeValue; } }
        public string ConsumeItem { get { return mConsumeItem; } }
        public string SiegeRatio { get { return mSiegeRatio; } }
        public int SubAmmoAmount { get { return mSubAmmoAmount; } }
        public string SubCritDefInit { get { return mSubCritDefInit; } }
        public string SubCritDamageInit { get { return mSubCritDamageInit; } }
        public SI_ItemInfo TypeSkill { get { return mTypeSkill; } }
        public int ConsumeValue { get { return mConsumeValue; } }
    }
}
