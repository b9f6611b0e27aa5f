/*
 * Runs a panel where the player picks how many units to recruit in one batch, within a per-batch
 * cap, a total cap and the resources they hold. OnShow unpacks the server data from a VarStore and
 * computes the largest affordable count. The count lives in mCurrentVaule, and every change runs
 * OnCurrentVauleChange, which refreshes the progress label, slider, input field, cost texts and
 * timer. The slider, input field and +/- buttons all write into that one property. Confirming
 * bubbles RECRUIT_REDIF with the chosen count.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    public class RecruitRedifPanel : FFBasePanel
    {
        /// <summary>
        /// Event id bubbled by OnRedifHandler; its VarStore carries a single int, the chosen count.
        /// </summary>
        public const int RECRUIT_REDIF = 1000;
        private Button mColseBtn;
        private CText mMaxCountlab;
        private CText mTilelab;
        private Slider mSlider;
        private CInputField mInputField;
        private CText mCostTimer;
        private Button mRedifBtn;
        private CText mRedifText;
        private CText mCropText, mWoodText, mMetalText, mStoneText;
        private CImage mCropImage, mWoodImage, mMetalImage, mStoneImage;
        private CText txtNowNum;

        private CButton IncresBtn;
        private CButton DecresBtn;

        /// <summary>
        /// Per-batch cap. It is also the slider's maxValue and sets the +/- step size.
        /// </summary>
        private int mSingleMax;
        /// <summary>
        /// Total cap that mRedifCount plus the new batch may not exceed.
        /// </summary>
        private long mMaxCount;
        /// <summary>
        /// Count already held or queued, read from the server data and shown beside the new batch.
        /// </summary>
        private int mRedifCount;
        /// <summary>
        /// Upper bound used to clamp every control, computed by GetMaxCanRedifCount in OnShow.
        /// </summary>
        private int mMaxCanRedifCount;

        private int _currentvaule;

        /// <summary>
        /// Appended to localization keys to pick the title and progress texts for this troop type.
        /// </summary>
        private int mCropType;

        /// <summary>
        /// Speed bonus; the recruit time is divided by (1 + speedAdd).
        /// </summary>
        private float speedAdd;

        /// <summary>
        /// Fractional cost discount; each resource cost is multiplied by (1 - costRed).
        /// </summary>
        private float costRed = 0f;

        private int RecruitPerMin;
        private CorpsCostInfo mCostInfo;
        private BuildingRecruitData RedifData;


        /// <summary>
        /// Resources the player currently holds, compared against the costs in SetText and
        /// GetMaxCanRedifCount.
        /// </summary>
        long mCrop, mWood, mMetal, mStone;

        /// <summary>
        /// Single source of truth for the chosen count.
        /// </summary>
        private int mCurrentVaule
        {
            get { return _currentvaule; }
            set
            {
                // Only a different value triggers a refresh. Refreshing writes back to the slider
                // and input field, whose handlers assign the same value again, and this check lets
                // that echo stop.
                if (_currentvaule != value)
                {
                    _currentvaule = value;
                    OnCurrentVauleChange();
                }
            }
        }

        float mRecTime;

        public RecruitRedifPanel() : base("RecruitRedifPanel", true)
        {

        }

        public override void OnStart()
        {
            mCostTimer = GetChild<CText>("FF/Timer");
            mMaxCountlab = GetChild<CText>("FF/MaxCount");
            txtNowNum = GetChild<CText>("FF/txtNowNum");
            mRedifText = GetChild<CText>("FF/SureButton/Text");
            mTilelab = GetChild<CText>("CText");

            mColseBtn = GetChild<Button>("Close");
            mColseBtn.onClick.AddListener(ClosePanelHandler);

            mSlider = GetChild<Slider>("FF/Slider");
            mSlider.onValueChanged.AddListener(OnSliderChangeHandler);

            mInputField = GetChild<CInputField>("FF/InputField");
            mInputField.onValueChanged.AddListener(OnInputFileChangeHandler);

            mRedifBtn = GetChild<Button>("FF/SureButton");
            mRedifBtn.onClick.AddListener(OnRedifHandler);

            mCropText = GetChild<CText>("FF/Items/Item1/Text");
            mCropImage = GetChild<CImage>("FF/Items/Item1/Icon");

            mWoodText = GetChild<CText>("FF/Items/Item2/Text");
            mWoodImage = GetChild<CImage>("FF/Items/Item2/Icon");

            mMetalText = GetChild<CText>("FF/Items/Item3/Text");
            mMetalImage = GetChild<CImage>("FF/Items/Item3/Icon");

            mStoneText = GetChild<CText>("FF/Items/Item4/Text");
            mStoneImage = GetChild<CImage>("FF/Items/Item4/Icon");

            IncresBtn = GetChild<CButton>("FF/btnIncres");
            IncresBtn.onClick.AddListener(OnClickIncresHandler);
            DecresBtn = GetChild<CButton>("FF/btnDecres");
            DecresBtn.onClick.AddListener(OnClickDecresHandler);

        }

        /// <summary>
        /// Lowers the count by one step, and only when the count is above zero.
        /// </summary>
        void OnClickDecresHandler()
        {
            if (mCurrentVaule > 0)
            {
                // Large caps use a step of one hundredth of the cap, by integer division: a cap of
                // 2500 steps by 25. Caps of 100 or less step by 1.
                if (mSingleMax > 100)
                {
                    mCurrentVaule -= mSingleMax / 100;
                }
                else
                {
                    mCurrentVaule--;
                }
                mInputField.text = mCurrentVaule.ToString();
            }
        }

        /// <summary>
        /// Raises the count by one step (see the decrease handler), and only while it is below
        /// mMaxCanRedifCount.
        /// </summary>
        void OnClickIncresHandler()
        {
            if (mCurrentVaule < mMaxCanRedifCount)
            {
                if (mSingleMax > 100)
                {
                    mCurrentVaule += mSingleMax / 100;
                }
                else
                {
                    mCurrentVaule++;
                }
                mInputField.text = mCurrentVaule.ToString();
            }
        }

        /// <summary>
        /// Typed text is parsed, clamped to 0..mMaxCanRedifCount and written back, so out-of-range
        /// input is replaced in the field.
        /// </summary>
        void OnInputFileChangeHandler(string vaule)
        {
            // Cleared text is replaced with the current count rather than treated as zero.
            if (!string.IsNullOrEmpty(vaule))
            {
                var Input = API.StringHelper.IntParse(vaule, 0);
                mCurrentVaule = Mathf.Clamp(Input, 0, mMaxCanRedifCount);
                mInputField.text = mCurrentVaule.ToString();
            }
            else
            {
                mInputField.text = mCurrentVaule.ToString();
            }
        }

        /// <summary>
        /// The slider range runs up to mSingleMax, which can exceed the affordable maximum. The
        /// value is clamped and pushed back so the handle cannot rest beyond it.
        /// </summary>
        void OnSliderChangeHandler(float vaule)
        {
            var Input = (int)vaule;
            mCurrentVaule = Mathf.Clamp(Input, 0, mMaxCanRedifCount);
            mSlider.value = mCurrentVaule;
        }

        void ClosePanelHandler()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        /// <summary>
        /// Confirms the batch: over the total cap it shows a message and a failure sound, and a
        /// zero count sends nothing.
        /// </summary>
        void OnRedifHandler()
        {
            // Example: 40 already, 70 chosen, cap 100 gives 110 > 100, so the batch is rejected.
            if (mRedifCount + mCurrentVaule > mMaxCount)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRecruitArmy10"), Lanuch.SystemText.SystemType.Text, false);
                API.Sound.PlayUIAudio("ui_fx_button_faild");
                return;
            }

            if (mCurrentVaule > 0)
            {
                var param = VarStore.CreateVarStore();
                param.AddInt(mCurrentVaule);
                DispatchEvent(new BubbleEvent(RECRUIT_REDIF, param));
                API.Sound.PlayUIAudio("UI_Recruit");
            }
        }


        /// <summary>
        /// Fills the panel from the server data each time it is shown; an empty or null store
        /// leaves the previous state.
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);

            if (varStore != null && varStore.GetCount() > 0)
            {
                // The fields are read positionally from the start. The order and types here must
                // match exactly how the sender wrote them.
                varStore.Position = 0;

                var ResData = varStore.GetObject() as ResourcesIconSerializer;
                mSingleMax = varStore.GetInt();
                RecruitPerMin = varStore.GetInt();
                mMaxCount = varStore.GetInt64();
                RedifData = varStore.GetObject() as BuildingRecruitData;
                mCrop = varStore.GetInt64();
                mWood = varStore.GetInt64();
                mMetal = varStore.GetInt64();
                mStone = varStore.GetInt64();
                mCropType = varStore.GetInt();
                speedAdd = varStore.GetFloat();
                costRed = varStore.GetFloat();
                mRedifCount = (int)varStore.GetInt64();
                mCostInfo = varStore.GetObject() as CorpsCostInfo;

                // Computed before the count is set, because it is the default count and the clamp
                // bound for all controls.
                mMaxCanRedifCount = GetMaxCanRedifCount();

                mSlider.maxValue = mSingleMax;
                mSlider.minValue = 0;
                txtNowNum.text = API.Text.GetUIString("UIRecruitArmy8", mRedifCount);

                // If a recruitment is already running (RecruitEndTime > 0), the panel shows that
                // batch's size; otherwise it preselects the maximum affordable.
                if (RedifData != null)
                {
                    if (RedifData.RecruitEndTime > 0)
                    {
                        mCurrentVaule = RedifData.RedifNum;
                    }
                    else
                    {
                        mCurrentVaule = mMaxCanRedifCount;
                    }
                }
                else
                {
                    mCurrentVaule = mMaxCanRedifCount;
                }

                mTilelab.text = API.Text.GetUIString(API.StringHelper.StringBuilder("UIRecruitRedif", mCropType));
                if (ResData != null)
                {
                    mCropImage.ChangeSprite(ResData.GetResSpriteName(1));
                    mWoodImage.ChangeSprite(ResData.GetResSpriteName(2));
                    mMetalImage.ChangeSprite(ResData.GetResSpriteName(3));
                    mStoneImage.ChangeSprite(ResData.GetResSpriteName(4));
                }

                // Called explicitly because the setter skips the refresh when the new count equals
                // the old one, and the costs, timer and label still need the newly read data.
                OnCurrentVauleChange();
            }
        }


        /// <summary>
        /// Redraws every view of the count. The slider and input field it writes to call back into
        /// the handlers, which settle because the setter ignores equal values.
        /// </summary>
        private void OnCurrentVauleChange()
        {
            if (mMaxCountlab != null)
            {
                // Once held plus chosen reaches the cap, the "_0" key variant is used: 40 + 60
                // with cap 100 is not < 100, so "_0" is used.
                if (mRedifCount + mCurrentVaule < mMaxCount)
                {
                    mMaxCountlab.text = API.Text.GetUIString(API.StringHelper.StringBuilder("UIRecruitRedifProcess", mCropType), mRedifCount, mCurrentVaule, mMaxCount);
                }
                else
                {
                    mMaxCountlab.text = API.Text.GetUIString(API.StringHelper.StringBuilder("UIRecruitRedifProcess", mCropType,"_0"), mRedifCount, mCurrentVaule, mMaxCount);
                }
            }

            if (mSlider != null)
            {
                mSlider.value = mCurrentVaule;
            }

            if (mInputField != null)
            {
                mInputField.text = mCurrentVaule.ToString();
            }
            // Costs and timer depend on the count, so they are recomputed after every change.
            SetCost();
            SetTimer();
        }

        /// <summary>
        /// Shows the batch duration. It needs both the timer label and cost info, or it leaves the
        /// text untouched.
        /// </summary>
        private void SetTimer()
        {
            if (mCostTimer == null)
            {
                return;
            }
            if (mCostInfo == null)
            {
                return;
            }

            // A non-positive rate blanks the timer rather than dividing by zero.
            if (RecruitPerMin > 0)
            {
                var timer = API.Text.GetUIString("UIRecruitArmy2");
                // Seconds = ceil(count × 60 / RecruitPerMin / (1 + speedAdd)). Example: 30 units
                // at 10 per minute with speedAdd 0.5 gives 180 / 1.5 = 120 seconds.
                mCostTimer.text = API.StringHelper.StringBuilder(timer, API.Tools.ConvertSecondToDate((int)Mathf.Ceil(((float)mCurrentVaule * (60f / RecruitPerMin)) / (1 + speedAdd))));
            }
            else
            {
                mCostTimer.text = string.Empty;
            }

        }

        /// <summary>
        /// Shows each resource's discounted cost for the current count against what the player
        /// holds.
        /// </summary>
        private void SetCost()
        {
            if (mCostInfo == null)
            {
                return;
            }
            if (mCostInfo.CostRes == null)
            {
                return;
            }
            // Example: crop 50 per unit, 20 units, costRed 0.2 gives 50 × 20 × 0.8 = 800,
            // truncated to a long.
            SetText(mCropText, (long)(mCostInfo.CostRes.Crop * mCurrentVaule * (1 - costRed)), mCrop);
            SetText(mWoodText, (long)(mCostInfo.CostRes.Wood * mCurrentVaule * (1 - costRed)), mWood);
            SetText(mMetalText, (long)(mCostInfo.CostRes.Metal * mCurrentVaule * (1 - costRed)), mMetal);
            SetText(mStoneText, (long)(mCostInfo.CostRes.Stone * mCurrentVaule * (1 - costRed)), mStone);
        }

        /// <summary>
        /// Writes "need/has" and colours it red when the need exceeds the holding, otherwise white.
        /// </summary>
        private void SetText(CText mText, long NeedCost, long HasRes)
        {
            if (mText == null) return;
            mText.text = API.StringHelper.StringBuilder(NeedCost.CurrencyToString(), "/", HasRes.CurrencyToString());
            if (NeedCost > HasRes)
            {
                mText.color = AllocHelper.CreateColor(1, 0, 0, 1);
            }
            else
            {
                mText.color = AllocHelper.CreateColor(1, 1, 1, 1);
            }
        }

        /// <summary>
        /// Returns the smallest of the remaining total capacity, the per-batch cap and, for each
        /// resource with a positive unit cost, how many units that resource can pay for.
        /// </summary>
        private int GetMaxCanRedifCount()
        {
            // Example: cap 100, held 40 leaves 60; with a batch cap of 50 the limit becomes 50.
            long MaxCan = mMaxCount - mRedifCount < mSingleMax ? (mMaxCount - mRedifCount) : mSingleMax;
            if (MaxCan <= 0) return 0;

            // Without cost info only the capacity limits apply. A resource whose unit cost is zero
            // or less does not constrain the count.
            if (mCostInfo != null && mCostInfo.CostRes != null)
            {
                var tempCount = MaxCan;

                if (mCostInfo.CostRes.Crop > 0)
                {
                    // Integer division gives whole affordable units: 1000 crop at 50 each allows
                    // 20, lowering the limit from 50 to 20.
                    tempCount = (int)(mCrop / mCostInfo.CostRes.Crop);
                    if (tempCount < MaxCan)
                    {
                        MaxCan = tempCount;
                    }
                }

                if (mCostInfo.CostRes.Wood > 0)
                {
                    tempCount = (int)(mWood / mCostInfo.CostRes.Wood);
                    if (tempCount < MaxCan)
                    {
                        MaxCan = tempCount;
                    }
                }

                if (mCostInfo.CostRes.Metal > 0)
                {
                    tempCount = (int)(mMetal / mCostInfo.CostRes.Metal);
                    if (tempCount < MaxCan)
                    {
                        MaxCan = tempCount;
                    }
                }

                if (mCostInfo.CostRes.Stone > 0)
                {
                    tempCount = (int)(mStone / mCostInfo.CostRes.Stone);
                    if (tempCount < MaxCan)
                    {
                        MaxCan = tempCount;
                    }
                }
            }

            // Never negative, because capacity at or below zero returned 0 above.
            return (int)MaxCan;
        }

        public override void OnHide()
        {
            base.OnHide();
        }


        /// <summary>
        /// Unhooks every listener added in OnStart before dropping the references, then lets the
        /// base class finish.
        /// </summary>
        public override void OnDestroy()
        {
            if (mCostTimer != null)
            {
                mCostTimer = null;
            }
            if (mMaxCountlab != null)
            {
                mMaxCountlab = null;
            }
            if (mRedifText != null)
            {
                mRedifText = null;
            }
            if (mColseBtn != null)
            {
                mColseBtn.onClick.RemoveListener(ClosePanelHandler);
                mColseBtn = null;
            }
            if (IncresBtn != null)
            {
                IncresBtn.onClick.RemoveListener(OnClickIncresHandler);
                IncresBtn = null;
            }
            if (DecresBtn != null)
            {
                DecresBtn.onClick.RemoveListener(OnClickDecresHandler);
                DecresBtn = null;
            }
            if (mSlider != null)
            {
                mSlider.onValueChanged.RemoveListener(OnSliderChangeHandler);
                mSlider = null;
            }
            if (mInputField != null)
            {
                mInputField.onValueChanged.RemoveListener(OnInputFileChangeHandler);
                mInputField = null;
            }
            if (mRedifBtn != null)
            {
                mRedifBtn.onClick.RemoveListener(OnRedifHandler);
                mRedifBtn = null;
            }
            if (mCropImage != null)
            {
                mCropImage = null;
            }
            if (mWoodImage != null)
            {
                mWoodImage = null;
            }
            if (mMetalImage != null)
            {
                mMetalImage = null;
            }
            if (mStoneImage != null)
            {
                mStoneImage = null;
            }
            if (mCropText != null)
            {
                mCropText = null;
            }
            if (mWoodText != null)
            {
                mWoodText = null;
            }
            if (mMetalText != null)
            {
                mMetalText = null;
            }
            if (mStoneText != null)
            {
                mStoneText = null;
            }
            mCropType = 0;
            base.OnDestroy();
        }

    }
}
