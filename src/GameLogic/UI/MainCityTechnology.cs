/*
 * Shows the main-city research summary: an icon, a name, a progress slider and a countdown, all
 * filled from a ScieTechInfo passed as the first entry of the VarStore given to Open. Open is
 * gated by a game-function switch and closes the sub-UI when that switch is off. The countdown
 * runs on one named count timer. Open recreates that timer and OnDestroy removes it, and its
 * callback OnTimerCount drives every later text and slider update.
 */
using Civilization.Core.Helpers;
using UnityEngine.UI.Extends;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic;

namespace Civilization.GameLogic.UI
{
    public class MainCityTechnology : ISubUI
    {
        /// <summary>
        /// 科技图标
        /// </summary>
        CImage mTechIcon;
        /// <summary>
        /// 时间进度条
        /// </summary>
        Slider mSlider;
        /// <summary>
        /// 科技名字
        /// </summary>
        CText mTechName;
        /// <summary>
        /// 时间文字
        /// </summary>
        CText mTechTime;

        public MainCityTechnology(GameObject go) : base(go) { }

        public override void OnStart()
        {
            base.OnStart();
            // OnStart must run before Open, because these lookups fill the fields that Open and
            // OnTimerCount write to.
            mTechIcon = this.GetChild<CImage>("TecIocn/Icon");
            mSlider = this.GetChild<Slider>("Slider");
            mTechName = this.GetChild<CText>("TecName");
            mTechTime = this.GetChild<CText>("TecTime");
        }

        public override void Open(VarStore store = null)
        {
            // When the tech-building function is switched off, Close is called instead of opening,
            // and no widget is touched.
            if (API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_SCIE_TECH))
            {
                // A null or empty store skips the refresh but still opens the sub-UI, which keeps
                // whatever the widgets last showed.
                if (store != null && store.GetCount() > 0)
                {
                    ScieTechInfo mScieTechInfo = store.GetObject(0) as ScieTechInfo;
                    if (mScieTechInfo != null)
                    {
                        mTechName.text = API.Text.GetUIString(mScieTechInfo.ScieTechName);
                        mTechIcon.ChangeSprite(mScieTechInfo.ScieTechIcon);

                        // The timer is keyed by a fixed name, so a countdown left from an earlier
                        // Open is destroyed first. Otherwise two timers would both call
                        // OnTimerCount.
                        if (Helper.Timer.IsHaveTimer("MainCityTechnology_TimeCount"))
                        {
                            Helper.Timer.DestroyTimer("MainCityTechnology_TimeCount");
                        }

                        // Both values are server timestamps, and leftTime is their difference. For
                        // example, finish 1000 and now 940 gives 60, which becomes both the text
                        // (via ConvertSecondToDate) and the timer's starting count.
                        if (API.Role.STFinishTime > API.GameTime.GetServerTimestamp)
                        {
                            mSlider.value = API.GameTime.GetServerTimestamp * 1f / API.Role.STFinishTime;
                            long leftTime = API.Role.STFinishTime - API.GameTime.GetServerTimestamp;
                            mTechTime.text = API.Tools.ConvertSecondToDate(leftTime);
                            Helper.Timer.CreateCountTimer("MainCityTechnology_TimeCount", leftTime, OnTimerCount);
                        }
                        else
                        {
                            // Research that is already finished shows a full slider and blank
                            // time, and no timer is started.
                            mSlider.value = 1f;
                            mTechTime.text = string.Empty;
                        }
                    }
                }
                // Reached whenever the switch is on, even if the store carried no usable info.
                base.Open(store);
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Timer callback; iCount is the remaining count supplied by the timer. The null checks
        /// stop it from touching widgets that OnStart never found.
        /// </summary>
        private void OnTimerCount(int iCount, VarStore varStore)
        {
            if (null == mTechTime)
                return;
            if (null == mSlider)
                return;

            if (iCount > 0)
            {
                mTechTime.text = API.Tools.ConvertSecondToDate(iCount);
                mSlider.value = API.GameTime.GetServerTimestamp * 1f / API.Role.STFinishTime;
            }
            else
            {
                // A count of zero or less leaves the same display Open uses for finished research.
                mTechTime.text = string.Empty;
                mSlider.value = 1f;
            }
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            // Removes the named timer so it cannot fire into this destroyed sub-UI.
            if (Helper.Timer.IsHaveTimer("MainCityTechnology_TimeCount"))
            {
                Helper.Timer.DestroyTimer("MainCityTechnology_TimeCount");
            }
            base.OnDestroy();
        }
    }
}
