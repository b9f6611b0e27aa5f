/*
 * Draws one slot of a hero talent tree inside a scrolling list. Init looks up the child widgets by
 * path once and hooks the frame button; SetData then redraws the slot from the
 * FreeTalentPointCellData the list hands it. A group slot shows a plus, a lock or its learnt item,
 * depending on hero level. A book slot shows its item icon, is greyed when it can't be learned,
 * and shows a learnable/remaining counter. Clicks and one-shot unlock effects are raised as bubble
 * events that carry the cell and then its index. The preview subclass reuses the same widgets but
 * shows a fixed point count and a weight percentage instead of the learn conditions.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 天赋树点cell
    /// </summary>
    public class FreeTalentPointCell : UnityEngine.UI.Extends.ScrollCellBase
    {
        /// <summary>
        /// Event ids for the bubble events the cell raises; ON_CLICK and ON_SHOW_UNLOCK_EFFECT are
        /// sent with a VarStore holding the cell object first and its list index second.
        /// </summary>
        public const int ON_CLICK = 2001;
        public const int ON_POINTS_CHANGE = 2002;
        public const int ON_SHOW_UNLOCK_EFFECT = 2003;

        /// <summary>
        /// Selection overlay; it is set from Chosen and is also overwritten from Selected at the
        /// end of every SetData.
        /// </summary>
        protected UnityEngine.UI.Extends.CImage mChosenImage;
        protected UnityEngine.UI.Extends.CImage mFrame;
        /// <summary>
        /// Raw-texture icon under the "Mask" child; SetData activates its parent to show the icon
        /// area and hides this icon when a sprite icon is used instead.
        /// </summary>
        protected UnityEngine.UI.CRawImage mRawIcon;

        /// <summary>
        /// 彩色背景
        /// </summary>
        protected UnityEngine.UI.CRawImage mColorImgBg;

        /// <summary>
        /// 图标Img
        /// </summary>
        protected UnityEngine.UI.Extends.CImage mIconImg;

        /// <summary>
        /// Counter text; SetData toggles its parent ("Points") rather than the text itself, hiding
        /// it for group slots and showing it for book slots.
        /// </summary>
        protected UnityEngine.UI.Extends.CText mPoints;
        protected UnityEngine.UI.Extends.CImage mLockImg;
        /// <summary>
        /// Looked up from the same "Frame" child as mFrame, so the frame image is also the
        /// clickable area.
        /// </summary>
        protected UnityEngine.UI.Extends.CButton mBtnIcon;

        /// <summary>
        /// 升级特效
        /// </summary>
        protected GameObject mupgradeEffect;

        /// <summary>
        /// 红点提示
        /// </summary>
        protected GameObject mRedPointGo;

        /// <summary>
        /// toggle 名称
        /// </summary>
        protected UnityEngine.UI.Extends.CText mNameTxt;

        /// <summary>
        /// Shown only for a book slot that fails both couldLearnCond and soldierTypeCond; otherwise
        /// SetData hides it.
        /// </summary>
        protected UnityEngine.UI.Extends.CText mCondTxt;

        /// <summary>
        /// Tint for the background and both icons of a book slot that fails couldLearnCond; SetData
        /// resets all three to white first, so a cell redrawn with new data doesn't stay grey.
        /// </summary>
        public static Color GreyColor = new Color(0.29f, 0.29f, 0.29f);

        /// <summary>
        /// Replaced on every SetData; a value that isn't a FreeTalentPointCellData makes it null,
        /// and SetData then returns without touching the widgets.
        /// </summary>
        public FreeTalentPointCellData mCellData
        {
            get;
            protected set;
        }

        private bool mChosen = false;

        /// <summary>
        /// The setter stores the value only when mChosenImage exists, so before Init it does
        /// nothing and the getter keeps returning false.
        /// </summary>
        public bool Chosen
        {
            get { return mChosen; }
            set
            {
                if (null != mChosenImage)
                {
                    mChosenImage.gameObject.SetActive(value);
                    mChosen = value;
                }
            }
        }

        /// <summary>
        /// Must run before SetData, which dereferences mRawIcon, mColorImgBg, mIconImg, mRedPointGo
        /// and others without null checks; all paths are relative to the cell's own hierarchy.
        /// </summary>
        public override void Init()
        {
            mChosenImage = this.GetChild<UnityEngine.UI.Extends.CImage>("Chosen");
            mFrame = this.GetChild<UnityEngine.UI.Extends.CImage>("Frame");
            mIconImg = this.GetChild<UnityEngine.UI.Extends.CImage>("Mask/Icon2");
            mRawIcon = this.GetChild<UnityEngine.UI.CRawImage>("Mask/Icon");
            mColorImgBg = this.GetChild<UnityEngine.UI.CRawImage>("Mask/Bg");
            mPoints = this.GetChild<UnityEngine.UI.Extends.CText>("Points/CText");
            mBtnIcon = this.GetChild<UnityEngine.UI.Extends.CButton>("Frame");
            mBtnIcon.onClick.AddListener(OnClickHandler);

            mLockImg = this.GetChild<UnityEngine.UI.Extends.CImage>("Lock");
            mRedPointGo = GetChild("redpoint");
            mNameTxt = this.GetChild<UnityEngine.UI.Extends.CText>("UnLockTxt");
            mCondTxt = this.GetChild<UnityEngine.UI.Extends.CText>("CondTxt");
            Chosen = false;
        }

        /// <summary>
        /// HeroSerializer is fetched only as a guard: if it or the cell data is missing, the
        /// previous drawing is left as is.
        /// </summary>
        public override void SetData(object value)
        {
            HeroSerializer mHeroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            mCellData = value as FreeTalentPointCellData;
            if (mCellData == null || null == mHeroSerializer)
            {
                return;
            }

            // The same cell can be given different data, so the sprite icon and any grey tint left
            // from an earlier draw are cleared before either branch runs.
            if (mIconImg != null)
                mIconImg.gameObject.SetActive(false);
            mColorImgBg.color = Color.white;
            mRawIcon.color = Color.white;
            mIconImg.color = Color.white;

            if (mCellData.type == FreeTalentPointCellData.FreeTalentPointCellDataType.Group)
            {
                // Unlearned group slot: the mask area is shown, but the plus icon is only set when
                // the hero level reaches the requirement. For example, heroLv 10 with needHeroLv
                // 15 gives no plus, no red point, the lock shown, the button disabled, and the
                // name text showing the requirement 15.
                if (mCellData.learnt == false)
                {
                    mRawIcon.transform.parent.gameObject.SetActive(true);

                    if (mCellData.heroLv >= mCellData.needHeroLv)
                    {
                        mRawIcon.gameObject.SetActive(true);
                        API.UITools.SetRawImage(mRawIcon, Define.ResourceDefine.HeroTalentTreeIconPath, "plus");
                    }

                    API.UITools.SetRawImage(mColorImgBg, Define.ResourceDefine.HeroTalentTreeIconPath, "EmptyTalentBg");


                    // Uses the same comparison as the plus icon, so the red hint appears exactly
                    // when the slot can be filled.
                    mRedPointGo.SetActive(mCellData.needHeroLv <= mCellData.heroLv);
                }
                else
                {
                    mRedPointGo.SetActive(false);
                    mRawIcon.transform.parent.gameObject.SetActive(true);

                    if (mCellData.dfreeItemInfo != null)
                    {
                        // The display record is found by the item ID. An icon name containing
                        // "SkillType_" is drawn as a sprite on mIconImg with the raw icon hidden;
                        // any other name is loaded as a texture from the talent tree icon path.
                        var superItem = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mCellData.dfreeItemInfo.ID);
                        if (null != superItem)
                        {
                            if (superItem.Icon.Contains("SkillType_"))
                            {
                                mIconImg.gameObject.SetActive(true);
                                mRawIcon.gameObject.SetActive(false);
                                mIconImg.ChangeSprite(superItem.Icon);
                            }
                            else
                            {
                                mRawIcon.gameObject.SetActive(true);
                                API.UITools.SetRawImage(mRawIcon, Define.ResourceDefine.HeroTalentTreeIconPath, superItem.Icon);
                            }

                            API.UITools.SetRawImage(mColorImgBg, Define.ResourceDefine.HeroTalentTreeIconPath, superItem.ImgBg);
                        }
                    }
                }

                mPoints.transform.parent.gameObject.SetActive(false);

                // Button and lock are complementary on the same level test: with heroLv 15 and
                // needHeroLv 15 the button is enabled and the lock is hidden, and with heroLv 14
                // it is the reverse.
                mBtnIcon.interactable = (mCellData.needHeroLv <= mCellData.heroLv);

                if (null != mLockImg)
                    mLockImg.gameObject.SetActive(mCellData.heroLv < mCellData.needHeroLv);

                if (null != mNameTxt)
                {
                    mNameTxt.gameObject.SetActive(true);
                    // Name priority: the level requirement first, then the learnt item's name,
                    // then the generic UI_FreeTalent_18 text for an unlocked but empty slot.
                    if (mCellData.heroLv < mCellData.needHeroLv)
                    {
                        mNameTxt.text = API.Text.GetUIString("UI_FreeTalent_15", new object[] { mCellData.needHeroLv.ToString() });
                    }
                    else if (mCellData.dfreeItemInfo != null)
                    {
                        mNameTxt.text = API.Text.GetNameString(mCellData.dfreeItemInfo.ID);
                    }
                    else
                    {
                        mNameTxt.text = API.Text.GetUIString("UI_FreeTalent_18");
                    }
                }

                // The unlock effect is one-shot: the flag is cleared after the event and sound, so
                // redrawing the same data object doesn't replay them. The event passes this cell
                // and its index so a listener can place the effect.
                if (mCellData.showEffect)
                {
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddObject(this);
                    vs.AddInt(index);
                    DispatchEvent(new Civilization.Launch.Event.BubbleEvent(ON_SHOW_UNLOCK_EFFECT, vs));
                    API.Sound.PlayUIAudio("UI_HeroTalentLvlUp");
                    mCellData.showEffect = false;
                }
            }
            else
            {
                // 书本类型
                if (mCellData.dfreeItemInfo != null)
                {
                    if (mLockImg != null)
                        mLockImg.gameObject.SetActive(false);
                    mRawIcon.transform.parent.gameObject.SetActive(true);

                    var superItem = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mCellData.dfreeItemInfo.ID);
                    if (null != superItem)
                    {
                        if (superItem.Icon.Contains("SkillType_"))
                        {
                            mIconImg.gameObject.SetActive(true);
                            mRawIcon.gameObject.SetActive(false);
                            mIconImg.ChangeSprite(superItem.Icon);
                        }
                        else
                        {
                            mRawIcon.gameObject.SetActive(true);
                            API.UITools.SetRawImage(mRawIcon, Define.ResourceDefine.HeroTalentTreeIconPath, superItem.Icon);
                        }
                        API.UITools.SetRawImage(mColorImgBg, Define.ResourceDefine.HeroTalentTreeIconPath, superItem.ImgBg);
                    }

                    if (mCondTxt != null)
                        mCondTxt.gameObject.SetActive(false);

                    // A failed learn condition greys the background and both icons. The condition
                    // text appears only when the soldier type condition is also false.
                    if (!mCellData.couldLearnCond)
                    {
                        mColorImgBg.color = GreyColor;
                        mRawIcon.color = GreyColor;
                        mIconImg.color = GreyColor;

                        if (mCondTxt != null && !mCellData.soldierTypeCond)
                        {
                            mCondTxt.gameObject.SetActive(true);
                        }
                    }

                    mPoints.transform.parent.gameObject.SetActive(true);

                    // The counter reads learnable over remaining, e.g. couldLearntAmount 2 and
                    // restBookAmount 5 give "2/5"; a failed learnAmountCond wraps that text in the
                    // red format string.
                    string pointTxt = API.StringHelper.StringBuilder(new object[] { mCellData.couldLearntAmount, "/", mCellData.restBookAmount });
                    if (!mCellData.learnAmountCond)
                    {
                        pointTxt = API.Text.GetUIString("StaticsFontColorRed2", new object[] { pointTxt });
                    }
                    mPoints.text = pointTxt;

                    if (mNameTxt != null)
                    {
                        mNameTxt.gameObject.SetActive(true);
                        // The item name is followed by a level label built from LearnLevel, and
                        // the label turns red when learnLvCond is false.
                        string txt = API.Text.GetUIString("HeroCardInfoPanel_Level", new object[] { mCellData.dfreeItemInfo.LearnLevel });
                        if (!mCellData.learnLvCond)
                        {
                            txt = API.Text.GetUIString("StaticsFontColorRed2", new object[] { txt });
                        }
                        if (mCellData.dfreeItemInfo != null)
                        {
                            mNameTxt.text = API.StringHelper.StringBuilder(new object[] { API.Text.GetNameString(mCellData.dfreeItemInfo.ID), txt });
                        }
                        else
                        {
                            mNameTxt.text = " ";
                        }
                    }
                }
            }

            // The overlay follows the base class's Selected state rather than the Chosen field, so
            // SetData re-syncs the selection on every draw.
            mChosenImage.gameObject.SetActive(Selected);
        }

        /// <summary>
        /// Removes the click listener so a destroyed cell raises no more events, and releases the
        /// raw icon via Discrete before dropping the reference; the upgrade effect is destroyed
        /// through the asset helper.
        /// </summary>
        public override void Destroy()
        {
            mChosenImage = null;
            mFrame = null;
            if (mRawIcon != null)
            {
                mRawIcon.Discrete();
                mRawIcon = null;
            }
            mPoints = null;
            if (mBtnIcon != null)
            {
                mBtnIcon.onClick.RemoveListener(OnClickHandler);
                mBtnIcon = null;
            }

            if (mupgradeEffect != null)
            {
                Civilization.Core.Helpers.Helper.Asset.Destroy(mupgradeEffect);
            }
        }

        /// <summary>
        /// Listeners read the payload in the order it is added: the cell object first, then its
        /// index in the list.
        /// </summary>
        private void OnClickHandler()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(this);
            vs.AddInt(index);
            DispatchEvent(new Civilization.Launch.Event.BubbleEvent(ON_CLICK, vs));
        }
    }

    /// <summary>
    /// Preview variant of the slot: it replaces SetData entirely, without calling the base, so
    /// changes to the base drawing must be copied here by hand.
    /// </summary>
    public class FreeTalentPreviewPointCell : FreeTalentPointCell
    {
        protected UnityEngine.UI.Extends.CText mPercentTxt;

        public override void Init()
        {
            base.Init();
            // Optional child; SetData checks it for null, so a prefab without "PercentTxt" still
            // works.
            mPercentTxt = this.GetChild<UnityEngine.UI.Extends.CText>("PercentTxt");
        }

        public override void SetData(object value)
        {
            HeroSerializer mHeroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            mCellData = value as FreeTalentPointCellData;
            if (mCellData == null || null == mHeroSerializer)
            {
                return;
            }

            if (mIconImg != null)
                mIconImg.gameObject.SetActive(false);
            // In preview the counter text is always "1", and only the text object is activated,
            // not its "Points" parent.
            if (mPoints != null)
            {
                mPoints.gameObject.SetActive(true);
                mPoints.text = "1";
            }

            if (mPercentTxt != null)
            {
                // "{0:P3}" formats weightPercent as a percentage with three decimals, e.g. 0.125
                // becomes about "12.500 %", with the symbol and spacing taken from the current
                // culture, and the result is placed into the UI_Percent template.
                mPercentTxt.text = API.Text.GetUIString("UI_Percent", new object[] { string.Format("{0:P3}", mCellData.weightPercent) });
            }

            mColorImgBg.color = Color.white;
            mRawIcon.color = Color.white;
            mIconImg.color = Color.white;

            if (mCellData.type == FreeTalentPointCellData.FreeTalentPointCellDataType.Group)
            {
                if (mCellData.learnt == false)
                {
                    mRawIcon.transform.parent.gameObject.SetActive(true);

                    // Unlike the base class, the preview sets the plus texture without activating
                    // mRawIcon, so whether it shows depends on the icon's earlier active state.
                    if (mCellData.heroLv >= mCellData.needHeroLv)
                    {
                        API.UITools.SetRawImage(mRawIcon, Define.ResourceDefine.HeroTalentTreeIconPath, "plus");
                    }

                    API.UITools.SetRawImage(mColorImgBg, Define.ResourceDefine.HeroTalentTreeIconPath, "EmptyTalentBg");


                    mRedPointGo.SetActive(mCellData.needHeroLv <= mCellData.heroLv);
                }
                else
                {
                    mRedPointGo.SetActive(false);
                    mRawIcon.transform.parent.gameObject.SetActive(true);

                    if (mCellData.dfreeItemInfo != null)
                    {
                        var superItem = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mCellData.dfreeItemInfo.ID);
                        if (null != superItem)
                        {
                            if (superItem.Icon.Contains("SkillType_"))
                            {
                                mIconImg.gameObject.SetActive(true);
                                mRawIcon.gameObject.SetActive(false);
                                mIconImg.ChangeSprite(superItem.Icon);
                            }
                            else
                            {
                                mRawIcon.gameObject.SetActive(true);
                                API.UITools.SetRawImage(mRawIcon, Define.ResourceDefine.HeroTalentTreeIconPath, superItem.Icon);
                            }
                            API.UITools.SetRawImage(mColorImgBg, Define.ResourceDefine.HeroTalentTreeIconPath, superItem.ImgBg);
                        }
                    }
                }

                // Preview group slots use the same level gate for the button, the lock and the
                // name text, but leave the counter visible.
                mBtnIcon.interactable = (mCellData.needHeroLv <= mCellData.heroLv);
                if (null != mLockImg)
                    mLockImg.gameObject.SetActive(mCellData.heroLv < mCellData.needHeroLv);

                if (null != mNameTxt)
                {
                    mNameTxt.gameObject.SetActive(true);
                    if (mCellData.heroLv < mCellData.needHeroLv)
                    {
                        mNameTxt.text = API.Text.GetUIString("UI_FreeTalent_15", new object[] { mCellData.needHeroLv.ToString() });
                    }
                    else if (mCellData.dfreeItemInfo != null)
                    {
                        mNameTxt.text = API.Text.GetNameString(mCellData.dfreeItemInfo.ID);
                    }
                    else
                    {
                        mNameTxt.text = API.Text.GetUIString("UI_FreeTalent_18");
                    }
                }

                // Same one-shot unlock effect as the base: the event, then the sound, then the
                // flag is cleared.
                if (mCellData.showEffect)
                {
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddObject(this);
                    vs.AddInt(index);
                    DispatchEvent(new Civilization.Launch.Event.BubbleEvent(ON_SHOW_UNLOCK_EFFECT, vs));
                    API.Sound.PlayUIAudio("UI_HeroTalentLvlUp");
                    mCellData.showEffect = false;
                }
            }
            else
            {
                // 书本类型
                if (mCellData.dfreeItemInfo != null)
                {
                    if (mLockImg != null)
                        mLockImg.gameObject.SetActive(false);
                    mRawIcon.transform.parent.gameObject.SetActive(true);

                    var superItem = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mCellData.dfreeItemInfo.ID);
                    if (null != superItem)
                    {
                        if (superItem.Icon.Contains("SkillType_"))
                        {
                            mIconImg.gameObject.SetActive(true);
                            mRawIcon.gameObject.SetActive(false);
                            mIconImg.ChangeSprite(superItem.Icon);
                        }
                        else
                        {
                            mRawIcon.gameObject.SetActive(true);
                            API.UITools.SetRawImage(mRawIcon, Define.ResourceDefine.HeroTalentTreeIconPath, superItem.Icon);
                        }
                        API.UITools.SetRawImage(mColorImgBg, Define.ResourceDefine.HeroTalentTreeIconPath, superItem.ImgBg);
                    }
                    if (mCondTxt != null)
                        mCondTxt.gameObject.SetActive(false);

                    if (mNameTxt != null)
                    {
                        mNameTxt.gameObject.SetActive(true);
                        string txt = API.Text.GetUIString("HeroCardInfoPanel_Level", new object[] { mCellData.dfreeItemInfo.LearnLevel });
                        if (mCellData.dfreeItemInfo != null)
                        {
                            mNameTxt.text = API.StringHelper.StringBuilder(new object[] { API.Text.GetNameString(mCellData.dfreeItemInfo.ID), txt });
                        }
                        else
                        {
                            mNameTxt.text = " ";
                        }
                    }
                }
            }

            // As in the base class, the overlay is synced from Selected at the end of every
            // successful draw.
            mChosenImage.gameObject.SetActive(Selected);
        }
    }
}
