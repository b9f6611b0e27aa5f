/*
 * Read-only serializable record of one hero's configuration: identity and display strings, type
 * and color codes, initial stats, skill and formation strings, bond and point lists, counts and
 * limits, and a set of sprite names. The class performs no computation; every getter returns its
 * field unchanged, and no member writes the private fields, so values come only from
 * deserialization.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class HeroInfo
    {

        /// <summary>
        /// The hero ID is a string, unlike the integer IDs in the other records; the ID getter
        /// returns this field.
        /// </summary>
        [SerializeField]
        private string mHeroID;
        [SerializeField]
        private string mScript;
        [SerializeField]
        private string mName;
        [SerializeField]
        private int mItemType;
        [SerializeField]
        private int mCharacterSuitID;
        [SerializeField]
        private int mSoldierLvType;
        [SerializeField]
        private int mColSoldierType;
        /// <summary>
        /// The ChangeType getter returns the stored array itself, so callers can change its
        /// elements in place.
        /// </summary>
        [SerializeField]
        private int[] mChangeType;
        [SerializeField]
        private int mGrowthAddID;
        [SerializeField]
        private int mColor;
        [SerializeField]
        private int mWounderRateBase;
        [SerializeField]
        private string mFormationID;
        /// <summary>
        /// Initial attack, defence, develop and cost values are floats, while PolicyInit is an int.
        /// </summary>
        [SerializeField]
        private float mAtkInit;
        [SerializeField]
        private float mDefInit;
        [SerializeField]
        private float mDevelopInit;
        [SerializeField]
        private int mPolicyInit;
        [SerializeField]
        private float mCostInit;
        [SerializeField]
        private string mSkill;
        [SerializeField]
        private int mLegalTree;
        [SerializeField]
        private int mMaxFavor;
        [SerializeField]
        private int mLegalTreeType;
        /// <summary>
        /// BondID and LegalPoint return these lists themselves, not copies.
        /// </summary>
        [SerializeField]
        private List<int> mBondID;
        [SerializeField]
        private List<int> mLegalPoint;
        /// <summary>
        /// superCard and redun carry no prefix while the fields below use an underscore; for
        /// Unity's serializer these field names, not the getter names, are what stored data is
        /// matched against.
        /// </summary>
        [SerializeField]
        private int superCard;
        [SerializeField]
        private string redun;

        [SerializeField]
        private int _MaxAmount;
        /// <summary>
        /// _IsEvolve and _DefaultActived are stored as ints, not bools; this class treats no value
        /// specially.
        /// </summary>
        [SerializeField]
        private int _IsEvolve;
        [SerializeField]
        private int _DefaultActived;
        [SerializeField]
        private int _DropGroupID;
        [SerializeField]
        private int _ComNeedCount;
        [SerializeField]
        private int _CanS;
        [SerializeField]
        private int _MG;
        /// <summary>
        /// The icon and the sprite names are plain strings; this class does not load or check them.
        /// </summary>
        [SerializeField]
        private string _Icon;
        [SerializeField]
        private string _ImgBg;
        [SerializeField]
        private string _ImgDefaultSprite;
        [SerializeField]
        private string _ImgAvatarSprite;
        [SerializeField]
        private string _ImgCardSprite;
        [SerializeField]
        private string _ImgRecruitSprite;
        [SerializeField]
        private string _ImgReportSprite;
        [SerializeField]
        private string _Desc;
        /// <summary>
        /// UsingType, ObtainType and CanBeGive are stored as ints; this class gives their values no
        /// meaning.
        /// </summary>
        [SerializeField]
        private int _UsingType;
        [SerializeField]
        private int _ObtainType;
        [SerializeField]
        private int _CanBeGive;


        /// <summary>
        /// Getter names drop the field prefixes: ID reads mHeroID, and the underscore fields are
        /// exposed without the underscore.
        /// </summary>
        public string ID { get { return mHeroID; } }
        public string Script { get { return mScript; } }
        public string Name { get { return mName; } }
        public int ItemType { get { return mItemType; } }
        public int CharacterSuitID { get { return mCharacterSuitID; } }
        public int SoldierLvType { get { return mSoldierLvType; } }
        public int ColSoldierType { get { return mColSoldierType; } }
        public int[] ChangeType { get { return mChangeType; } }
        public int GrowthAddID { get { return mGrowthAddID; } }
        public int Color { get { return mColor; } }
        public int WounderRateBase { get { return mWounderRateBase; } }
        public string FormationID { get { return mFormationID; } }
        public float AtkInit { get { return mAtkInit; } }
        public float DefInit { get { return mDefInit; } }
        public float DevelopInit { get { return mDevelopInit; } }
        public int PolicyInit { get { return mPolicyInit; } }
        public float CostInit { get { return mCostInit; } }
        public string Skill { get { return mSkill; } }
        public int LegalTree { get { return mLegalTree; } }
        public int MaxFavor { get { return mMaxFavor; } }
        public int LegalTreeType { get { return mLegalTreeType; } }
        public List<int> BondID { get { return mBondID; } }
        public List<int> LegalPoint { get { return mLegalPoint; } }
        public int SuperCard { get { return superCard; } }
        public string Redun { get { return redun; } }
        public int MaxAmount { get { return _MaxAmount; } }
        public int IsEvolve { get { return _IsEvolve; } }
        public int DefaultActived { get { return _DefaultActived; } }
        public int DropGroupID { get { return _DropGroupID; } }
        public int ComNeedCount { get { return _ComNeedCount; } }
        /// <summary>
        /// CanSelect returns _CanS and MaxGain returns _MG; only the getters carry the longer
        /// names.
        /// </summary>
        public int CanSelect { get { return _CanS; } }
        public int MaxGain { get { return _MG; } }
        public string Icon { get { return _Icon; } }
        public string ImgBg { get { return _ImgBg; } }
        public string ImgDefaultSprite { get { return _ImgDefaultSprite; } }
        public string ImgAvatarSprite { get { return _ImgAvatarSprite; } }
        public string ImgCardSprite { get { return _ImgCardSprite; } }
        /// <summary>
        /// This getter reads _ImgRecruitSprite, the serialized recruit sprite.
        /// </summary>
        public string ImgRecruitSprite { get { return _ImgRecruitSprite; } }
        public string ImgReportSprite { get { return _ImgReportSprite; } }
        public string Desc { get { return _Desc; } }
        public int UsingType { get { return _UsingType; } }
        public int ObtainType { get { return _ObtainType; } }
        public int CanBeGive { get { return _CanBeGive; } }
    }
}
