/*
 * Binds a General record to a hero card built from a UI prefab and reports clicks on the card as
 * an event. The card shows the portrait, name, suit, level, cost, soldier-type icon, soldier
 * count, star row and colour-tier effects. HeroItemBase wraps a root GameObject, and OnStart must
 * run before OnShow: it looks up the child widgets and hooks the button, and OnShow then fills
 * them. OnHide and OnDestroy tear down the card's countdown timer and any star layout still
 * waiting for the next frame. The army-state methods work out remaining seconds from server time
 * and pass them to SetArmyStateTime, which runs a countdown into the time label. HeroItemStateCell
 * sizes each line of a scrolling state list to fit its text, and HeroItemSmall is a MonoBehaviour
 * that fills a smaller card from the same General data.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// A plain object that wraps a card hierarchy rather than a MonoBehaviour, so nothing runs
    /// until its owner calls OnStart and OnShow. Listeners receive clicks through the
    /// EventDispatcher base.
    /// </summary>
    public class HeroItemBase : EventDispatcher
    {
        /// <summary>
        /// Event id sent from OnClick. The event's VarStore carries the currently shown General as
        /// its only object entry.
        /// </summary>
        public const int HeroItemOnClick = 10001;
        SoldierSubTypeLvSerializer mSerializer;

        /// <summary>
        /// Fetches the serializer on first use and caches it. Only OnShow's soldier-type branch
        /// reads it, so a card never shown with a nonzero soldier type never fetches it.
        /// </summary>
        private SoldierSubTypeLvSerializer Serializer
        {
            get
            {
                if (mSerializer == null)
                {
                    mSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                }
                return mSerializer;
            }
        }

        /// <summary>
        /// Only stores the root. Every widget field stays null until OnStart runs, and OnShow uses
        /// mIcon without a null check, so OnStart has to come first.
        /// </summary>
        public HeroItemBase(GameObject go)
	    {
            mRoot = go;
	    }

        public GameObject mRoot
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by every OnShow call, even to null, and cleared by OnDestroy. OnClick and the
        /// next-frame star handler read whatever value it holds when they run.
        /// </summary>
        public General mGeneral
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads false when no button was found. The setter then does nothing, so the card cannot
        /// be made clickable at all.
        /// </summary>
        public bool Interactable
        {
            get
            {
                return mButton != null ? mButton.interactable : false;
            }
            set
            {
                if (mButton != null)
                {
                    mButton.interactable = value;
                }
            }
        }

        protected CImage imageFrame;
        protected Button mButton;
        protected CPhotoImage mIcon;
        protected CImage mStar;
        protected GameObject NameBg;
        protected CText mName;
        protected GameObject mSuitBg;
        protected CText mSuitName;
        protected CText mLvl;
        protected CText mCost;
        protected CImage mSodierType;
        protected LayoutGroup mLayout;
        protected CImage mGreyMask;
        /// <summary>
        /// Texture key for the locked portrait. OnShow uses it when the general has no id, or when
        /// a handbook entry has not been gained.
        /// </summary>
        const string UnLockName = "unlock";
        private string NormalStar = "UI_CardInfo_FullStar";
        private string RedStar = "UI_CardInfo_UpgradeStar";
        /// <summary>
        /// Loaded from game config in OnStart. IntParse falls back to 0 when the config string does
        /// not parse.
        /// </summary>
        private int nWearyValue = 0;
        protected CText mTextState;
        /// <summary>
        /// Alternative to mTextState for showing several state lines. The two SetTextGeneralState
        /// overloads switch which one is visible.
        /// </summary>
        private LoopVerticalScrollRect mStateScrollRect;
        protected CText mTextTime;
        protected CText mAmount;
        /// <summary>
        /// The countdown timer is keyed by the army ID set in OnShow together with this card's
        /// identity. Every timer call on this card
        /// goes through this key, so a new countdown always replaces the previous one.
        /// </summary>
        string strTimeKeyListRecruit;  //征兵时间计时器key

        //4,5,6星紫橙动图
        protected GameObject mEffectFour;
        protected GameObject mEffectFive;
        protected GameObject mEffectSix;

        /// <summary>
        /// Every path is relative to mRoot. A missing child leaves its field null, and most later
        /// code checks for that. The button and the frame image come from the same child. Returns
        /// with everything unset when the root is null, which IsNull reports.
        /// </summary>
        public virtual void OnStart()
        {
            if (mRoot == null)
            {
                return;
            }

            imageFrame = API.UITools.GetChild<CImage>("BaseHero/Hero/Component/imgFrame", mRoot);
            mButton = API.UITools.GetChild<Button>("BaseHero/Hero/Component/imgFrame", mRoot);
            mIcon = API.UITools.GetChild<CPhotoImage>("BaseHero/Hero/Component/Mask/Icon", mRoot);
            mGreyMask = API.UITools.GetChild<CImage>("BaseHero/Hero/Component/GreyMask", mRoot); 
            NameBg = API.UITools.GetChild("BaseHero/Hero/Component/nameBg", mRoot);
            mName = API.UITools.GetChild<CText>("BaseHero/Hero/Component/nameBg/name", mRoot);
            mSuitBg = API.UITools.GetChild("BaseHero/Hero/Component/suitNameBg", mRoot);
            mSuitName = API.UITools.GetChild<CText>("BaseHero/Hero/Component/suitNameBg/name", mRoot);
            mLvl = API.UITools.GetChild<CText>("BaseHero/Hero/Component/lvl", mRoot);
            mCost = API.UITools.GetChild<CText>("BaseHero/Hero/Component/cost", mRoot);
            mSodierType = API.UITools.GetChild<CImage>("BaseHero/Hero/Component/sodiertype", mRoot);
            mLayout = API.UITools.GetChild<LayoutGroup>("BaseHero/Hero/Component/stars", mRoot);
            mStar = API.UITools.GetChild<CImage>("BaseHero/Hero/Component/stars/Image", mRoot);
            nWearyValue = API.StringHelper.IntParse(API.Text.GetGameConfigString("WearyValue"), 0);
            mTextState = API.UITools.GetChild<CText>("BaseHero/state/Text", mRoot);
            mTextTime = API.UITools.GetChild<CText>("BaseHero/state/Time/TextTime", mRoot);
            mStateScrollRect = API.UITools.GetChild<LoopVerticalScrollRect>("BaseHero/StateScroll", mRoot);
            if (mStateScrollRect != null)
            {
                // The cell type has to be registered before SetTextGeneralState fills the list,
                // because the scroll rect creates one HeroItemStateCell per string.
                mStateScrollRect.SetCellClass<HeroItemStateCell>();
            }

            mAmount = API.UITools.GetChild<CText>("BaseHero/Hero/Component/Amount", mRoot);
            mEffectFour = API.UITools.GetChild("BaseHero/Hero/Component/Effect/4", mRoot);
            mEffectFive = API.UITools.GetChild("BaseHero/Hero/Component/Effect/5", mRoot);
            mEffectSix = API.UITools.GetChild("BaseHero/Hero/Component/Effect/6", mRoot);

            if (mButton != null)
            {
                mButton.onClick.AddListener(OnClick);
            }

            // Forces the card clickable after setup. This has no effect if no button was found.
            Interactable = true;
        }

        /// <summary>
        /// Plays the click sound, then dispatches HeroItemOnClick with the current mGeneral. This
        /// can be null if the last OnShow received null.
        /// </summary>
        void OnClick()
        {
            API.Sound.PlayUIAudio("ButtonClick");
            VarStore parm = VarStore.CreateVarStore();
            parm.AddObject(mGeneral);
            DispatchEvent(new UIEvent(HeroItemOnClick, parm));
        }

		/// <summary>
		/// Fills every widget from the general. Optional widgets are skipped when absent. A null
		/// general is logged and leaves the widgets showing their previous content.
		/// </summary>
		public virtual void OnShow(General general, VarStore varStore = null)
		{
            mGeneral = general;
			if (mGeneral == null)
			{
                LogHelper.LogError("General is NULL!");
                return;
			}
            // Stops any countdown under the old key before the key is rebuilt. Once the key
            // changes, that timer could no longer be reached and would keep writing into
            // mTextTime.
            if (!string.IsNullOrEmpty(strTimeKeyListRecruit) && Helper.Timer.IsHaveTimer(strTimeKeyListRecruit))
            {
                Helper.Timer.DestroyTimer(strTimeKeyListRecruit);
            }
            // RuntimeHelpers.GetHashCode returns the object's identity hash, whatever GetHashCode
            // overrides exist. So two cards showing the same army id get separate keys, for
            // example "A12_4711" and "A12_9032".
            strTimeKeyListRecruit = mGeneral.strArmyID + "_" + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
            bool isNeedRank = true;
            // Handbook entries show the real portrait only when GeneralInfoService says the player
            // has gained this general. If the service is not running, isNeedRank stays true and
            // the real portrait is shown.
            if (mGeneral.InHandBook && API.DataService.StateRunning<GeneralInfoService>())
            {
                isNeedRank = API.DataService.Get<GeneralInfoService>().IsGeneralGainedByID(mGeneral.strID);
            }

            if (isNeedRank)
			{
                if (string.IsNullOrEmpty(mGeneral.strID))
                {
                    mIcon.gameObject.SetActive(true);
                    mIcon.SetTexture(UnLockName);               
                }
                else
                {
                    mIcon.gameObject.SetActive(true);
                    mIcon.SetTexture(API.UITools.GetHeroPath(mGeneral.strID));
                }
            }
			else
			{
                // Sets the locked texture without changing the icon's active state, so the icon
                // keeps whatever visibility it already had.
                mIcon.SetTexture(UnLockName);
			}

            if (mName != null)
            {
                // A lookup that comes back empty, or equal to the id itself, counts as having no
                // display name, and the name bar is hidden.
                string name = API.Text.GetNameString(mGeneral.strID);
                if (!string.IsNullOrEmpty(name) && name != mGeneral.strID)
                {
                    NameBg.SetActive(true);
                    mName.text = name;
                }
                else 
                {
                    NameBg.SetActive(false);
                }
            }

            if (mSuitName != null)
            {
                // A suit id of 0 means no suit and clears the label. Any other id is looked up
                // under a key built from "HeroSuit_" and the id.
                if (mGeneral.nCharacterSuitID == 0)
                {
                    mSuitName.text = string.Empty;
                }
                else
                {
                    mSuitName.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", mGeneral.nCharacterSuitID));
                }
            }

            if (mLvl != null)
            {
                // Level 0 leaves the level label blank instead of showing a formatted zero.
                if (mGeneral.nLevel == 0)
                {
                    mLvl.text = string.Empty;
                }
                else
                {
                    mLvl.text = API.Text.GetUIString("UI_Level", mGeneral.nLevel.ToString());
                }
            }

            if (mCost != null)
            {
                mCost.text = API.Text.GetUIString("HeroCardInfoPanel_Cost", mGeneral.Cost);
            }

            if (mSodierType != null)
            {
                // Soldier type 0 hides the icon. After a sprite change, SetNativeSize resizes the
                // image to that sprite.
                if (mGeneral.nSoldierLvType == 0)
                {
                    mSodierType.gameObject.SetActive(false);
                }
                else
                {
                    mSodierType.gameObject.SetActive(true);
                    mSodierType.ChangeSprite(Serializer.GetSoldierIcon(mGeneral.nSoldierLvType));
                    mSodierType.SetNativeSize();
                }
            }

            if (mAmount != null)
            {
                mAmount.text = mGeneral.nCurSoldiers.ToString();
            }

            // The star row is laid out one frame later through NextFrame. The handler reads
            // mGeneral at that time, so if OnShow runs again before then, the latest general's
            // stars are applied. OnHide removes the pending call.
            if (mLayout != null)
            {
                VarStore parm = VarStore.CreateVarStore();
                parm.AddInt(mGeneral.nColor);
                parm.AddInt(mGeneral.nStage);
                API.NextFrame.Add(1, NextFrameHandler, parm);
            }

            // Effects are updated only when all three effect objects exist, because ShowHeroEffect
            // switches them without null checks.
            if (mEffectFour!= null && mEffectFive!= null && mEffectSix!= null)
            {
                ShowHeroEffect(mGeneral);
            }
		}

        /// <summary>
        /// True when the card was built around a null root, in which case OnStart found no widgets.
        /// </summary>
        public bool IsNull()
        {
            return mRoot == null;
        }

        /// <summary>
        /// Stops the countdown and the pending star layout but keeps the widgets and mGeneral, so
        /// the card can be shown again with OnShow.
        /// </summary>
        public virtual void OnHide()
        {
            if (Helper.Timer.IsHaveTimer(strTimeKeyListRecruit))
            {
                Helper.Timer.DestroyTimer(strTimeKeyListRecruit);
            }
            API.NextFrame.Remove(NextFrameHandler);
		}

        /// <summary>
        /// Besides stopping the timer, this detaches the click listener and clears the widget
        /// fields. After this call OnShow cannot run again, because mIcon is null.
        /// </summary>
        public virtual void OnDestroy()
        {
            if (Helper.Timer.IsHaveTimer(strTimeKeyListRecruit))
            {
                Helper.Timer.DestroyTimer(strTimeKeyListRecruit);
            }
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnClick);
            }
			mGeneral = null;
            mIcon = null;
            mName = null;
            mLvl = null;
            mSodierType = null;
            mLayout = null;
            mStar = null;
            Destroy();
		}

		/// <summary>
		/// Applies the star row from the general's colour, stage and card type. It returns without
		/// effect if OnDestroy cleared the general before the frame arrived.
		/// </summary>
		void NextFrameHandler(VarStore varStore)
		{
            int group = varStore.GetInt(0);
            int pos = varStore.GetInt(1);
            if (mGeneral == null)
                return;
            HeroManager.Instance.SetHereStar(mLayout, mGeneral.nColor, mGeneral.nStage, mGeneral.nCardType);
		}

        public void SetHeroIconColor(Color color)
        {
            if (mIcon != null)
            {
                mIcon.color = color;
            }
        }

        /// <summary>
        /// Single-line mode: shows the state text and its parent and hides the scroll list. It does
        /// nothing when the card has no state text widget.
        /// </summary>
        public void SetTextGeneralState(string strState)
        {
            if (mTextState != null)
            {
                if (mTextState != null)
                {
                    mTextState.gameObject.SetActive(true);
                }

                if (mTextState.transform.parent != null)
                {
                    mTextState.transform.parent.gameObject.SetActive(true);
                }

                if (mStateScrollRect != null)
                {
                    mStateScrollRect.gameObject.SetActive(false);
                }

                mTextState.text = strState;
            }
        }

        /// <summary>
        /// List mode: shows the scroll list and hides the single text and its parent. The cells are
        /// cleared and rebuilt from a copy of the list, one HeroItemStateCell per string. It does
        /// nothing without a scroll rect.
        /// </summary>
        public void SetTextGeneralState(List<string> strStateList)
        {
            if (mStateScrollRect != null)
            {
                mStateScrollRect.gameObject.SetActive(true);
                if (mTextState != null)
                {
                    mTextState.gameObject.SetActive(false);
                }

                if (mTextState != null && mTextState.transform.parent != null)
                {
                    mTextState.transform.parent.gameObject.SetActive(false);
                }

                mStateScrollRect.ClearCells();
                mStateScrollRect.SetObjectsToFill(new System.Collections.ArrayList(strStateList));
                mStateScrollRect.RefreshCells();
            }
        }

	    /// <summary>
	    /// Switches the Button component itself on or off. This is separate from Interactable,
	    /// which keeps the component enabled and only changes its interactable state.
	    /// </summary>
	    public virtual void SetButton(bool flag)
	    {
	        if (mButton != null)
	        {
	            mButton.enabled = flag;
	        }
	    }

		/// <summary>
		/// Picks the countdown to show from the army's movement status and falls back to its static
		/// status. A null army leaves the label unchanged.
		/// </summary>
		public virtual void SetArmyState(ArmyInfo armyInfo)
		{
		    if (armyInfo == null)
		    {
		        return;
		    }

		    //行军，回城，状态显示正常
            switch (armyInfo.GetMoveStatus())
	        {
                // Marching or returning armies pass 0, which hides the time label and stops any
                // countdown.
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH:
		        case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_RETURN: { SetArmyStateTime(0, Color.white); }break;
                //以下为采集状态
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_YANWU:
		        case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_COLLECT:
		        case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_DRILL: 
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_SEARCH: 
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_SALVAGE:
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_SINGULARITY:
                    {
                        // Gathering-type statuses count down to the end time recorded for the
                        // army's position. If the service or the record is missing,
                        // SetArmyStateTime is not called and any earlier countdown keeps running.
                        ArmyPosRecordService armyPosService = API.DataService.Get<ArmyPosRecordService>();
                        if (armyPosService != null)
                        {
                            ArmyPos armyPos = armyPosService.GetArmyPosInfo(armyInfo.strUID);
                            if (armyPos != null)
                            {
                                SetArmyStateTime(armyPos.lEndTime - API.GameTime.GetServerTimestamp, Color.white);
                            }
                        }
                    }
                    break;
		        case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_BUILD: //建造
		        {
                    // Negative remaining build time is clamped to 0. SetArmyStateTime treats 0
                    // like any other non-positive value and hides the label.
                    long buildTime = armyInfo.ArmyFinishBuildTime - API.GameTime.GetServerTimestamp;
                    if (buildTime < 0)
                    {
                        buildTime = 0;
                    }
                    SetArmyStateTime(buildTime, Color.white);
                    break;
                }
		        // Shows a red countdown for hurt, or else tired, but only while that end time is
		        // still ahead of server time. For example, a hurt end time of 1000 against a
		        // server time of 940 gives a 60-second red countdown. Otherwise it passes 0 and
		        // the label is hidden.
		        default:
                {
		            //部队损伤
                    if (armyInfo.Status == ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_HURT && armyInfo.ArmyHurtTime > API.GameTime.GetServerTimestamp)
                    {
                        SetArmyStateTime(armyInfo.ArmyHurtTime - API.GameTime.GetServerTimestamp, Color.red);
                    }
                    //部队疲惫
                    else if (armyInfo.Status == ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED && armyInfo.ArmyTiredToTime > API.GameTime.GetServerTimestamp)
                    {
                        SetArmyStateTime(armyInfo.ArmyTiredToTime - API.GameTime.GetServerTimestamp, Color.red);
                    }
                    else
                    {
                        SetArmyStateTime(0, Color.white);
                    }
		            break;
		        }
		    }
		}

        /// <summary>
        /// Convenience overload that shows the countdown in red.
        /// </summary>
        public void SetArmyStateTime(long time)
        {
            SetArmyStateTime(time, Color.red);
        }

        /// <summary>
        /// Always destroys the card's existing timer first, so at most one countdown per card is
        /// running. A positive time sets the colour, renders the remaining time straight away so
        /// the label is filled before the first tick, shows the time group, and starts a count
        /// timer that calls OnRecruitTimer. A zero or negative time only hides the group.
        /// </summary>
        public void SetArmyStateTime(long time, Color textColor)
        {
            if (Helper.Timer.IsHaveTimer(strTimeKeyListRecruit))
            {
                Helper.Timer.DestroyTimer(strTimeKeyListRecruit);
            }
            if (mTextTime != null && time > 0)
            {
                mTextTime.color = textColor;
                OnRecruitTimer((int)time);
                mTextTime.transform.parent.gameObject.SetActive(true);
                Helper.Timer.CreateCountTimer(strTimeKeyListRecruit, time, OnRecruitTimer);
            }
            else if (mTextTime != null)
            {
                mTextTime.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Timer callback that receives the remaining count. At zero or below it hides the time
        /// group and clears the state text. Otherwise it formats the count with GetTimeContent5.
        /// </summary>
        void OnRecruitTimer(int iCount, VarStore varStore=null)
        {
            if (mTextTime != null)
            {
                if (iCount <= 0)
                {
                    mTextTime.transform.parent.gameObject.SetActive(false);
                    mTextState.text = string.Empty;
                }
                else
                {
                    mTextTime.text = API.UITools.GetTimeContent5(iCount);
                }
            }
        }
        protected virtual void PanelOnLoad()
        {
        }

        /// <summary>
        /// Maps the general's colour tier to the 4/5/6 effect objects. Colour 3 hides all of them,
        /// 4 shows the four, 6 shows the six, and 5 shows the five or the six depending on the hero
        /// config. Any other colour value leaves the effects as they were.
        /// </summary>
        protected void ShowHeroEffect(General general)
        {
            if(general == null)
            {
                mEffectFour.SetActive(false);
                mEffectFive.SetActive(false);
                mEffectSix.SetActive(false);
                return;
            }
            switch(general.nColor)
            {
                case 3:
                    mEffectFour.SetActive(false);
                    mEffectFive.SetActive(false);
                    mEffectSix.SetActive(false);
                    break;
                case 4:
                    mEffectFive.SetActive(false);
                    mEffectFour.SetActive(true);
                    mEffectSix.SetActive(false);
                    break;
                case 5:
                    mEffectFour.SetActive(false);
                    HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                    if(heroSerializer != null)
                    {
                        HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(mGeneral.strID);
                        if(heroInfo!=null&&heroInfo.LegalPoint !=null)
                        {
                            // SuperCard 0 shows the five effect and 1 shows the six effect. Any
                            // other value hides both. Without the config or its LegalPoint, the
                            // five effect is shown.
                            mEffectFive.SetActive(heroInfo.SuperCard == 0);
                            mEffectSix.SetActive(heroInfo.SuperCard == 1);
                        }
                        else
                        {
                            mEffectFive.SetActive(true);
                            mEffectSix.SetActive(false);
                        }
                    }else
                    {
                        mEffectFive.SetActive(true);
                        mEffectSix.SetActive(false);
                    }
                    break;
                case 6:
                    mEffectFive.SetActive(false);
                    mEffectFour.SetActive(false);
                    mEffectSix.SetActive(true);
                    break;
            }
        }
    }

    /// <summary>
    /// One row of the state scroll list. It displays a single string and sizes itself to fit.
    /// </summary>
    public class HeroItemStateCell : ScrollCellBase
    {
        CText mDescText = null;

        public HeroItemStateCell()
        {

        }

        public override void Init()
        {
            // Looks up the row's label under the child named "Text". It stays null if that child
            // is missing, and SetData then leaves the row untouched.
            mDescText = GetChild<CText>("Text");
        }

        public override void Destroy()
        {
            mDescText = null;
            base.Destroy();
        }

        /// <summary>
        /// Values that are not strings leave the row's text and size unchanged. The height is the
        /// text's preferred height plus 2 plus 0.6 times the font size: preferred 40 with font size
        /// 20 gives 40 + 2 + 12 = 54. Both RectTransform and LayoutElement get this height, so the
        /// loop scroll and any layout group agree on it.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            float preferHeight = 0;
            string content = value as string;
            if (content != null && mDescText != null)
            {
                mDescText.text = content;
                preferHeight = mDescText.preferredHeight + 2 + mDescText.fontSize * 0.6f;
                RectTransform rect = GetComponent<RectTransform>();
                if (rect != null)
                {
                    rect.sizeDelta = new Vector2(rect.sizeDelta.x, preferHeight);
                }
                LayoutElement layout = GetComponent<LayoutElement>();
                if (layout != null)
                {
                    layout.preferredHeight = preferHeight;
                }
            }
        }
    }

    /// <summary>
    /// Smaller hero card driven by its own GameObject. Init must run before SetData to find the
    /// child widgets.
    /// </summary>
    public class HeroItemSmall : MonoBehaviour
    {
        CPhotoImage mIcon;
        CText mSuitName;
        CText mLvl;
        CImage mSodierType;
        GridLayoutGroup mLayout;
        private string NormalStar = "UI_CardInfo_FullStar";
        private string RedStar = "UI_CardInfo_UpgradeStar";
        public General general
        {
            get;
            private set;
        }

        public void Init()
        {
            mLayout = API.UITools.GetChild<GridLayoutGroup>("Component/Stars",gameObject);
            mIcon = API.UITools.GetChild<CPhotoImage>("Component/ImageGeneral", gameObject);
            mLvl = API.UITools.GetChild<CText>("Component/GeneralLine/LevelBG/Lv", gameObject);
            mSodierType = API.UITools.GetChild<CImage>("Component/SoldierType", gameObject);
            mSuitName = API.UITools.GetChild<CText>("Component/name", gameObject);
        }

        /// <summary>
        /// Removes any star layout still pending, along with the widget references, so the
        /// next-frame handler does not run after teardown.
        /// </summary>
        public void Destroy()
        {
            mIcon = null;
            mLvl = null;
            mSodierType = null;
            mLayout = null;
            mSuitName = null;

            API.NextFrame.Remove(NextFrameHandler);
        }

        /// <summary>
        /// Unlike HeroItemBase.OnShow, this does not special-case suit id 0 or level 0. It always
        /// sets the suit name key and the formatted level, and it shows no lock state.
        /// </summary>
        public void SetData(General gen)
        {
            general = gen;
            if (general == null)
            {
                LogHelper.LogError("General is NULL!");
                return;
            }

            if (mIcon != null)
            {
                mIcon.SetTexture(API.UITools.GetHeroPath(gen.strID));
            }

            if (mSuitName != null)
            {
                mSuitName.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", general.nCharacterSuitID));
            }

            if (mLvl != null)
            {
                mLvl.text = API.Text.GetUIString("HeroCardInfoPanel_Level", general.nLevel.ToString());
            }

            if (mSodierType != null)
            {
                // Fetched again on every call instead of cached as in HeroItemBase.
                SoldierSubTypeLvSerializer Serializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                mSodierType.ChangeSprite(Serializer.GetSoldierIcon(general.nSoldierLvType));
                mSodierType.SetNativeSize();
            }

            if (mLayout != null)
            {
                VarStore parm = VarStore.CreateVarStore();
                parm.AddInt(general.nColor);
                parm.AddInt(general.nStage);
                API.NextFrame.Add(1, NextFrameHandler, parm);
            }
        }

        /// <summary>
        /// Reads the general held when the frame arrives, not the colour and stage stored in the
        /// VarStore. A SetData call made in between therefore decides which stars are shown.
        /// </summary>
        void NextFrameHandler(VarStore varStore)
		{
            int group = varStore.GetInt(0);
            int pos = varStore.GetInt(1);
            HeroManager.Instance.SetHereStar(mLayout, general.nColor, general.nStage, general.nCardType);
		}
    }
}
