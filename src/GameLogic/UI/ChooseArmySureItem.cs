/*
 * Fills one general's slot in an army-confirm list. OnStart finds the child widgets and hides the
 * hero and troop views. OnShow either fills them from a General or, on null, shows only the empty
 * frame. Troops and stamina appear as slider ratios with "current/max" labels, and one countdown
 * is picked from the general's hurt, tired and recruit end times.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 武将item
    /// </summary>
    public class ChooseArmySureItem : HeroItemBase
    {
        private GameObject imImgFrame;
        private Slider mSliderTroops;
        private CText mSoldierNumTxt;
        private Slider mSliderStamina;
        private CText mStaminaTxt;
        private GameObject mBaseHero;

        public ChooseArmySureItem(GameObject go) : base(go) { }

        public override void OnStart()
        {
            // Children are looked up before base.OnStart runs. The hero and troop views then start
            // hidden until OnShow gets a general.
            imImgFrame = API.UITools.GetChild("imgFrame", mRoot);
            mBaseHero = API.UITools.GetChild("BaseHero", mRoot);
            mSliderTroops = API.UITools.GetChild<Slider>("SliderTroops", mRoot);
            mSoldierNumTxt = API.UITools.GetChild<CText>("SliderTroops/SliderText", mRoot);
            mSliderStamina = API.UITools.GetChild<Slider>("SliderPhyPower", mRoot);
            mStaminaTxt = API.UITools.GetChild<CText>("SliderPhyPower/SliderText", mRoot);

            base.OnStart();

            mBaseHero.SetActive(false);
            mSliderTroops.gameObject.SetActive(false);
        }

        public override void OnShow(General general, VarStore varStore = null)
        {
            if (general != null)
            {
                // The amount widget is hidden here, and base.OnShow receives only the general;
                // varStore is not passed on.
                mAmount.gameObject.SetActive(false);
                base.OnShow(general);
                // Multiplying by 1f makes the division float, and a zero max skips it. For
                // example, 300 of 1200 soldiers gives 0.25.
                if (general.nMaxSoldiers > 0)
                {
                    mSliderTroops.value = general.nCurSoldiers * 1f / general.nMaxSoldiers;
                }
                else
                {
                    mSliderTroops.value = 0;
                }
                mSoldierNumTxt.text = API.StringHelper.StringBuilder(general.nCurSoldiers, "/", general.nMaxSoldiers);
                mSliderStamina.value = (general.nStamina / general.nMaxStamina);
                mStaminaTxt.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(general.nStamina).ToString(), "/", general.nMaxStamina.ToString());

                // Only one countdown is shown, checked in the order hurt, tired, recruit. The
                // argument is end time minus server time, so hurt until 1000 checked at 900 gives
                // 100; 0 means none lies in the future.
                if (general.lHurtTime > API.GameTime.GetServerTimestamp)
                {
                    SetArmyStateTime(general.lHurtTime - API.GameTime.GetServerTimestamp);
                }
                else if (general.lTiredToTime > API.GameTime.GetServerTimestamp)
                {
                    SetArmyStateTime(general.lTiredToTime - API.GameTime.GetServerTimestamp);
                }
                else if (general.lRecruitEndTime > API.GameTime.GetServerTimestamp)
                {
                    SetArmyStateTime(general.lRecruitEndTime - API.GameTime.GetServerTimestamp);
                }
                else
                {
                    SetArmyStateTime(0);
                }

                if(mLvl != null)
                {
                    mLvl.text = mGeneral.nLevel.ToString();
                }
                NameBg.SetActive(false);

                imImgFrame.SetActive(false);
                mBaseHero.SetActive(true);
                mSliderTroops.gameObject.SetActive(true);
                mSliderStamina.gameObject.SetActive(true);
            }
            else
            {
                // With no general only the empty frame stays visible.
                imImgFrame.SetActive(true);
                mBaseHero.SetActive(false);
                mSliderTroops.gameObject.SetActive(false);
                mSliderStamina.gameObject.SetActive(false);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
