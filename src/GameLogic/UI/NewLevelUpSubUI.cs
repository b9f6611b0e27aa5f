/*
 * Lets the player pick an experience card type, choose how many to spend with a slider or the plus
 * and minus buttons, preview the hero's resulting level and experience bar, and send a cultivate
 * request; a second class previews a level-cap breach and sends its request. Open reads the hero,
 * refreshes the card toggles and labels, then caps the slider. Choosing a card goes through
 * CardExpId, which loads its config and resets the slider. Slider changes flow through CardAmount,
 * whose setter redraws the level preview and the cost label. A matching general-info change event
 * refetches the hero, redraws and plays an effect.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
	public class NewLevelUpSubUI : ISubUI
	{
		public const int CLICK_LEVEL_UP = 1001;

		private HeroLevelSerializer mHeroLevelSerializer;

		private CardExpSerializer mCardExpSerializer;

		private Button mBtnUp;

		private Button mPromwayBtn;

		private CText mPromwayTxt;

		private Slider mLevelSlider;

		private CText mLevelUpNum;

		private CText mOriLevel;

		private CText mNewLevel;

		private CText mMaxLevel;

		private CImage mSliderBg;

		private CImage mSliderImage;

		private Slider mAmountSlider;

		private Button mBtnMinus;

		private Button mBtnAdd;

		private CText mTxtCardAmount;

		private CText mTxtCapitalAmount;

		private General mGeneral;

		private CardexpInfo mCardExpInfo;

		private string mCardExpId;

		/// <summary>
		/// Config ids of the selectable card types; index i pairs with the toggle child
		/// "CardSelect/ToggleCard" + i and with the same key in mCardsPool.
		/// </summary>
		private string[] ExpCardPool = new string[5] { "Exp1001", "Exp1002", "Exp1003", "Exp1004", "Exp1005" };

		/// <summary>
		/// Has no entry for an index whose toggle child is missing, so lookups by index must use
		/// TryGetValue.
		/// </summary>
		private Dictionary<int, HeroLevelUpPanel.CardExpSubUI> mCardsPool = new Dictionary<int, HeroLevelUpPanel.CardExpSubUI>();

		private EffectWatcher effectWatcher;

		private int mCardAmountMax;

		/// <summary>
		/// Slider cap set by SetAmoutSliderMaxValue: the smaller of the cards owned and the cards
		/// needed to reach the level cap, or 0.
		/// </summary>
		private int nCurCardAmoutMax;

		private int mCardAmount;

		/// <summary>
		/// Level cap taken from the hero's BreachLevel in Open; SetAmoutSliderMaxValue measures
		/// remaining experience up to it.
		/// </summary>
		private int nCurMaxLevel;

		/// <summary>
		/// The setter redraws before storing, so both redraw methods get the new count as an
		/// argument while mCardAmount still holds the old one; assigning the same value redraws
		/// nothing.
		/// </summary>
		private int CardAmount
		{
			get
			{
				return mCardAmount;
			}
			set
			{
				if (mCardAmount != value)
				{
					SetGeneralLvlAndExp(value);
					SetCapitalAndAmount(value);
					mCardAmount = value;
				}
			}
		}

		/// <summary>
		/// On a changed id, loads that card's config, recomputes the slider cap and moves the
		/// slider to 0; the slider's change event then brings CardAmount back to 0 through
		/// OnAmountSliderValue.
		/// </summary>
		public string CardExpId
		{
			get
			{
				return mCardExpId;
			}
			set
			{
				if (!(mCardExpId == value))
				{
					mCardExpId = value;
					if (mCardExpSerializer == null)
					{
						// Fetched here if Open has not set it yet, since GetCardexpInfo is called
						// on it next.
						mCardExpSerializer = API.Serial.GetSerializer<CardExpSerializer>();
					}
					mCardExpInfo = mCardExpSerializer.GetCardexpInfo(mCardExpId);
					SetAmoutSliderMaxValue();
					mAmountSlider.interactable = nCurCardAmoutMax != 0;
					mAmountSlider.value = 0f;
				}
			}
		}

		public NewLevelUpSubUI(GameObject obj)
			: base(obj)
		{
		}

		/// <summary>
		/// Finds child controls by path and wires their listeners; BtnPromway and the effect are
		/// optional, while BtnUp, the amount slider and both amount buttons are used later without
		/// null checks.
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();
			mBtnUp = GetChild<Button>("BtnUp");
			mBtnUp.onClick.AddListener(OnClickBtnUpHandler);
			mPromwayBtn = GetChild<Button>("BtnPromway");
			if (mPromwayBtn != null)
			{
				mPromwayBtn.onClick.AddListener(OnClickPromwayHandler);
			}
			mPromwayTxt = GetChild<CText>("BtnPromway/Text");
			mSliderBg = GetChild<CImage>("LevelUp/LevelSlider/FillBg");
			mSliderImage = GetChild<CImage>("LevelUp/LevelSlider/Fill Area/Fill");
			mLevelSlider = GetChild<Slider>("LevelUp/LevelSlider");
			mLevelUpNum = GetChild<CText>("LevelUp/LevelUpNum");
			mOriLevel = GetChild<CText>("LevelUp/OriLevel");
			mNewLevel = GetChild<CText>("LevelUp/NewLevel");
			mMaxLevel = GetChild<CText>("LevelUp/MaxLevel");
			mAmountSlider = GetChild<Slider>("AmountUp/AmountSlider");
			mAmountSlider.onValueChanged.AddListener(OnAmountSliderValue);
			mBtnMinus = GetChild<Button>("AmountUp/BtnMinus");
			mBtnMinus.onClick.AddListener(OnClickBtnMinusHandler);
			mBtnAdd = GetChild<Button>("AmountUp/BtnAdd");
			mBtnAdd.onClick.AddListener(OnClickBtnAddHandler);
			mTxtCardAmount = GetChild<CText>("AmountUp/Amount");
			mTxtCapitalAmount = GetChild<CText>("AmountUp/Cost/Amount");
			effectWatcher = GetChild<EffectWatcher>("Effect_UI_HeroExpUp");
			if (effectWatcher != null)
			{
				// Kept hidden until PlayEffect turns it on.
				effectWatcher.gameObject.SetActive(false);
			}
			// Builds one CardExpSubUI per toggle child ToggleCard0 to ToggleCard4; each one
			// reports its selection through TOGGLE_ON to OnCardExpToggleOn.
			for (int i = 0; i < ExpCardPool.Length; i++)
			{
				string childName = API.StringHelper.StringBuilder("CardSelect/ToggleCard", i);
				GameObject child = GetChild(childName);
				if (!(child != null))
				{
					continue;
				}
				HeroLevelUpPanel.CardExpSubUI cardExpSubUI = new HeroLevelUpPanel.CardExpSubUI(child);
				cardExpSubUI.AddEventListener(HeroLevelUpPanel.CardExpSubUI.TOGGLE_ON, OnCardExpToggleOn);
				mCardsPool.Add(i, cardExpSubUI);
			}
			API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
		}

		/// <summary>
		/// Store slot 0 must hold the General to show; if it is null, the panel is left
		/// unrefreshed. The serializers are fetched here before RefreshGeneralAndMaterial needs
		/// them.
		/// </summary>
		public override void Open(VarStore store)
		{
			base.Open(store);
			mCardExpSerializer = API.Serial.GetSerializer<CardExpSerializer>();
			mHeroLevelSerializer = API.Serial.GetSerializer<HeroLevelSerializer>();
			mGeneral = (store.GetObject(0) as General);
			if (API.DataService.StateRunning<MaterialInfoService>())
			{
				mCardAmountMax = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(CardExpId);
			}
			if (mGeneral != null)
			{
				nCurMaxLevel = mGeneral.BreachLevel;
				if (mMaxLevel != null)
				{
					mMaxLevel.text = API.Text.GetUIString("UIHeroLevelUp012", nCurMaxLevel);
				}
				if (mGeneral != null)
				{
					RefreshGeneralAndMaterial(mGeneral);
				}
			}
		}

		/// <summary>
		/// Unsubscribes from the general-change event and the button clicks, then clears the pool
		/// and the hero state.
		/// </summary>
		public override void OnDestroy()
		{
			API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
			if (mBtnUp != null)
			{
				mBtnUp.onClick.RemoveListener(OnClickBtnUpHandler);
				mBtnUp = null;
			}
			if (mPromwayBtn != null)
			{
				mPromwayBtn.onClick.RemoveListener(OnClickPromwayHandler);
				mPromwayBtn = null;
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
				HeroLevelUpPanel.CardExpSubUI value;
				if (mCardsPool.TryGetValue(i, out value) && value != null)
				{
					value.AddEventListener(HeroLevelUpPanel.CardExpSubUI.TOGGLE_ON, OnCardExpToggleOn);
					value.OnDestroy();
				}
			}
			mGeneral = null;
			nCurMaxLevel = 0;
			mCardsPool.Clear();
			base.OnDestroy();
		}

		/// <summary>
		/// Refuses a zero count with a notice, then checks the crop cost against what is owned
		/// before sending anything.
		/// </summary>
		private void OnClickBtnUpHandler()
		{
			if (CardAmount == 0)
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("UIHeroLevelUp013"), Civilization.Lanuch.SystemText.SystemType.Text);
				return;
			}
			// The cost is cards times the per-card capital, the same value shown as "cost/owned".
			long cost = (long)CardAmount * mCardExpInfo.CapitalNum;
			// Stays 0 when the resource service is not running, so any positive cost then brings
			// up the message box.
			long ownedCrop = 0L;
			if (API.DataService.StateRunning<ResourceInfoService>())
			{
				ResourceInfoService resourceInfoService = API.DataService.Get<ResourceInfoService>();
				if (resourceInfoService != null)
				{
					ownedCrop = resourceInfoService.Crop;
				}
			}
			if (cost > ownedCrop)
			{
				API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIRecruit048"), MessageBoxType.OK, null, null, null, null, string.Empty, string.Empty, string.Empty, false);
				return;
			}
			// Payload order is the int 1, the hero UID, the card's capital type, the card id, then
			// the card count.
			VarStore varStore = VarStore.CreateVarStore();
			varStore.AddInt(1);
			varStore.AddString(mGeneral.strUID);
			varStore.AddInt(mCardExpInfo.CapitalType);
			varStore.AddString(mCardExpInfo.ExpCard);
			varStore.AddInt(CardAmount);
			Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, varStore);
		}

		private void OnClickPromwayHandler()
		{
			API.GoToTools.GoTo(1000);
		}

		/// <summary>
		/// The cast truncates, e.g. 2.7 becomes 2.
		/// </summary>
		private void OnAmountSliderValue(float value)
		{
			CardAmount = (int)value;
		}

		/// <summary>
		/// Going below zero shows a notice instead; otherwise moving the slider fires
		/// OnAmountSliderValue, which sets CardAmount.
		/// </summary>
		private void OnClickBtnMinusHandler()
		{
			int amount = CardAmount;
			amount--;
			if (amount < 0)
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("UIHeroLevelUp014"), Civilization.Lanuch.SystemText.SystemType.Text);
			}
			else
			{
				mAmountSlider.value = amount;
			}
		}

		/// <summary>
		/// The upper bound is nCurCardAmoutMax, the same cap the slider uses.
		/// </summary>
		private void OnClickBtnAddHandler()
		{
			int amount = CardAmount;
			amount++;
			if (amount > nCurCardAmoutMax)
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("UIHeroLevelUp015"), Civilization.Lanuch.SystemText.SystemType.Text);
			}
			else
			{
				mAmountSlider.value = amount;
			}
		}

		/// <summary>
		/// Slot 0 of the toggle event's data holds the chosen card id.
		/// </summary>
		private void OnCardExpToggleOn(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				CardExpId = uIEvent.data.GetString(0);
			}
		}

		/// <summary>
		/// Example: a level 10 hero with lExp 300, card Exp 500 and 2 cards gives num 1000 and
		/// totalExp 1300; if GetLevelByExp returns level 11 and level 10 needs 800, the loop
		/// consumes 800, leaving 500 shown over level 11's Exp.
		/// </summary>
		private void SetGeneralLvlAndExp(int cardamount)
		{
			if (mLevelSlider != null)
			{
				// Sets the bar to the hero's current progress first, so it still shows that if any
				// preview label is missing.
				mLevelSlider.value = (float)mGeneral.lExp / (float)mGeneral.lMaxExp;
			}
			if (!(mLevelUpNum != null) || !(mNewLevel != null) || !(mLevelSlider != null))
			{
				return;
			}
			long num = mCardExpInfo.Exp * cardamount;
			long totalExp = mGeneral.lExp + num;
			if (mHeroLevelSerializer != null)
			{
				HeroLevelInfo levelByExp = mHeroLevelSerializer.GetLevelByExp(totalExp, mGeneral.nLevel);
				if (levelByExp != null)
				{
					long consumedExp = 0L;
					int levelsGained = 0;
					// Sums the Exp of each level from the current one up to, but not including,
					// the target, counting the levels gained.
					for (int i = mGeneral.nLevel; i < levelByExp.ID; i++)
					{
						HeroLevelInfo heroLevelInfo = mHeroLevelSerializer.GetHeroLevelInfo(i);
						consumedExp += heroLevelInfo.Exp;
						levelsGained++;
					}
					long num5 = totalExp - consumedExp;
					string text = API.Text.GetUIString("UIHeroLevelUp009", num5, num, levelByExp.Exp);
					mLevelUpNum.text = text;
					mNewLevel.text = API.Text.GetUIString("UIHeroLevelUp008", (levelByExp.ID >= mGeneral.nLevel) ? levelByExp.ID : mGeneral.nLevel);
					mLevelSlider.value = (float)num5 / (float)levelByExp.Exp;
					// Each level gained darkens the tint: 2 levels give red and blue 225 and green
					// 236; red and blue stop at 1 from 17 levels on, and green stops at 30 from 24
					// levels on.
					if (consumedExp > 0)
					{
						mSliderImage.ChangeSprite("Common_FrontBar1");
						mSliderBg.gameObject.SetActive(true);
						float redTint = 255 - levelsGained * 15;
						float greenTint = 255 - levelsGained * 9.5f;
						float blueTint = 255 - levelsGained * 15;
						redTint = ((redTint < 1f) ? 1f : redTint);
						greenTint = ((greenTint < 30f) ? 30f : greenTint);
						blueTint = ((blueTint < 1f) ? 1f : blueTint);
						mSliderImage.color = new Color(redTint / 255f, greenTint / 255f, blueTint / 255f);
					}
					else
					{
						// No level gained restores the plain bar sprite, hides the background and
						// resets the tint to white.
						mSliderImage.ChangeSprite("Common_FrontBar");
						mSliderBg.gameObject.SetActive(false);
						mSliderImage.color = new Color(1f, 1f, 1f);
					}
				}
			}
		}

		/// <summary>
		/// Shows the count, then "cost/owned" for crop, red when the cost exceeds what is owned;
		/// e.g. 3 cards at 200 each against 500 owned shows 600 over 500 in red.
		/// </summary>
		private void SetCapitalAndAmount(int cardamount)
		{
			mAmountSlider.interactable = nCurCardAmoutMax != 0;
			mTxtCardAmount.text = cardamount.ToString();
			long ownedCrop = 0L;
			if (API.DataService.StateRunning<ResourceInfoService>())
			{
				ResourceInfoService resourceInfoService = API.DataService.Get<ResourceInfoService>();
				if (resourceInfoService != null)
				{
					ownedCrop = resourceInfoService.Crop;
				}
			}
			long cost = 0L;
			if (mCardExpInfo != null)
			{
				cost = cardamount * mCardExpInfo.CapitalNum;
			}
			mTxtCapitalAmount.color = ((cost > ownedCrop) ? Color.red : Color.green);
			mTxtCapitalAmount.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(cost), "/", API.Tools.CurrencyToString(ownedCrop));
		}

		/// <summary>
		/// Example: 5000 experience to the cap, lExp 1200 and card Exp 1000 give ceil(3.8) = 4
		/// cards needed; owning 10 caps the slider at 4, owning 3 caps it at 3.
		/// </summary>
		private void SetAmoutSliderMaxValue()
		{
			int cardCount = 0;
			if (API.DataService.StateRunning<MaterialInfoService>())
			{
				cardCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(CardExpId);
			}
			// With no cards of this type owned, the cap is 0 and the rest is skipped.
			if (cardCount == 0)
			{
				mAmountSlider.maxValue = (nCurCardAmoutMax = cardCount);
				return;
			}
			CardexpInfo cardexpInfo = mCardExpSerializer.GetCardexpInfo(CardExpId);
			// GetHeroLeveUP gives the experience still needed to go from the current level to the
			// cap. If it is not positive, or the cards needed come out negative, the slider max
			// stays at zero.
			long leveUP = mHeroLevelSerializer.GetHeroLeveUP(nCurMaxLevel, mGeneral.nLevel);
			// Reset to 0 first so that a non-positive remaining amount or a negative card count
			// leaves the slider capped at 0.
			mAmountSlider.maxValue = (nCurCardAmoutMax = 0);
			if (leveUP > 0)
			{
				int value = Mathf.CeilToInt((float)(leveUP - mGeneral.lExp) / (float)cardexpInfo.Exp);
				if (value >= 0)
				{
					Slider slider = mAmountSlider;
					int maxAmount = ((cardCount < value) ? cardCount : value);
					int sliderMax = (this.nCurCardAmoutMax = maxAmount);
					slider.maxValue = sliderMax;
				}
			}
		}

		/// <summary>
		/// Opens each toggle with its card id, Exp, owned count and a preselect flag, where only
		/// the first card type with a positive count is preselected; it then resets the level
		/// labels and bar to the hero's current state.
		/// </summary>
		private void RefreshGeneralAndMaterial(General general, bool defaultChose = false)
		{
			if (mGeneral == null)
			{
				return;
			}
			bool hasPreselected = false;
			if (mCardExpSerializer != null)
			{
				for (int i = 0; i < ExpCardPool.Length; i++)
				{
					HeroLevelUpPanel.CardExpSubUI value;
					if (!mCardsPool.TryGetValue(i, out value))
					{
						continue;
					}
					CardexpInfo cardexpInfo = mCardExpSerializer.GetCardexpInfo(ExpCardPool[i]);
					if (cardexpInfo == null)
					{
						continue;
					}
					VarStore varStore = VarStore.CreateVarStore();
					varStore.AddString(cardexpInfo.ExpCard);
					varStore.AddInt(cardexpInfo.Exp);
					int cardCount = 0;
					if (API.DataService.StateRunning<MaterialInfoService>())
					{
						cardCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(cardexpInfo.ExpCard);
					}
					varStore.AddInt(cardCount);
					if (!hasPreselected && cardCount > 0)
					{
						hasPreselected = true;
						varStore.AddBool(value: true);
					}
					else
					{
						varStore.AddBool(value: false);
					}
					value.Open(varStore);
				}
			}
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
				string text = API.Text.GetUIString("UIHeroLevelUp009", general.lExp, 0, general.lMaxExp);
				mLevelUpNum.text = text;
			}
			if (mLevelSlider != null)
			{
				mLevelSlider.value = (float)general.lExp / (float)general.lMaxExp;
			}
			// The cap is recomputed last, after the amount and cost are zeroed, so it reflects the
			// hero's current level and experience.
			mAmountSlider.value = 0f;
			mAmountSlider.interactable = nCurCardAmoutMax != 0;
			SetCapitalAndAmount(0);
			SetAmoutSliderMaxValue();
		}

		/// <summary>
		/// Acts only on event kind 5 for the shown hero's UID; a level change returns with no
		/// refresh, while an experience or max-experience change refreshes, plays the effect, then
		/// keeps the event's General.
		/// </summary>
		private void OnGeneralInfoChange(ObjectEvent oEvent)
		{
			if (oEvent != null)
			{
				int @int = oEvent.data.GetInt(0);
				General general = oEvent.data.GetObject(1) as General;
				if (@int == 5 && general.strUID.Equals(mGeneral.strUID))
				{
					bool expChanged = false;
					if (general.lExp != mGeneral.lExp)
					{
						expChanged = true;
					}
					if (general.lMaxExp != mGeneral.lMaxExp)
					{
						expChanged = true;
					}
					if (general.nLevel != mGeneral.nLevel)
					{
						return;
					}
					if (expChanged)
					{
						UpdateHeroLevel();
						PlayEffect();
						mGeneral = general;
					}
				}
			}
		}

		/// <summary>
		/// Refetches the hero by UID when the general service is running, otherwise refreshes from
		/// the current mGeneral.
		/// </summary>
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
				// Reset before activating so that the effect plays from the start each time.
				effectWatcher.ResetEffect();
				effectWatcher.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Shows the hero's level, its current cap and the next cap from the breach table, plus the
	/// required item amount, which turns red when holdings fall short; the button checks the
	/// holdings again and, if there are enough, sends a request with the int 15 and the hero UID.
	/// </summary>
	public class NewHeroLevelBreachUI : ISubUI
	{
		private General mGeneral;

		private Button mBtnUp;

		private CText mOriLevel;

		private CText mOriMaxLevel;

		private CText mNewLevel;

		private CText mNewMaxLevel;

		private CText mAmount;

		public NewHeroLevelBreachUI(GameObject obj)
			: base(obj)
		{
		}

		public override void OnStart()
		{
			base.OnStart();
			mBtnUp = GetChild<Button>("BtnBreach");
			if (mBtnUp != null)
			{
				mBtnUp.onClick.AddListener(OnClickBtnUpHandler);
			}
			mOriLevel = GetChild<CText>("OriLevel");
			mOriMaxLevel = GetChild<CText>("OriMaxLevel");
			mNewLevel = GetChild<CText>("NewLevel");
			mNewMaxLevel = GetChild<CText>("NewMaxLevel");
			mAmount = GetChild<CText>("Amount");
		}

		public override void Open(VarStore store)
		{
			base.Open(store);
			mGeneral = (store.GetObject(0) as General);
			if (mGeneral != null)
			{
				if (mOriLevel != null)
				{
					mOriLevel.text = API.Text.GetUIString("UIHeroLevelUp008", mGeneral.nLevel);
				}
				if (mOriMaxLevel != null)
				{
					mOriMaxLevel.text = API.Text.GetUIString("HeroLevelBreach003", mGeneral.BreachLevel);
				}
				if (mNewLevel != null)
				{
					mNewLevel.text = API.Text.GetUIString("UIHeroLevelUp008", mGeneral.nLevel);
				}
				HeroLevelBreachSerializer xmlSerializer = API.Serial.GetXmlSerializer<HeroLevelBreachSerializer>();
				if (xmlSerializer != null)
				{
					if (mNewMaxLevel != null)
					{
						mNewMaxLevel.text = API.Text.GetUIString("HeroLevelBreach003", xmlSerializer.GetNewBreakLevel(mGeneral.BreachLevel));
					}
					string breakItemID = xmlSerializer.GetBreakItemID(mGeneral.BreachLevel);
					int breakAmount = xmlSerializer.GetBreakAmount(mGeneral.BreachLevel);
					int heldAmount = 0;
					// With no item id, holdings stay 0, so any positive required amount shows as
					// short.
					if (!string.IsNullOrEmpty(breakItemID))
					{
						MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
						if (materialInfoService != null)
						{
							heldAmount = materialInfoService.GetMaterialCardCount(breakItemID);
						}
					}
					if (mAmount != null)
					{
						if (breakAmount > heldAmount)
						{
							mAmount.color = Color.red;
						}
						else
						{
							mAmount.color = Color.white;
						}
						mAmount.text = breakAmount.ToString();
					}
				}
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			if (mBtnUp != null)
			{
				mBtnUp.onClick.RemoveListener(OnClickBtnUpHandler);
				mBtnUp = null;
			}
		}

		/// <summary>
		/// Repeats the holdings check from Open at click time; a shortfall shows a notice and sends
		/// nothing.
		/// </summary>
		private void OnClickBtnUpHandler()
		{
			HeroLevelBreachSerializer xmlSerializer = API.Serial.GetXmlSerializer<HeroLevelBreachSerializer>();
			if (mGeneral != null && xmlSerializer != null)
			{
				string breakItemID = xmlSerializer.GetBreakItemID(mGeneral.BreachLevel);
				int breakAmount = xmlSerializer.GetBreakAmount(mGeneral.BreachLevel);
				int heldAmount = 0;
				if (!string.IsNullOrEmpty(breakItemID))
				{
					MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
					if (materialInfoService != null)
					{
						heldAmount = materialInfoService.GetMaterialCardCount(breakItemID);
					}
				}
				if (breakAmount > heldAmount)
				{
					API.CommonUI.ShowSystemText(API.Text.GetSysString("personal_building_msg_21"), Civilization.Lanuch.SystemText.SystemType.Text);
					return;
				}
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(15);
				varStore.AddString(mGeneral.strUID);
				Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, varStore);
			}
		}
	}
}
