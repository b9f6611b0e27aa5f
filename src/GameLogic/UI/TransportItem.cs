/*
 * One row of the transport panel: an input field and a slider pick how much of one resource or
 * soldier type to carry, and a second slider drawn over it marks the blocked part. SetSlider gives
 * the capacity, SetResType then the type and amount owned, and SetForbidSilderValue tightens the
 * block as other rows use capacity. Each change of the chosen value dispatches CHANGE_SLIDER with
 * the row's type so the owner can recompute. The chosen value stays between 0 and the capacity
 * minus the blocked amount.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class TransportItem : ISubUI
    {
        /// <summary>
        /// The event data carries the row's nType as a single int.
        /// </summary>
        public const int CHANGE_SLIDER = 1001;

        private CInputField mInput;
        private Slider mSlider;
        private Slider mForbidSlider;

        public int nType;           //资源类别
        public long lResValue;       //拥有的资源值
        public long lChooseValue;   //手动选择的值
        private long mcarryMaxValue;   //运载重量的剩余 
        private long mforbidMaxValue;   //禁运重量的剩余 
        private long mforbidValue;   //禁运重量的值
        private long mValueMax;     //滑动条控制的最大值

        public TransportItem(GameObject go)
            : base(go)
        {
        }

        public override void OnStart()
        {
            mInput = API.UITools.GetChild<CInputField>("InputField", mGo);
            mInput.onValueChanged.AddListener(OnChangeInput);

            mSlider = API.UITools.GetChild<Slider>("SliderTroops", mGo);
            mSlider.value = 0;
            mSlider.onValueChanged.AddListener(OnSliderChange);

            mForbidSlider = API.UITools.GetChild<Slider>("SliderTroops/Forbid", mGo);
        }

        /// <summary>
        /// Parses typed text, with empty text counting as 0, clamps it to the unblocked range and
        /// writes the clamped number back into the field. Only when the slider differs does it move
        /// the slider and dispatch, so the slider callback this triggers finds no change and sends
        /// nothing more.
        /// </summary>
        private void OnChangeInput(string vaule)
        {
            long data = 0;
            if (!string.IsNullOrEmpty(vaule))
            {
                data = API.StringHelper.LongParse(vaule, 0L);
            }

            if (data != lChooseValue)
            {
               lChooseValue = (int)Mathf.Clamp(data, 0, (mValueMax - mforbidValue));
            }

            mInput.text = lChooseValue.ToString();

            if ((long)mSlider.value != lChooseValue)
            {
                mSlider.value = lChooseValue;
                VarStore vStore = VarStore.CreateVarStore();
                vStore.AddInt(nType);
                DispatchEvent(new BubbleEvent(CHANGE_SLIDER, vStore));
            }
        }

        /// <summary>
        /// Stores the capacity that SetResType and both clamps use; it has to be called before
        /// SetResType.
        /// </summary>
        public void SetSlider( long value)
        {
            mValueMax = value;
            mInput.text = "0";        
        }

        public void SetResType(long resValue,int type)
        {
            nType = type;
            lResValue = resValue;
            // E.g. capacity 1000 with 300 owned gives a carry limit of 300 and a block of 700, so
            // only 0 to 300 can be chosen.
            mcarryMaxValue = System.Math.Min(resValue, mValueMax);
            mforbidValue = mforbidMaxValue = (mValueMax - mcarryMaxValue);

            mSlider.maxValue = mValueMax;
            mForbidSlider.maxValue = mValueMax;
            // The block bar is only switched on here; a row with nothing blocked keeps whatever
            // visibility it already had.
            if (mforbidMaxValue > 0)
            {
                mForbidSlider.value = mforbidMaxValue;
                mForbidSlider.gameObject.SetActive(true);
            }
           
        }

        /// <summary>
        /// Also called directly by the panel to reset or preset a value. Clamps to the unblocked
        /// range and writes the slider back; the text update and the event follow only when the
        /// chosen value changed.
        /// </summary>
        public void OnSliderChange(float vaule)
        {
            long data = lChooseValue;
            lChooseValue = (int)Mathf.Clamp(vaule, 0, (mValueMax-mforbidValue));
            if (lChooseValue < 0 ) lChooseValue = 0;
            mSlider.value = lChooseValue;
            if (data != lChooseValue)
            {
                mInput.text = lChooseValue.ToString();
                VarStore vStore = VarStore.CreateVarStore();
                vStore.AddInt(nType);
                DispatchEvent(new BubbleEvent(CHANGE_SLIDER, vStore));
            }
        }

        /// <summary>
        /// value is the capacity still free across all rows. The block resets to its base, then
        /// grows by how far this row's remaining carry room exceeds the free capacity, with types
        /// above 4 comparing against half of it. E.g. base block 700, carry limit 300, chosen 100,
        /// free 50: room 200 exceeds 50 by 150, so the block becomes 850 and at most 150 can be
        /// chosen. A negative value changes nothing.
        /// </summary>
        public void SetForbidSilderValue(long value)
        {
            if (value >= 0)
            {
                long temp = 0;
                mforbidValue = mforbidMaxValue;
                if (nType > 4)
                {
                    long halfVaule = value / 2;
                    temp = mcarryMaxValue - lChooseValue;
                    if (halfVaule < temp)
                        mforbidValue = mforbidValue + (temp - halfVaule);
                }
                else
                {
                    temp = mcarryMaxValue - lChooseValue;
                    if (value < temp)
                    {
                        mforbidValue = mforbidValue + (temp - value);
                    }
                }

                if (mforbidValue > 0)
                {
                    mForbidSlider.value = mforbidValue;
                    mForbidSlider.gameObject.SetActive(true);
                }
                else
                {
                    mForbidSlider.value = 0;
                    mForbidSlider.gameObject.SetActive(false);
                }
            }
        }

       
        /// <summary>
        /// Removes the slider and input listeners and zeroes the type and the chosen and owned
        /// values before the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            if (mSlider != null)
            {
                mSlider.onValueChanged.RemoveListener(OnSliderChange);
                mSlider = null;
            }
            if (mInput != null)
            {
                mInput.onValueChanged.RemoveListener(OnChangeInput);
                mInput = null;
            }
            lChooseValue = 0;
            lResValue = 0;
            nType = 0;
            base.OnDestroy();
        }
    }
}
