/*
 * Runs a panel where the player drags one general from a horizontal card list into a single slot,
 * checks that general against the current era's training rules, and enables a train button when
 * every rule passes. OnStart finds child widgets and wires the drag logic, the filter toggles and
 * a global general-click event. OnShow empties the slot and, one frame later, fills the card list
 * through the active filter. Every slot change goes through FreshGeneralUIData, which bubbles the
 * selection to the parent and reruns GetTranCond. Training results return through
 * UpdateGeneralItem, which plays an effect and replaces the changed general in the list and its
 * card.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Tools;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;          
using Civilization.Lanuch.Serializer;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Helper = Civilization.Core.Helpers.Helper;
using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Launch.Define;
namespace Civilization.GameLogic.UI
{
    public class STrainGeneralPanel : IPanel
    {
        /// <summary>
        /// Event ids bubbled to the parent: SelectGeneralBackEvent carries the slotted general or
        /// null, STrainGeneralPanelOnShow carries no data, and SingleBtnClickEvent carries the
        /// slotted general's strID, or an empty string when the slot is empty.
        /// </summary>
        public const int SelectGeneralBackEvent = 10002;
        public const int STrainGeneralPanelOnShow = 10003;
        public const int SingleBtnClickEvent = 10004;

        /// <summary>
        /// The same list object that was last sorted and handed to the card layout, so its order
        /// matches the cell indices at fill time; UpdateGeneralItem swaps entries in it by strUID.
        /// </summary>
        private List<General> mListGeneral;       //培养的武将列表
        /// <summary>
        /// Pooled item under the drag slot; its mGeneral is the selected general, and GetTranCond
        /// ignores that general whenever the item's GameObject is inactive.
        /// </summary>
        private HeroItem mHeroItem; //培养的武将节点FormationLoopCell
        private HeroFilterSubPanel mHavingGeneralHeroFilterSubPanel = null; // 武将刷选
        private DragHandler generalDragHandler;
        private CHorizontalCardLayoutGroup cHorizontalCardLayoutGroup;
        //角色红框
        private GameObject mGeneralObj;
        private Button mClose;
        private CRawImage mBgTex;
        private CRawImage mBgMask;
        private CText mtxtResNum;             //材料_数量                        
        private CText mtxtMatName;             //材料_名字   
        private CText mTipsTxt;                //培养提示
        private CButton mBtnSingle;
        private CButton mBtnPlus;
        private CText mPropSuccessTxt;
        private CImage mPropimgSuccess;
        private CText mSoldierSuccessTxt;
        private CImage mSoldierimgSuccess;
        public STrainGeneralPanel() : base("STrainGeneralPanel", true) { }
        public override void OnStart()
        {
            base.OnStart();
            mBgTex = GetChild<CRawImage>("UI/BG");

            if (mBgTex != null)
            {
                API.UITools.SetRawImage(mBgTex, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            mBgMask = GetChild<CRawImage>("Mask");

            if (mBgMask != null)
            {
                API.UITools.SetRawImage(mBgMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }
            // The cell class and drag logic are set here, before ShowGeneralAll fills any cells.
            cHorizontalCardLayoutGroup = GetChild<CHorizontalCardLayoutGroup>("GeneralScrollView/ViewPort/Content");
            if (cHorizontalCardLayoutGroup != null)
            {
                cHorizontalCardLayoutGroup.SetCellClass<FormationLoopScrollItem>();
                cHorizontalCardLayoutGroup.SetDragLogic<ScrollDragCardLogic>();
            }
            generalDragHandler = GetChild<DragHandler>("CreatPanel/General/dragImage/Item");
            if (generalDragHandler != null && cHorizontalCardLayoutGroup != null)
            {
                // The slot's drag logic shares the layout's prefab pool and layout, so a slotted
                // card can be dropped onto a target (DROP_GENERAL) or back onto the scroll list
                // (DROP_SCROLLL).
                generalDragHandler.Logic = new GeneralCardDragLogic(cHorizontalCardLayoutGroup.PrefabPool,cHorizontalCardLayoutGroup);
                generalDragHandler.Logic.AddEventListener(GeneralCardDragLogic.DROP_GENERAL, OnGeneralDropCallBack);
                generalDragHandler.Logic.AddEventListener(GeneralCardDragLogic.DROP_SCROLLL, OnScrollDropCallBack);
            }
            // The guard keeps the panel from popping a second hero item from the pool.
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
            {
                mClose.onClick.AddListener(OnCloseBtnClick);
            }

            effectWatcher = GetChild<EffectWatcher>("Effect_UI_HeroExpUp");
            if(effectWatcher != null)
            {
                effectWatcher.gameObject.SetActive(false);
            }

            LevelUpEffect = GetChild<EffectWatcher>("Effect_UI_HeroLvlUp");
            if(LevelUpEffect != null)
            {
                LevelUpEffect.gameObject.SetActive(false);
            }

            mBtnSingle = GetChild<CButton>("CreatPanel/Cost/BtnSingle");
            mBtnSingle.onClick.AddListener(OnClickTrain);
            mBtnPlus = GetChild<CButton>("CreatPanel/Cost/TabCard/BtnAdd");
            mBtnPlus.onClick.AddListener(OnClickPlusBtn);

            // The add button stays visible only when the game config "OpenPayPanel" is "1";
            // OnClickPlusBtn checks the same value again before opening anything.
            if (mBtnPlus != null && API.Text.GetGameConfigString("OpenPayPanel") != "1")
            {
                mBtnPlus.gameObject.SetActive(false);
            }
            mtxtResNum = GetChild<CText>("CreatPanel/Cost/TabCard/txtResNum");
            mtxtMatName = GetChild<CText>("CreatPanel/Cost/TabCard/Name");
            mTipsTxt = GetChild<CText>("CreatPanel/Tips/Text");
            mPropSuccessTxt = GetChild<CText>("CreatPanel/Cost/TabResPropCon/txtSuccess");
            mPropimgSuccess = GetChild<CImage>("CreatPanel/Cost/TabResPropCon/imgSuccess");
            mSoldierSuccessTxt = GetChild<CText>("CreatPanel/Cost/TabSoldierCon/txtSuccess");
            mSoldierimgSuccess = GetChild<CImage>("CreatPanel/Cost/TabSoldierCon/imgSuccess");
            // Global event, removed again in OnDestroy so it stops calling into this panel once
            // the panel is gone.
            API.Event.Add(EventDefine.OnClickGeneral, OnClickGeneral);

            GameObject tagetGameObject = GetChild("GeneralScrollView/Toggles");
            // The filter sub-panel is built on the toggles node; its ON_CLICK_FILTER event refills
            // the card list.
            mHavingGeneralHeroFilterSubPanel = new HeroFilterSubPanel(tagetGameObject, Deep);
            mHavingGeneralHeroFilterSubPanel.AddEventListener(HeroFilterSubPanel.ON_CLICK_FILTER, OnGeneralTogglesNotify);
        }


        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            // Showing the panel always starts with an empty slot and bubbles a null selection to
            // the parent.
            FreshGeneralUIData(null);
            OnUpdateUI();
            // The list fill is deferred by one frame, and the show event is bubbled before the
            // list refresh.
            API.NextFrame.Add(1, OnNextOnShow, null);
        }
        private void OnNextOnShow(VarStore varStore)
        {
            BubbleEvent eve = new BubbleEvent(STrainGeneralPanelOnShow, null);
            DispatchEvent(eve);
            RefreshGeneralList();
        }

        public void OnUpdateUI()
        {
            // The button is enabled only when every training condition holds and the cooldown
            // started by OnClickTrain has ended.
            mBtnSingle.interactable = GetTranCond() && !API.ButtonCool.ISInCoolDownState(mBtnSingle);

        }
        /// <summary>
        /// Computes the training verdict and also rewrites the material count, material name, tips
        /// text and both conform rows. It reads the current era's entry by
        /// WorldTrendDataService.CurAgeId, taking Level, SoldierLevel, ResProp and ConsumeItem from
        /// it. It returns true only when at least one material card is owned, the troop colour is 4
        /// or above, and isRealSuccess holds. It is called from OnUpdateUI and is also handed to
        /// the cooldown helper.
        /// </summary>
        private bool GetTranCond()
        {

            General curGeneral = null;
            bool SoldierColor = false;
            bool PropSuc = true;
            int heroLv = 0;
            int HeroAddRes = 0;
            int soldierLv = 0;
            int itemCount = 0;
            bool isSoldierSuccess = false;
            if (mHeroItem != null && mHeroItem.mGeneral != null && mHeroItem.gameObject.activeSelf)
            {
                curGeneral = mHeroItem.mGeneral;
            }
            DSoldierEvoSer mSoldierEvoSer_ = API.Serial.GetXmlSerializer<DSoldierEvoSer>(string.Empty);
            SoldierSubTypeLvSerializer soldierSubTypeLvSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            WorldTrendDataService wt = API.DataService.Get<WorldTrendDataService>();
            DHeroSTrainSer HeroSTrainSer = API.Serial.GetXmlSerializer<DHeroSTrainSer>(string.Empty);
            // If any of the four lookups is missing, the defaults stay in place; itemCount stays
            // 0, so the result is false.
            if (HeroSTrainSer != null && wt != null && soldierSubTypeLvSerializer != null && mSoldierEvoSer_ != null)
            {

                int ageid = (int)wt.CurAgeId;
                DHeroSTrainInfo heroTransInfo = HeroSTrainSer.GetHeroTrain(ageid);
                if (heroTransInfo != null)
                {
                    heroLv = heroTransInfo.Level;
                    soldierLv = heroTransInfo.SoldierLevel;
                    HeroAddRes = heroTransInfo.ResProp;
                    if (curGeneral != null)
                    {
                        // Every resource bonus must reach ResProp. With ResProp 30 and bonuses of
                        // 35, 30 and 29, the third bonus fails and PropSuc is false.
                        PropSuc = curGeneral.AtkResAdd >= HeroAddRes && curGeneral.DefResAdd >= HeroAddRes && curGeneral.DevelopResAdd >= HeroAddRes;
                    }
                    else
                    {
                        PropSuc = true;
                    }
                    itemCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(heroTransInfo.ConsumeItem);

                    // The label pairs the one card needed with the owned count, using the red
                    // style key below one card and the green one otherwise.
                    string strload = API.StringHelper.StringBuilder("1/", itemCount.ToString());
                    if (itemCount < 1)
                    {
                        mtxtResNum.text = API.Text.GetUIString("StaticsFontColorRed2", strload);
                    }
                    else
                    {
                        mtxtResNum.text = API.Text.GetUIString("StaticsFontColorGreen", strload);
                    }
                    mtxtMatName.text = API.Text.GetNameString(heroTransInfo.ConsumeItem);

                    //士兵品阶奖励
                    if (curGeneral != null)
                    {
                        // Troop rule: a troop level above the era's SoldierLevel passes, an equal
                        // level passes only when the evolution data has an entry whose target is
                        // this troop type, and a lower level fails. With SoldierLevel 3, level 4
                        // passes, level 3 depends on that entry, and level 2 fails. If no type
                        // info is found, both the rank check and the colour check stay false.
                        SoldierLvTypeInfo lvTypeInfo = soldierSubTypeLvSerializer.GetSoldierInfoByType(curGeneral.nSoldierLvType);
                        if (lvTypeInfo != null)
                        {
                            SoldierColor = lvTypeInfo.Color >= 4;
                            bool bEvoSuccess = mSoldierEvoSer_.GetByTargetSoldierLvType(curGeneral.nSoldierLvType) != null;
                            if (lvTypeInfo.Level > soldierLv)
                            {
                                isSoldierSuccess = true;
                            }
                            else if (lvTypeInfo.Level == soldierLv)
                            {
                                isSoldierSuccess = bEvoSuccess;
                            }
                            else if (lvTypeInfo.Level < soldierLv)
                            {
                                isSoldierSuccess = false;
                            }
                        }
                    }
                    else
                    {
                        // With no general slotted, the rank check passes here, but isRealSuccess
                        // below still stays false.
                        isSoldierSuccess = true;
                    }
                }
                SoldierHeroLvSerializer s = API.Serial.GetSerializer<SoldierHeroLvSerializer>();
                // The tips text is filled with the era's hero level, resource bonus threshold and
                // troop level, in that order.
                mTipsTxt.text = API.Text.GetUIString("UI_STrainTips",heroLv, HeroAddRes, soldierLv);
            }

            bool isRealSuccess = false;
            if (curGeneral != null)
            {
                // isRealSuccess is true when the hero passes every check: every resource bonus
                // at ResProp or above, a troop rank that passes the era rule, and a level at the
                // era Level or above. It stays false with no hero selected, and it drives the first "conform"
                // row and the train button.
                isRealSuccess = PropSuc && isSoldierSuccess && curGeneral.nLevel >= heroLv;
            }

            mPropSuccessTxt.text = isRealSuccess ? API.Text.GetUIString("UI_Common_Conform") : API.Text.GetUIString("UI_Common_Unconform");
            mPropimgSuccess.gameObject.SetActive(isRealSuccess);
            // The second row tracks only the troop colour (4 or above), independent of the first
            // row.
            mSoldierimgSuccess.gameObject.SetActive(SoldierColor);
            mSoldierSuccessTxt.text = SoldierColor ? API.Text.GetUIString("UI_Common_Conform") : API.Text.GetUIString("UI_Common_Unconform");

            // For example, 2 cards, colour 4 and isRealSuccess true give true, while 0 cards give
            // false whatever the general.
            bool isSuccess = itemCount >= 1 && SoldierColor && isRealSuccess;
            return isSuccess;
        }
        public override void OnHide()
        {
            base.OnHide();
        }
        /// <summary>
        /// Releases what OnStart and the list fill acquired: it returns the hero item to the pool,
        /// unhooks every listener and clears the cells before dropping the references.
        /// </summary>
        public override void OnDestroy()
        {
            if (mHeroItem != null)
            {
                API.CommonUI.PushHeroItem(mHeroItem);
                mHeroItem = null;
            }
            if(mHavingGeneralHeroFilterSubPanel != null)
            {
                mHavingGeneralHeroFilterSubPanel.RemoveEventListener(HeroFilterSubPanel.ON_CLICK_FILTER, OnGeneralTogglesNotify);
                mHavingGeneralHeroFilterSubPanel = null;
            }
            if (cHorizontalCardLayoutGroup != null)
            {
                cHorizontalCardLayoutGroup.ClearCells();
                cHorizontalCardLayoutGroup = null;
            }
            if(generalDragHandler != null)
            {
                if(generalDragHandler.Logic != null)
                {
                    generalDragHandler.Logic.RemoveEventListener(GeneralCardDragLogic.DROP_GENERAL, OnGeneralDropCallBack);
                    generalDragHandler.Logic.RemoveEventListener(GeneralCardDragLogic.DROP_SCROLLL, OnScrollDropCallBack);
                    generalDragHandler.Logic = null;
                }
                generalDragHandler = null;
            }
            if (mListGeneral != null)
            {
                mListGeneral.Clear();
                mListGeneral = null;
            }
            if (mBtnSingle != null)
            {
                mBtnSingle.onClick.RemoveListener(OnClickTrain);
                mBtnSingle = null;
            }
            if(mBtnPlus != null)
            {
                mBtnPlus.onClick.RemoveListener(OnClickPlusBtn);
                mBtnPlus = null;
            }
            mGeneralObj = null;
            if (mHeroItem != null)
            {
                mHeroItem.Destroy();
            }

            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnCloseBtnClick);
                mClose = null;
            }
            // Matches the API.Event.Add call in OnStart.
            API.Event.Remove(EventDefine.OnClickGeneral, OnClickGeneral);
            mBgTex = null;
            mBgMask = null;
            LevelUpEffect = null;
            effectWatcher = null;
            base.OnDestroy();
        }
        private void OnClickTrain()
        {
            // Starts a 1.5-second cooldown on the button with GetTranCond as its callback;
            // OnUpdateUI reads this cooldown state.
            API.ButtonCool.SetCoolDownTime(mBtnSingle, 1.5f, GetTranCond);
            // The panel sends no request itself; the parent handles SingleBtnClickEvent, and the
            // strID stays empty when the slot holds no general.
            string TransStrId = string.Empty;
            if (mHeroItem != null && mHeroItem.mGeneral != null)
            {
                TransStrId = mHeroItem.mGeneral.strID;
            }
            Civilization.Core.Var.VarStore vs = Civilization.Core.Var.VarStore.CreateVarStore();
            vs.AddString(TransStrId);
            BubbleEvent eve = new BubbleEvent(SingleBtnClickEvent, vs);
            DispatchEvent(eve);
        }
        private void OnClickPlusBtn()
        {
            // Same config check as OnStart, so the welfare panel opens only when paying is
            // switched on.
            if (API.Text.GetGameConfigString("OpenPayPanel") == "1")
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(6);
                vs.AddString(string.Empty);
                API.UIService.Open<WelfarePanelService>(vs);
            }
        }
        private void OnCloseBtnClick()
        {
            // Closing is left to the parent, which receives UIEVENT_CLOSE.
            BubbleEvent eve = new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null);

            DispatchEvent(eve);
        }
        // 武将拖向marked Panel 事件回调
        private void OnGeneralDropCallBack(BubbleEventBase bEvent)
        {
            API.Sound.PlayUIAudio("ButtonClick");
            // Slot 0 of the event data is the drop target and slot 1 is the general. A target
            // named "Drag" or "BG" empties the slot, and any other target puts the general into
            // it. The drag logic's general field is kept in step with the slot either way.
            BubbleEvent e = bEvent as BubbleEvent;
            if (e != null)
            {
                DropHandler dp = e.data.GetObject(0) as DropHandler;
                General gen = e.data.GetObject(1) as General;
                if (gen == null || dp == null)
                {
                    LogHelper.LogError("General or DropHandler is NULL at FormationPanel.OnGeneralDropCallBack()");
                    return;
                }
                if (dp.transform.name.Equals("Drag") || dp.transform.name.Equals("BG"))
                {
                    if (generalDragHandler != null)
                    {
                        GeneralCardDragLogic GeneralDragLogic = generalDragHandler.Logic as GeneralCardDragLogic;
                        if (GeneralDragLogic != null)
                        {
                            GeneralDragLogic.general = null;
                        }
                        FreshGeneralUIData(null);
                    }
                }
                else
                {
                    if (generalDragHandler != null)
                    {
                        GeneralCardDragLogic GeneralDragLogic = generalDragHandler.Logic as GeneralCardDragLogic;
                        if (GeneralDragLogic != null)
                        {
                            GeneralDragLogic.general = gen;
                        }
                        FreshGeneralUIData(gen);
                    }
                }
            }
            LogHelper.Log("OnGeneralDropCallBack");
        }
        private void OnScrollDropCallBack(BubbleEventBase bEvent)
        {
            // Dropping the slotted card back onto the scroll list empties the slot.
            if (generalDragHandler != null)
            {
                GeneralCardDragLogic GeneralDragLogic = generalDragHandler.Logic as GeneralCardDragLogic;
                if (GeneralDragLogic != null)
                {
                    GeneralDragLogic.general = null;
                }
                FreshGeneralUIData(null);
            }
            LogHelper.Log("OnScrollDropCallBack");
        }
        private void OnClickGeneralInfo()
        {
            // The info button on the slotted card opens the card info panel with only that
            // general.
            if (mHeroItem == null || mHeroItem.mGeneral == null)
            {
                LogHelper.LogWarning("mHeroItem is NULL at OnClickGeneralInfo()");
                return;
            }
            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(mHeroItem.mGeneral);
            API.UIService.Open<NewHeroCardInfoPanelSvr>(vs);
        }

        private void OnClickGeneral(ObjectEvent oEvent)
        {
            // A general clicked anywhere else opens the same info panel with the general, an int 0
            // and the current list, so the info panel receives the whole shown list as well.
            if (oEvent != null && oEvent.data != null)
            {
                General needGeneral = oEvent.data.GetObject(0) as General;
                VarStore vs = VarStore.CreateVarStore();
                vs.AddObject(needGeneral);
                vs.AddInt(0);
                vs.AddObject(mListGeneral);
                API.UIService.Open<NewHeroCardInfoPanelSvr>(vs);
            }
        }
        // 更新单个武将
        public bool FreshSingleGeneral(General gen)
        {
            if (gen == null)
            {
                return false;
            }
            ArrayList generalArray = cHorizontalCardLayoutGroup.ObjectData;
            if (generalArray != null)
            {
                for (int i = 0; i < generalArray.Count; i++)
                {
                    General g = generalArray[i] as General;
                    if (g != null)
                    {
                        if (g.strUID == gen.strUID)
                        {
                            if (cHorizontalCardLayoutGroup.FreshSingleItem(gen, i))
                            {
                                return true;
                            }
                            break;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Acts only when the slotted general has the same strID as the updated one. A higher level
        /// plays the level-up effect and sound, and anything else plays the exp effect. Then the
        /// slot is refreshed and the matching list entry (by strUID) and its card are replaced.
        /// </summary>
        public void UpdateGeneralItem(General general)
        {
           if (mHeroItem != null)
            {
                General hero = mHeroItem.mGeneral;

                if (hero != null && hero.strID.Equals(general.strID))
                {
                   if(general.nLevel > hero.nLevel)
                    {
                        PlayHeroLevelUp();
                    }
                    else
                    {
                        PlayEffect();
                    }

                    FreshGeneralUIData(general);
                    // 同步更新Path里的 Hero
                    for (int i = 0; i < mListGeneral.Count; i++)
                    {
                        if (mListGeneral[i].strUID.Equals(general.strUID))
                        {
                            mListGeneral[i] = general;
                            FreshSingleGeneral(general);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Both effects are found and hidden in OnStart, and are replayed by resetting them before
        /// activating them again.
        /// </summary>
        private EffectWatcher effectWatcher;
        private EffectWatcher LevelUpEffect;
        public void PlayEffect()
        {
            if(effectWatcher != null)
            {
                effectWatcher.ResetEffect();
                effectWatcher.gameObject.SetActive(true);
            }
        }
        private void PlayHeroLevelUp()
        {
            if(LevelUpEffect != null)
            {
                LevelUpEffect.ResetEffect();
                LevelUpEffect.gameObject.SetActive(true);
                API.Sound.PlayUIAudio("UI_HeroLvlUp");
            }
        }
        /// <summary>
        /// The single path for changing the slot. It bubbles SelectGeneralBackEvent first (null
        /// included), then shows the item with the general or hides it, then reruns the conditions.
        /// Hiding the item matters because GetTranCond only reads an active item.
        /// </summary>
        private void FreshGeneralUIData(General general)
        {
            VarStore vs = Civilization.Core.Var.VarStore.CreateVarStore();
            vs.AddObject(general);
            BubbleEvent bevent = new BubbleEvent(SelectGeneralBackEvent, vs);

            DispatchEvent(bevent);
            // 设置 带选武将
            if (general != null)
            {
                if (mHeroItem != null)
                {
                    mHeroItem.gameObject.SetActive(true);
                    mHeroItem.SetData(general, true);
                }
            }
            else
            {
                if(mHeroItem != null)
                {
                    mHeroItem.gameObject.SetActive(false);
                }
            }
            OnUpdateUI();
        }
        /// <summary>
        /// Slot 0 of the event data is the filter. A new filter refills the list and schedules one
        /// more scroll reset, in addition to the one in ShowGeneralAll.
        /// </summary>
        private void OnGeneralTogglesNotify(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e == null)
            {
                return;
            }
            GeneralInfoService GeneralInfoSer = API.DataService.Get<GeneralInfoService>();
            GeneralInfoService.HeroFilterClass filterData = e.data.GetObject(0) as GeneralInfoService.HeroFilterClass;

            if (GeneralInfoSer != null && filterData != null)
            {
                List<General> AllGeneralList = GeneralInfoSer.GetHerosByFilter(filterData);
                ShowGeneralAll(AllGeneralList);

                Helper.Timer.CreateNormalTimer("DelayRefreshDrag", 0.01f, DelayRefreshDrag);
            }
        }
        /// <summary>
        /// Needs a running GeneralInfoService, and uses the sub-panel's current filter so a refresh
        /// keeps the chosen toggles.
        /// </summary>
        public void RefreshGeneralList()
        {
            if (!API.DataService.StateRunning<GeneralInfoService>())
            {
                LogHelper.LogError("GeneralInfoService is Stop at FormationPanel.SetGeneralList()");
                return;
            }
            GeneralInfoService hiSer = API.DataService.Get<GeneralInfoService>();

            // 武将列表面板
            if (mHavingGeneralHeroFilterSubPanel != null)
            {
                List<General> AllGeneralList = hiSer.GetHerosByFilter(mHavingGeneralHeroFilterSubPanel.GetFilter());
                ShowGeneralAll(AllGeneralList);
            }
        }

        /// <summary>
        /// A null list only clears the cells and leaves mListGeneral as it was. Otherwise the list
        /// is sorted in place with SortHeroLvReverse, kept as mListGeneral and copied into an
        /// ArrayList for the layout.
        /// </summary>
        private void ShowGeneralAll(List<General> list)
        {
            if (list == null)
            {
                cHorizontalCardLayoutGroup.ClearCells();
                return;
            }
            list.Sort(HeroManager.Instance.SortHeroLvReverse);
            mListGeneral = list;
            cHorizontalCardLayoutGroup.SetObjectsToFill(new ArrayList(list));
            cHorizontalCardLayoutGroup.RefreshCells();
            // A 0.01-second timer resets the scroll position once the rebuilt cells are in place.
            Helper.Timer.CreateNormalTimer("DelayRefreshDrag", 0.01f, DelayRefreshDrag);
        }
        private void DelayRefreshDrag(VarStore v)
        {
            // Moves the card list back to position 0.
            cHorizontalCardLayoutGroup.ResetPos(0);
        }
    }
}
