/*
 * Drives a panel for training one general at a time: the player drags a card from a filtered,
 * level-sorted horizontal list into a slot, and the panel shows that general's level, experience
 * and stamina, the training cost or count tip, and whether training is allowed. It does not train
 * anything itself; button clicks, slot changes and the first show are raised as bubble events for
 * a listening controller, which pushes results back through the public setters and
 * UpdateGeneralItem. The selected general lives in mHeroItem.mGeneral, with a copy in the drag
 * logic's general field, and every path that changes the slot goes through FreshGeneralUIData.
 * OnStart must run before anything else, because it looks up all widgets and registers listeners;
 * OnDestroy removes them again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Tools;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Delegate;
using EventDefine = Civilization.Launch.Event.EventDefine;

namespace Civilization.GameLogic.UI
{
    public class TrainGeneralPanel : IPanel
    {
        /// <summary>
        /// Event IDs this panel dispatches as BubbleEvents; SelectGeneralBackEvent carries the
        /// newly selected general or null, and the two button events carry the selected general's
        /// strUID.
        /// </summary>
        public const int 					SelectGeneralBackEvent 		= 10002;
        public const int 					TrainGeneralPanelOnShow 	= 10003;
        public const int 					SingleBtnClickEvent 		= 10004;
        public const int 					ContinueBtnClickEvent		= 10005;

        /// <summary>
        /// Last list passed to ShowGeneralAll, already sorted; it is handed to the info panel and
        /// patched in place when a trained general comes back.
        /// </summary>
        private List<General> 		        mListGeneral;
        /// <summary>
        /// Card shown in the drag slot; its mGeneral is the current selection read by the buttons,
        /// CanTrain and UpdateGeneralItem, and null means the slot is empty.
        /// </summary>
        private HeroItem                    mHeroItem;
        private HeroFilterSubPanel          mHavingGeneralHeroFilterSubPanel;
        private DragHandler				    generalDragHandler;
        private CHorizontalCardLayoutGroup  cHorizontalCardLayoutGroup;

        private General.SoldierType     mCurSoldierType = General.SoldierType.AllSolierType;
        private General.SoldierType     mCurSoldierTypeGroup = General.SoldierType.None;

        private GameObject 	            mGeneralObj;
        private Button		            mClose;
        private CRawImage 		        mBgTex;
        private CRawImage		        mBgMask;
        private Slider 			        mSliderLevel;
        private CText 			        mSliderStrengthText;
        private Slider 			        mSliderStrength;
        private CText 			        mSliderLevelText;
        private CText 			        mLevel;


        private CText					mBarracks;
        private CText					mFoodText;
        private CText					mWoodText;
        private CText					mMetalText;
        private NumText					mExpText;

        private CButton			        mSingleBtn;
        private CButton			        mBtnContinue;


        private EffectWatcher           LevelUpEffect;
        private EffectWatcher           effectWatcher;
        private CText                   mTrainCountTip;
        private CText                   mDiamondTxt;
        private CStateImage             mDiamondImg;
        private CText                   mCopperAmount;
        private CText                   mSilverAmount;
        private Button                  mSilverBtn;


        public TrainGeneralPanel() : base("TrainGeneralPanel", true)
        {
        }

        public override void OnStart()
        {
            base.OnStart();

            mCopperAmount = GetChild<CText>("UI/Capital/Copper/Text");
            mSilverAmount = GetChild<CText>("UI/Capital/Silver/Text");
            mSilverBtn = GetChild<Button>("UI/Capital/Silver/Add (4)");
            // The add button next to silver goes to the shop, gated by a config flag in
            // OpenShopPanel.
            mSilverBtn.onClick.AddListener(OpenShopPanel);

            mBgTex = GetChild<CRawImage>("UI/BG");
            if (mBgTex != null)
                API.UITools.SetRawImage(mBgTex, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            mBgMask = GetChild<CRawImage>("Mask");
            if (mBgMask != null)
                API.UITools.SetRawImage(mBgMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);

            cHorizontalCardLayoutGroup = GetChild<CHorizontalCardLayoutGroup>("GeneralScrollView/ViewPort/Content");
            if (cHorizontalCardLayoutGroup != null)
            {
                // The scroll content recycles FormationLoopScrollItem cells and uses card-drag
                // scrolling, so cells are created by the layout group, not by this panel.
                cHorizontalCardLayoutGroup.SetCellClass<FormationLoopScrollItem>();
                cHorizontalCardLayoutGroup.SetDragLogic<ScrollDragCardLogic>();
            }

            generalDragHandler = GetChild<DragHandler>("CreatPanel/General/dragImage/Item");
            if (generalDragHandler != null && cHorizontalCardLayoutGroup != null)
            {
                // The slot's drag logic shares the list's prefab pool and layout group; drops onto
                // a target arrive as DP_DROP and drags that end back on the scroll view arrive as
                // SCROLL_DROP.
                generalDragHandler.Logic = new GeneralCardDragLogic(cHorizontalCardLayoutGroup.PrefabPool, cHorizontalCardLayoutGroup);
                generalDragHandler.Logic.AddEventListener((int)UniqueIDDefine.DP_DROP, OnGeneralDropCallBack);
                generalDragHandler.Logic.AddEventListener((int)UniqueIDDefine.SCROLL_DROP, OnScrollDropCallBack);
            }

            // The hero card is taken from a shared pool and parented under the slot object only
            // once; OnDestroy pushes it back to the same pool.
            if (mHeroItem == null)
            {
                mGeneralObj = GetChild("CreatPanel/General/dragImage/Item");
                if (mGeneralObj != null)
                {
                    mHeroItem = API.CommonUI.PopHeroItem(mGeneralObj.transform);
                    mHeroItem.Init(OnClickGeneralInfo);
                }
            }

            mClose = GetChild<Button>("UI/Close");
            if (mClose != null)
                mClose.onClick.AddListener(OnCloseBtnClick);
            mSliderLevel = GetChild<Slider>("CreatPanel/General/Exp/SliderLevel");
            mSliderLevelText = GetChild<CText>("CreatPanel/General/Exp/SliderLevel/SliderText");
            mSliderStrength = GetChild<Slider>("CreatPanel/General/Strength/SliderStrength");
            mSliderStrengthText = GetChild<CText>("CreatPanel/General/Strength/SliderStrength/SliderText");
            mLevel = GetChild<CText>("CreatPanel/General/Exp/Level");
            mBarracks = GetChild<CText>("CreatPanel/Cost/Title/Text");
            mFoodText = GetChild<CText>("CreatPanel/Cost/TabFood/txtResNum");
            mWoodText = GetChild<CText>("CreatPanel/Cost/TabWood/txtResNum");
            mMetalText = GetChild<CText>("CreatPanel/Cost/TabMetal/txtResNum");
            mExpText = GetChild<NumText>("CreatPanel/Cost/ExpReward/txtResNum");
            mSingleBtn = GetChild<CButton>("CreatPanel/Cost/BtnSingle");
            mDiamondTxt =  GetChild<CText>("CreatPanel/Cost/Diamond/Amount");
            mTrainCountTip = GetChild<CText>("CreatPanel/Cost/CountTip");
            mDiamondImg = GetChild<CStateImage>("CreatPanel/Cost/Diamond");
            // Starts the cost icon in the copper-coin state.
            mDiamondImg.SetState((int)SourceChangeDataType.SCDT_COPPERCOIN, false);
            if (mSingleBtn != null)
            {
                mSingleBtn.onClick.AddListener(OnSingleBtnClick);
            }

            mBtnContinue = GetChild<CButton>("CreatPanel/Cost/BtnContinue");
            if (mBtnContinue != null)
            {
                mBtnContinue.onClick.AddListener(OnBtnContinueClick);
            }

            effectWatcher = GetChild<EffectWatcher>("Effect_UI_HeroExpUp");
            if (null != effectWatcher)
            {
                effectWatcher.gameObject.SetActive(false);
            }

            LevelUpEffect = GetChild<EffectWatcher>("Effect_UI_HeroLvlUp");
            if (null != LevelUpEffect)
            {
                LevelUpEffect.gameObject.SetActive(false);
            }
            // Global event registration outlives the panel unless removed, so OnDestroy removes
            // this same handler.
            API.Event.Add(Civilization.Launch.Event.EventDefine.OnClickGeneral, OnClickGeneral);

            //General筛选菜单初始化
            var toggleObj = GetChild("GeneralScrollView/Toggles");
            // The filter toggles send a confirm event when the player changes the filter, which
            // rebuilds the list in OnGeneralTogglesNotify.
            mHavingGeneralHeroFilterSubPanel = new HeroFilterSubPanel(toggleObj, Deep);
            mHavingGeneralHeroFilterSubPanel.AddEventListener((int)EventDefine.GENERAL_FILTER_CHAGE_AFFIRM, OnGeneralTogglesNotify);
        }

        /// <summary>
        /// Writes the player's copper and silver into the header only while CapitalService is
        /// running; copper goes through CurrencyToString, silver is shown as a plain number.
        /// </summary>
        private void UpdateCapital()
        {
            if (API.DataService.StateRunning<CapitalService>())
            {
                var capitalSave = API.DataService.Get<CapitalService>();
                if (capitalSave != null)
                {
                    mCopperAmount.text = API.Tools.CurrencyToString(capitalSave.Copprer);
                    mSilverAmount.text = capitalSave.Silver.ToString();
                }
            }
        }

        /// <summary>
        /// Each show starts with an empty slot and the currency header refreshed; the on-show event
        /// and list load wait one frame.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            UpdateCapital();
            FreshGeneralUIData(null);
            API.NextFrame.Add(1, OnNextOnShow);
        }

        /// <summary>
        /// Runs one frame after OnShow so listeners get TrainGeneralPanelOnShow first, then the
        /// list is filled using the current filter.
        /// </summary>
        private void OnNextOnShow(VarStore varStore)
        {
            var env = new BubbleEvent(TrainGeneralPanelOnShow);
            DispatchEvent(env);

            RefreshGeneralList();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (null != mHeroItem)
            {
                API.CommonUI.PushHeroItem(mHeroItem);
                mHeroItem = null;
            }

            if (mHavingGeneralHeroFilterSubPanel != null)
            {
                mHavingGeneralHeroFilterSubPanel.RemoveEventListener((int)EventDefine.GENERAL_FILTER_CHAGE_AFFIRM, OnGeneralTogglesNotify);
                mHavingGeneralHeroFilterSubPanel = null;
            }

            if (cHorizontalCardLayoutGroup != null)
            {
                cHorizontalCardLayoutGroup.ClearCells();
                cHorizontalCardLayoutGroup = null;
            }

            if (generalDragHandler != null)
            {
                if (generalDragHandler.Logic != null)
                {
                    generalDragHandler.Logic.RemoveEventListener((int)UniqueIDDefine.DP_DROP, OnGeneralDropCallBack);
                    generalDragHandler.Logic.RemoveEventListener((int)UniqueIDDefine.SCROLL_DROP, OnScrollDropCallBack);
                    generalDragHandler.Logic = null;
                }
                generalDragHandler = null;
            }

            if (mSilverBtn != null)
            {
                mSilverBtn.onClick.RemoveAllListeners();
                mSilverBtn = null;
            }

            if (mListGeneral != null)
            {
                mListGeneral.Clear();
                mListGeneral = null;
            }

            mGeneralObj = null;
            if (null != mHeroItem)
            {
                mHeroItem.Destroy();
            }
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnCloseBtnClick);
                mClose = null;
            }
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnClickGeneral, OnClickGeneral);
            mBgTex = null;
            mBgMask = null;
            mSliderLevel = null;
            mSliderStrengthText = null;
            mSliderStrength = null;
            mSliderLevelText = null;
            mLevel = null;
            mBarracks = null;
            mFoodText = null;
            mWoodText = null;
            mMetalText = null;
            mExpText = null;
            if (mSingleBtn != null)
            {
                mSingleBtn.onClick.RemoveListener(OnSingleBtnClick);
                mSingleBtn = null;
            }

            if (mBtnContinue != null)
            {
                mBtnContinue.onClick.RemoveListener(OnBtnContinueClick);
                mBtnContinue = null;
            }

            LevelUpEffect = null;

            effectWatcher = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Puts the button into a one-second cooldown tied to CanTrain, then sends the selected
        /// strUID, or an empty string when the slot is empty, for the listener to validate.
        /// </summary>
        private void OnSingleBtnClick()
        {
            API.ButtonCool.SetCoolDownTime(mSingleBtn, 1, CanTrain);
            var guid = string.Empty;
            if (mHeroItem != null && mHeroItem.mGeneral != null)
            {
                guid = mHeroItem.mGeneral.strUID;
            }

            var data = VarStore.CreateVarStore();
            data.AddString(guid);
            var evt = new BubbleEvent(SingleBtnClickEvent, data);
            DispatchEvent(evt);
        }

        /// <summary>
        /// Same payload as the single button but under ContinueBtnClickEvent, with no cooldown.
        /// </summary>
        private void OnBtnContinueClick()
        {
            var guid = string.Empty;
            if (mHeroItem != null && mHeroItem.mGeneral != null)
            {
                guid = mHeroItem.mGeneral.strUID;
            }

            var data = VarStore.CreateVarStore();
            data.AddString(guid);
            var evt = new BubbleEvent(ContinueBtnClickEvent, data);
            DispatchEvent(evt);
        }


        #region 点击触发事件

        /// <summary>
        /// Clicking the slotted card opens the card info panel with that general alone; with an
        /// empty slot it only logs a warning.
        /// </summary>
        private void OnClickGeneralInfo()
        {
            if (null == mHeroItem || null == mHeroItem.mGeneral)
            {
                LogHelper.LogWarning("mHeroItem is NULL at OnClickGeneralInfo()");
                return;
            }

            var env = VarStore.CreateVarStore();
            env.AddObject(mHeroItem.mGeneral);
            API.UIService.Open<NewHeroCardInfoPanelSvr>(env);
        }


        /**
         * 将领逐个选中回调
         */
        private void OnClickGeneral(ObjectEvent oEvent)
        {
            // A general clicked elsewhere opens the info panel with the general, an index of 0 and
            // the whole shown list, unlike OnClickGeneralInfo, which passes the general alone.
            if (oEvent != null && oEvent.data != null)
            {
                var general = oEvent.data.GetObject(0) as General;
                var va = VarStore.CreateVarStore();
                va.AddObject(general);
                va.AddInt(0);
                va.AddObject(mListGeneral);
                API.UIService.Open<NewHeroCardInfoPanelSvr>(va);
            }
        }

        private void OnCloseBtnClick()
        {
            // The close button only asks the owner to close, through a bubble event, and does not
            // hide the panel itself.
            var evt = new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE);
            DispatchEvent(evt);
        }

        /**
         * 拖动回调
         */
        private void OnGeneralDropCallBack(BubbleEventBase bEvent)
        {
            // The click sound plays for every drop, including drops whose data is invalid.
            API.Sound.PlayUIAudio("ButtonClick");

            var ev = bEvent as BubbleEvent;
            if (ev != null)
            {
                // Payload order from the drag logic is the DropHandler at index 0 and the dragged
                // General at index 1.
                var rHandler = ev.data.GetObject(0) as DropHandler;
                var general = ev.data.GetObject(1) as General;
                if (null == general || null == rHandler)
                {
                    LogHelper.LogError("General or DropHandler is NULL at FormationPanel.OnGeneralDropCallBack()");
                    return;
                }
                else if (rHandler.transform.name.Equals("Drag") || rHandler.transform.name.Equals("BG"))
                {
                    // Dropping onto a target whose transform is named "Drag" or "BG" empties the
                    // slot, clearing both the drag logic's general and the displayed card.
                    if (generalDragHandler != null)
                    {
                        var va = generalDragHandler.Logic as GeneralCardDragLogic;
                        if (va != null)
                            va.general = null;

                        FreshGeneralUIData(null);
                    }
                }
                else if (generalDragHandler != null)
                {
                    // Any other drop target selects the dragged general, keeping the drag logic
                    // and the slot display in step.
                    var va = generalDragHandler.Logic as GeneralCardDragLogic;
                    if (va != null)
                        va.general = general;

                    FreshGeneralUIData(general);
                }
            }

            LogHelper.Log("OnGeneralDropCallBack");
        }

        /**
         * 拖离滑动界面回调
         */
        private void OnScrollDropCallBack(BubbleEventBase bEvent)
        {
            // A card dragged off onto the scroll view empties the slot in the same way as a "Drag"
            // or "BG" drop.
            if (generalDragHandler != null)
            {
                var va = generalDragHandler.Logic as GeneralCardDragLogic;
                if (va != null) va.general = null;
                FreshGeneralUIData(null);
            }

            LogHelper.Log("OnScrollDropCallBack");
        }

        private void OpenShopPanel()
        {
            // The shop opens only when the config string "OpenPayPanel" is exactly "1"; any other
            // value makes the button do nothing.
            if (API.Text.GetGameConfigString("OpenPayPanel") == "1")
                API.UIService.Open<ShopPanelService>();
        }
        #endregion



        /// <summary>
        /// Applies a trained general returned by the server, but only when it matches the slotted
        /// general by strID. A higher level plays the level-up effect (slot level 5, new level 6),
        /// otherwise the experience effect plays; the slot is then refreshed and the list entry
        /// with the same strUID is replaced before the list is redrawn.
        /// </summary>
        public void UpdateGeneralItem(General general)
        {
			if (mHeroItem != null)
			{
                var temp = mHeroItem.mGeneral;
                if(null != temp && temp.strID.Equals(general.strID))
                {
                    if(general.nLevel > temp.nLevel)
                    {
                        PlayHeroLevelUp();
                    }
                    else
                    {
                        PlayEffect();
                    }

                    FreshGeneralUIData(general);
                    for (int i = 0; i < mListGeneral.Count; i++)
                    {
                        if (mListGeneral[i].strUID.Equals(general.strUID))
                        {
                            mListGeneral[i] = general;
                            break;
                        }
                    }
                    ShowGeneralAll(mListGeneral);
                }
            }
        }


        /// <summary>
        /// Shows one cost line as "needed/owned" for food, wood or metal; other resource types
        /// change nothing. Example: needVal 1200 against lNum 1000 picks the red style; 800 against
        /// 1000 picks green.
        /// </summary>
        public void SetResourceInfo(long needVal, ResourceInfo resInfo)
        {
            CText tx = null;
            if (resInfo.sType == ResType.RESOURCE_TYPE_CROP)
            {
                tx = mFoodText;
            }
            else if (resInfo.sType == ResType.RESOURCE_TYPE_WOOD)
            {
                tx = mWoodText;
            }
            else if (resInfo.sType == ResType.RESOURCE_TYPE_METAL)
            {
                tx = mMetalText;
            }
            if (tx != null)
            {
                bool bNeed = needVal <= resInfo.lNum;
                var txt = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(needVal), "/", API.Tools.CurrencyToString(resInfo.lNum));
                tx.text = API.Text.GetUIString(bNeed ? "StaticsFontColorGreen" : "StaticsFontColorRed2", txt);
            }
        }


        /// <summary>
        /// Sets the experience reward figure directly on the NumText.
        /// </summary>
        public void SetExpInfo(int Exp)
        {
            if (mExpText != null)
            {
                mExpText.Num = Exp;
            }
        }

        /// <summary>
        /// The building name is a UI string key, localized first and then placed with the level
        /// into the UI_TrainGeneral_02 line.
        /// </summary>
        public void FreshConditionUIData( string buildName, int buildLevel)
        {
            if (mBarracks != null)
            {
                var name = API.Text.GetUIString(buildName);
                mBarracks.text = API.Text.GetUIString("UI_TrainGeneral_02", name, buildLevel);
            }
        }

        /// <summary>
        /// Resetting before activating lets the experience effect replay when it is triggered
        /// again.
        /// </summary>
        public void PlayEffect()
        {
            if(null != effectWatcher)
            {
                effectWatcher.ResetEffect();
                effectWatcher.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The level-up sound plays only when the level-up effect object exists.
        /// </summary>
        private void PlayHeroLevelUp()
        {
            if (null != LevelUpEffect)
            {
                LevelUpEffect.ResetEffect();
                LevelUpEffect.gameObject.SetActive(true);

                API.Sound.PlayUIAudio("UI_HeroLvlUp");
            }
        }


        /// <summary>
        /// Central refresh for the slot. It always dispatches SelectGeneralBackEvent first so
        /// listeners can update costs, even when the bar widgets are missing and the rest returns
        /// early. It then fills the bars, cost block, train button and currency header from the
        /// general, or resets them when the general is null.
        /// </summary>
        private void FreshGeneralUIData( General general)
        {
            var env = VarStore.CreateVarStore();
            env.AddObject(general);
            var evt = new BubbleEvent(SelectGeneralBackEvent, env);
            DispatchEvent(evt);

            if (null == mSliderStrength || null == mSliderStrengthText || null == mSliderLevel || null == mSliderLevelText || null == mLevel)
                return;
            if (null != general)
            {
                mLevel.text = API.Text.GetUIString("HeroCardInfoPanel_Level", general.nLevel);
                // Each bar updates only when its maximum is not negative; otherwise it keeps its
                // earlier value.
                if (general.nMaxStamina >= 0)
                {
                    mSliderStrength.value = general.nStamina / general.nMaxStamina;
                    mSliderStrengthText.text = API.Text.GetUIString("HeroCardInfoPanel_Scale", (int)general.nStamina, general.nMaxStamina);
                }
                if (general.lMaxExp >= 0)
                {
                    // Both values are cast to float so the ratio is fractional: 30 of 120 exp
                    // gives 0.25.
                    mSliderLevel.value = (float)general.lExp / (float)general.lMaxExp;
                    mSliderLevelText.text = API.Text.GetUIString("HeroCardInfoPanel_Scale", general.lExp, general.lMaxExp);
                }

                if (null != mHeroItem)
                {
                    mHeroItem.gameObject.SetActive(true);
                    mHeroItem.SetData(general, true);
                }
            }
            else
            {
                // Null resets the level and bars to zero and clears mHeroItem.mGeneral, so
                // CanTrain and the button handlers see an empty slot.
                mLevel.text = API.Text.GetUIString("HeroCardInfoPanel_Level", 0);

                mSliderStrength.value = 0f;
                mSliderStrengthText.text = API.Text.GetUIString("HeroCardInfoPanel_Scale", 0, 0);

                mSliderLevel.value = 0f;
                mSliderLevelText.text = API.Text.GetUIString("HeroCardInfoPanel_Scale", 0, 0);

                if (null != mHeroItem)
                {
                    mHeroItem.mGeneral = null;
                    mHeroItem.gameObject.SetActive(false);
                }
            }
            //距离将领等级限制还剩15级显示训练消耗
            var worldTrend = API.DataService.Get<WorldTrendDataService>();
            // isShowSilverTrain is true only when a general is slotted and its level is at least
            // 15 below the hero level cap for the current world-trend age. With a cap of 60, level
            // 45 sets it and level 46 does not.
            var trendCfg= API.Serial.GetXmlSerializer<WorldTrendSer>(string.Empty);
            var isShowSilverTrain = false;
            if (trendCfg != null&&worldTrend!=null&&general!=null)
            {
                var lvLimit = trendCfg.GetHeroLvLimitByTrend((int) worldTrend.CurAgeId);
                if (general.nLevel <= lvLimit - 15)
                {
                    isShowSilverTrain = true;
                }
            }
            // With HeroLvTrainCount below 8 or at 16 or more, the count tip is shown; from 8 to 15
            // the silver cost block is shown instead. Both stay hidden while isShowSilverTrain is
            // true.
            mTrainCountTip.gameObject.SetActive(!isShowSilverTrain&&(API.Role.HeroLvTrainCount < 8 || API.Role.HeroLvTrainCount >= (8 + 8)));
            mDiamondTxt.transform.parent.gameObject.SetActive(!isShowSilverTrain&&(API.Role.HeroLvTrainCount >= 8 && API.Role.HeroLvTrainCount < (8 + 8)));
            if (API.Role.HeroLvTrainCount < 8)
            {
                // Shows how many of the first 8 trainings remain, for example count 3 gives 5 and
                // 8.
                mTrainCountTip.text = API.Text.GetUIString("UI_TrainGeneral_08", 8 - API.Role.HeroLvTrainCount, 8);
            }
            else if (API.Role.HeroLvTrainCount >= (8 + 8))
            {
                mTrainCountTip.text = API.Text.GetUIString("UI_TrainGeneral_10");
            }
            else
            {
                
                // For counts 8 to 15, the price comes from the training config entry for the next
                // attempt (count 10 reads entry 11), shown green when the player's Silver covers
                // CostSilver and red otherwise.
                var capitalData = API.DataService.Get<CapitalService>();

                var trainingCfg = API.Serial.GetXmlSerializer<DHeroTrainingConfigSer>(string.Empty);
                if (capitalData != null && trainingCfg != null)
                {
                    var myCopper = capitalData.Silver;
                    var cfg = trainingCfg.GetByTimes(API.Role.HeroLvTrainCount+1);
                    if (null != cfg)
                    {
                        var s = API.Tools.CurrencyToString((long)cfg.CostSilver);
                        mDiamondTxt.text = API.Text.GetUIString(myCopper >= cfg.CostSilver ? "StaticsFontColorGreen" : "StaticsFontColorRed2",s);
                    }
                }
            }
            // Re-evaluated on every refresh so an active cooldown from OnSingleBtnClick keeps the
            // button disabled.
            mSingleBtn.interactable = CanTrain() && !API.ButtonCool.ISInCoolDownState(mSingleBtn);
            UpdateCapital();
        }

        /// <summary>
        /// Training is blocked when the slotted general is above its BreachLevel, or at BreachLevel
        /// with exp within 5 of the maximum (lMaxExp 100: lExp 95 blocks, 94 does not). Otherwise,
        /// and with an empty slot, the only limit is HeroLvTrainCount below 16.
        /// </summary>
        private bool CanTrain()
        {
            if (mHeroItem != null && mHeroItem.mGeneral != null)
            {
                if (mHeroItem.mGeneral.nLevel > mHeroItem.mGeneral.BreachLevel)
                    return false;
                if (mHeroItem.mGeneral.nLevel == mHeroItem.mGeneral.BreachLevel && mHeroItem.mGeneral.lExp >= mHeroItem.mGeneral.lMaxExp - 5)
                    return false;
            }
            return API.Role.HeroLvTrainCount < (8 + 8);
        }
			

        /**
         * 筛选菜单的按键通知
         */
        private void OnGeneralTogglesNotify(BubbleEventBase bEvent)
        {
            // The filter confirm event is expected as a UIEvent carrying a HeroFilterClass at
            // index 0; anything else is ignored.
            var env = bEvent as UIEvent;
            if (null == env)
                return;

            var dataService = API.DataService.Get<GeneralInfoService>();
            var data = env.data.GetObject(0) as GeneralInfoService.HeroFilterClass;
            if (dataService != null && data != null)
            {
                var list = dataService.GetHerosByFilter(data);
                ShowGeneralAll(list);
                // Resets the list's scroll position after a short timer, once the refilled cells
                // exist.
                Helper.Timer.CreateNormalTimer("DelayRefreshDrag", 0.01f, DelayRefreshDrag);
            }
        }


        /**
         * 土地拥有的将领刷新
         */
        public void RefreshGeneralList()
        {
            // Loads the list with the filter sub-panel's current filter; it logs and stops if
            // GeneralInfoService is not running, and does nothing without a filter panel.
            if (!API.DataService.StateRunning<GeneralInfoService>())
            {
                LogHelper.LogError("GeneralInfoService is Stop at FormationPanel.SetGeneralList()");
                return;
            }

            var infoServiceData = API.DataService.Get<GeneralInfoService>();
            if (mHavingGeneralHeroFilterSubPanel != null)
            {
                var list = infoServiceData.GetHerosByFilter(mHavingGeneralHeroFilterSubPanel.GetFilter());
                ShowGeneralAll(list);
            }
        }


        /**
         * 初始化全部将领显示
         */
        private void ShowGeneralAll(List<General> list)
        {
            // A null list empties the visible cells but leaves mListGeneral holding the previous
            // list.
            if (null == list)
            {
                cHorizontalCardLayoutGroup.ClearCells();
                return;
            }

            // List.Sort reorders the caller's list in place, highest level first under
            // SortHeroLvReverse, and that same instance becomes mListGeneral; the layout group
            // receives an ArrayList copy.
            list.Sort(HeroManager.Instance.SortHeroLvReverse);
            mListGeneral = list;
            cHorizontalCardLayoutGroup.SetObjectsToFill(new ArrayList(list));
            cHorizontalCardLayoutGroup.RefreshCells();
            // The position reset waits 0.01 seconds so it runs after the cells have been rebuilt.
            Helper.Timer.CreateNormalTimer("DelayRefreshDrag", 0.01f, DelayRefreshDrag);
        }

        private void DelayRefreshDrag(VarStore v)
        {
            // Scrolls the card list back to position 0.
            cHorizontalCardLayoutGroup.ResetPos(0);
        }
    }
}
