/*
 * A scroll-list cell that shows one hero's experience result: portrait, name, level before and
 * after, an experience bar and the experience gained. Init must run first, because it finds the
 * child widgets by path. SetData then fills them from a FullRewardClass.GeneralExp entry. The
 * display name comes through the hero serializer, which is fetched on first use and cached.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    public class HeroExpCellClass : ScrollCellBase
    {
        private HeroSerializer _hs;
        /// <summary>
        /// The serializer is fetched on first read and cached; if the fetch returns null, it is
        /// tried again on the next read.
        /// </summary>
        public HeroSerializer hs
        {
            get
            {
                if(_hs == null)
                {
                    _hs = API.Serial.GetSerializer<HeroSerializer>();
                }
                return _hs;
            }
        }

        protected CPhotoImage mHeroIcon;//武将头像Icon
        protected CText mHeroNameTxt;//武将姓名Txt
        protected CText mHeroLvTxt;//武将Lv
        protected CImage mHeroLvArrowImg;//武将Lv变化箭头
        private Slider mHeroExpSlider;//武将经验条Slider
        private CText mHeroExpTxt;//武将经验值变化Txt

        /// <summary>
        /// Holds the entry last passed to SetData, or null when that value was not a GeneralExp.
        /// </summary>
        private FullRewardClass.GeneralExp mGeneralExpData = null;

        public override void Init()
        {
            mHeroIcon = this.GetChild<CPhotoImage>("General");
            mHeroNameTxt = this.GetChild<CText>("Name");
            mHeroLvTxt = this.GetChild<CText>("HeroLvTxt");
            mHeroLvArrowImg = this.GetChild<CImage>("HeroLvArrow");
            mHeroExpSlider = this.GetChild<Slider>("ExpSlider");
            mHeroExpTxt = this.GetChild<CText>("ExpSlider/ExpTxt");
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            this.mGeneralExpData = value as FullRewardClass.GeneralExp;
            // A value that is not a GeneralExp, or one with no general, leaves every widget
            // showing its previous content.
            if (mGeneralExpData == null || mGeneralExpData.general == null)
                return;

            if (mHeroIcon != null && mHeroNameTxt != null && mHeroLvTxt != null)
            {
                mHeroIcon.SetTexture(API.UITools.GetHeroPath(mGeneralExpData.general.strID), "Recruit", null);
                mHeroNameTxt.text = GetHeroName(mGeneralExpData.general.strID);
                string lvBefore = API.Text.GetUIString("UIBuildUpGrade0", mGeneralExpData.BeforeLevel);
                string lv = API.Text.GetUIString("UIBuildUpGrade0", mGeneralExpData.CurLevel);
                // When the level is unchanged, one label shows and the arrow is hidden. After a
                // level-up, both labels are joined with spaces and the arrow is shown.
                if (mGeneralExpData.BeforeLevel == mGeneralExpData.CurLevel)
                {
                    mHeroLvTxt.text = lvBefore;
                    mHeroLvArrowImg.gameObject.SetActive(false);
                }
                else
                {
                    mHeroLvArrowImg.gameObject.SetActive(true);
                    mHeroLvTxt.text = API.StringHelper.StringBuilder(lvBefore, "          ", lv);
                }
                // The bar shows current over max experience, e.g. 30 of 120 gives 0.25. When max
                // is zero or less, the bar keeps its old value.
                if(mGeneralExpData.general.lMaxExp > 0)
                {
                    mHeroExpSlider.value = (float)(mGeneralExpData.general.lExp) / (float)(mGeneralExpData.general.lMaxExp);
                }
                mHeroExpTxt.text = API.Text.GetUIString("UI_HeroExpChange", mGeneralExpData.AddExp);
            }
        }

        /// <summary>
        /// Falls back to an empty string when the serializer or the hero info is missing, so the
        /// name label is cleared.
        /// </summary>
        private string GetHeroName(string id)
        {
            if (hs != null)
            {
                HeroInfo hero = hs.GetHeroInfoByHeroId(id);
                if (hero != null)
                {
                    return API.Text.GetNameString(hero.Name);
                }
            }
            return string.Empty;
        }

        public override void ClearData()
        {
            base.ClearData();
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
