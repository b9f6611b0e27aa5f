/*
 * Drives a hero level-up panel in which the player picks one of five experience-card types,
 * chooses how many to spend with a slider, and previews the resulting level, experience and crop
 * cost before asking for the upgrade. OnStart binds the widgets and wraps each card toggle in a
 * CardExpSubUI, and RefreshGeneralAndMaterial fills the cards with owned counts and pre-selects
 * the first owned one. A toggle that turns on raises an event that sets CardExpId, which
 * recomputes the slider limit. Slider changes then flow through CardAmount into the preview and
 * cost text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Launch.Delegate;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class HeroLevelUpPanel : IPanel
    {
        /// <summary>
        /// Wraps one card toggle. Open reads a VarStore laid out as card id string, card
        /// experience, owned count and a select flag, the same order RefreshGeneralAndMaterial
        /// writes.
        /// </summary>
        public class CardExpSubUI : ISubUI
        {
            /// <summary>
            /// Same value as the panel's CLICK_LEVEL_UP, which is the id the panel subscribes with
            /// in OnStart, so this event reaches OnCardExpToggleOn.
            /// </summary>
            public const int TOGGLE_ON = 1001;

            private Toggle mToggle = null;
            private CText mExp = null;
            private CText mAmount = null;

            /// <summary>
            /// Card id kept from the last Open and sent back when the toggle turns on.
            /// </summary>
            private string mStrId;

            public CardExpSubUI(GameObject go) : base(go, 0, false, false) { }

            public override void OnStart()
            {
                base.OnStart();

                mToggle = GetComponent<Toggle>();
                if (mToggle != null)
                {
                    mToggle.onValueChanged.AddListener(OnValueChange);
                }

                mExp = GetChild<CText>("Exp");
                mAmount = GetChild<CText>("Amount");
            }

            public void SetAmount(int amount)
            {
                if (mAmount != null)
                {
                    mAmount.text = amount.ToString();
                }
            }

            public override void Open(VarStore store)
            {
                base.Open(store);

                mStrId = store.GetString(0);

                int exp = store.GetInt(1);
                if (mExp != null)
                {
                    mExp.text = API.Text.GetUIString("UIHeroLevelUp010", exp);
                }

                int mixAmount = store.GetInt(2);
                if (mAmount != null)
                {
                    mAmount.text = mixAmount.ToString();
                }
                // Setting isOn raises onValueChanged only when the toggle was off, so this can
                // drive OnValueChange and select the card in the panel without a click.
                bool bSmart = store.GetBool(3);
                if( bSmart)
                {
                    mToggle.isOn = true;
                }
            }


            public override void Close()
            {
                base.Close();
            }

            public override void OnDestroy()
            {
                base.OnDestroy();
            }

            /// <summary>
            /// Only turning on is reported. Switching away from a card sends nothing, so the panel
            /// keeps whichever id arrived last.
            /// </summary>
            private void OnValueChange(bool isOn)
            {
                if (isOn)
                {
                    VarStore store = VarStore.CreateVarStore();
                    store.AddString(mStrId);
                    DispatchEvent(new UIEvent(TOGGLE_ON, store));
                }
            }


        }


        ///////////////////////////////////////////////////////////////////////////////////////

        public const int CLICK_LEVEL_UP = 1001;

        /// <summary>
        /// Keyed by the same index as ExpCardPool, so index i pairs a toggle with the card id at
        /// ExpCardPool[i].
        /// </summary>
        private Dictionary<int, CardExpSubUI> mCardsPool = new Dictionary<int, CardExpSubUI>();
        /// <summary>
        /// Card ids whose order fixes which toggle child, ToggleCard0 to ToggleCard4, shows which
        /// card.
        /// </summary>
        private string[] ExpCardPool = new string[]
        {
            "Exp1001", "Exp1002", "Exp1003", "Exp1004", "Exp1005"
        };


        private HeroLevelSerializer mHeroLevelSerializer = null;
        private CardExpSerializer mCardExpSerializer = null;

        private Button mBtnUp = null;
        private Button mbtnClose = null;

        private Slider mLevelSlider = null;
        private CText mLevelUpNum = null;

        private CText mOriLevel = null;
        private CText mNewLevel = null;
        private CText mMaxLevel = null;
        private CImage mSliderBg = null;
        private CImage mSliderImage = null;

        private Slider mAmountSlider = null;
        private Button mBtnMinus = null;
        private Button mBtnAdd = null;
        private CText mTxtCardAmount = null;
        private CText mTxtCapitalAmount = null;

        private ServerData.General mGeneral = null;
        private CardexpInfo mCardExpInfo = null;
        private string mCardExpId;

        private EffectWatcher effectWatcher = null;
        /// <summary>
        /// Changing the id reloads the card info, recomputes the slider maximum and resets the
        /// slider to 0. Setting the same id again returns early and leaves the chosen amount as it
        /// was.
        /// </summary>
        private string CardExpId
        {
            get { return mCardExpId; }
            set
            {
                if (mCardExpId == value)
                {
                    return;
                }
                mCardExpId = value;
                if (mCardExpSerializer == null)
                {
                    // Fetched here as well because this setter can run from a toggle event that
                    // may arrive before OnStart has stored the serializer.
                    mCardExpSerializer = API.Serial.GetSerializer<CardExpSerializer>();
                }
                mCardExpInfo = mCardExpSerializer.GetCardexpInfo(mCardExpId);

                SetAmoutSliderMaxValue();
                mAmountSlider.interactable = nCurCardAmoutMax != 0;
                // Setting the slider value fires OnAmountSliderValue when the value changes, so
                // the CardAmount setter refreshes the preview and cost.
                mAmountSlider.value = 0;
            }
        }

        /// <summary>
        /// Target level from SetMaxLevel. It stays 0 until set, and OnShow skips the refresh while
        /// it is 0.
        /// </summary>
        private int nCurMaxLevel = 0;
        private int mCardAmount = 0;

        private int mCardAmountMax = 0;
        /// <summary>
        /// Number of cards the slider may reach for the current card and target level.
        /// OnClickBtnAddHandler checks against it and the slider is disabled while it is 0.
        /// </summary>
        private int nCurCardAmoutMax = 0;
        /// <summary>
        /// The setter redraws the level preview and the cost for the new amount before storing it,
        /// and does nothing when the amount is unchanged.
        /// </summary>
        private int CardAmount
        {
            get { return mCardAmount; }
            set
            {
                if (mCardAmount == value)
                {
                    return;
                }
                SetGeneralLvlAndExp(value);

                SetCapitalAndAmount(value);

                mCardAmount = value;
            }
        }

        public HeroLevelUpPanel() : base("HeroLevelUpPanel", true) { }

        public override void OnStart()
        {
            mCardExpSerializer = API.Serial.GetSerializer<CardExpSerializer>();
            mHeroLevelSerializer = API.Serial.GetSerializer<HeroLevelSerializer>();

            mBtnUp = GetChild<Button>("BtnUp");
            mBtnUp.onClick.AddListener(OnClickBtnUpHandler);

            mbtnClose = GetChild<Button>("btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mSliderBg = GetChild<CImage>("LevelUp/LevelSlider/FillBg");

            mSliderImage = GetChild<CImage>("LevelUp/LevelSlider/Fill Area/Fill");

            mLevelSlider = GetChild<Slider>("LevelUp/LevelSlider");

            mLevelUpNum = GetChild<CText>("LevelUp/LevelUpNum");

            mOriLevel = GetChild<CText>("LevelUp/OriLevel");
            mNewLevel = GetChild<CText>("LevelUp/NewLevel");
            mMaxLevel = GetChild<CText>("LevelUp/MaxLevel");

            //////////////////////////////////////////////////////////

            mAmountSlider = GetChild<Slider>("AmountUp/AmountSlider");
            mAmountSlider.onValueChanged.AddListener(OnAmountSliderValue);

            mBtnMinus = GetChild<Button>("AmountUp/BtnMinus");
            mBtnMinus.onClick.AddListener(OnClickBtnMinusHandler);

            mBtnAdd = GetChild<Button>("AmountUp/BtnAdd");
            mBtnAdd.onClick.AddListener(OnClickBtnAddHandler);

            mTxtCardAmount = GetChild<CText>("AmountUp/Amount");
            mTxtCapitalAmount = GetChild<CText>("AmountUp/Cost/Amount");

            //Create Cards
            effectWatcher = GetChild<EffectWatcher>("Effect_UI_HeroExpUp");
            if (effectWatcher != null)
                effectWatcher.gameObject.SetActive(false);

            for (int i = 0; i < ExpCardPool.Length; i++)
            {
                // Child path built from the index, so a missing toggle object just leaves that
                // index out of mCardsPool.
                string strToggle = API.StringHelper.StringBuilder("CardSelect/ToggleCard", i);

                GameObject swapObj = GetChild(strToggle);
                if (swapObj != null)
                {
                    CardExpSubUI cardUI = new CardExpSubUI(swapObj);
                    cardUI.AddEventListener(CLICK_LEVEL_UP, OnCardExpToggleOn);
                    mCardsPool.Add(i, cardUI);
                }
            }
        }
        private void OnCardExpToggleOn(BubbleEventBase bEvent)
        {
            UIEvent uievent = bEvent as UIEvent;
            if (uievent != null)
            {
                CardExpId = uievent.data.GetString(0);
            }
        }

        /// <summary>
        /// Whichever of SetMaxLevel and OnShow runs second triggers the refresh, because each one
        /// refreshes only when the other's value is already present.
        /// </summary>
        public void SetMaxLevel(int level)
        {
            nCurMaxLevel = level;

            if (mMaxLevel != null)
            {
                mMaxLevel.text = API.Text.GetUIString("UIHeroLevelUp012", level);
            }
            if (mGeneral != null)
            {
                RefreshGeneralAndMaterial(mGeneral);
            }
        }

        /// <summary>
        /// Expects the hero as object 0 of the store.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

            mGeneral = varStore.GetObject(0) as ServerData.General;

            if (API.DataService.StateRunning<MaterialInfoService>())
                mCardAmountMax = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(CardExpId);

            if (nCurMaxLevel != 0)
            {
                RefreshGeneralAndMaterial(mGeneral, true);
            }

        }

        /// <summary>
        /// Rebuilds every card from the serializer and the owned counts, writes the hero's current
        /// level and experience, then resets the amount slider and cost to zero and recomputes the
        /// slider maximum.
        /// </summary>
        private void RefreshGeneralAndMaterial(ServerData.General general, bool defaultChose = false)
        {
            if (mGeneral == null)
            {
                return;
            }
            bool hasChose = false;
            //更新卡片个数
            #region
            if (mCardExpSerializer != null)
            {
                for (int i = 0; i < ExpCardPool.Length; i++)
                {
                    CardExpSubUI cardUI;
                    if (mCardsPool.TryGetValue(i, out cardUI))
                    {
                        CardexpInfo cardInfo = mCardExpSerializer.GetCardexpInfo(ExpCardPool[i]);
                        if (cardInfo == null)
                        {
                            continue;
                        }

                        VarStore store = VarStore.CreateVarStore();
                        store.AddString(cardInfo.ExpCard);
                        store.AddInt(cardInfo.Exp);

                        int amount = 0;
                        if (API.DataService.StateRunning<MaterialInfoService>())
                        {
                            amount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(cardInfo.ExpCard);
                        }
                        store.AddInt(amount);

                        // Only the first card in ExpCardPool order with a positive count gets the
                        // select flag. With counts 0, 3, 5, for example, the second card is
                        // chosen.
                        if( hasChose == false && amount > 0)
                        {
                            hasChose = true;
                            store.AddBool(true);
                        }
                        else
                        {
                            store.AddBool(false);
                        }


                        // Opening a card with the select flag can synchronously set CardExpId
                        // through the toggle event, while the loop is still running.
                        cardUI.Open(store);
                    }
                }
            }
            #endregion

            //更新英雄经验等级
            #region
            if (mOriLevel != null)
            {
                mOriLevel.text = API.Text.GetUIString("UIHeroLevelUp008", general.nLevel);
            }
            if (mNewLevel != null)
            {
                mNewLevel.text = API.Text.GetUIString("UIHeroLevelUp008", general.nLevel);
            }
            if (mLevelUpNum != null)
            {
                // Shows current experience, 0 added experience, and the experience cap.
                string str = API.Text.GetUIString("UIHeroLevelUp009", general.lExp, 0, general.lMaxExp);
                mLevelUpNum.text = str;
            }
            if (mLevelSlider != null)
            {
                // Fill is the fraction of the current level. For example, 300 of 1200 gives 0.25.
                mLevelSlider.value = general.lExp / (float)general.lMaxExp;
            }
            #endregion

            //更新滑动杆
            mAmountSlider.value = 0;
            // Uses the maximum from the previous calculation. SetAmoutSliderMaxValue below
            // recomputes it for the current card and level.
            mAmountSlider.interactable = nCurCardAmoutMax != 0;

            SetCapitalAndAmount(0);
            SetAmoutSliderMaxValue();
        }

        /// <summary>
        /// With no owned cards of the selected type the maximum is 0. Otherwise it is the number of
        /// cards needed to cover the remaining experience, capped by the owned count. For example,
        /// a value of 1000 from GetHeroLeveUP, 100 current experience and 300 per card gives
        /// ceil(900 / 300) = 3; owning 5 cards makes the maximum 3, owning 2 makes it 2.
        /// </summary>
        private void SetAmoutSliderMaxValue()
        {
            int MaterialCount = 0;
            if (API.DataService.StateRunning<MaterialInfoService>())
                MaterialCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(CardExpId);

            if (MaterialCount == 0)
            {
                mAmountSlider.maxValue = nCurCardAmoutMax = MaterialCount;
            }
            else
            {
                CardexpInfo cardInfo = mCardExpSerializer.GetCardexpInfo(CardExpId);
                long exp = mHeroLevelSerializer.GetHeroLeveUP(nCurMaxLevel, mGeneral.nLevel);
                // When exp is 0 or less, the maximum stays at zero.
                mAmountSlider.maxValue = nCurCardAmoutMax = 0;
                if (exp > 0)
                {
                    // CeilToInt rounds up, so a partial last card still counts. For example, 900
                    // remaining at 400 per card gives ceil(2.25) = 3.
                    int limit = Mathf.CeilToInt((float)(exp - mGeneral.lExp) / cardInfo.Exp);
                    // A negative limit means the hero is already past the target. The slider
                    // maximum then stays at zero.
                    if (limit < 0)
                    {
                        return;
                    }
                    mAmountSlider.maxValue = nCurCardAmoutMax = MaterialCount < limit ? MaterialCount : limit;
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Unhooks the button listeners, destroys each card sub UI and resets the hero and target
        /// level, so a later show needs SetMaxLevel and OnShow again before any refresh.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnUp != null)
            {
                mBtnUp.onClick.RemoveListener(OnClickBtnUpHandler);
                mBtnUp = null;
            }

            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if (mBtnMinus != null)
            {
                mBtnMinus.onClick.RemoveListener(OnClickBtnMinusHandler);
                mBtnMinus = null;
            }
            if (mBtnAdd != null)
            {
                mBtnAdd.onClick.RemoveListener(OnClickBtnAddHandler);
                mBtnAdd = null;
            }

            for (int i = 0; i < ExpCardPool.Length; i++)
            {
                CardExpSubUI cardUI;
                if (mCardsPool.TryGetValue(i, out cardUI))
                {
                    if (cardUI != null)
                    {
                        cardUI.AddEventListener(CLICK_LEVEL_UP, OnCardExpToggleOn);
                        cardUI.OnDestroy();
                    }
                }
            }

            mGeneral = null;
            nCurMaxLevel = 0;
            mCardsPool.Clear();

            base.OnDestroy();
        }

        /// <summary>
        /// Resets the effect before showing it so it plays from the start each time.
        /// </summary>
        public void PlayEffect()
        {
            if (effectWatcher != null)
            {
                effectWatcher.ResetEffect();
                effectWatcher.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Fetches the hero again by UID, when the general service is running, so the level and
        /// experience shown reflect the latest server data before the refresh.
        /// </summary>
        public void UpdateHeroLevel()
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                mGeneral = API.DataService.Get<GeneralInfoService>().GetGeneralByUID(mGeneral.strUID);
            }

            RefreshGeneralAndMaterial(mGeneral);
        }

        /// <summary>
        /// Casting truncates any fractional slider value to a whole card count.
        /// </summary>
        private void OnAmountSliderValue(float value)
        {
            CardAmount = (int)value;
        }

        /// <summary>
        /// Adds the cards' experience to the hero's current experience, looks up the level that
        /// total reaches, and subtracts the experience of every level crossed to get what remains
        /// in the new level. For example, with 300 current experience, 2 cards of 500 and a
        /// 1000-experience level, the total 1300 crosses one level and leaves 300.
        /// </summary>
        private void SetGeneralLvlAndExp(int cardamount)
        {
            if (mLevelSlider != null)
            {
                // Starts from the current-level fill, which stays shown if no level info is found
                // for the total.
                mLevelSlider.value = mGeneral.lExp / (float)mGeneral.lMaxExp;
            }

            if (mLevelUpNum != null && mNewLevel != null && mLevelSlider != null)
            {
                long exp = mCardExpInfo.Exp * cardamount;
                long currentExp = mGeneral.lExp + exp;

                if (mHeroLevelSerializer != null)
                {

                    HeroLevelInfo info = mHeroLevelSerializer.GetLevelByExp(currentExp, mGeneral.nLevel);
                    if (info != null)
                    {
                        long calculateExp = 0;
                        int level = 0;

                        // Sums the experience of each level from the hero's level up to, but not
                        // including, the reached level, and counts how many levels that is.
                        for (int i = mGeneral.nLevel; i < info.ID; i++)
                        {
                            HeroLevelInfo levelInfo = mHeroLevelSerializer.GetHeroLevelInfo(i);
                            calculateExp += levelInfo.Exp;
                            level++;
                        }

                        long remainExp = currentExp - calculateExp;
                        string str = API.Text.GetUIString("UIHeroLevelUp009", remainExp, exp, info.Exp);
                        mLevelUpNum.text = str;
                        // Never shows a new level below the hero's current one.
                        mNewLevel.text = API.Text.GetUIString("UIHeroLevelUp008", info.ID < mGeneral.nLevel ? mGeneral.nLevel : info.ID);
                        mLevelSlider.value = remainExp / (float)info.Exp;

                        // A positive sum means at least one level is crossed. The bar then
                        // switches sprite, shows the background and darkens the fill with each
                        // level gained.
                        if (calculateExp > 0)
                        {
                            mSliderImage.ChangeSprite("Common_FrontBar1");
                            mSliderBg.gameObject.SetActive(true);
                            // Each level gained lowers red and blue by 15 and green by 9.5. Two
                            // levels give (225, 236, 225). Red and blue floor at 1 from 17 levels
                            // on, and green floors at 30 from 24 levels on.
                            float r = 255 - 15 * level;
                            float g = 255 - 9.5f * level;
                            float b = 255 - 15 * level;
                            r = r < 1 ? 1 : r;
                            g = g < 30 ? 30 : g;
                            b = b < 1 ? 1 : b;
                            mSliderImage.color = new Color(r / 255f, g / 255f, b / 255f);
                        }
                        else
                        {
                            mSliderImage.ChangeSprite("Common_FrontBar");
                            mSliderBg.gameObject.SetActive(false);
                            mSliderImage.color = new Color(1f, 1f, 1f);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Cost is the card count times the card's capital amount, shown as cost over owned crop.
        /// The text is green when the cost fits within the crop and red when it does not.
        /// </summary>
        private void SetCapitalAndAmount(int cardamount)
        {
            mAmountSlider.interactable = (nCurCardAmoutMax != 0);
            mTxtCardAmount.text = cardamount.ToString();
            long crop = 0;
            if (API.DataService.StateRunning<ResourceInfoService>())
            {
                ResourceInfoService resSvc = API.DataService.Get<ResourceInfoService>();
                if (resSvc != null)
                    crop = resSvc.Crop;
            }
            long capitalAmount = 0;
            if (mCardExpInfo != null)
            {
                capitalAmount = cardamount * mCardExpInfo.CapitalNum;
            }

            if (capitalAmount <= crop)
            {
                mTxtCapitalAmount.color = Color.green;
            }
            else
            {
                mTxtCapitalAmount.color = Color.red;
            }

            mTxtCapitalAmount.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(capitalAmount, false), "/", API.Tools.CurrencyToString(crop, false));
        }

        /// <summary>
        /// Rejects a zero amount and an unaffordable cost with a message. Otherwise it dispatches
        /// hero UID, capital type, card id and amount in that order for the listener to read.
        /// </summary>
        private void OnClickBtnUpHandler()
        {
            if (CardAmount == 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIHeroLevelUp013"), SystemType.Text, false);
                return;
            }

            long capitalAmount = 0;
            if (mCardExpInfo != null)
            {
                capitalAmount = CardAmount * mCardExpInfo.CapitalNum;
            }
            long crop = 0;
            if (API.DataService.StateRunning<ResourceInfoService>())
            {
                ResourceInfoService resSvc = API.DataService.Get<ResourceInfoService>();
                if (resSvc != null)
                    crop = resSvc.Crop;
            }

            if (capitalAmount > crop)
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIRecruit048"), MessageBoxType.OK);
                return;
            }

            VarStore store = VarStore.CreateVarStore();
            store.AddString(mGeneral.strUID);
            store.AddInt(mCardExpInfo.CapitalType);
            store.AddString(mCardExpInfo.ExpCard);
            store.AddInt(CardAmount);
            DispatchEvent(new UIEvent(CLICK_LEVEL_UP, store));
        }

        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Moves the slider rather than CardAmount, so the same callback path updates the preview
        /// and cost.
        /// </summary>
        private void OnClickBtnMinusHandler()
        {
            int temp = CardAmount;
            temp--;
            if (temp < 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIHeroLevelUp014"), SystemType.Text, false);
                return;
            }
            mAmountSlider.value = temp;
        }

        /// <summary>
        /// Refuses to go past nCurCardAmoutMax, which is lower than the slider's own clamp only
        /// when the limit is recomputed without the slider maximum.
        /// </summary>
        private void OnClickBtnAddHandler()
        {
            int temp = CardAmount;
            temp++;
            if (temp > nCurCardAmoutMax)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIHeroLevelUp015"), SystemType.Text, false);
                return;
            }
            mAmountSlider.value = temp;
        }

    }
}
