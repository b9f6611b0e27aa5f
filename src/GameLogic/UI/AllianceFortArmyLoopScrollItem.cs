/*
 * Renders one army entry of an alliance fort's army list as a scroll cell. SetData takes a
 * RepatriateArmyData and fills the troop slider and count, the hero portrait, name, suit name,
 * level and amount. The troop maximum is computed by summing the soldier capacity of every general
 * in GeneralInfoService that belongs to the entry's army. The star layout is updated one frame
 * later through NextFrameHandler, using star and stage values packed into a VarStore.
 * OnClickGeneral opens the hero card panel with whatever data the base cell currently holds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using System;
using Civilization.Lanuch.SystemText;
using Civilization.Core.Helpers;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;

using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Defines a scroll cell class for the alliance fort's army scroll rect.
    /// </summary>
    public class AllianceFortArmyLoopScrollItem : ScrollCellBase
	{
        private Button btnGeneral;
        private Slider mSliderTroops;
        private CText mNum;

        protected Button                    mButton;
        protected CPhotoImage               mIcon;//图标
        protected GameObject                NameBg;
        protected CText                     mName;//名字
        protected GameObject                mSuitBg;
        protected CText                     mSuitName;//强化名字
        protected CText                     mLvl;//等级
        protected CText                     mCost;//招募需求
        protected CImage                    mSodierType;//种族
        protected GridLayoutGroup           mLayout;
        protected CImage                    mStar;

        private int                         nWearyValue;// 武将疲劳值

        protected CText mTextState;
        protected CText mTextTime;
        protected CText mAmount;
        public AllianceFortArmyLoopScrollItem() {

        }
        private string strTimeKeyListRecruit;

        public override void Init() {
        }

        /// <summary>
        /// Passes the cell's stored data, which SetData places there through base.SetData, as
        /// object 0 of the VarStore that opens the hero card info panel.
        /// </summary>
        private void OnClickGeneral()
        {
            VarStore param = VarStore.CreateVarStore();
            param.AddObject(GetData());
            API.UIService.Open<NewHeroCardInfoPanelSvr>(param);
        }

        /// <summary>
        /// Unhooks the click listener before base cleanup, so a recycled or destroyed cell cannot
        /// be called back by its button.
        /// </summary>
        public override void Destroy()
        {
            if (btnGeneral != null)
            {
                btnGeneral.onClick.RemoveListener(OnClickGeneral);
                btnGeneral = null;
            }
            base.Destroy();
        }
        public override void SetData(object value) {
            // The base call runs before the type check, so GetData returns this value even when it
            // is not a RepatriateArmyData and the widgets are left as they were.
            base.SetData(value);
            RepatriateArmyData cellData = value as RepatriateArmyData;
            if (cellData == null) {
                LogHelper.LogWarning("RepatriateArmyData is NULL at AllianceFortArmyLoopScrollItem.SetData()");
                return;
            }

            int maxnum = GetMaxMaxSoldiers(cellData.strArmyUID);
            // The maximum is 0 when the general service is not running or no general belongs to
            // this army, so the guard avoids a division by zero. Casting to float first keeps the
            // fraction: 300 soldiers over 1200 gives 0.25, not integer 0.
            if (maxnum > 0)
            {
                mSliderTroops.value = (float)cellData.nSoldier / maxnum;
            }
            else
            {
                mSliderTroops.value = 0;
            }

            // Shows current over maximum, for example "300/1200".
            mNum.text = API.StringHelper.StringBuilder(cellData.nSoldier, "/", maxnum);
            mIcon.SetTexture(API.UITools.GetHeroPath(cellData.strGeneralID), null);
            if (mName != null)
            {
                string heroName = API.Text.GetNameString(cellData.strGeneralID);
                // A lookup that returns nothing, or returns the general ID itself, counts as no
                // name, and the name background is hidden.
                if (!string.IsNullOrEmpty(heroName) && heroName != cellData.strGeneralID)
                {
                    NameBg.SetActive(true);
                    mName.text = heroName;
                }
                else
                {
                    NameBg.SetActive(false);
                }
            }
            if (mSuitName != null)
            {
                // The suit name text key is the "HeroSuit_" prefix followed by the general ID.
                mSuitName.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", cellData.strGeneralID));
            }
            if (mLvl != null)
            {
                mLvl.text = cellData.nGeneralLevel.ToString();
            }
            if (mSodierType != null)
            {
                mSodierType.SetNativeSize();
            }
            if (mAmount != null)
            {
                mAmount.text = cellData.nSoldier.ToString();
            }
            if (mLayout != null)
            {
                // Star goes in at index 0 and stage at index 1; NextFrameHandler reads them back
                // in that order, so both sides must change together.
                var tempStore = VarStore.CreateVarStore();
                tempStore.AddInt(cellData.nStar);
                tempStore.AddInt(cellData.nStage);
                // The star display is set a frame later from the star count and stage.
                API.NextFrame.Add(1, NextFrameHandler, tempStore);
            }
        }

        /// <summary>
        /// Runs one frame after SetData and applies the packed star and stage to mLayout as a hero
        /// card display.
        /// </summary>
        private void NextFrameHandler(VarStore varStore)
        {
            int nRank = varStore.GetInt(0);
            int nStage = varStore.GetInt(1);
            HeroManager.Instance.SetHereStar(mLayout, nRank, nStage, HeroManager.Card_Type.HeroCard);
        }

        /// <summary>
        /// Sums nMaxSoldiers over every general whose army ID equals ArmyUID, using an ordinal
        /// string match. For example, generals with 500 and 700 in the same army give 1200. The
        /// result is 0 if the service is not running, no general matches, or ArmyUID is null.
        /// </summary>
        int GetMaxMaxSoldiers(string ArmyUID)
        {
            int Cnt = 0;
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService service = API.DataService.Get<GeneralInfoService>();
                General TempGeneral = null;
                for (int i = 0; i < service.GetGenerals.Count; i++)
                {
                    TempGeneral = service.GetGenerals[i];
                    if (TempGeneral != null && !string.IsNullOrEmpty(TempGeneral.strArmyID) && (TempGeneral.strArmyID.Equals(ArmyUID)))
                    {
                        Cnt += TempGeneral.nMaxSoldiers;
                    }
                }
            }
            return Cnt;
        }
	}
}
