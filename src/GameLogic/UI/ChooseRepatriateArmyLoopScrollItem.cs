/*
 * Drives one cell of a scrolling list of armies to repatriate. Init binds the widgets under
 * BaseHero and Player, and SetData fills them from a RepatriateArmyData: troop bar, name, suit,
 * level, soldier icon and player name at once, and stars one frame later through API.NextFrame.
 * UpdateArmyState then picks a status line and portrait tint, and for a hurt or tired army it
 * starts a countdown keyed by the army UID; when that runs out the cell re-checks its state.
 * Clicking the frame dispatches a BubbleEvent that carries the item.
 */
using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ChooseRepatriateArmyLoopScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Built from the army UID in SetData. SetArmyStateTime destroys any timer under this key
        /// before creating one, so the army keeps at most one countdown.
        /// </summary>
        string strTimeKeyListRecruit;
        SoldierSubTypeLvSerializer mSerializer;
        public CText lblPlayerName;
        public RepatriateArmyData mItem;

        /// <summary>
        /// This event code is dispatched with the clicked cell's RepatriateArmyData as the only
        /// object.
        /// </summary>
        public const int Repatriate_ChooseArmy = 2001;

        private Slider mSliderTroops;
        private CText mTroopsNumTxt;
        protected Button mButton;
        protected CPhotoImage mIcon;
        protected GameObject NameBg;
        protected CText mName;
        protected GameObject mSuitBg;
        protected CText mSuitName;
        protected CText mLvl;
        protected CImage mSodierType;
        protected GridLayoutGroup mLayout;
        protected CImage mStar;
        protected CText mTextState;
        protected CText mTextTime;
        private CText mTextPlayerName;

        /// <summary>
        /// Fetched on first use and cached; SetData uses it to map the soldier type to an icon.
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

        public override void Init()
        {
            mSliderTroops = GetChild<Slider>("SliderTroops");
            mTroopsNumTxt = GetChild<CText>("SliderTroops/SliderText");
            mButton = GetChild<Button>("BaseHero/Hero/Component/imgFrame");
            mIcon = GetChild<CPhotoImage>("BaseHero/Hero/Component/Mask/Icon");
            NameBg = GetChild("BaseHero/Hero/Component/nameBg");
            mName = GetChild<CText>("BaseHero/Hero/Component/nameBg/name");
            mSuitBg = GetChild("BaseHero/Hero/Component/suitNameBg");
            mSuitName = GetChild<CText>("BaseHero/Hero/Component/suitNameBg/name");
            mLvl = GetChild<CText>("BaseHero/Hero/Component/lvl");
            mSodierType = GetChild<CImage>("BaseHero/Hero/Component/sodiertype");
            mLayout = GetChild<GridLayoutGroup>("BaseHero/Hero/Component/stars");
            mStar = GetChild<CImage>("BaseHero/Hero/Component/stars/Image");
            mTextState = GetChild<CText>("BaseHero/state/Text");
            mTextTime = GetChild<CText>("BaseHero/state/Time/TextTime");
            // Only a frame that was found gets the listener, and Destroy checks the same null
            // before removing it.
            if (mButton != null)
            {
                mButton.onClick.AddListener(OnClickGeneral);
            }
            mTextPlayerName = GetChild<CText>("Player/txtPlayerName");
        }

        void OnClickGeneral()
        {
            var store = VarStore.CreateVarStore();
            store.AddObject(mItem);
            BubbleEvent evt = new BubbleEvent(Repatriate_ChooseArmy, store);
            DispatchEvent(evt);
        }

        public override void Destroy()
        {
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnClickGeneral);
            }
            mIcon = null;
            mName = null;
            mLvl = null;
            mSodierType = null;
            mLayout = null;
            mStar = null;
            // Removing the pending next-frame star update keeps NextFrameHandler from running
            // after mLayout has been cleared above.
            API.NextFrame.Remove(NextFrameHandler);
            base.Destroy();
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            // A value that is not a RepatriateArmyData leaves every widget unchanged after the
            // base call.
            mItem = value as RepatriateArmyData;
            if (mItem == null)
                return;
            strTimeKeyListRecruit = API.StringHelper.StringBuilder("UpdateArmyYime", mItem.strArmyUID);
            // With 30 of 120 soldiers the bar shows 0.25 and the text 30/120. A zero or negative
            // max skips the division and shows a full bar with a question mark.
            if (mItem.nSoldierMax > 0)
            {
                mSliderTroops.value = mItem.nSoldier * 1.0f / mItem.nSoldierMax;
                mTroopsNumTxt.text = API.StringHelper.StringBuilder(mItem.nSoldier, "/", mItem.nSoldierMax);
            }
            else
            {
                mSliderTroops.value = 1.0f;
                mTroopsNumTxt.text = "?";
            }

            mIcon.SetTexture(API.UITools.GetHeroPath(mItem.strGeneralID));

            if (mTextPlayerName != null)
            {
                mTextPlayerName.text = mItem.strPlayerName;
            }

            if (mName != null)
            {
                string generalName = API.Text.GetUIString(mItem.strGeneralID);
                // A lookup that is empty or returns the ID itself counts as no name; the name
                // background is hidden rather than showing the raw ID.
                if (!string.IsNullOrEmpty(generalName) && generalName != mItem.strGeneralID)
                {
                    NameBg.SetActive(true);
                    mName.text = generalName;
                }
                else
                {
                    NameBg.SetActive(false);
                }
            }
            if (mSuitName != null)
            {
                // Suit names are looked up under HeroSuit_ followed by the suit ID, so ID 12 reads
                // HeroSuit_12.
                mSuitName.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", mItem.nCharacterSuitID));
            }
            if (mLvl != null)
            {
                mLvl.text = mItem.nGeneralLevel.ToString();
            }

            if (mSodierType != null)
            {
                mSodierType.ChangeSprite(Serializer.GetSoldierIcon(mItem.nSoldierType));
                mSodierType.SetNativeSize();
            }

            if (mLayout != null)
            {
                // The star count goes in slot 0 and the stage in slot 1, the order
                // NextFrameHandler reads them. Drawing waits one frame.
                VarStore varstore = VarStore.CreateVarStore();
                varstore.AddInt(mItem.nStar);
                varstore.AddInt(mItem.nStage);

                API.NextFrame.Add(1, NextFrameHandler, varstore);
            }
            UpdateArmyState();
        }
        //更新部队状态
        void UpdateArmyState()
        {
            if (mTextState != null && mItem != null)
            {
                ARMY_STATIC_STATUS staticStatus = mItem.Status;
                ARMY_DYNAMIC_STATUS moveStatus = mItem.GetMoveStatus();
                // Checks run in order. A moving army shows its dynamic status; otherwise a hurt or
                // tired army shows its static status and countdown; otherwise an army short of
                // soldiers shows a warning. Only a full, idle army gets no text and a white
                // portrait.
                if (moveStatus != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                {
                    this.SetTextGeneralState(API.Text.GetUIString(API.StringHelper.StringBuilder("ArmyDynamicStatus", (int)moveStatus)));
                    this.SetHeroIconColor(Color.grey);
                }
                else if (staticStatus != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL)
                {
                    this.SetTextGeneralState(API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString(API.StringHelper.StringBuilder("ArmyStaticStatus", (int)staticStatus))));
                    this.SetHeroIconColor(Color.grey);
                    // The hurt end time is checked before the tired one, so when both lie ahead
                    // the hurt countdown is shown. Remaining seconds are the end time minus the
                    // server timestamp.
                    if (mItem.ArmyHurtTime > API.GameTime.GetServerTimestamp)
                    {
                        this.SetArmyStateTime(mItem.ArmyHurtTime - API.GameTime.GetServerTimestamp, Color.red);
                    }
                    else if (mItem.ArmyTiredToTime > API.GameTime.GetServerTimestamp)
                    {
                        this.SetArmyStateTime(mItem.ArmyTiredToTime - API.GameTime.GetServerTimestamp, Color.red);
                    }
                    else
                    {
                        // Reached only if both end times pass between the Status read and these
                        // checks. A time of 0 hides the timer and calls UpdateArmyState again.
                        // Status reports tired or hurt only while an end time is still ahead, so
                        // that second pass takes a later branch.
                        this.SetArmyStateTime(0, Color.red);
                        this.SetHeroIconColor(Color.white);
                    }
                }
                else if (mItem.nSoldier < mItem.nSoldierMax)
                {
                    this.SetTextGeneralState(API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("ArmyDynamicStatus_IncongruentSoldierAmount")));
                    this.SetHeroIconColor(Color.grey);
                }
                else
                {
                    this.SetTextGeneralState(string.Empty);
                    this.SetHeroIconColor(Color.white);
                }
            }
        }
        //设置当前卡牌状态显示
        public void SetTextGeneralState(string strState)
        {
            if (mTextState != null)
            {
                mTextState.text = strState;
            }
        }
        ///设置当前卡牌头像显示状态
        public void SetHeroIconColor(Color color)
        {
            if (mIcon != null)
            {
                mIcon.color = color;
            }
        }
        /// 显示或隐藏倒计时
        public void SetArmyStateTime(long time, Color textColor)
        {
            // Any countdown under this army's key is destroyed first, so repeated calls never
            // leave two timers for the same cell.
            if (Helper.Timer.IsHaveTimer(strTimeKeyListRecruit))
            {
                Helper.Timer.DestroyTimer(strTimeKeyListRecruit);
            }
            if (mTextTime != null && time > 0)
            {
                mTextTime.color = textColor;
                // Calling the tick handler directly writes the starting time, such as 3725 as
                // 01:02:05, before the timer's first tick; the long is cast to int for it.
                this.OnRecruitTimer((int)time, null);
                mTextTime.transform.parent.gameObject.SetActive(true);
                Helper.Timer.CreateCountTimer(strTimeKeyListRecruit, time, OnRecruitTimer);
            }
            else
            {
                if (mTextTime != null)
                    mTextTime.transform.parent.gameObject.SetActive(false);
                // With no time left to show, the state is recomputed from the item.
                this.UpdateArmyState();
            }
        }

        /// <summary>
        /// 更新计时器
        /// </summary>
        void OnRecruitTimer(int iCount, VarStore varStore)
        {
            if (mTextTime != null)
            {
                // At zero or below, the time row is hidden and the status text cleared.
                if (iCount <= 0)
                {
                    mTextTime.transform.parent.gameObject.SetActive(false);
                    mTextState.text = string.Empty;
                    return;
                }
                System.DateTime datetime20 = new System.DateTime();
                System.DateTime datetime = datetime20.AddSeconds(iCount); //多少秒  
                mTextTime.text = API.StringHelper.StringBuilder(datetime.Hour.ToString("00"), ":", datetime.Minute.ToString("00"), ":", datetime.Second.ToString("00"));
            }
        }

        private void NextFrameHandler(VarStore varStore)
        {
            // Slot 0 is the star count and slot 1 the stage, as packed in SetData; both go to
            // HeroManager with the hero-card type.
            int num = varStore.GetInt(0);
            int buildLv = varStore.GetInt(1);
            HeroManager.Instance.SetHereStar(mLayout, num, buildLv, HeroManager.Card_Type.HeroCard);
        }
    }
}
