/*
 * Drives a hero experience-card level-up panel. OnStart binds the buttons and sliders, builds one
 * card toggle per configured exp-card ID, and subscribes to general-info change events. Open takes
 * the General from slot 0, uses its BreachLevel as the level cap and calls
 * RefreshGeneralAndMaterial to load each toggle's owned count and reset the amount slider. Picking
 * a card sets CardExpId, which loads its CardexpInfo and bounds the slider; the slider and the +/-
 * buttons set CardAmount, which previews the resulting level, experience bar and crop cost. The up
 * button checks crop and sends a HERO_CULTIVATE message; a later experience change refreshes the
 * panel and plays an effect, while a level change closes it.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization;
using Civilization.GameLogic.Net;
using Civilization.Lanuch.Serializer;
using UnityEngine.UI;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class LevelUpSubUI : ISubUI
    {
        /// <summary>
        /// Event ID that each card sub-UI is listened on for in OnStart; its handler turns the
        /// card's ID into CardExpId.
        /// </summary>
        public const int CLICK_LEVEL_UP = 1001;
        private HeroLevelSerializer mHeroLevelSerializer;
        private CardExpSerializer mCardExpSerializer;

        /// <summary>
        /// Index i pairs with child "CardSelect/ToggleCard"+i and key i in mCardsPool; the order
        /// decides which card gets the true flag in RefreshGeneralAndMaterial.
        /// </summary>
        private string[] ExpCardPool = {"Exp1001", "Exp1002", "Exp1003", "Exp1004", "Exp1005" };
        /// <summary>
        /// Filled only for toggle children that exist, so keys can have gaps; every lookup uses
        /// TryGetValue.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, HeroLevelUpPanel.CardExpSubUI> mCardsPool = new System.Collections.Generic.Dictionary<int, HeroLevelUpPanel.CardExpSubUI>();

        Button mBtnUp;

        Slider mLevelSlider;
        CText mLevelUpNum;
        CText mOriLevel;
        CText mNewLevel;
        CText mMaxLevel;
        CImage mSliderBg;
        CImage mSliderImage;

        Slider mAmountSlider;
        Button mBtnMinus;
        Button mBtnAdd;
        CText mTxtCardAmount;
        CText mTxtCapitalAmount;


        private General mGeneral;
        private CardexpInfo mCardExpInfo;

        private string mCardExpId;

        EffectWatcher effectWatcher;

        public LevelUpSubUI(GameObject obj) : base(obj, 0, false, false)
        {

        }

        private int mCardAmountMax;
        /// <summary>
        /// Upper bound on selectable cards, written only by SetAmoutSliderMaxValue together with
        /// the slider's maxValue; it also gates slider interactivity and the add button.
        /// </summary>
        private int nCurCardAmoutMax;

        /// <summary>
        /// The setter ignores equal values, so repeated slider events for the same integer do no
        /// work. The preview methods run before the field is stored and get the new value as their
        /// argument while mCardAmount still holds the old one.
        /// </summary>
        private int CardAmount
        {
            get { return mCardAmount; }
            set {

                if (mCardAmount == value)
                    return;

                SetGeneralLvlAndExp(value);
                SetCapitalAndAmount(value);

                mCardAmount = value;
            }
        }

        /// <summary>
        /// 经验卡id
        /// </summary>
        public string CardExpId
        {
            get { return mCardExpId; }
            set {

                if (mCardExpId == value)
                    return;

                // Stored before SetAmoutSliderMaxValue runs, because that method reads CardExpId.
                mCardExpId = value;

                if (mCardExpSerializer == null)
                {
                    mCardExpSerializer = API.Serial.GetSerializer<CardExpSerializer>();
                }

                mCardExpInfo = mCardExpSerializer.GetCardexpInfo(mCardExpId);

                SetAmoutSliderMaxValue();

                // Setting value to 0 goes through the slider's change callback, so CardAmount is
                // reset to 0 and the preview redrawn, unless it was already 0.
                mAmountSlider.interactable = nCurCardAmoutMax != 0;
                mAmountSlider.value = 0;
            }
        }

        public override void OnStart()
        {
            base.OnStart();

            // Fetched once here; the CardExpId setter fetches the card serializer again only if it
            // is still null.
            mCardExpSerializer = API.Serial.GetSerializer<CardExpSerializer>();
            mHeroLevelSerializer = API.Serial.GetSerializer<HeroLevelSerializer>();

            // The buttons and the amount slider are used without null checks, so these child paths
            // must exist.
            mBtnUp = this.GetChild<Button>("BtnUp");
            mBtnUp.onClick.AddListener(OnClickBtnUpHandler);

            mSliderBg = this.GetChild<CImage>("LevelUp/LevelSlider/FillBg");
            mSliderImage = this.GetChild<CImage>("LevelUp/LevelSlider/Fill Area/Fill");
            mLevelSlider = this.GetChild<Slider>("LevelUp/LevelSlider");
            mLevelUpNum = this.GetChild<CText>("LevelUp/LevelUpNum");
            mOriLevel = this.GetChild<CText>("LevelUp/OriLevel");
            mNewLevel = this.GetChild<CText>("LevelUp/NewLevel");
            mMaxLevel = this.GetChild<CText>("LevelUp/MaxLevel");

            mAmountSlider = this.GetChild<Slider>("AmountUp/AmountSlider");
            mAmountSlider.onValueChanged.AddListener(OnAmountSliderValue);
            mBtnMinus = this.GetChild<Button>("AmountUp/BtnMinus");
            mBtnMinus.onClick.AddListener(OnClickBtnMinusHandler);
            mBtnAdd = this.GetChild<Button>("AmountUp/BtnAdd");
            mBtnAdd.onClick.AddListener(OnClickBtnAddHandler);
            mTxtCardAmount = this.GetChild<CText>("AmountUp/Amount");
            mTxtCapitalAmount = this.GetChild<CText>("AmountUp/Cost/Amount");

            // Hidden here and shown only by PlayEffect.
            effectWatcher = this.GetChild<EffectWatcher>("Effect_UI_HeroExpUp");
            if (effectWatcher != null)
                effectWatcher.gameObject.SetActive(false);


            // Each toggle found subscribes to CLICK_LEVEL_UP, so selecting a card routes through
            // OnCardExpToggleOn into CardExpId.
            for (int i = 0; i < ExpCardPool.Length; i++)
            {
                string strName = "CardSelect/ToggleCard" + i;
                GameObject subobj = GetChild(strName);
                if (subobj != null)
                {
                    HeroLevelUpPanel.CardExpSubUI expCard = new HeroLevelUpPanel.CardExpSubUI(subobj);
                    expCard.AddEventListener(CLICK_LEVEL_UP, OnCardExpToggleOn);
                    mCardsPool.Add(i, expCard);
                }
            }

            // Removed in OnDestroy; until then every general-info change reaches
            // OnGeneralInfoChange.
            API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
        }



        public override void Open(VarStore store)
        {
            base.Open(store);

            this.mGeneral = store.GetObject(0) as General;

            if (API.DataService.StateRunning<MaterialInfoService>())
            {
                mCardAmountMax = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(this.CardExpId);
            }

            if (mGeneral != null)
            {
                // The BreachLevel is both shown as the cap and passed as nCurMaxLevel to
                // GetHeroLeveUP when the slider maximum is computed.
                nCurMaxLevel = mGeneral.BreachLevel;
                if (mMaxLevel != null)
                    mMaxLevel.text = API.Text.GetUIString("UIHeroLevelUp012", nCurMaxLevel);

                if (mGeneral != null)
                    RefreshGeneralAndMaterial(mGeneral);
            }
        }

        /// <summary>
        /// 当个将领状态
        /// </summary>
        /// <param name="general"></param>
        private void RefreshGeneralAndMaterial(General general, bool defaultChose = false)
        {
            // Returns early when no general has been stored by Open.
            if (mGeneral == null)
                return;

            // Only the first card with a positive count receives true; example: counts 0, 3, 5
            // give false, true, false.
            bool modify = false;
            if (mCardExpSerializer != null)
            {
                for (int i = 0; i < ExpCardPool.Length; i++)
                {
                    HeroLevelUpPanel.CardExpSubUI expCard = null;
                    if (mCardsPool.TryGetValue(i, out expCard))
                    {

                        CardexpInfo cardexp = mCardExpSerializer.GetCardexpInfo(ExpCardPool[i]);
                        if (cardexp == null)
                            continue;

                        // Written in a fixed order that the card sub-UI reads by position: card
                        // ID, experience per card, owned count, flag.
                        VarStore store = VarStore.CreateVarStore();
                        store.AddString(cardexp.ExpCard);
                        store.AddInt(cardexp.Exp);

                        int nAmount = 0;

                        if (API.DataService.StateRunning<MaterialInfoService>())
                        {
                            nAmount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(cardexp.ExpCard);
                        }

                        store.AddInt(nAmount);

                        if (!modify && nAmount > 0)
                        {
                            modify = true;
                            store.AddBool(true);
                        }
                        else
                        {
                            store.AddBool(false);
                        }

                        expCard.Open(store);
                    }
                }
            }

            if (mOriLevel != null)
                mOriLevel.text = API.Text.GetUIString("UIHeroLevelUp008", general.nLevel);

            if (mNewLevel != null)
                mNewLevel.text = API.Text.GetUIString("UIHeroLevelUp008", general.nLevel);

            if (mLevelUpNum != null)
            {
                string atext = API.Text.GetUIString("UIHeroLevelUp009", general.lExp, 0, general.lMaxExp);
                mLevelUpNum.text = atext;
            }

            if (mLevelSlider != null)
            {
                mLevelSlider.value = (float)general.lExp / (float)general.lMaxExp;
            }

            // Interactivity here uses the bound from the previous SetAmoutSliderMaxValue call; the
            // call at the end recomputes it.
            mAmountSlider.value = 0;
            mAmountSlider.interactable = nCurCardAmoutMax != 0;
            SetCapitalAndAmount(0);

            SetAmoutSliderMaxValue();
        }

        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                int evtType = oEvent.data.GetInt(0);
                General general = oEvent.data.GetObject(1) as General;

                // Only event type 5 for the same hero UID is handled; all other events are
                // ignored.
                if (5 == evtType && general.strUID.Equals(mGeneral.strUID))
                {
                    bool expChanged = false;
                    if (general.lExp != mGeneral.lExp)
                        expChanged = true;

                    if (general.lMaxExp != mGeneral.lMaxExp)
                        expChanged = true;

                    // A level change closes the whole panel service rather than refreshing it.
                    if (general.nLevel != mGeneral.nLevel)
                    {
                        API.UIService.Close<HeroUpPanelService>();
                        return;
                    }

                    if (expChanged)
                    {
                        // UpdateHeroLevel reloads the general by UID when GeneralInfoService is
                        // running and redraws; mGeneral is then replaced by the general carried in
                        // the event.
                        UpdateHeroLevel();
                        PlayEffect();
                        mGeneral = general;
                    }
                }

            }
        }

        //更新将领
        public void UpdateHeroLevel()
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                mGeneral = API.DataService.Get<GeneralInfoService>().GetGeneralByUID(mGeneral.strUID);
            }

            RefreshGeneralAndMaterial(mGeneral);
        }

        public void PlayEffect()
        {
            if (effectWatcher != null)
            {
                // Reset before activation so the effect starts from the beginning on each
                // experience change.
                effectWatcher.ResetEffect();
                effectWatcher.gameObject.SetActive(true);
            }
        }

        private void OnCardExpToggleOn(BubbleEventBase bEvent)
        {
            Core.Event.UIEvent evet = bEvent as Core.Event.UIEvent;
            if (evet != null)
            {
                // Goes through the CardExpId setter, so selecting the already chosen card does
                // nothing.
                CardExpId = evet.data.GetString(0);
            }
        }

        public override void OnDestroy()
        {
            // Unsubscribed first, so no change event reaches the panel during teardown.
            API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);

            if (mBtnUp != null)
            {
                mBtnUp.onClick.RemoveListener(OnClickBtnUpHandler);
                mBtnUp = null;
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
                HeroLevelUpPanel.CardExpSubUI expCard = null;
                if (mCardsPool.TryGetValue(i, out expCard))
                {
                    if (expCard != null)
                    {
                        expCard.AddEventListener(CLICK_LEVEL_UP, OnCardExpToggleOn);
                        expCard.OnDestroy();
                    }
                }
            }

            // Clearing the pool lets a later OnStart rebuild it, since Dictionary.Add throws on an
            // existing key.
            mGeneral = null;
            nCurMaxLevel = 0;
            mCardsPool.Clear();

            base.OnDestroy();
        }


        private void OnClickBtnUpHandler()
        {
            // With zero cards only a message is shown and no request is sent.
            if (CardAmount == 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIHeroLevelUp013"), SystemType.Text);
                return;
            }

            // The cost is cards times the per-card capital, the same value shown as "cost/owned".
            long needUseMax = (long)CardAmount * mCardExpInfo.CapitalNum;
            // Stays 0 when the resource service is not running, so any positive cost is refused.
            long cropShow = 0;

            if (API.DataService.StateRunning<ResourceInfoService>())
            {
                ResourceInfoService resService = API.DataService.Get<ResourceInfoService>();

                if (resService != null)
                {
                    cropShow = resService.Crop;
                }
            }

            if (needUseMax > cropShow)
            {
                API.CommonUI.ShowMsgBox( API.Text.GetUIString("UIRecruit048"), MessageBoxType.OK);
                return;
            }

            // Payload order: the fixed integer, the hero UID, capital type, card ID and card
            // count.
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(1);
            store.AddString(mGeneral.strUID);
            store.AddInt(mCardExpInfo.CapitalType);
            store.AddString(mCardExpInfo.ExpCard);
            store.AddInt(CardAmount);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, store);
        }

        private void OnAmountSliderValue(float value)
        {
            // The cast truncates toward zero, so a slider value of 2.7 becomes 2 cards.
            CardAmount = (int)value;
        }

        private void OnClickBtnMinusHandler()
        {
            // Going below zero shows a message; otherwise the slider is moved and its callback
            // updates CardAmount.
            int amount = CardAmount;
            amount--;
            if (amount < 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIHeroLevelUp014"),SystemType.Text);
                return;
            }

            mAmountSlider.value = amount;
        }

        private void OnClickBtnAddHandler()
        {
            int amount = CardAmount;
            amount++;
            // The add button is capped by nCurCardAmoutMax, the same bound as the slider's
            // maxValue.
            if (amount > nCurCardAmoutMax)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIHeroLevelUp015"), SystemType.Text);
                return;
            }

            mAmountSlider.value = amount;
        }

        private int mCardAmount;
        private int nCurMaxLevel = 0;

        private void SetGeneralLvlAndExp(int cardamount)
        {
            if (mLevelSlider != null)
            {
                // Resets the bar to the current ratio; the preview below overwrites it when level
                // data is found.
                mLevelSlider.value = (float)mGeneral.lExp / (float)mGeneral.lMaxExp;
            }

            if (mLevelUpNum != null && mNewLevel != null && mLevelSlider != null)
            {
                // Example: 1000 experience per card times 3 cards gives 3000 added experience.
                long upExp = mCardExpInfo.Exp * cardamount;

                long expTemp = mGeneral.lExp + upExp;

                if (mHeroLevelSerializer != null)
                {
                    // Looks up the level record that the summed experience reaches, starting from
                    // the current level; its ID is the previewed level.
                    HeroLevelInfo lvlInfo = mHeroLevelSerializer.GetLevelByExp(expTemp, mGeneral.nLevel);
                    if (lvlInfo != null)
                    {
                        //歧异表升级计算
                        long curExcep = 0;
                        // Sums the experience of every level passed. Example: level 10, lExp 500,
                        // upExp 3000, and levels 10 and 11 needing 1500 each with record ID 12
                        // gives curExcep 3000, nUpLevel 2 and a remainder of 500.
                        int nUpLevel = 0;

                        for (int i = mGeneral.nLevel; i < lvlInfo.ID; i++)
                        {
                            HeroLevelInfo curLvlInfo = mHeroLevelSerializer.GetHeroLevelInfo(i);
                            curExcep += curLvlInfo.Exp;
                            nUpLevel++;
                        }


                        long NewExp = expTemp - curExcep;
                        string atext = API.Text.GetUIString("UIHeroLevelUp009", NewExp, upExp, lvlInfo.Exp);
                        mLevelUpNum.text = atext;
                        // The shown new level is never below the current one.
                        mNewLevel.text = API.Text.GetUIString("UIHeroLevelUp008", lvlInfo.ID < mGeneral.nLevel ? mGeneral.nLevel : lvlInfo.ID);
                        mLevelSlider.value = (float)NewExp / (float)lvlInfo.Exp;

                        // A positive curExcep means at least one level-up is previewed, which
                        // switches the bar sprite and shows its background.
                        if (curExcep > 0)
                        {
                            mSliderImage.ChangeSprite("Common_FrontBar1");
                            mSliderBg.gameObject.SetActive(true);

                            // Each previewed level lowers red and blue by 15 and green by 9.5 out
                            // of 255, clamped at 1 and 30; two levels give (225, 236, 225).
                            float r = 255 - nUpLevel * 15;
                            float g = 255 - nUpLevel * 9.5f;
                            float b = 255 - nUpLevel * 15;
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

        private void SetCapitalAndAmount(int cardamount)
        {
            // Rechecked on every amount change, because the bound can change when the selected
            // card changes.
            mAmountSlider.interactable = nCurCardAmoutMax != 0;
            mTxtCardAmount.text = cardamount.ToString();

            long curCropAmount = 0;
            if (API.DataService.StateRunning<ResourceInfoService>())
            {
                ResourceInfoService resService = API.DataService.Get<ResourceInfoService>();

                if (resService != null)
                {
                    curCropAmount = resService.Crop;
                }
            }

            // Stays 0 while no card is selected.
            long cropNeedUse = 0;

            if (mCardExpInfo != null)
            {
                cropNeedUse = cardamount * mCardExpInfo.CapitalNum;
            }

            // Green when crop covers the cost, equal included, red otherwise.
            if (cropNeedUse <= curCropAmount)
                mTxtCapitalAmount.color = Color.green;
            else
                mTxtCapitalAmount.color = Color.red;

            // The text reads as cost, a slash, then owned crop.
            mTxtCapitalAmount.text = API.Tools.CurrencyToString(cropNeedUse, false) + "/" + API.Tools.CurrencyToString(curCropAmount, false);
        }

        private void SetAmoutSliderMaxValue()
        {
            int nMaterialNum = 0;

            if (API.DataService.StateRunning<MaterialInfoService>())
            {
                nMaterialNum = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(CardExpId);
            }

            // With no owned cards the bound is 0, so the slider is locked at 0.
            if (nMaterialNum == 0)
            {
                mAmountSlider.maxValue = nCurCardAmoutMax = nMaterialNum;
                return;
            }

            CardexpInfo curExpInfo = mCardExpSerializer.GetCardexpInfo(CardExpId);
            // breakUpCost is read as total experience to the cap; when it is 0 or below, the
            // maximum stays at zero.
            long breakUpCost = mHeroLevelSerializer.GetHeroLeveUP(nCurMaxLevel, mGeneral.nLevel);
            // One assignment keeps the slider's maxValue and nCurCardAmoutMax equal, which the add
            // button and interactivity checks rely on.
            mAmountSlider.maxValue = nCurCardAmoutMax = 0;

            if (breakUpCost > 0)
            {
                // Cards are rounded up so the cap can be reached. Example: (5000 - 1200) / 1000 =
                // 3.8, giving 4 cards. A negative result leaves the maximum at zero.
                int nNeedCard = Mathf.CeilToInt((float)(breakUpCost - mGeneral.lExp) / curExpInfo.Exp);
                if (nNeedCard < 0)
                    return;

                // The bound is the smaller of owned and needed cards; example: 6 owned and 4
                // needed gives 4, while 2 owned gives 2.
                mAmountSlider.maxValue = nCurCardAmoutMax = (nMaterialNum < nNeedCard ? nMaterialNum : nNeedCard);
            }

        }
    }
}
