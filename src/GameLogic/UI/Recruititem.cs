/*
 * Drives one recruit row in a recruitment panel, letting the player pick how many soldiers a
 * general recruits under limits set by capacity, reserve troops and resources. The owner
 * constructs it with a root object and row index, and calls OnStart to bind the child widgets and
 * listeners; ShowGeneral relies on those widgets being bound. OnShow supplies the general,
 * ShowGeneral supplies reserve and resource totals and starts the count at the full limit, and
 * UpdateRes or OnRedifChang recompute that limit later. Slider and input edits are clamped to the
 * limit and set CurrentRecruitCtn, which refreshes the labels and bubbles an OnRecruitCountChange
 * event. GetCost and GetRedifCost let the owner total what every row would spend.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Var;
    using Civilization.GameLogic.ServerData;
    using Civilization.Lanuch.Serializer;
    using Civilization.Launch.Event;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;

    public class RecruitItem : EventDispatcher
    {
        /// <summary>
        /// Event id passed to the BubbleEvent raised by the CurrentRecruitCtn setter.
        /// </summary>
        public const int OnRecruitCountChange = 0x3e8;
        private GameObject mRoot;
        private int mIndex;

        private GameObject HasGeneralPart;
        private GameObject NoneGeneralPart;
        private GameObject mObjHeroItemSmall;
        private HeroItemSmall mHeroItem;

        private CImage mSoldierType2;
        private Slider mSlider;
        private CInputField mInputField;

        private CText mCurrentLab;
        private CText mRedifLab;

        private RectTransform rectTransform;

        private CorpsCostSerializer _mCorpsCostSerializer;

        /// <summary>
        /// Fetched on first use and cached for the life of the row.
        /// </summary>
        private CorpsCostSerializer mCorpsCostSerializer
        {
            get
            {
                if (_mCorpsCostSerializer == null)
                {
                    _mCorpsCostSerializer = API.Serial.GetSerializer<CorpsCostSerializer>();
                }
                return _mCorpsCostSerializer;
            }
        }

        private SoldierSubTypeLvSerializer _mSerializer;

        private SoldierSubTypeLvSerializer mSerializer
        {
            get
            {
                if (_mSerializer == null)
                {
                    _mSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                }
                return _mSerializer;
            }
        }


        /// <summary>
        /// Starts at -1 until ShowGeneral or RestData sets it; GetCost and GetRedifCost ignore any
        /// count of zero or less.
        /// </summary>
        private int mCurrentRecruitCtn = -1;

        public General mGeneral { get; private set; }

        private int _maxcanRecruit;
        /// <summary>
        /// Upper bound on the count; the setter calls OnMaxCanRecruitSet only when the value really
        /// changes, so the limit bar is resized only then.
        /// </summary>
        private int mMaxCanRecruit
        {
            get
            {
                return _maxcanRecruit;
            }
            set
            {
                if (value != _maxcanRecruit)
                {
                    _maxcanRecruit = value;
                    OnMaxCanRecruitSet();
                }
            }
        }
        /// <summary>
        /// Adds the count to exactly one bucket, the one whose RedifType value equals the general's
        /// soldier type plus one; it adds to what the caller passes, so one set of totals can be
        /// summed across rows.
        /// </summary>
        public void GetRedifCost(ref long Infantry, ref long Archer, ref long Cavalry)
        {
            if (mGeneral == null || mCurrentRecruitCtn <= 0)
            {
                return;
            }
            if ((mGeneral.nSoldier + 1) == (int)RedifType.RedifInfantry)
            {
                Infantry += mCurrentRecruitCtn;
            }
            else if ((mGeneral.nSoldier + 1) == (int)RedifType.RedifArcher)
            {
                Archer += mCurrentRecruitCtn;
            }
            else if ((mGeneral.nSoldier + 1) == (int)RedifType.RedifCavalry)
            {
                Cavalry += mCurrentRecruitCtn;
            }
        }

        public void GetCost(ref long mcrop, ref long mwood, ref long mmetal, ref long mstone, ref long mContribute)
        {
            if (mGeneral != null && mCurrentRecruitCtn > 0)
            {
                // Per-unit cost is looked up by the general's soldier level type and multiplied by
                // the count; no cost entry means no resource cost is added.
                CorpsCostInfo info = mCorpsCostSerializer.GetCorpsCostInfo(mGeneral.nSoldierLvType);
                if (info != null)
                {
                    mcrop += info.CostRes.Crop * mCurrentRecruitCtn;
                    mwood += info.CostRes.Wood * mCurrentRecruitCtn;
                    mmetal += info.CostRes.Metal * mCurrentRecruitCtn;
                    mstone += info.CostRes.Stone * mCurrentRecruitCtn;
                }
                // Contribution is the configured RecruitCoefficient times the count, rounded up,
                // and is added even when no cost entry exists; a coefficient of 0.5 with 3
                // recruits gives 1.5, charged as 2.
                mContribute += (long)Mathf.Ceil(API.StringHelper.FloatParse(API.Text.GetGameConfigString("RecruitCoefficient"), 0) * mCurrentRecruitCtn);
            }
        }

        /// <summary>
        /// True only when strictly above the limit, so the limit itself is allowed.
        /// </summary>
        private bool bMax(int vaule)
        {
            return vaule > mMaxCanRecruit;
        }

        public int CurrentRecruitCtn
        {
            get
            {
                return mCurrentRecruitCtn;
            }
            set
            {
                // Only negatives are clamped here; the upper bound is applied by the slider and
                // input handlers before they assign.
                mCurrentRecruitCtn = value;
                if (mCurrentRecruitCtn < 0)
                {
                    mCurrentRecruitCtn = 0;
                }
                OnCurrentVauleChange();
                // Reads mGeneral without a check, so a general must be set first; listeners get
                // the row index, soldier type, soldier level type and count in that order.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(mIndex);
                varStore.AddInt(mGeneral.nSoldier);
                varStore.AddInt(mGeneral.nSoldierLvType);
                varStore.AddInt(mCurrentRecruitCtn);
                DispatchEvent(new BubbleEvent(OnRecruitCountChange, varStore));
            }
        }

        public int GetIndex()
        {
            return mIndex;
        }

        private long mCurCrops;
        private long mCurWood;
        private long mCurMetal;
        private long mCurStone;
        private long mCurRedif;
        private long mCurContribute;
        public bool IsShow { get; private set; }

        /// <summary>
        /// Ignored unless the reserve type equals the general's soldier type plus one.
        /// </summary>
        public void OnRedifChang(RedifType redifType, long redifCount)
        {
            if (mGeneral != null && (mGeneral.nSoldier + 1) == ((int)redifType))
            {
                mCurRedif = redifCount;
                if (mCurRedif < 0)
                {
                    mCurRedif = 0;
                }
                // The limit is the recruitable amount plus the current count, capped by free
                // capacity; with capacity 100, 40 soldiers, 10 more recruitable and a count of 20,
                // this gives min(30, 60) = 30.
                mMaxCanRecruit = Mathf.Min(GetMaxCanRedifCount(mGeneral.nSoldierLvType) + mCurrentRecruitCtn, Mathf.Max(0, mGeneral.nMaxSoldiers - mGeneral.nCurSoldiers));
                OnCurrentVauleChange();
            }
        }
        public int GetSoldierType()
        {
            // Returns -1 while the row is hidden or has no general.
            if (IsShow && mGeneral != null)
            {
                return mGeneral.nSoldier;
            }
            return -1;
        }
        public RecruitItem(GameObject go, int index)
        {
            mRoot = go;
            mIndex = index;
        }

        public void OnStart()
        {
            NoneGeneralPart = mRoot.transform.Find("None").gameObject;
            HasGeneralPart = mRoot.transform.Find("Has").gameObject;

            NoneGeneralPart = API.UITools.GetChild("None", mRoot);
            HasGeneralPart = API.UITools.GetChild("Has", mRoot);
            mObjHeroItemSmall = API.UITools.GetChild("Has/HeroItemSmall", mRoot);
            mHeroItem = mObjHeroItemSmall.GetComponent<HeroItemSmall>();
            // If the hero prefab has no HeroItemSmall component, one is added and initialised
            // here.
            if (mHeroItem == null)
            {
                mHeroItem = mObjHeroItemSmall.AddComponent<HeroItemSmall>();
                mHeroItem.Init();
            }

            mSoldierType2 = API.UITools.GetChild<CImage>("Has/SoldierType", mRoot);

            mSlider = API.UITools.GetChild<Slider>("Has/SliderTroops", mRoot);
            mInputField = API.UITools.GetChild<CInputField>("Has/InputField", mRoot);
            mCurrentLab = API.UITools.GetChild<CText>("Has/txtTroops", mRoot);
            mRedifLab = API.UITools.GetChild<CText>("Has/RedifCountText", mRoot);
            rectTransform = API.UITools.GetChild<RectTransform>("Has/SliderTroops/Background/CImage", mRoot);
            // The empty state shows until ShowGeneral finds a general.
            NoneGeneralPart.SetActive(true);
            HasGeneralPart.SetActive(false);
            mSlider.onValueChanged.AddListener(OnSliderChange);
            mInputField.onValueChanged.AddListener(OnInputChanged);
            IsShow = false;
        }

        /// <summary>
        /// Empty text just restores the current count instead of changing it.
        /// </summary>
        private void OnInputChanged(string vaule)
        {
            if (!string.IsNullOrEmpty(vaule))
            {
                var v = API.StringHelper.IntParse(vaule, 0);
                if (v != CurrentRecruitCtn)
                {
                    // Above the limit, the field and slider are first set to the limit; with a
                    // limit of 30, typing 45 shows 30 and v is then clamped to 30.
                    if (bMax(v))
                    {
                        mInputField.text = mMaxCanRecruit.ToString();
                        mSlider.value = mMaxCanRecruit;
                    }
                    if (v < 0)
                    {
                        v = 0;
                    }
                    if (v > mMaxCanRecruit)
                    {
                        v = mMaxCanRecruit;
                    }
                    CurrentRecruitCtn = v;
                }
                // Rewrites the field with the normalised count, so text like a leading zero or an
                // out-of-range number is replaced.
                mInputField.text = CurrentRecruitCtn.ToString();
            }
            else
            {
                mInputField.text = CurrentRecruitCtn.ToString();
            }
        }

        private void OnSliderChange(float vaule)
        {
            int v = (int)vaule;
            // Unlike the input handler, a drag past the limit snaps back to the current count
            // rather than to the limit.
            if (bMax(v))
            {
                mInputField.text = CurrentRecruitCtn.ToString();
                mSlider.value = CurrentRecruitCtn;
            }
            if (v < 0)
            {
                v = 0;
            }
            if (v > mMaxCanRecruit)
            {
                v = mMaxCanRecruit;
            }
            // Assigning only on a change matters because the setter writes the slider value back,
            // which can call this handler again.
            if (v != CurrentRecruitCtn)
            {
                CurrentRecruitCtn = v;
            }
        }

        private void OnCurrentVauleChange()
        {
            if (mCurrentLab != null)
            {
                // Shows current soldiers, pending recruits and capacity, e.g. "40(+20)/100"; needs
                // mGeneral to be set.
                mCurrentLab.text = API.StringHelper.StringBuilder(
                    mGeneral.nCurSoldiers, "(", "+", mCurrentRecruitCtn, ")", "/", mGeneral.nMaxSoldiers);
            }
            if (mSlider != null)
            {
                mSlider.value = CurrentRecruitCtn;
            }
            if (mInputField != null)
            {
                mInputField.text = CurrentRecruitCtn.ToString();
            }
            if (mRedifLab != null)
            {
                // The UI string key is chosen by appending the soldier type to the base key.
                mRedifLab.text = API.Text.GetUIString("UIRedifNum" + mGeneral.nSoldier, mCurRedif);
            }
        }

        public void OnShow(VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() == 0)
            {
                return;
            }
            // Rewinds so the index and general are read from the start; the index read here is
            // discarded and the UI is not refreshed until ShowGeneral.
            varStore.Position = 0;
            int index = varStore.GetInt();
            mGeneral = varStore.GetObject() as General;
            IsShow = true;
        }

        public void UpdateRes(long _crop, long _wood, long _metal, long _stone, long _contribute)
        {
            mCurCrops = _crop;
            mCurWood = _wood;
            mCurMetal = _metal;
            mCurStone = _stone;
            mCurContribute = _contribute;
            if (mGeneral != null)
            {
                // Recomputed with the same formula as in OnRedifChang, using the new resource
                // totals.
                mMaxCanRecruit = Mathf.Min(GetMaxCanRedifCount(mGeneral.nSoldierLvType) + mCurrentRecruitCtn, Mathf.Max(0, mGeneral.nMaxSoldiers - mGeneral.nCurSoldiers));
                OnCurrentVauleChange();
            }
        }

        public void RestData()
        {
            mCurCrops = 0;
            mCurWood = 0;
            mCurMetal = 0;
            mCurStone = 0;
            mCurRedif = 0;
            mCurContribute = 0;
            // Writing the backing field skips the setter, so no count-change event is raised; the
            // limit goes through its property, so the bar can still be resized while mGeneral is
            // set, before it is cleared next.
            mCurrentRecruitCtn = 0;
            mMaxCanRecruit = 0;
            mGeneral = null;
        }

        private long GetMaxRedifCount(int type)
        {
            // Returns the stored reserve while the general is not over capacity, and 0 otherwise.
            if (mGeneral.nCurSoldiers <= mGeneral.nMaxSoldiers)
            {
                return mCurRedif;
            }
            return 0;
        }

        /// <summary>
        /// Returns the starting count, 0 when there is no general; totals below zero for reserve
        /// are clamped first.
        /// </summary>
        public int ShowGeneral(long Redif, long mCrop, long mWood, long mMetal, long mStone, long mContribute)
        {
            mCurRedif = Redif;
            if (mCurRedif < 0)
            {
                mCurRedif = 0;
            }
            mCurCrops = mCrop;
            mCurWood = mWood;
            mCurMetal = mMetal;
            mCurStone = mStone;
            mCurContribute = mContribute;
            if (mGeneral == null)
            {
                HasGeneralPart.SetActive(false);
                NoneGeneralPart.SetActive(true);
                return 0;
            }
            else
            {
                if (mHeroItem != null)
                {
                    HasGeneralPart.SetActive(true);
                    mHeroItem.SetData(mGeneral);
                }

                // The soldier icon comes from the level-type table and is resized to its native
                // sprite size.
                mSoldierType2.ChangeSprite(mSerializer.GetSoldierIcon(mGeneral.nSoldierLvType));
                mSoldierType2.SetNativeSize();

                mMaxCanRecruit = GetMaxCanRedifCount(mGeneral.nSoldierLvType);
                // The slider spans the whole free capacity, not the limit; the limit is drawn by
                // the bar sized in OnMaxCanRecruitSet.
                mSlider.maxValue = mGeneral.nMaxSoldiers - mGeneral.nCurSoldiers;
                mSlider.minValue = 0;
                // Set directly so no event fires; the owner learns the starting count from the
                // return value.
                mCurrentRecruitCtn = mMaxCanRecruit;
                NoneGeneralPart.SetActive(false);
                OnCurrentVauleChange();
                return mCurrentRecruitCtn;
            }
        }

        private void OnMaxCanRecruitSet()
        {
            if (rectTransform != null)
            {
                if (mGeneral != null)
                {
                    // Anchored at the centre with a left pivot at -255 so the bar grows rightward
                    // from the left end of a 510-wide track.
                    rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                    rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                    rectTransform.pivot = new Vector2(0, 0.5f);
                    rectTransform.anchoredPosition = new Vector2(-255f, 1);
                    float v = 0f;
                    if (mGeneral.nMaxSoldiers > mGeneral.nCurSoldiers)
                    {
                        // Width is the limit as a share of free capacity: a limit of 30 with 60
                        // free gives 0.5, a 255-wide bar; a full general gets a zero-width bar.
                        v = Mathf.Clamp(mMaxCanRecruit * 1.0f / (mGeneral.nMaxSoldiers - mGeneral.nCurSoldiers), 0, 1);
                    }
                    rectTransform.sizeDelta = new Vector2(v * 510, 18);
                }
            }
        }

        /// <summary>
        /// Starts from free capacity, caps it by reserve, then by how many units each resource can
        /// pay for; with 60 free, 50 reserve, 1000 crop at 40 each and 500 wood at 10 each, the
        /// result is min(60, 50, 25, 50) = 25.
        /// </summary>
        private int GetMaxCanRedifCount(int SoldierLvType)
        {
            CorpsCostInfo info = mCorpsCostSerializer.GetCorpsCostInfo(SoldierLvType);
            if (info == null)
            {
                return 0;
            }
            int soldierType = (info.SoldierType + 1);
            int num = mGeneral.nMaxSoldiers - mGeneral.nCurSoldiers;
            // A general already at or over capacity can recruit nothing.
            if (num <= 0)
            {
                return 0;
            }
            if (mCurRedif < num)
            {
                num = (int)mCurRedif;
            }
            if (info != null && info.CostRes != null)
            {
                int v = num;
                // Only resources with a positive per-unit cost limit the count, and integer
                // division drops any partial unit.
                if (info.CostRes.Crop > 0)
                {
                    v = (int)(mCurCrops / info.CostRes.Crop);
                    if (v < num)
                    {
                        num = v;
                    }
                }
                if (info.CostRes.Wood > 0)
                {
                    v = (int)(mCurWood / info.CostRes.Wood);

                    if (v < num)
                    {
                        num = v;
                    }
                }
                if (info.CostRes.Metal > 0)
                {
                    v = (int)(mCurMetal / info.CostRes.Metal);

                    if (v < num)
                    {
                        num = v;
                    }
                }
                if (info.CostRes.Stone > 0)
                {
                    v = (int)(mCurStone / info.CostRes.Stone);

                    if (v < num)
                    {
                        num = v;
                    }
                }
            }
            // A negative result zeroes the stored reserve and is still returned as is.
            if (num < 0)
            {
                mCurRedif = 0;
            }
            return num;
        }

        public void OnDestroy()
        {
            if (mHeroItem != null)
            {
                mHeroItem.Destroy();
                mHeroItem = null;
            }
            mObjHeroItemSmall = null;
            mSoldierType2 = null;
            IsShow = false;
            if (mSlider != null)
            {
                // Listeners are removed before the references are dropped so the widgets stop
                // calling into this row.
                mSlider.onValueChanged.RemoveListener(OnSliderChange);
                mSlider = null;
            }

            if (mInputField != null)
            {
                mInputField.onValueChanged.RemoveListener(OnInputChanged);
                mInputField = null;
            }

            mCurrentLab = null;
            mRedifLab = null;

            NoneGeneralPart = null;
            HasGeneralPart = null;

            mRoot = null;
        }
    }
}
